using UnityEngine;
namespace EltaDex
{
	/// <summary>
	/// A sound set up by chained calls; Play starts it.
	/// </summary>
	public interface ISoundBank
	{
		ISoundBank Play();
		ISoundBank Tag(string id);
		ISoundBank PlayDelayed(float time);
		ISoundBank Positional(Transform target);
		ISoundBank Positional(Vector3 target);
		void Stop();
		void FadeOutAndStop(float time);
		void FadeIn(float time);
		bool IsPlaying { get; }
	}
}
