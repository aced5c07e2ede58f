/*
 * Drives an orthographic race camera that eases its position and size toward a followed player.
 * Event handlers call SetToStart, SetTarget and IncreaseFollowSpeed, and camera triggers feed
 * per-x height and zoom through Trigger. Each FixedUpdate rebuilds the target point, clamps it
 * with UpdateTargetLimits, then smooth-damps position and orthographic size. FixedUpdate does
 * nothing until Init has run, and OnDisable requires Init again. A DOTween-driven shake offset is
 * added only to the final transform, so it never feeds back into the damping.
 */
using UnityEngine;
using EltaDex.Utils;
using UnityEngine.Events;
using DG.Tweening;

public class LevelCamera : MonoBehaviour, IGameEvent
{
	public float cameraFollowSpeed = 0.01f;
	public float cameraSizeFollowSpeed = 0.1f;
	float cameraZ = -20;

	private float m_aspectRatio = 0.0f;
	private Bounds m_bounds = new Bounds();
	private Vector3 m_boundsSize = Vector3.zero;
	private Vector3 m_boundsCenter = Vector3.zero;
	private Vector3 m_targetPosition = Vector3.zero;
	private Vector3 m_currentPosition = Vector3.zero;
	private Vector3 m_shakeVector = Vector3.zero;

	private float m_targetSize = 0.0f;
	private float m_startSize = 0.0f;
	private float m_sizeVelocity = 0.0f;
	private Vector3 m_dampedPosition = Vector3.zero;
	private float m_lastY = 0.0f;
    private float m_cameraSize = 0.0f;

    private CameraOptions currentFrameCameraOptions = new CameraOptions();
	private CameraTrigger m_currentTrigger;
    private Vector3  m_cameraStartPosition = Vector3.zero;
    /// <summary>
    /// Whatever is assigned, z is forced to the fixed camera depth.
    /// </summary>
    public Vector3 CameraStartPosition
    {
        get { return m_cameraStartPosition; }
        set
        {
            m_cameraStartPosition = value;
            m_cameraStartPosition.z = cameraZ;
        }
    }

    private Vector3  m_cameraEndPosition = new Vector3(9999f, 0, 0);
    public Vector3 CameraEndPosition
    {
        get { return m_cameraEndPosition; }
        set
        {
            m_cameraEndPosition = value;
            m_cameraEndPosition.z = cameraZ;
        }
    }

    public float CurrentZoom
    {
        get { return currentFrameCameraOptions.zoom; }
        set { }
    }

	private Camera m_camera;
	private PhotonView m_target;
	private Vector3 m_dampVelocity = Vector3.zero;
	private bool m_isInit = false;

#region CALLBACKS

	/// <summary>
	/// Holds the most recently awoken camera, so Get returns that one.
	/// </summary>
	private static LevelCamera s_instance = null;

	public static LevelCamera Get()
	{
		return s_instance;
	}

	private void Awake()
	{
	    s_instance = this;

        m_camera = GetComponent<Camera>();
		// Every position state starts at the scene placement, so the first damped step has no
		// jump.
		m_currentPosition = m_dampedPosition = m_cameraStartPosition = m_targetPosition = transform.position;
		m_startSize = m_camera.orthographicSize;
	}

	public void Init()
	{
		transform.position = m_currentPosition = m_dampedPosition;
		m_lastY = transform.position.y;
        // m_cameraSize is the base size that trigger zoom factors multiply in FixedUpdate.
        m_cameraSize = m_targetSize = m_startSize;
		m_aspectRatio = (float) Screen.width / (float) Screen.height;
		m_shakeVector = Vector3.zero;
        m_isInit = true;
	}

	public void OnDisable()
	{
		m_isInit = false;
		m_target = null;
		m_currentTrigger = null;
	}

#endregion

#region GETTERS/SETTERS

	/// <summary>
	/// Triggers the cameraTrigger tr.
	/// </summary>
	/// <param name="tr">CameraTrigger instance to trigger from.</param>
	/// <param name="ownerId">PhotonView id of the player that triggered it.</param>
	public void Trigger(CameraTrigger tr, int ownerId)
	{
		if (tr == null) return;

		// Only triggers hit by the currently followed view are accepted, and a trigger with no
		// points leaves the current one in place.
		if (m_target != null && ownerId == m_target.viewID)
		{
			tr.UpdatePointsToWorldPositions(m_currentPosition.y);

			if (tr.points.Count > 0)
			{
				m_currentTrigger = tr;
				m_lastY = m_currentPosition.y;
			}
		}
	}

