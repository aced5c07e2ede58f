/*
 * Shows race progress as icons on a horizontal strip, one per player, placed by world x relative
 * to the level start. MiniMap builds markers on RACE_READY and drops them on disconnect or hide.
 * Each Update reprojects positions, ranks markers by x into sortedMarkers, then pushes icons back
 * so they keep a minimum gap. Each MiniMapMarker listens for its own character's death and revival
 * to toggle a dead overlay.
 */
using System.Collections.Generic;
using DG.Tweening;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subscribes in its constructor, so Destroy must be called to unsubscribe as well as remove the
/// icon.
/// </summary>
public class MiniMapMarker : IGameEvent
{
	public PhotonView target;

	public Character character;

	public Transform cachedTransform;

	public GameObject deadIcon;

	public int sortIdx;

	public GameObject icon;

	public Transform iconTransform;

	public Vector3 targetPosition;

	public Vector3 markerIconScale = Vector3.zero;

	public MiniMapMarker()
	{
		this.On<PlayerEvent>("PLAYER_DIED", delegate (PlayerEvent e)
		{
			if (e.character == this.character)
			{
				ShowDieIcon();
			}
		});

		this.On<PlayerEvent>("PLAYER_REVIVED", delegate (PlayerEvent e)
		{
			if (e.character == this.character)
			{
				HideDieIcon();
			}
		});
	}

	public void ShowDieIcon()
	{
		this.icon.transform.localScale = this.markerIconScale;
		deadIcon.SetActive(true);
	}

	public void HideDieIcon()
	{
		this.deadIcon.SetActive(false);
		this.icon.transform.localScale = this.markerIconScale;
		// The scale is reset and running tweens killed before punching, so repeated revives don't
		// stack scale.
		this.icon.transform.DOKill();
		this.icon.transform.DOPunchScale(this.markerIconScale + new Vector3(0.05f, 0.05f, 0.05f), 0.3f, 10, 1f);
	}

	public void Destroy()
	{
		Object.Destroy(this.icon);
		this.UnsubscribeAll();
	}
}

public class MiniMap : View
{
	public RectTransform minimapRectArea;

	public List<Sprite> playerIcons = new List<Sprite>();

	public GameObject playerMarker;

	private List<MiniMapMarker> markers; // should always be the size of (1 + opponents) on the level

	/// <summary>
	/// Index is race rank: 0 is rearmost, Count-1 is the leader.
	/// </summary>
	private List<MiniMapMarker> sortedMarkers;

	private Vector3 worldStartPosition = new Vector3(0, 0, 0);

	private float mapWidth;

	/// <summary>
	/// World units per map pixel.
	/// </summary>
	private float mapScale = 1f;

	private bool prevLocationMarkerState;

	private float lastMarkerPosition;

	private bool isVisible;

	public override void OnViewInit()
	{
		this.markers = new List<MiniMapMarker>();
		this.sortedMarkers = new List<MiniMapMarker>();
	}

	public override void OnViewShow()
	{ 
		InitAnimation(UITransitionDirection.BOTTOM);

		this.On<RaceEvent>("RACE_READY", OnRaceReady);
		this.On<NetworkEvent>("PLAYER_GO_DESTROYED", TargetDisconnected);

		this.On<RaceEvent>("ALL_PLAYERS_FINISHED", delegate (RaceEvent e)
		{
			if (!this.isVisible)
			{
				return;
			}

			this.m_rectTransform.DOComplete();
			this.isVisible = false;
			this.animationTweener.Restart();
		});

		this.isVisible = true;
	}

	public override void OnViewHide()
	{
		isVisible = false;

		// Runs backwards so removals don't shift entries not yet visited.
		for (int i = markers.Count - 1; i >= 0; i--)
		{
			this.markers[i].Destroy();
			this.markers.Remove(this.markers[i]);
		}
	}

	public void OnRaceReady(RaceEvent e)
	{
		Vector3 start = RaceWorld.GetLevelStartPoint();
		Vector3 end = RaceWorld.GetLevelEndPoint();

		this.worldStartPosition = start;
		this.mapWidth = this.minimapRectArea.rect.width;
		// Example: start x 0, end x 500, width 250 give mapScale 2, so a character at x 200 sits
		// at 100 on the map.
		this.mapScale = Mathf.Abs(end.x - start.x) / this.mapWidth;

		this.markers.Clear();
		var players = RaceWorld.Players;
		foreach (var p in players)
		{
			var character = p.CharacterController();
			AddTarget(p, character.IsPlayer ? MiniMapMarkerType.PLAYER : MiniMapMarkerType.ENEMY, character.InventoryID);
		}

		// show
		animationTweener.PlayBackwards();
	}

