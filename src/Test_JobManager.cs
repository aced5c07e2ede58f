/*
 * Exercises the Job coroutine wrapper. Task1, with Task2 added as its child, starts at once, while
 * an endless logging loop is created idle and toggled with the A key.
 */
using System.Collections;
using System.Collections.Generic;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.Networking;
 
public class Test_JobManager : MonoBehaviour
{
	private Job loop;
	private Job task1;

	void Start ()
    {
        loop = Job.Make (LoopTask ());
		task1 = Job.Make (Task1 ());
		task1.CreateAndAddChildJob (Task2 ());
		task1.Start ();
	}

	void Update()
	{
		if (Input.GetKeyDown ("a")) 
		{
			// The else branches form a cycle: a stopped loop starts, a running loop pauses, and a
			// paused loop resumes.
			if (!loop.running)
				loop.Start ();
			else
				if (!loop.paused)
				loop.Pause ();
			else
				loop.Unpause ();
		}
	}

	IEnumerator Task1() {
		Debug.Log ("Task1 Start");
		yield return new WaitForSeconds (2f);
		Debug.Log ("Task1 End");
	}

	IEnumerator Task2() {
		Debug.Log ("Task2 Start");
		UnityWebRequest request = UnityWebRequest.Get("http://www.google.com");
		yield return request.SendWebRequest();
		// This runs after SendWebRequest has finished, so the response body is complete here.
		Debug.Log (request.downloadHandler.text);
		Debug.Log ("Task2 End");
	}

	IEnumerator LoopTask() {
		// The loop never ends on its own; only pausing or stopping the job halts the logging.
		while (true)
		{
			Debug.Log ("Looping Task..");
			yield return new WaitForSeconds (1f);
		}
	}

	public static IEnumerator StaticRoutine() {
		Debug.Log ("StaticRoutine Start");
        UnityWebRequest request = UnityWebRequest.Get("http://www.google.com");
        yield return request.SendWebRequest();
		Debug.Log (request.downloadHandler.text);
		Debug.Log ("StaticRoutine End");
	}
}
