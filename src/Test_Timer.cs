/*
 * Creates a flame particle effect that follows this object, then after three seconds finds that
 * same effect and recycles it; AssetPool and ParticlesMap are set up before the effect is created.
 */
using System.Collections;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;
using EltaDex.FX;

public class Test_Timer:MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		AssetPool.Init();
		ParticlesMap.Init();
		
		var flame = ParticleFX.Create(R.ArrowFlame).Owner(gameObject).AttachTo(transform).Rotation(transform).Position(transform).Play();
		
		
		Timer.Wait(3).OnComplete(() =>
		{
			var f = flame;
			ParticleFX.Find(null, null, f).Recycle();
		}).Start();

		
		
		
	}

	void WithParams(int a)
	{
		Debug.Log(a);
	}
	void NoParams()
	{
		Debug.Log(1200);
	}
	/// <summary>
	/// Repeats every 0.1 seconds without end once started as a coroutine.
	/// </summary>
	IEnumerator routine()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.1f);
			CreateSomeGameStuff();
		}
	}

	void CreateSomeGameStuff()
	{
		
	}
	
	
	
	void OnTaskEnd()
	{
		
	}
}