	public void AddTarget(PhotonView target, MiniMapMarkerType type, string inventoryId)
	{
		var m = new MiniMapMarker { 
			target = target,
			character = target.GetComponent<Character>(),
			cachedTransform = target.GetComponent<Transform>()
		};

		markers.Add(m);
		sortedMarkers.Add(m);

		// preset
		bool isPlayer = type == MiniMapMarkerType.PLAYER;
		GameObject prefab = this.playerMarker;
		Vector3 scale = isPlayer ? new Vector3(1.3f, 1.3f, 1f) : new Vector3(1f, 1f, 1f);
		// A later sibling draws on top, so the player's larger icon covers enemies.
		int sibling = isPlayer ? 10 : 1;

		m.icon = Instantiate(prefab);
		m.icon.GetComponent<Image>().sprite = UISprites.Get("Character", "icon_character_" + inventoryId);
		m.icon.transform.SetParent(minimapRectArea.transform, true);
		m.icon.transform.localScale = scale;
		m.icon.transform.SetSiblingIndex(sibling);
		m.iconTransform = m.icon.GetComponent<Transform>();
		// The dead overlay is expected as the prefab's first child.
		m.deadIcon = m.icon.transform.GetChild(0).gameObject;
		// Stored so death and revival restore this scale.
		m.markerIconScale = m.icon.transform.localScale;
	}

	public void TargetDisconnected(NetworkEvent e)
	{
		var netObj = (PhotonView)e.sender;

		for (int i = this.markers.Count - 1; i >= 0; i--)
		{
			// Markers are matched by Photon view id.
			if (this.markers[i] == null || this.markers[i].target.viewID != netObj.viewID)
				continue;

			this.markers[i].Destroy();
			this.markers.Remove(this.markers[i]);
		}
	}

	/// <summary>
	/// Rank is Count-1 minus the number of markers ahead. On a tie, m is nudged back 0.001 and
	/// counted behind. Example: A and B both at x 5, two markers: A drops to 4.999 with rank 0. B
	/// then sees A behind and keeps rank 1, so ranks stay distinct.
	/// </summary>
	private int GetMarkerRacePosition(MiniMapMarker m)
	{
		int rp = this.markers.Count - 1;
		for (int i = 0; i < this.markers.Count; i++)
		{
			var m2 = this.markers[i];
			if (m2 == m)
				continue;

			if (m.targetPosition.x < m2.targetPosition.x)
				rp--;

			if (m.targetPosition.x == m2.targetPosition.x)
			{ 
				m.targetPosition.x -= 0.001f;
				rp--;
			}
		}

		return rp;
	}

	private void SortMarkers()
	{
		if (this.markers == null)
			return;

		var markerCount = this.markers.Count;

		for (int i = 0; i < markerCount; i++)
		{
			var m = this.markers[i];
			// The world offset from the level start is converted to map pixels.
			this.markers[i].targetPosition = (m.cachedTransform.position - this.worldStartPosition) / this.mapScale;
		}

		for (int i = 0; i < markerCount; i++)
		{
			var rp = GetMarkerRacePosition(this.markers[i]);
			// Writes by rank, so sortedMarkers must hold at least markerCount entries.
			this.sortedMarkers[rp] = this.markers[i];
		}
	}

	private int m_markerMinDistance = 100;

	private void Update()
	{
		if (!isVisible)
			return;
		
		SortMarkers();
		int markerCount = this.markers.Count;

		// Goes from leader down, so lastMarkerPosition holds the marker just ahead.
		for (int i = markerCount - 1; i >= 0; i--)
		{
			var m = this.sortedMarkers[i];

			int xmin = 2 * m_markerMinDistance;
			// Spacing applies only to markers more than 2*minDistance from both ends. Example:
			// width 1000, leader at 500, next at 450: 450 exceeds 500-100, so it moves to 400.
			bool ismarkerout = m.targetPosition.x > xmin && this.mapWidth - xmin > m.targetPosition.x;
			if (ismarkerout && i < markerCount - 1)
			{
				if (m.targetPosition.x > this.lastMarkerPosition - m_markerMinDistance)
					m.targetPosition.x = this.lastMarkerPosition - m_markerMinDistance;
			}
			
			this.lastMarkerPosition = m.targetPosition.x;

			// Flattening y and z keeps all icons on one line.
			m.targetPosition.y = m.targetPosition.z = 0;
			this.sortedMarkers[i].iconTransform.localPosition = this.sortedMarkers[i].targetPosition;
		}
	}
}