	/// <summary>
	/// Updates the target limits, limiting camera position at all times.
	/// </summary>
	public void UpdateTargetLimits(Vector3 position)
	{
		float bottomOffset = 2.0f;
		float targetY = position.y;
		// With m_targetSize 7 and target y 10, the camera centre's y is kept between 7 and 15, so
		// the player stays within the visible band.
		float maxYForCameraTarget = targetY + m_targetSize - bottomOffset;
		float minYForCameraTarget = targetY - m_targetSize + bottomOffset + 2.0f;

		m_targetPosition.y = Mathf.Clamp(m_targetPosition.y, minYForCameraTarget, maxYForCameraTarget);

		if (m_targetPosition.x > m_cameraEndPosition.x)
		{
			m_targetPosition.x = m_cameraEndPosition.x;
		}
	}

	/// <summary>
	/// Sets the camera to the starting position.
	/// </summary>
	public void SetToStart(Vector3 position)
	{
		m_currentTrigger = null;
		m_target = null;

		// Raising the centre by race size minus bottom padding puts the start point that far above
		// the camera's bottom-ish edge.
		position.y += Globals.CAMERA_SIZE_RACE - Globals.CAMERA_BOTTOM_PADDING;
		position.z = cameraZ;

	    CameraStartPosition = position;

		// All positions are snapped and both velocities zeroed so no leftover motion carries into
		// the start.
		transform.position = m_currentPosition = m_dampedPosition = m_targetPosition = CameraStartPosition;
		SetSize(Globals.CAMERA_SIZE_START);
		SetTargetSize(Globals.CAMERA_SIZE_RACE);
		cameraFollowSpeed = Globals.CAMERA_SPEED_START;
		cameraSizeFollowSpeed = Globals.CAMERA_SIZE_SPEED_START;
		m_dampVelocity.Set(0, 0, 0);
		m_sizeVelocity = 0;
	}

	/// <summary>
	/// Increases camera speed after a few seconds of the start of the race.
	/// </summary>
	public void IncreaseFollowSpeed()
	{
		// These values are SmoothDamp smooth times, so they set how long the camera takes to catch
		// up; both tweens run in the fixed update loop to match FixedUpdate.
		DOTween.To(() => { return cameraFollowSpeed; }, (f) => { cameraFollowSpeed = f; }, Globals.CAMERA_SPEED_RACE, 1.0F)
			.SetEase(Ease.Linear)
			.SetUpdate(UpdateType.Fixed);

		DOTween.To(() => { return cameraSizeFollowSpeed; }, (f) => { cameraSizeFollowSpeed = f; }, Globals.CAMERA_SIZE_SPEED_RACE, 4.0F)
			.SetEase(Ease.Linear)
			.SetUpdate(UpdateType.Fixed);
	}

	/// <summary>
	/// Sets the camera to the race ending position.
	/// </summary>
	/// <param name="offset">Offset.</param>
	public void SetToEnd(Vector3 offset)
	{
		// Clearing the target stops FixedUpdate from overwriting the end position set here.
		m_target = null;
		m_targetPosition = m_cameraEndPosition + offset;
		SetTargetSize(Globals.CAMERA_SIZE_FINISH);
		cameraFollowSpeed = Globals.CAMERA_SPEED_FINISH;
		cameraSizeFollowSpeed = Globals.CAMERA_SIZE_SPEED_FINISH;
	}

	/// <summary>
	/// Teleports the camera to the end position.
	/// For usage with timewarps at the end of races.
	/// </summary>
	public void TeleportToEnd(Vector3 position)
	{
		Vector3 pos = position;

		m_target = null;
		pos.y = m_cameraEndPosition.y;
		pos.z = cameraZ;

		m_targetPosition = pos;
		m_currentPosition = pos;
		transform.position = m_currentPosition;
	}

	/// <summary>
	/// Sets a new target.
	/// </summary>
	/// <param name="newTarget">New target.</param>
	public void SetTarget(PhotonView newTarget)
	{
		m_target = newTarget;

		if (newTarget == null) return;

		// Places the camera centre base size minus bottom padding above the target and stores it
		// as the fallback height used when no trigger applies.
		m_currentPosition.y = m_target.transform.position.y + (m_cameraSize - Globals.CAMERA_BOTTOM_PADDING);
		m_lastY = m_currentPosition.y;
	}

	/// <summary>
	/// Sets the camera size.
	/// </summary>
	/// <param name="size">New size.</param>
	public void SetSize(float size)
	{
		m_camera.orthographicSize = size;
	}

	/// <summary>
	/// Sets the camera target size.
	/// </summary>
	/// <param name="size">New target size.</param>
	public void SetTargetSize(float size)
	{
		m_targetSize = size;
	}

#endregion

#region UPDATES

