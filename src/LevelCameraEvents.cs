/*
 * Links race events to the LevelCamera on the same object: start placement on race ready, then
 * following the local player and tweening follow speeds as the countdown ends, and finish size
 * when the local player finishes. Listeners are added on enable and all removed on disable.
 */
using UnityEngine;
using EltaDex.Utils;

public class LevelCameraEvents : MonoBehaviour, IGameEvent
{
	private LevelCamera m_camera;

	private void Awake()
	{
		m_camera = GetComponent<LevelCamera>();
	}

	private void OnEnable()
	{
		// Event listeners
		this.On<RaceEvent>("RACE_READY", OnRaceReady);
		this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", OnLocalPlayerFinished);
		this.On<RaceEvent>("COUNTDOWN_ALMOST_READY", OnAlmostReady);
	}

	private void OnDisable()
	{
		this.UnsubscribeAll();
	}

	public void OnRaceReady(RaceEvent e)
	{
		if (m_camera == null) return;
		Vector3 startPosition = Vector3.zero;

		// Without a portal or local player the camera starts from the origin.
		if (GoPortal.Get() != null && RaceWorld.LocalPlayer != null)
		{
			startPosition.x = GoPortal.Get().goPortalCenter.position.x;
			startPosition.y = RaceWorld.LocalPlayer.transform.position.y;
		}

		m_camera.SetToStart(startPosition);
	}

	public void OnLocalPlayerFinished(RaceEvent e)
	{
		m_camera.SetTargetSize(Globals.CAMERA_SIZE_FINISH);
	}

	public void OnAlmostReady(RaceEvent e)
	{
		m_camera.SetTarget(RaceWorld.LocalPlayer);

		m_camera.IncreaseFollowSpeed();
	}
}
