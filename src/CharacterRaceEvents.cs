/*
 * Drives a character through the race by reacting to race and player events subscribed in OnAwake.
 * Arrange places the character at its start spot and builds a hidden clone of its view. Race start
 * enables running, resets physics and equips gear. LateUpdate detects the finish-line crossing and
 * reports it over the network. A finish event runs the character to its platform spot, and the
 * reached-platform event swaps the live character for the posed clone. Death and kill events
 * update the current user's analytics, and Disconnected clears the clone, owned timers and
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using EltaDex.Utils;

using DashLegends;

public class CharacterRaceEvents : CharacterBehaviour, IGameEvent
{
	private GameObject m_clone;

	private float m_raceStartTime;

	public override void OnAwake()
	{
		this.On<RaceEvent>("RACE_STARTED", RaceEvent_RaceStarted);
		this.On<RaceEvent>("PLAYER_FINISHED", RaceEvent_PlayerFinished);
		this.On<RaceEvent>("PLAYER_REACHED_PLATFORM", RaceEvent_PlayerReachedPlatform);
		this.On<RaceEvent>("RACE_ARRANGE", RaceEvent_RaceArrange);

		this.On<PlayerEvent>("PLAYER_DIED", (e) =>
		{
			var character = e.character;
			// Counts only the local player's own deaths, and never in single-user races.
			if (character == null || !m_character.IsPlayer || m_character != character || User.Current == null || NetworkManager.raceType == RaceType.SINGLE_USER)
			{
				return;
			}

			User.Current.analytics.deaths++;

			// Any cause containing WEAPON counts as a weapon death, except the obstacle weapon.
			// That case falls through to an obstacle death, reported with the map segment at the
			// current x.
			if (e.DeathCause != SkillConstants.WEAPON_OBSTACLE && e.DeathCause.Contains("WEAPON"))
			{
				User.Current.analytics.death_by_weapon++;
			}
			else
			{
				var segmentName = RaceWorld.GetSegmentNameFromMap(m_transform.position.x);

				EltaDex.Statistics.Analytics.SendRaceEvent(segmentName, "Die");
				User.Current.analytics.death_by_obstacle++;
			}
		});

		this.On<PlayerEvent>("PERFORM_KILL", (e) =>
		{
			var character = e.character;
			if (character != m_character || User.Current == null || NetworkManager.raceType == RaceType.SINGLE_USER)
			{
				return;
			}
			
			User.Current.analytics.kills++;
		});

		this.On<PlayerEvent>("MOUNT_PET", (e) =>
		{
			if (!m_character.IsPlayer)
			{
				return;
			}

			m_character.Mount();
		});

		this.On<RaceEvent>("RACE_IS_ENDING", (e) =>
		{
			Disconnected();
		});
	}

	private void LateUpdate()
	{
		FinishLineCheck();
	}

	public void FinishLineCheck()
	{
		if (RaceWorld.FinishLine == null)
		{
			return;
		}

		// Runs once per crossing, because the flag set below stops repeat reports on later frames.
		if (!m_character.IsRaceRunning || m_character.IsCrossedFinishLine || m_character.IsLocked)
		{
			return;
		}

		if (m_transform.position.x < RaceWorld.FinishLine.position.x)
		{
			return;
		}

		m_character.IsCrossedFinishLine = true;

		// The host reports directly. A client that owns this character waits 1.5 s and reports
		// only if IsFinished is still false by then.
		if (PhotonNetwork.isMasterClient) // Host
		{
			m_character.Network.SendRPC_ReachedFinal();
		}
		else // Client
		{
			if (!m_character.Network.IsMine)
			{
				return;
			}

			Timer.Wait(1.5f).Owner(this).Tag("FinishFallback").OnComplete(() =>
			{
				if (m_character.IsFinished)
				{
					return;
				}

				Debug.Log(m_character.Username + " Slow master client, send reached final rpc");
				m_character.Network.SendRPC_ReachedFinal();
			}).Start();
		}
	}

	public void RaceEvent_RaceArrange(RaceEvent e)
	{
		if (m_character == null)
		{
			return;
		}

		// Reactivates the character, resets its scale and grounds it at the start spot for its
		// raceOrder. The player gets depth 0 and others get raceOrder + 1, so order 2 gives depth
		// 3.
		gameObject.SetActive(true);
		gameObject.transform.localScale = Vector3.one;

		m_character.NameTag.gameObject.SetActive(false);

		var raceOrder = m_character.raceOrder;
		m_character.Collision.SetPositionToGround(RaceWorld.GetStartSpotPosition(raceOrder));
		m_character.VirtualDepth = m_character.IsPlayer ? 0 : raceOrder + 1;

		// Each arrange builds a new clone and replaces the m_clone reference.
		CreateClone();

		if (m_character.Network.IsMine)
		{
			m_character.Network.SendRPCToAll("SetReadyForRacing");
		}
	}

	public void RaceEvent_PlayerFinished(RaceEvent data)
	{
		if (data == null)
		{
			return;
		}

		if (m_character == null)
		{
			return;
		}
		
		var finishData = data.playerFinishData;
		var place = (int)finishData["place"];
		var view = (PhotonView)finishData["view"];

		// Every character receives this event, but only the one whose view ID matches acts on it.
		if (view.viewID != m_character.Network.ViewID)
		{
			return;
		}

		var position = RaceWorld.GetFinalSpotPosition(place);

		m_character.StartCoroutine(RunToFinishLine(position, place));

		SkillSystem.AddModifier(m_character.gameObject, SkillConstants.MODIFIER_NOT_TARGETABLE);
	}

	public void RaceEvent_RaceStarted(RaceEvent e)
	{
		if (m_character == null)
		{
			return;
		}

		m_character.IsRaceRunning = true;
		m_character.Physics.SetToDefault();
		m_character.Weapon.PrepareSkills();
		m_character.Weapon.SetWeapon(string.Empty);

		if (m_character.IsPlayer)
		{
			EquipGear();
		}
	}

	private void EquipGear()
	{
		var gearItems = Gear.GetGearForCharacter(m_character.InventoryID);
		for (int i = 0; i < gearItems.Count; i++)
		{
			SkillSystem.Cast(gearItems[i].skill, m_character.gameObject);
		}
	}

	public void RaceEvent_PlayerReachedPlatform(RaceEvent e)
	{
		if (e.playerFinishData == null)
		{
			return;
		}

		if (m_character == null)
		{
			return;
		}

		var finishData = e.playerFinishData;
		var view = (PhotonView)finishData["view"];

		if (view.viewID != m_character.Network.ViewID)
		{
			return;
		}

		var place = (int)finishData["place"];
		var finishPosition = (Vector3)finishData["finishPosition"];

		if (view == null || view.CharacterController() == null || m_clone == null)
		{
			return;
		}

		// The clone, hidden since arrange, is shown at the finish spot with a place-specific
		// animation and face; place 0 plays character_finish1. The real view, controller, bot and
		// component are then disabled.
		var clone = m_clone;
		clone.SetActive(true);
		clone.GetComponentInChildren<Animator>().CrossFade("character_finish" + (place + 1), 0);
		clone.GetComponentInChildren<FaceExpression>().SetExpression(FinishPlaceToFace(place + 1));
		clone.transform.position = finishPosition;

		// First place sorts at 10 so it draws above the later places, which use their own index.
		var sortOrderIndex = place == 0 ? 10 : place;
		clone.UpdateSpriteSortOrder(sortOrderIndex);

		m_character.CharacterView.SetActive(false);

		m_character.Controller.enabled = false;
		
		if (m_character.IsBot)
		{
			m_character.Bot.enabled = false;
		}

		m_character.enabled = false;
	}

	public IEnumerator RunToFinishLine(Vector3 finishPosition, int finishIndex)
	{
		if (m_character == null)
		{
			yield break;
		}

		if (m_character.IsPlayer)
		{
			LevelCamera.Get().SetToEnd(new Vector3(4.5f, 0, 0));
		}

		// The run stops short of the spot by 8, 6 or 4 for places 0 to 2, leaving room for the arc
		// jump. Other places close to within 0.2.
		var minDistanceToFinishLine = 0.2f; // meters
		if (finishIndex < 3)
		{
			minDistanceToFinishLine = 8.0f - 2.0f * finishIndex;
		}

		var minTimeToReach = 10.0f; // sec
		var reachTime = 0.0f;

		// If the gap is not closed within 10 seconds of frame time, the character is snapped to
		// the stopping distance and the loop ends.
		while (finishPosition.x - m_transform.position.x >= minDistanceToFinishLine)
		{
			reachTime += Time.deltaTime;
			
			if (reachTime > minTimeToReach)
			{
				Debug.Log("Player got stuck in a final loop");
				m_transform.position = new Vector3(finishPosition.x - minDistanceToFinishLine, m_transform.position.y, m_transform.position.z);
				break;
			}

			yield return null;
		}

		m_character.IsRaceRunning = false;

		// The top three places jump along a quadratic Bezier whose control point is the midpoint
		// raised by 7. The jump is tweened linearly over 0.7 s on the fixed update.
		if (finishIndex < 3)
		{
			m_character.Physics.HasJumpedThisFrame = true;

			m_character.Animator.SetBool("jump", true);

			var p0 = m_transform.position;
			var p2 = finishPosition;
			var p1 = p0 + (p2 - p0) / 2f + new Vector3(0f, 7f, 0f);
			
			yield return DOTween.To(point =>
			{
				Vector3 nextPoint = Helpers.GetQBezierPoint(p0, p1, p2, point);
				if (m_transform != null)
				{
					m_transform.position = nextPoint;
				}
			}, .0f, 1f, .7f).SetUpdate(UpdateType.Fixed).SetEase(Ease.Linear).WaitForCompletion();
		}

		m_transform.position = finishPosition;

		// Uses the same keys RaceEvent_PlayerReachedPlatform reads, so each character's handler
		// can match the event by its view.
		var playerFinishData = new Hashtable()
		{
			{"view", m_character.Network.View},
			{"isBot", m_character.IsBot},
			{"place", finishIndex},
			{"finishPosition", finishPosition}
		};


		RaceEvent.Emit("PLAYER_REACHED_PLATFORM", null, playerFinishData, 0, -1, 0, m_character);
		
		if (m_character.IsPlayer)
		{
			var character = m_character;
			var index = finishIndex;
			RaceEvent.Emit("LOCAL_PLAYER_REACHED_PLATFORM", character, null, index, -1, 0, null);
		}
	}

	public void CreateClone()
	{
		var clone = Instantiate<GameObject>(m_character.CharacterView);
		clone.AddComponent<CharacterClone>();

		m_character.NameTag.gameObject.SetActive(false);
		clone.SetActive(false);

		clone.transform.parent = RaceWorld.UserContainer;

		m_clone = clone;
	}

	/// <summary>
	/// Maps 1-based places to faces; places above 4 fall back to IDLE, like third place.
	/// </summary>
	private FaceExpressionType FinishPlaceToFace(int place)
	{
		switch (place)
		{
			case 1:
				return FaceExpressionType.HAPPY;
			case 2:
				return FaceExpressionType.CONFIDENT;
			case 3:
				return FaceExpressionType.IDLE;
			case 4:
				return FaceExpressionType.EVIL;
			default:
				return FaceExpressionType.IDLE;
		}
	}


	private void Disconnected()
	{
		// Reached from both RACE_IS_ENDING and OnDestroy, so it may run twice for one character.
		m_clone = null;

		Timer.StopOwnedBy(this);
		this.UnsubscribeAll();
	}

	private void OnDestroy()
	{
		Disconnected();
	}

}