	/// <summary>
	/// Update targets and look ahead.
	/// </summary>
	public void FixedUpdate()
	{
		if (!m_isInit) { return; }

		if (m_target != null)
		{
			// The 4.5 unit x offset keeps the view ahead of the runner.
			m_targetPosition = m_target.transform.position;
			m_targetPosition.x += 4.5f;

			if (m_currentTrigger != null)
			{
				// With a trigger, height comes from the trigger at the target's x and size is base
				// size times zoom, so zoom 1.5 on base 5 gives 7.5.
				m_currentTrigger.GetCameraOptionsFromX(ref currentFrameCameraOptions, m_target.transform.position.x);

				m_targetPosition.y = currentFrameCameraOptions.Y;
				m_targetSize = m_cameraSize * currentFrameCameraOptions.zoom;
			}
			else
			{
				m_targetPosition.y = m_lastY;
				m_targetSize = m_cameraSize;
			}

			UpdateTargetLimits(m_target.transform.position);
		}

		m_targetPosition.z = m_currentPosition.z = cameraZ;
        // Within 0.001 of the target the damping step is skipped and the position is held.
        m_dampedPosition = m_currentPosition.AlmostEquals(m_targetPosition, 0.001f) ? m_currentPosition : 
                            Vector3.SmoothDamp(m_currentPosition, m_targetPosition, ref m_dampVelocity, cameraFollowSpeed);
		m_currentPosition = m_dampedPosition;

		// Shake is applied last, on top of the damped position, so it does not disturb
		// m_currentPosition.
		transform.position = m_currentPosition + m_shakeVector;
		float size = Mathf.SmoothDamp(m_camera.orthographicSize, m_targetSize, ref m_sizeVelocity, cameraSizeFollowSpeed);

		SetSize(size);
	}

	/// <summary>
	/// Calls to this method are kept only in builds that define UNITY_EDITOR.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void Developer_Update()
	{
		// Debug for changing between targets
		if (Input.GetKeyDown("1"))
		{
			SetTarget(RaceWorld.Players[0]);
			Trigger(m_target.CharacterController().LastCameraTrigger, m_target.viewID);
		}
		if (Input.GetKeyDown("2"))
		{
			SetTarget(RaceWorld.Players[1]);
			Trigger(m_target.CharacterController().LastCameraTrigger, m_target.viewID);
		}
		if (Input.GetKeyDown("3"))
		{
			SetTarget(RaceWorld.Players[2]);
			Trigger(m_target.CharacterController().LastCameraTrigger, m_target.viewID);
		}
		if (Input.GetKeyDown("4"))
		{
			SetTarget(RaceWorld.Players[3]);
			Trigger(m_target.CharacterController().LastCameraTrigger, m_target.viewID);
		}

		// Debug for camera shaking
		if (Input.GetKey("5"))
		{
			Shake(2);
		}
	}

#endregion

	/// <summary>
	/// Shake the camera for the specified time.
	/// </summary>
	/// <param name="time">Time.</param>
	public void Shake(float time)
	{
		DOTween.Shake(() => { return m_shakeVector; }, (v) => { m_shakeVector = v; }, time, 0.3f, 15, 45, true);
	}

	/// <summary>
	/// While a target is set, FixedUpdate rebuilds m_targetPosition each step, so a pan only lasts
	/// when no target is followed.
	/// </summary>
	public void PanCamera(Vector3 amount)
	{
		m_targetPosition += amount;
	}

	public void Zoom(float m)
	{
		// FixedUpdate then damps the size back toward m_targetSize, so this change is eased away.
		m_camera.orthographicSize *= m;
	}

	public bool InCameraBounds(Vector3 position)
	{
		if (gameObject == null)
			return false;

		UpdateBounds();

		// Only x is checked, against the centre plus or minus the full box width; with target size
		// 7 and aspect 16:9 the box is 35 high and about 155.6 wide.
		if (position.x > m_bounds.center.x + m_bounds.size.x || position.x < m_bounds.center.x - m_bounds.size.x)
		{
			return false;
		} 

		return true;
	}

	// Convenience method.
	private void UpdateBounds()
	{
		if (gameObject == null)
			return;

		float sizeModifier = 2.5f;
		m_boundsCenter = transform.position;
		m_boundsCenter.z = 0.0F;
		// Bounds come from the target size, not the current size, scaled 2.5 times on height and
		// again on width.
		m_boundsSize.y = m_targetSize * 2.0f * sizeModifier;
		m_boundsSize.x = m_boundsSize.y * m_aspectRatio * sizeModifier;
		m_boundsSize.z = 10.0f;
		m_bounds.center = m_boundsCenter;
		m_bounds.size = m_boundsSize;
	}
}
