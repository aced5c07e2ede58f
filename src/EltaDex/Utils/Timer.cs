/*
 * A task scheduler driven by physics ticks. Timer.Create adds a TimerTask to one static list and
 * makes sure a hidden Timer component exists through MonoProxy. The component's FixedUpdate
 * advances every running task and removes any task that is not running, first clearing its
 * actions. A task calls its step action each time its progress reaches Duration and counts its
 * runs. After Repeat runs it calls its complete action, which also ends it. Tags and owners let
 * callers find, stop or complete groups of tasks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EltaDex.Utils
{
    public class TimerTask {
        /// <summary>
        /// A value of -1 means the task steps until stopped; any other value completes the task
        /// after that many steps.
        /// </summary>
        public int Repeat = -1; 
        public float Duration;
        System.Delegate StepAction;
        object                StepArg;
        System.Delegate CompleteAction;
        object                CompleteArgs;
        System.Delegate StopAction;
        float                progress;

        /// <summary>
        /// When not zero, each step rerolls Duration between x and y for the next cycle.
        /// </summary>
        Vector2 randomizeTime = Vector2.zero;

        public int RunCount;
        public bool Running;
        public bool Paused;
        public bool IsUnique;
        public string tag;
        public object owner;

        public float Progress
        {
            get
            {
                return progress;
            }
        }

                
        /// <summary>
        /// Calls the complete action immediately instead of setting one, which also clears Running.
        /// </summary>
        public TimerTask OnComplete ()
        {
            InvokeCompleteAction();
            return this;
        }

        public TimerTask OnComplete(Action action)
        {
            CompleteAction = action;
            return this;
        }

        /// <summary>
        /// The argument is stored and passed through DynamicInvoke when the task completes.
        /// </summary>
        public TimerTask OnComplete<T>(Action<T> action,T arg)
        {
            CompleteAction = action;
            CompleteArgs = arg;
            return this;

        }

        /// <summary>
        /// Fires a step immediately, so RunCount rises and progress resets just as in a timed step.
        /// </summary>
        public TimerTask OnStep ()
        {
            InvokeStepAction();
            return this;
        }

        public TimerTask OnStep(Action action)
        {
            StepAction = action;
            return this;
        }

        public TimerTask OnStep<T>(Action<T> action,T arg)
        {
            StepAction = action;
            StepArg = arg;
            return this;
        }

        public TimerTask OnStop(Action action)
        {
            StopAction = action;
            return this;
        }

        /// <summary>
        /// Called from FixedUpdate, where Time.deltaTime equals the fixed timestep; a paused task
        /// keeps its progress unchanged.
        /// </summary>
        public void Update() {
            if (Paused) {
                return;
            }
            
            progress += Time.deltaTime;

            // A Duration of 0 steps on every update. The step resets progress to 0, so time beyond
            // Duration is not carried over.
            if (progress >= Duration || Duration == 0) {
                InvokeStepAction();
            }

            
            // Checked after the step, so the step that reaches Repeat completes the task in the
            // same update; for example, Wait(0.5) steps once at 0.5 s and completes at once.
            if (Repeat != -1 && RunCount == Repeat) {
                InvokeCompleteAction();

            }
        }

        void InvokeStepAction()
        {
            RunCount++;
            progress = 0;
            if (StepAction != null)
            {

                // The delegate type decides the call form: a parameterless Action is called
                // directly, otherwise DynamicInvoke passes the stored argument.
                if (StepAction is System.Action)
                {
                    (StepAction as System.Action)();
                }             
                else
                {
                    StepAction.DynamicInvoke(this.StepArg);
                }

                // Duration is rerolled only when a step action is set.
                if (randomizeTime != Vector2.zero)
                {
                    Duration = UnityEngine.Random.Range(randomizeTime.x, randomizeTime.y);
                }
            }
        }

        /// <summary>
        /// Clearing Running lets FixedUpdate remove the task in the same pass that called Update.
        /// </summary>
        public void InvokeCompleteAction ()
        {
            Running = false;

            if (CompleteAction == null) return;

            if (CompleteAction is System.Action)
            {
                (CompleteAction as System.Action)();
            }           
            else
            {
                CompleteAction.DynamicInvoke(this.CompleteArgs);
            }
            
        }

        /// <summary>
        /// Returns every field to its initial value, including Repeat = -1.
        /// </summary>
        public void Reset ()
        {
            CompleteAction = null;
            StepAction = null;
            StopAction = null;
            StepArg = null;
            CompleteArgs = null;
            tag = null;
            progress = 0;
            RunCount = 0;
            Running = false;
            Paused = false;
            Duration = 0;
            Repeat = -1;
            IsUnique = false;
            randomizeTime = Vector2.zero;
            owner = null;
           
        }

        /// <summary>
        /// With Unique and a tag, Start stops every task sharing the tag before Running is set;
        /// this task is in the collection too, so its own stop action also runs.
        /// </summary>
        public TimerTask Start ()
        {
            if (IsUnique && !string.IsNullOrEmpty(tag))
            {
                List<TimerTask> tasks = Timer.FindAllByTag(tag);
                for (int i = 0; i < tasks.Count; i++)
                {
                    if (tasks[i] != null) tasks[i].Stop();
                }
            }

            Running = true;
            return this;
        }

        /// <summary>
        /// Clearing Running makes the next FixedUpdate pass remove the task.
        /// </summary>
        public void Stop ()
        {            
            Running = false;
            if (StopAction != null) (StopAction as Action)();
        }



        public TimerTask Pause ()
        {
            Paused = true;
            return this;
        }

        public TimerTask Unpause ()
        {
            Paused = false;
            return this;
        }

        public TimerTask Tag(string tag)
        {
            this.tag = tag;
            return this;
        }

        public TimerTask Owner(object owner)
        {
            this.owner = owner;
            return this;
        }

        /// <summary>
        /// Makes the task unique. Before starting, removes already existing tasks with the same tag.
        /// </summary>
        public TimerTask Unique()
        {
            this.IsUnique = true;
            return this;
        }

        /// <summary>
        /// Clears step and complete actions so removed tasks hold no callbacks; the stop action is
        /// kept.
        /// </summary>
        public TimerTask Destroy()
        {
            this.StepAction = null;
            this.CompleteAction = null;
            return this;
        }

        public TimerTask RandomizeTime(float a, float b)
        {
            randomizeTime = new Vector2(a, b);
            return this;
        }

    }



    public class Timer : MonoBehaviour {

        /// <summary>
        /// A shared placeholder returned when a lookup finds nothing, so callers never get null;
        /// calling Stop on it affects only the placeholder.
        /// </summary>
        private static TimerTask EMPTY_TASK = new TimerTask();
		/// <summary>
		/// Returned as-is when no task matches; a new list replaces it at the first match.
		/// </summary>
		private static List<TimerTask> EMPTY_TASK_LIST = new List<TimerTask>();


        private static List<TimerTask> collection = new List<TimerTask>();
        private static bool IsInitialized = false;

        /// <summary>
        /// Creates the hidden Timer component once; later calls return at once.
        /// </summary>
        public static void Init() {
		    if (IsInitialized) return;

            MonoProxy.Create(ref sceneGraphInstnace);

            IsInitialized = true;
		}

        public static int ActiveTasksCount {
            get {
                return collection.Count;
            }
        }

        public static List<TimerTask> Collection {
            get {
                return collection;
            }
        }

        /// <summary>
        /// The task joins the collection at once but must be started before the next FixedUpdate,
        /// because any task with Running false is removed there.
        /// </summary>
        public static TimerTask Create(float duration = 0, int repeat = -1) {
        	Init();
            TimerTask task = new TimerTask() { Duration = duration, Repeat = repeat };
            collection.Add(task);
            return task;
        }

        /// <summary>
        /// One step after duration seconds; Repeat 1 then triggers completion.
        /// </summary>
        public static TimerTask Wait(float duration) {
            return Create(duration, 1);
        }

        
        public static TimerTask Wait(float duration,System.Action OnComplete)
        {
            return Create(duration, 1).OnComplete(OnComplete);
        }

        /// <summary>
        /// Duration 0 with Repeat -1 runs the step on every fixed update until stopped, once
        /// started.
        /// </summary>
        public static TimerTask OnFrame(System.Action action) {          
            return Create(0, -1).OnStep(action);
        }

        /// <summary>
        /// Stops only the first task with the tag; if none has it, the shared placeholder is
        /// returned.
        /// </summary>
        public static TimerTask Stop(string tag) {
            if (collection == null) return EMPTY_TASK;

            TimerTask task = Timer.FindByTag(tag);   
            if (task == null) return Timer.EMPTY_TASK;
            task.Stop();
            return task;
        }

        public static void StopAll(string tag)
        {
            if (collection == null) return;
            for (int i = 0; i < collection.Count;i++)
            {
                if (collection[i].tag == tag) collection[i].Stop();
            }
        }

        public static void StopOwnedBy(object owner)
        {
            if (owner == null || collection == null) return;
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].owner == owner) collection[i].Stop();
            }
        }

        /// <summary>
        /// Runs each owned task's complete action, which clears Running, so the next pass removes
        /// those tasks.
        /// </summary>
        public static void CompleteByOwner(object owner)
        {
            if (owner == null || collection == null) return;
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].owner == owner) collection[i].InvokeCompleteAction();
            }
        }


        public static TimerTask FindByTag(string tag) 
        {
            if (collection == null) return EMPTY_TASK;

            for (int i = 0; i < collection.Count; i++)
            {
                // Both tags being null counts as a match, so a null tag finds untagged tasks.
                if (collection[i].tag == tag) return collection[i];
            }
            return EMPTY_TASK;
        }

        public static List<TimerTask> FindAllByTag(string tag) {

			List<TimerTask> results = EMPTY_TASK_LIST;
			
			if (collection == null) return results;
			
            for (int i = 0; i < collection.Count; i++)
            {
				if (collection[i].tag != tag) continue;
				if (results == EMPTY_TASK_LIST ) results = new List<TimerTask>();
				results.Add(collection[i]);
            }


            return results;
		}

        /// <summary>
        /// Receives the component MonoProxy creates; its FixedUpdate is what drives the shared
        /// collection.
        /// </summary>
        static Timer sceneGraphInstnace;

        /// <summary>
        /// Iterates backwards so removals skip nothing; tasks added during this pass sit past the
        /// start index and are first seen on the next pass.
        /// </summary>
        void FixedUpdate() {
            for (int i = collection.Count - 1; i >= 0; i--) {
                TimerTask task = collection[i];
                if (task.Running) {
                    task.Update();
                }

                if (!task.Running) {
                    // Destroy returns the task itself, so its actions are cleared and that same
                    // reference is removed.
                    collection.Remove(task.Destroy());
                }
            }
        }
    }
}
