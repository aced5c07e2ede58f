// Stand-in for the coroutine-job helper Test_JobManager uses: a Job runs an enumerator as a
// coroutine on a hidden MonoBehaviour, can be paused and unpaused, and runs its child jobs in
// order after its own work.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Job
{
    class JobRunner : MonoBehaviour { }

    static JobRunner runner;

    readonly IEnumerator routine;
    readonly List<Job> children = new List<Job>();

    public bool running { get; private set; }
    public bool paused { get; private set; }

    Job(IEnumerator routine) { this.routine = routine; }

    public static Job Make(IEnumerator routine) => new Job(routine);

    public Job CreateAndAddChildJob(IEnumerator routine)
    {
        var child = new Job(routine);
        children.Add(child);
        return child;
    }

    public void Start()
    {
        if (running) return;
        running = true;
        if (runner == null)
        {
            var go = new GameObject("Job");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<JobRunner>();
        }
        runner.StartCoroutine(Run());
    }

    public void Pause() => paused = true;

    public void Unpause() => paused = false;

    IEnumerator Run()
    {
        yield return Steps(this);
        foreach (var child in children)
        {
            child.running = true;
            yield return Steps(child);
            child.running = false;
        }
        running = false;
    }

    // Steps through one job's enumerator, holding while this (the parent) job is paused.
    IEnumerator Steps(Job job)
    {
        while (true)
        {
            if (paused || job.paused) { yield return null; continue; }
            if (!job.routine.MoveNext()) yield break;
            yield return job.routine.Current;
        }
    }
}
