/*
 * Holds the race's shared static state: start and end spot parents, the finish line, obstacle and
 * player lists, character lookups and level-object network IDs. Init subscribes to the
 * player-initialized and player-destroyed events, which feed AddPlayer and RemovePlayer. Init also
 * builds the ground and obstacle raycast mask that FindGroundFromPosition and CheckForEdges depend
 * on, so it must run first. GenerateLevel builds a level, locates its spot parents, then fills
 * Obstacles and networkObjects. EndRace destroys the level and calls Reset to clear the lists,
 * maps and counters. ActionTriggerEvent wraps GameEvent emission with a string payload.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DashLegends;
using EltaDex;
using EltaDex.Utils;
using EltaDex.FX;
using EltaDex.Pool;

public class RaceWorld
{
	public static Transform PlayerStartPositions; //Transform contains all safe spots for players to start at
	public static Transform PlayerEndPositions; //Transform contains all safe spots for players to end at
	public static Transform FinishLine; //reference to finish line obj

	public static LevelTheme Theme = LevelTheme.JUNGLE;
    public static int LevelSeed = -1;
    public static int OverwriteMinLevel = 0;
    public static LevelTheme overwriteTheme = LevelTheme.JUNGLE;
    public static bool ForceSinglePlayer = false;

	public static List<RaceSegment> RaceSegmentsMap = new List<RaceSegment>();
	public static List<ObstacleTrigger> Obstacles = new List<ObstacleTrigger>();
	/// <summary>
	/// Its count is the next finishing place index handed out by GetFirstFreePlaceIndex.
	/// </summary>
	public static List<PhotonView> FinishedPlayers = new List<PhotonView>();
	public static List<PhotonView> Players = new List<PhotonView>();

	/// <summary>
	/// Both maps are filled by AddPlayer. Characters is keyed by PhotonView viewID.
	/// </summary>
	public static Dictionary<GameObject, Character> GameObjectToCharacter = new Dictionary<GameObject, Character>();
	public static Dictionary<int, Character> Characters = new Dictionary<int, Character>();

	public static PhotonView LocalPlayer = null;

	/// <summary>
	/// Reused hit buffers: m_groundHit serves the downward cast and m_edgeHit the sideways casts.
	/// Each call overwrites them.
	/// </summary>
	private static RaycastHit m_groundHit = new RaycastHit();
	private static RaycastHit m_edgeHit = new RaycastHit();
	/// <summary>
	/// Set in Init to the ground and obstacle layers. Until then it is zero, so raycasts using it
	/// hit nothing.
	/// </summary>
	private static LayerMask findGroundMask;

	private static Vector3 m_leftVector = Vector3.left;
	private static Vector3 m_rightVector = Vector3.right;

	private static GameObject m_weaponsContainer = null;
	private static GameObject m_usersContainer = null;

	/// <summary>
	/// Looks up the local player's Character by viewID. It returns null when there is no local
	/// player or no characters are registered. The setter ignores assignments.
	/// </summary>
	public static Character LocalCharacter
	{
		get
		{
			if (LocalPlayer == null) return null;
			if(Characters == null || Characters.Count == 0) return null;
			return Characters[LocalPlayer.viewID];
		}
		set
		{
			
		}
	}

	/// <summary>
	/// Lazily creates a root GameObject named Weapons. This happens again if the old one was
	/// destroyed, since Unity's == null is true for destroyed objects.
	/// </summary>
	public static Transform WeaponsContainer
	{
		get
		{
			if (m_weaponsContainer == null)
			{
				m_weaponsContainer = new GameObject();
				m_weaponsContainer.name = "Weapons";
			}

			return m_weaponsContainer.transform;
		}
		set
		{ 
			
		}
	}

	/// <summary>
	/// Same lazy pattern as WeaponsContainer. The PLAYER_INITIALIZED handler parents player objects
	/// here.
	/// </summary>
	public static Transform UserContainer
	{
		get
		{
			if (m_usersContainer == null)
			{
				m_usersContainer = new GameObject();
				m_usersContainer.name = "Users";
			}

			return m_usersContainer.transform;
		}
		set
		{ 
			
		}
	}

	/// <summary>
	/// Maps level object IDs to their RaceNetworkObject. AssignNetworkIDs fills it and Reset clears
	/// it.
	/// </summary>
	public static Dictionary<int, RaceNetworkObject> networkObjects = new Dictionary<int, RaceNetworkObject>();
	public static int lastNetworkID = 0;

	public static bool IsInitialized = false;

	public static void Init()
	{
		// Reset does not clear IsInitialized, so the handlers below persist across races.
		if (IsInitialized == true) return;

		// Drops earlier subscriptions under the RaceWorld key before adding the two below.
		GameEvent.UnsubscribeAll("RaceWorld");

		GameEvent.On<NetworkEvent>("RaceWorld", "PLAYER_INITIALIZED", delegate(NetworkEvent e)
		{
			// Registers the sender as a player, then moves its object under the Users container.
			AddPlayer((PhotonView)e.sender, e.IsBot);
			((PhotonView)e.sender).transform.parent = RaceWorld.UserContainer;
		});

		GameEvent.On<NetworkEvent>("RaceWorld", "PLAYER_GO_DESTROYED", delegate(NetworkEvent e)
		{
			RemovePlayer((PhotonView)e.sender);
		});

		findGroundMask = LayerMask.GetMask(new string[2] { Globals.LAYER_NAME_GROUND, Globals.LAYER_NAME_OBSTACLE });

		IsInitialized = true;

	}

    /// <summary>
    /// Linear scan in which the first segment whose IsInside accepts x wins, so overlaps resolve by
    /// list order. It returns "Unknown" when nothing matches or the map is empty.
    /// </summary>
    public static string GetSegmentNameFromMap(float x)
    {
        for (int i = 0; i < RaceSegmentsMap.Count; i++)
        {
			RaceSegment raceSegment = RaceSegmentsMap[i];
            if (raceSegment.IsInside(x))
            {
                return raceSegment.segmentName;
            }
        }

        return "Unknown";
    }
	
	/// <summary>
	/// Uses the first start spot, or Vector3.zero when the parent has no children.
	/// </summary>
	public static Vector3 GetLevelStartPoint()
	{			
		if(PlayerStartPositions.childCount > 0)
		{
			return PlayerStartPositions.GetChild(0).position;
		}
		return Vector3.zero;
	}
	
	public static Vector3 GetLevelEndPoint()
	{			
		if(PlayerEndPositions.childCount > 0)
		{
			// Returns the spot at index MAX_PLAYERS-1 whenever any end spot exists.
			return PlayerEndPositions.GetChild(Globals.MAX_PLAYERS-1).position;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// An out-of-range index or a missing parent yields Vector3.zero rather than throwing.
	/// </summary>
	public static Vector3 GetStartSpotPosition(int index)
	{			
		if(PlayerStartPositions != null && index >= 0 && index < PlayerStartPositions.childCount)
		{
			return PlayerStartPositions.GetChild(index).position;
		}
		return Vector3.zero;
	}
	
	public static Vector3 GetFinalSpotPosition(int position)
	{		
		if(PlayerEndPositions != null && position >= 0 && position < PlayerEndPositions.childCount)
		{
			return PlayerEndPositions.GetChild(position).position;
		}
		
		Debug.Log("Error finding Final Position for : " + position);

		return Vector3.zero;
	}
	
	public static void LoadAllObstacles(GameObject level)
	{
		// includeInactive is true, so obstacles on disabled children are collected too.
		// GetNearObstacle skips the inactive ones at query time.
		ObstacleTrigger[] obstacles = level.GetComponentsInChildren<ObstacleTrigger>(true);
		
		Obstacles.Clear();
		
		for(int i = 0; i < obstacles.Length; i++)
		{
			Obstacles.Add(obstacles[i]);
		}
	}

	/// <summary>
	/// Compares only the x of each active obstacle's RespawnPosition. behindPlayer keeps x &lt;=
	/// toPosition.x; otherwise x must be strictly greater. A positive minDistance drops nearer
	/// ones. For example, with toPosition.x 10, obstacles at 4 and 8 and minDistance 3, the one at
	/// 8 is too close, so 4 is returned. The result is null if none qualify.
	/// </summary>
	public static ObstacleTrigger GetNearObstacle(Vector3 toPosition, bool behindPlayer = true, float minDistance = -1f)
	{
		ObstacleTrigger nearObstacle = null;
		float nearDistance = float.MaxValue;

		for(int i = 0; i < Obstacles.Count; i++)
		{
			if(Obstacles[i].gameObject.activeInHierarchy == false)
			{
				continue;
			}

			Vector3 obstaclePosition = Obstacles[i].RespawnPosition;
			if(behindPlayer && obstaclePosition.x > toPosition.x)
			{
				continue;
			}

			if(!behindPlayer && obstaclePosition.x <= toPosition.x)
			{
				continue;
			}
			
			if(minDistance > 0 && Mathf.Abs(obstaclePosition.x - toPosition.x) < minDistance)
			{
				continue;
			}			

			float distance = Mathf.Abs(obstaclePosition.x - toPosition.x);
			if(distance < nearDistance)
			{
				nearDistance = distance;
				nearObstacle = Obstacles[i];
			}
		}

		return nearObstacle;
	}

	/// <summary>
	/// Casts down up to 999 units from z 0. A ground-tagged hit is nudged away from edges. With
	/// searchGroundOnly set, any other hit returns the fallback. A hit on an ObstacleTrigger
	/// recurses from its respawn point with searchGroundOnly set, so recursion goes at most one
	/// level deep. Other hits return fromPosition with z zeroed.
	/// </summary>
	public static Vector3 FindGroundFromPosition(Vector3 fromPosition, Vector3 fallbackPosition, bool searchGroundOnly = false)
	{
		fromPosition.z = 0;		
		if (Physics.Raycast(fromPosition, Vector3.down, out m_groundHit, 999.0f, findGroundMask)) 
		{
			if(m_groundHit.collider.CompareTag(Globals.TAG_GROUND))
			{
				return CheckForEdges(m_groundHit.point);
			}
			else if(searchGroundOnly)
			{
				Debug.Log("FindGround::Did not find ground");
				return fallbackPosition;
			}
			else if(m_groundHit.collider.CompareTag(Globals.TAG_TRIGGER))
			{ 
				BaseTrigger obstacleTrigger = m_groundHit.collider.gameObject.GetComponent<BaseTrigger>();
				// This is an exact type check, so subclasses of ObstacleTrigger fall through to
				// returning fromPosition.
				if(obstacleTrigger != null && obstacleTrigger.GetType() == typeof(ObstacleTrigger))
				{
					ObstacleTrigger trigger = (ObstacleTrigger)obstacleTrigger;
					return FindGroundFromPosition(trigger.RespawnPosition, fallbackPosition, true);
				}
			}
		}
		else
		{
			// On a miss, the result is the respawn point of the nearest active obstacle behind
			// fromPosition, or fallbackPosition if there is none.
			ObstacleTrigger obstacleLeft = GetNearObstacle(fromPosition, true);
			ObstacleTrigger obstacleNear = GetNearObstacle(fromPosition, true);

			if(obstacleLeft == null && obstacleNear == null)
			{
				Debug.Log("FindGround::Did not find obstacle trigger");
				return fallbackPosition;
			}

			Debug.Log("FindGround::Returning obstacle trigger respawn point");
			return obstacleLeft != null ? obstacleLeft.RespawnPosition : obstacleNear.RespawnPosition;
		}

		return fromPosition;
	}

	/// <summary>
	/// Rays start at groundPosition (the Bounds centre) and reach twice the character radius r,
	/// right first, then left. A ground hit on the right sets x to hitX - 2r, and one on the left
	/// sets x to hitX + 2r, keeping the original y and z. For example, with r 0.5 and a right hit
	/// at x 10.4, the result x is 9.4.
	/// </summary>
	public static Vector3 CheckForEdges(Vector3 groundPosition)
	{
		Bounds characterBounds = new Bounds(groundPosition, Globals.CHARACTER_BOUNDS_SIZE);
		float maxDistance = Globals.CHARACTER_RADIUS * 2;

		if (Physics.Raycast(characterBounds.center, m_rightVector, out m_edgeHit, maxDistance, findGroundMask))
		{
			if (m_edgeHit.collider.CompareTag(Globals.TAG_GROUND))
			{
				Vector3 pos = m_edgeHit.point;
				pos.x -= Globals.CHARACTER_RADIUS*2;
				pos.y = groundPosition.y;
				pos.z = groundPosition.z;
				return pos;
			}
		}

		if (Physics.Raycast(characterBounds.center, m_leftVector, out m_edgeHit, maxDistance, findGroundMask))
		{
			if (m_edgeHit.collider.CompareTag(Globals.TAG_GROUND))
			{
				Vector3 pos = m_edgeHit.point;
				pos.x += Globals.CHARACTER_RADIUS*2;
				pos.y = groundPosition.y;
				pos.z = groundPosition.z;
				return pos;
			}
		}

		return groundPosition;
	}

    public static GameObject GenerateLevel()
    {
        // The length is the developer override when enabled, otherwise Globals.LEVEL_LENGTH. The
        // minimum level comes from the current players.
        LevelGenerator.GenerateLevel(LevelSeed, MinPlayerLevel(), Developer.OverwriteLevelLength() ? Developer.LevelLength() : Globals.LEVEL_LENGTH, RaceWorld.Theme);

		GameObject level = LevelGenerator.currentLevel;

		PlayerStartPositions = level.transform.Find ("StartSegment/StartPositions");
		PlayerEndPositions = level.transform.Find ("EndSegment/FinalPositions");
		// If either spot parent is missing, this returns null before obstacles and network IDs are
		// loaded, so callers must handle null.
		if (PlayerStartPositions == null || PlayerEndPositions == null) 
		{
			Debug.LogError("Could not find Start/End Segment..");
			return null;
		}

        LevelCamera.Get().CameraEndPosition = PlayerEndPositions.GetChild(0).position;

		FinishLine = level.transform.Find ("EndSegment/Decorations/Finish Line");
        // Adds snow only when Theme is SNOW.
        Weather.Create();

        // A missing finish line is only logged, and FinishLine stays null.
        if (FinishLine == null) 
		{
			Debug.Log("Could not find Finish Line");
		}

		LoadAllObstacles(LevelGenerator.currentLevel);
        AssignNetworkIDs(LevelGenerator.currentLevel);

		return level;
    }

	public static void EndRace()
	{
		Debug.Log("Clearing Race World");
		
		DOTween.CompleteAll();

		// Emitted before the level is destroyed and state is reset, so handlers still see the live
		// level and player lists.
		RaceEvent.Emit("RACE_IS_ENDING");

		LevelGenerator.DestroyCurrentLevel();
        Reset();

		Themes.Dispose();

		SkillNetwork.UnregisterAllPhotonViews();
		ParticleFX.CompleteAll();
	}

	public static void Reset()
	{
		// Leaves IsInitialized, PlayerStartPositions and PlayerEndPositions unchanged.
		lastNetworkID = 0;
        networkObjects.Clear();

        Obstacles.Clear();
		FinishLine = null;
		
		//Players
		FinishedPlayers.Clear();
		Characters.Clear();
		Players.Clear();
		GameObjectToCharacter.Clear();
		LocalPlayer = null;
		RaceSegmentsMap.Clear();
	}

	/// <summary>
	/// Only a locally owned non-bot view becomes LocalPlayer. Adding the same view twice appends it
	/// to Players again, while the two maps just overwrite. raceOrder starts at -1.
	/// </summary>
	public static void AddPlayer(PhotonView view, bool isBot)
	{
		if(view.isMine && isBot == false)
		{
			LocalPlayer = view;
		}

		Players.Add(view);
		Character characterController = view.GetComponent<Character>();
		
		GameObjectToCharacter[view.gameObject] = characterController;
		Characters[view.viewID] = characterController;
		Characters[view.viewID].raceOrder = -1;
	}

	/// <summary>
	/// Updates Players and GameObjectToCharacter only; the Characters entry for the viewID stays.
	/// </summary>
	public static void RemovePlayer(PhotonView view)
	{
		GameObjectToCharacter.Remove(view.gameObject);
		Players.Remove(view);
	}

	/// <summary>
	/// The place is 1 plus the number of other players strictly ahead on x. Ties do not push a
	/// player back, so two players level at the front both get 1.
	/// </summary>
	public static int GetCurrentRaceStanding(PhotonView me)
	{
		int position = 1;

		float myPosition = me.transform.position.x;
		for(int i=0; i<Players.Count; i++)
		{
			if(Players[i].viewID == me.viewID)
			{
				continue;
			}

			if(Players[i].transform.position.x > myPosition)
			{
				position ++;
			}
		}

		return position;
	}

	/// <summary>
	/// Equals how many players have finished, so the first finisher gets 0.
	/// </summary>
	public static int GetFirstFreePlaceIndex()
	{
		return FinishedPlayers.Count;
	}

	/// <summary>
	/// Finds the closest running player. Excludes ghost characters and finnished characters
	/// </summary>
	/// <returns>The closest running.</returns>
	/// <param name="startX">The X axis.</param>
	/// <param name="minDistance">Minimum distance.</param>
	/// <param name="direction">Direction. Negative = behind, positive = forward, 0 = both directions</param>
	public static PhotonView FindClosestRunning(float startX, float minDistance = 0, int direction = 0)
	{
		PhotonView targetPhotonView = null;
		float closestDistance = float.MaxValue;
		float distance = 0;
		bool isTargetInRange = false;

		// With minDistance 0, a player standing exactly at startX (the caller included) qualifies
		// at distance 0.
		for(int i=0; i<Players.Count; i++)
		{
			Character characterController = Players[i].CharacterController();
			if (characterController.IsLocked || SkillSystem.HasModifier(characterController.gameObject, SkillConstants.MODIFIER_GHOST)) 
			{
				continue;
			}
			
			float x = Players[i].transform.position.x;

			//check if target position is valid
			if (direction < 0) //behind
			{
				isTargetInRange = x <= (startX - minDistance);
			}
			else if (direction > 0) //forward
			{
				isTargetInRange = x >= (startX + minDistance);
			}
			else if (direction == 0) //both directions
			{
				// In both directions, players within minDistance of startX are excluded. For
				// example, with startX 10 and minDistance 2, a player at x 9 is skipped and one at
				// x 13 qualifies at distance 3.
				isTargetInRange = (x >= (startX + minDistance)) || (x <= (startX - minDistance));
			}

			if (isTargetInRange == false) 
			{
				continue;
			}

			distance = Mathf.Abs(x - startX);

			if(distance < closestDistance)
			{
				closestDistance = distance;
				targetPhotonView = Players[i];
			}
		}
		
		return targetPhotonView;
	}

	/// <summary>
	/// Null input or an unregistered object returns null rather than throwing.
	/// </summary>
	public static Character GetCharacterByGO(GameObject g)
	{
		if(g == null) return null;
		if(!GameObjectToCharacter.ContainsKey(g)) return null;
		
		return GameObjectToCharacter[g];
	}

	public static PhotonView GetPhotonViewByGameObject(GameObject o)
	{
		for (int i = 0; i < Players.Count; i++)
		{
			if (Players[i].gameObject == o)
			{
				return Players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matches the owner's ID and skips views without an owner; the first match wins.
	/// </summary>
	public static PhotonView GetPlayerByPlayerID(int ID)
	{
		for (int i = 0; i < Players.Count; i++)
		{
			if(Players[i].owner == null) continue;

			if (Players[i].owner.ID == ID)
			{
				return Players[i];
			}
		}

		return null;
	}

	public static PhotonView GetPlayerByViewID(int id) {
		for (int i = 0; i < Players.Count; i++) {
			if (Players[i].viewID == id) {
				return Players[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Compares owner names with ordinal string equality and skips null views or owners.
	/// </summary>
	public static bool IsUsernamePlayerExists (string username) {
		for (int i = 0; i < Players.Count; i++) {

			if (Players[i] == null || Players[i].owner == null) {
				continue;
			}

			if (Players[i].owner.name == username) {
				return true;
			}
		}
		return false;
	}

	public static int NumPlayers 
	{
		get 
		{
			return Players.Count;
		}
		set {}
	}

    /// <summary>
    /// With no players it returns OverwriteMinLevel. Otherwise it returns the lowest non-bot level,
    /// or int.MaxValue if every player is a bot.
    /// </summary>
    public static int MinPlayerLevel()
    {
        if (Players.Count == 0)
        {
            return OverwriteMinLevel;
        }

        int minLevel = int.MaxValue;
        for (int i = 0; i < Players.Count; i++)
        {
            Character character = Players[i].CharacterController();
            if (character.IsBot) 
            {
                continue;
            }

            if (character.level < minLevel)
            {
                minLevel = character.level;
            }
        }
        return minLevel;
    }

    /// <summary>
    /// IDs run from 0 to n-1 in GetComponentsInChildren order, which covers active objects only.
    /// networkObjects entries are overwritten by ID here, not cleared; Reset clears them.
    /// </summary>
    public static void AssignNetworkIDs(GameObject level)
    {
        RaceNetworkObject[] rnos = level.GetComponentsInChildren<RaceNetworkObject>();

        lastNetworkID = 0;
        for (int i = 0; i < rnos.Length; i++)
        {
            rnos[i].LevelObjectID = lastNetworkID++;
            networkObjects[rnos[i].LevelObjectID] = rnos[i];
        }
    }
}

public class ActionTriggerEvent : GameEvent
{
	public string data;

	/// <summary>
	/// A null sender is replaced by the ActionTriggerEvent type object.
	/// </summary>
	public static void Emit(string type, object sender = null, string data = "")
	{		
		GameEvent.Emit<ActionTriggerEvent>(new ActionTriggerEvent { type = type, sender = (sender != null) ? sender : typeof(ActionTriggerEvent), data = data });
	}
}
