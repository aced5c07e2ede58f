/*
 * Cycles a freeze vent once the synced network start is reached: warning, then active, then idle.
 * Each step emits an event and schedules the next on a timer. Only while the vent is active does a
 * locally owned player who enters get skill_freeze cast on them. Clear stops the pending timer and
 * emits the deactivated event once.
 */
using EltaDex.Utils;
using UnityEngine;

public class Geiser : NetworkTriggeredBehaviour
{
    private TimerTask triggerTimer;
    public float TriggerTime = 3f;
    public float ActiveTime = 1f;
    private float WarningTime = 1.5f;
    private bool IsCleared;
    private bool IsFreezing;

    public override void OnStarted()
    {
        this.IsCleared = false;
        this.WillTrigger();
    }

    public void WillTrigger()
    {
        LevelDesignEvent.Emit("SNOW_GEISER_WILL_TRIGGER", transform);
        triggerTimer = Timer.Wait(WarningTime, Trigger).Owner(this).Start();
    }

    public void Trigger()
    {
        this.IsFreezing = true;
        LevelDesignEvent.Emit("SNOW_GEISER_TRIGGER", transform);
        triggerTimer = Timer.Wait(ActiveTime, Deactivate).Owner(this).Start();
    }

    public void Deactivate()
    {
        this.IsFreezing = false;
        LevelDesignEvent.Emit("SNOW_GEISER_DEACTIVATED", transform);
        // The idle wait is TriggerTime minus the warning, so a full cycle lasts TriggerTime +
        // ActiveTime; with the defaults that is 1.5 + 1 + 1.5 = 4 s.
        triggerTimer = Timer.Wait(TriggerTime - WarningTime, WillTrigger).Owner(this).Start();
    }

    public void OnTriggerEnter(Collider other)
    {
        // m_isRunning stays false until the base start time passes, so entries before the start
        // are ignored.
        if (!IsFreezing || !this.m_isRunning || !other.CompareTag(Globals.TAG_PLAYERS))
        {
            return;
        }
		Character characterByGO = RaceWorld.GetCharacterByGO(other.gameObject);
		if (characterByGO == null || !characterByGO.Network.IsMine || characterByGO.IsLocked || characterByGO.IsInvincible)
		{
			return;
		}
        DashLegends.SkillSystem.Cast("skill_freeze", other.gameObject);
    }

    private void Clear()
    {
        if (this.IsCleared)
        {
            return;
        }
        if (triggerTimer != null && triggerTimer.Running)
        {
            triggerTimer.Stop();
        }
        LevelDesignEvent.Emit("SNOW_GEISER_DEACTIVATED", transform);
        this.IsCleared = true;
    }

    public override void OnDestroyed()
    {
        this.Clear();
    }

    public override void OnRaceClosing()
    {
        this.Clear();
    }
}
