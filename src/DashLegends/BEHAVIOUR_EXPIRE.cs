/*
 * Ends a skill after a timed duration and runs OnExpire first. A zero duration expires at once.
 * Otherwise a timer owned by this behaviour calls RunExpire, which also runs when a
 * BEHAVIOUR_DEACTIVATE network event carries this networkID. AddTime and taps by the local player
 * change the timer's remaining duration.
 */
using UnityEngine;
using EltaDex.Utils;
using MoonSharp.Interpreter;
using LuaFramework;

namespace DashLegends
{
	public class BEHAVIOUR_EXPIRE : SkillBehaviour, IGameEvent
	{
		public float				Duration	{ get; set; }
		public float				TapToExpire { get; set; }
		
		public System.Action		OnExpire;
		public System.Action		ExecuteCast;
		private TimerTask			waitTimer;

		public override void OnInit (DynValue data)
		{
			LuaReader.ReadClassData<BEHAVIOUR_EXPIRE>(this, data.Table);
		}

		public override void OnCast ()
		{
			if (Mathf.Approximately (Duration, 0))
			{
				RunExpire();
				return;
			}
			SetupTimer();

			this.On<SkillNetworkEvent>(SkillNetworkEvent.BEHAVIOUR_DEACTIVATE, (e) => {
				if (e.networkID != networkID)
				{
					return;
				}
				RunExpire();
			});
		}

		public void AddTime(float time)
		{
			if (waitTimer == null)
			{
				return;
			}

			waitTimer.Duration += time;
		}

		private void SetupTimer ()
		{
			waitTimer = Timer.Wait (Duration, RunExpire).Owner (this).Start ();

			if (TapToExpire > 0f) 
			{

				this.On<PlayerEvent> (PlayerEvent.ON_RACE_TAP, (args) => {
					if (caster != Character.LocalPlayer) 
					{
						return;
					}
					if (waitTimer == null)
					{
						return;
					}

					// Each tap shortens the timer. For example, Duration 5 with TapToExpire 0.5
					// and four taps leaves 3.
					waitTimer.Duration -= TapToExpire;
				});
			}
		}

		private void RunExpire ()
		{
			if (OnExpire != null) 
			{
				OnExpire ();
			}
			
			// Cleared so that when both the timer and the network event call RunExpire, the
			// callback runs only once.
			OnExpire = null;
			LateDeactivate ();

			// A remote copy that expires casts a BEHAVIOUR_DEACTIVATE as local, so its NetworkID
			// goes out through that behaviour's explicit cast.
			if (IsRemote) 
			{
				BEHAVIOUR_DEACTIVATE behaviour = Create (typeof(BEHAVIOUR_DEACTIVATE)) as BEHAVIOUR_DEACTIVATE;
				behaviour.Caster (caster).Set<string> ("NetworkID", networkID).SetLocal().Cast ();
			}
		}

		public override void OnDeactivate ()
		{
			if (waitTimer != null)
			{
				waitTimer.Stop();
				waitTimer = null;
			}

			this.UnsubscribeAll();
		}
	}
}
