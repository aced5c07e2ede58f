/*
 * Exercises ControlFlow chains: a one-step flow run with ContinueOnError that breaks when its step
 * has a result, and a four-step flow that fetches a page, checks it for an HTML5 doctype, fetches
 * a second page only if the first passed, and checks that too, logging the per-step results at the
 * end.
 */
using Photon;
using EltaDex;
using EltaDex.Utils;
using UnityEngine;
using Random = UnityEngine.Random;
using EltaDex.Pool;
using EltaDex.FX;
using EltaDex.Misc;

public class Test_StackTest : UnityEngine.MonoBehaviour
{
	void Start()
	{
		L.Init();
			
		Developer.Init();
		Developer.Settings.useGameGuard = false;
		
		ControlFlow.Create().ContinueOnError().Add<string>(
			step =>
			{
				if(step.result != null)
				{
					step.Break("someReason");
				}
			}).OnBreak(
			reason =>
			{
				Debug.Log("Flow broken due to: " + reason);
			}).OnError(error =>
			{
				Debug.Log("Flow error: " + error.Message());
			}).Start(
			flow =>
			{
				flow.GetResult(0);
			
				
			});
			
		
		
		
	
		string testURL1 = "http://demo-site.example";
		string testURL2 = "http://demo-site.example:8000";
		
		Debug.Log("Starting flow...");
		
		
		
		(ControlFlow.Create().Add<string>(
			step =>
			{
				HTTP.Get(testURL1, step.success, step.error);
			})
		
		.Add<string>(
			step =>
			{
				HTMLValidate(step.result, step.success, step.error);
			})
		
		.Add<string>(
			step =>
			{
				// Stops the chain unless the first page validated, so the second request is made
				// only after a "YES".
				if(step.result != "YES")
				{
					step.Break("We found a HTML5 page"); // emulate entering a internal error obtained at some error handler logic
					return;
				}
					
				HTTP.Get(testURL2, step.success, step.error);
			})
		
		.Add<string>(
			step =>
			{
				HTMLValidate(step.result, step.success, step.error);
			}))
		
		.OnBreak(
			reason =>
			{
				Debug.Log("Flow broken due to: " + reason);
			}).OnError(error =>
			{
				Debug.Log("Flow error: " + error.Message());
			}).Start(
			flow =>
			{
				// Each result is requested by the index of the step that produced it, 0 to 3 in
				// the order the steps were added.
				Debug.Log("WebSource: " + testURL1 + " " + flow.GetResult(0));
				Debug.Log("HTML5: " + flow.GetResult(1));
				
				Debug.Log("WebSource: " + testURL2 + " " + flow.GetResult(2));
				Debug.Log("HTML5: " + flow.GetResult(3));
				Debug.Log("DONE");
			});
	}
	
	
	/// <summary>
	/// Simulates a slow check: after a one-second timer, reports "YES" if the data contains the
	/// HTML5 doctype and "NO" otherwise; the error callback is never called.
	/// </summary>
	void HTMLValidate(string data, System.Action<string> success, System.Action<ErrorCode> error)
	{
		
		Timer.Wait(1).OnComplete(()=>
		{
			
			success(data.Contains("<!DOCTYPE html>")?"YES":"NO");
			
		}).Start();
	}
	
	
	
}
