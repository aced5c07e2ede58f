/*
 * Stands in for a sound that cannot be created or found: every chained call returns this same
 * object, stop and fades do nothing, and IsPlaying is always false.
 */
using UnityEngine;
namespace EltaDex
{
	public class EmptySoundBank : ISoundBank
	{
		public ISoundBank Play()
		{
			return this;
		}

		public void Stop()
		{
		}
		
		public ISoundBank Tag(string id)
		{
			return this;
		}

		public ISoundBank PlayDelayed(float time)
		{
			return this;
		}

		public ISoundBank Positional(Transform target)
		{
			return this;
		}
		public ISoundBank Positional(Vector3 target)
		{
			return this;
		}

		public bool IsPlaying
		{
			get { return false; }
		}

		public void FadeOutAndStop(float time)
		{
			
		}

		public void FadeIn(float time)
		{
			
		}
	}
}
