/*
 * Turns the single level segment in the scene into an offline test race. Init sets up game
 * systems, then LoadSegments chains three kinds of segment end to start: a themed start segment,
 * copies of the tested segment, and a themed end segment. Keyboard input pauses the race, moves
 * and zooms the camera, and spawns players or bots through Photon. The PLAYER_INITIALIZED handler
 * places each spawned character at the start position, points the camera at it and casts starting
 * skills. LoadSegments fills m_playerStartPosition, which OnPlayerAdded and ResetPlayer later
 * read.
 */
using DG.Tweening;
using DashLegends;
using System.Collections.Generic;
using System.Linq;
using EltaDex.Utils;
using UnityEngine;

public class PlayTestSegment : MonoBehaviour, IGameEvent
{
    public GameBalanceData    gameBalance;
    public LevelTheme         testTheme;
    public int                MinPlayerLevel;
    /// <summary>
    /// Set by OnPlayerAdded to whichever character raised the event. ResetPlayer and SetPausedState
    /// skip the character while this is null.
    /// </summary>
    private Character         currentTestPlayer;
    public bool               isPaused    = true;
    public LevelAssets        assets;
    public LevelSegmentList   segmentList;
    public LevelParallax      parallax;
    public Backgrounds        levelBackgrounds;
    public bool               playBaked;
    public bool               RandomBotID;
    public List<string>       startSkills;

    /// <summary>
    /// Position of the first child of the start segment's StartPositions. It stays zero until
    /// LoadSegments finds one.
    /// </summary>
    Vector3                   m_playerStartPosition = Vector3.zero;
    /// <summary>
    /// Root that every chained segment is parented to. It is created once and emptied by
    /// ClearSegments on each reload.
    /// </summary>
    GameObject                level;
    LevelSegment              currentLevelSegment;

    public bool               shuffleSegments = false;
    /// <summary>
    /// Number of copies of the tested segment placed between the start and end segments.
    /// </summary>
    public int                numSegments     = 10;
    [Range(.5f,   2)]  public float      botKillDeath = 1.2f;
    [Range(1,     7)]  public int        botLeague    = 1;
    /// <summary>
    /// If empty, the segment already in the scene is used; otherwise the name is loaded from
    /// PATH_LEVEL_SEGMENTS in Resources. LoadSegments overwrites it with the name it actually used.
    /// </summary>
    public string             testWithSegmentName = string.Empty;
    public string             CharacterID = "dutch";
    public string             Pet = "wolf";
    public string             BotID = "imhotep";

    void Awake()
    {
        // Runs in Awake so the balance data exists before Start and Init run.
        GameBalance.Init(gameBalance);
    }

	// Use this for initialization
    void Start()
    {
      DOTween.Init();
      RaceWorld.OverwriteMinLevel = MinPlayerLevel;

      Screen.fullScreen = false;
      Screen.SetResolution(1280, 720, false);

      // Init runs right away below and, through this timer, a second time one second later.
      EltaDex.Utils.Timer.Wait(1f)
        .OnComplete(Init)
        .Start();

      Init();
    }

    void Init()
    {
      GameAssets.Init();
      Object[] segments = FindObjectsOfType(typeof(LevelSegment));
      // Init needs exactly one active LevelSegment; with zero or several it logs and stops before
      // any system is set up.
      if (segments.Length > 1)
      {
        Debug.LogError("There are more than one segments in the Scene, remove one of them!");
        return;
      }
      else if (segments.Length == 0)
      {
        Debug.LogError("There are no segments in the Scene, Add one!");
        return;
      }
      LevelSegmentList.Init(segmentList);
      DashLegends.Themes.Init(assets, levelBackgrounds);
      RaceWorld.Init();
      RaceWorld.OverwriteMinLevel = MinPlayerLevel;

      EltaDex.Audio.Init();

      ParticlesMap.Init();
      EltaDex.Pool.AssetPool.Init();
      GameNotificationMap.Init();
      DashLegends.SkillSystem.Init();

      // Offline mode lets PhotonNetwork.Instantiate and PhotonNetwork.time work without a server
      // connection.
      PhotonNetwork.offlineMode = true;

      // The handler is subscribed before anything is spawned, so every later PLAYER_INITIALIZED
      // event reaches OnPlayerAdded.
      this.On<NetworkEvent>("PLAYER_INITIALIZED", OnPlayerAdded);

      LevelCamera.Get().Init();

      // The shuffle path loads one copy of whatever name GetRandomSegmentName returns.
      if (!shuffleSegments)
      {
        this.LoadSegments(testWithSegmentName, numSegments);
        this.isPaused = true;
      }
      else
      {
        this.Reshuffle();
      }

      parallax.Init(Themes.GetBackground(this.testTheme));

      // Schedules object sync four seconds after the current Photon time.
      double startTimer = PhotonNetwork.time + 4f;
      RaceEvent.Emit("RACE_SYNC_OBJECTS_WITH_TIME", networkTime: startTimer);
    }

    /// <summary>
    /// Always returns an empty name, which LoadSegments treats as "use the segment in the scene".
    /// </summary>
    public string GetRandomSegmentName()
    {
      return string.Empty;
    }

    /// <summary>
    /// The copy keeps the source name and starts inactive, so it can be positioned before it shows.
    /// </summary>
    GameObject CloneSegment(GameObject o)
    {
      GameObject instance = Instantiate(o, Vector3.zero, Quaternion.identity) as GameObject;
      instance.name = o.name;
      instance.SetActive(false);
      return instance;
    }

    /// <summary>
    /// Returns null when the path does not load as a GameObject.
    /// </summary>
    GameObject InstantiateSegment(string prefabPath)
    {
      GameObject prefab = Resources.Load<GameObject>(prefabPath);
      if (prefab == null)
        return null;
      GameObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
      instance.name = prefab.name;
      instance.SetActive(false);
      return instance;
    }

    public void LoadSegments(string segmentName, int count)
    {
      // A second load reuses the root and destroys its children. Unity defers Destroy until the
      // end of the frame.
      if (this.level != null)
        ClearSegments();
      else
      {
        this.level = new GameObject();
        this.level.name = "Level";
      }
      // With no name given, FindObjectOfType picks an active LevelSegment from the scene.
      if (segmentName.Length == 0)
      {
        currentLevelSegment = FindObjectOfType<LevelSegment>();
        if (currentLevelSegment == null)
        {
          Debug.Log("Could not find any Segments in the Scene!");
          return;
        }
        segmentName = currentLevelSegment.name;
      }
      else
      {
        string fullPath = Globals.PATH_LEVEL_SEGMENTS + "/" + segmentName;
        GameObject prefab = Resources.Load<GameObject>(fullPath);
        if (prefab == null)
        {
          Debug.Log("Could not find prefab: " + fullPath);
          return;
        }
        // Removes the previously loaded copy before the new prefab replaces it.
        if (currentLevelSegment != null)
        {
          UnityEngine.Object.Destroy(currentLevelSegment.gameObject);
          currentLevelSegment = null;
        }
        GameObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        currentLevelSegment = instance.GetComponent<LevelSegment>();
        // The name drops the instance suffix, so storing it below lets the same name load again.
        currentLevelSegment.name = segmentName;
      }
      testWithSegmentName = segmentName;

      // The segment must have a "Ground" child. Only its direct children are tagged, not deeper
      // descendants.
      Transform ground = currentLevelSegment.transform.Find("Ground");
      foreach (Transform child in ground)
      {
        child.tag = "LevelGround";
      }

      LevelSegementsData startSegementData = LevelGenerator.GetSpecialSegment(this.testTheme, SpecialSegmentType.START);
      GameObject startSegment = InstantiateSegment(startSegementData.prefabPath);
      Transform startPositionObj = startSegment.transform.Find("StartPositions");
      if (startPositionObj.childCount > 0)
        this.m_playerStartPosition = startPositionObj.GetChild(0).position;
      else
        Debug.LogError("Can not find Start Positions in the Start Segment");

      LevelSegementsData endSegmentData = LevelGenerator.GetSpecialSegment(this.testTheme, SpecialSegmentType.END);
      GameObject endSegment = InstantiateSegment(endSegmentData.prefabPath);
      RaceWorld.PlayerEndPositions = endSegment.transform.Find("FinalPositions");

      List<GameObject> segments = new List<GameObject> ();
      segments.Add(startSegment);
      for (int i=0; i<count; i++)
      {
        GameObject cloned = CloneSegment(currentLevelSegment.gameObject);
        segments.Add(cloned);
      }
      // The source segment is hidden and never parented to level, so ClearSegments does not
      // destroy it.
      currentLevelSegment.gameObject.SetActive(false);
      segments.Add(endSegment);

      // Each segment after the first is moved so its StartSegment marker lands on the previous
      // EndSegment. Example, with unit scale: previous end at (50,0,0) and StartSegment local
      // (-5,2,0) give position (55,-2,0), which puts the marker at (50,0,0).
      for (int i=0; i<segments.Count; i++)
      {
        LevelSegment c = segments[i].GetComponent<LevelSegment>();
        if (i > 0)
        {
          LevelSegment p = segments[i-1].GetComponent<LevelSegment>();
          Vector3 originalPos = -c.StartSegment.transform.localPosition;
          Vector3 preservePos = c.StartSegment.transform.localPosition;
          c.transform.position = p.EndSegment.transform.position + originalPos;
          c.StartSegment.transform.localPosition = preservePos;
        }
        c.ApplyTheme(this.testTheme);

        // The segment is activated only after it is placed. Setting parent keeps its world
        // position.
        c.gameObject.SetActive(true);
        c.transform.parent = this.level.transform;
      }

      RaceWorld.FinishLine = endSegment.transform.Find("Decorations/Finish Line");
      LevelCamera.Get().CameraEndPosition = RaceWorld.PlayerEndPositions.GetChild(0).position;

      // Obstacles and network IDs are gathered from the level only after every segment has been
      // parented under it.
      RaceWorld.LoadAllObstacles(this.level);
      RaceWorld.AssignNetworkIDs(this.level);

      LevelDesignEvent.Emit("LEVEL_LOADED", theme: LevelTheme.JUNGLE);
    }

    public void ClearSegments()
    {
      if (this.level == null)
        return;

      // Destroys each child but keeps the root itself.
      foreach(Transform o in this.level.transform)
      {
        Destroy(o.gameObject);
      }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            this.isPaused = !this.isPaused;
            SetPausedState(this.isPaused);
        }

        // Pan step per frame: 1 unit, or 10 while LeftShift is held.
        float speed = 1;
        if (Input.GetKey(KeyCode.LeftShift))
          speed *= 10;

        // Camera pan and zoom respond only while paused.
        if (this.isPaused)
        {
          if (Input.GetKey(KeyCode.UpArrow))
              LevelCamera.Get().PanCamera(new Vector3(0f, speed, 0f));
          if (Input.GetKey(KeyCode.DownArrow))
              LevelCamera.Get().PanCamera(new Vector3(0f, -speed, 0f));
          if (Input.GetKey(KeyCode.LeftArrow))
              LevelCamera.Get().PanCamera(new Vector3(-speed, 0f, 0f));
          if (Input.GetKey(KeyCode.RightArrow))
              LevelCamera.Get().PanCamera(new Vector3(speed, 0f, 0f));
          if (Input.GetKeyDown("="))
            LevelCamera.Get().Zoom(.5f);
          if (Input.GetKeyDown(KeyCode.Minus))
            LevelCamera.Get().Zoom(2f);
        }

        // These spawn and reset keys work whether or not the race is paused.
        if (Input.GetKeyDown(KeyCode.A))
            TestAsPlayer();
        if (Input.GetKeyDown(KeyCode.D))
            AddBot();
        if (Input.GetKeyDown(KeyCode.S))
            TestAsPlayer(true);
        if (Input.GetKeyDown(KeyCode.R))
            ResetPlayer();
    }

    void Reshuffle()
    {
      string newSegmentName = GetRandomSegmentName();
      this.LoadSegments(newSegmentName, 1);

      double startTimer = PhotonNetwork.time + 4f;
      RaceEvent.Emit("RACE_SYNC_OBJECTS_WITH_TIME", networkTime: startTimer);

      // Frees assets that are no longer referenced, such as removed segment copies.
      Resources.UnloadUnusedAssets();
    }

    void TestAsPlayer(bool isBot = false)
    {
      // The stats are fixed filler values. Integer Random.Range excludes 100, so each placement
      // count falls in 30..99.
      object[] data = new NetworkPlayerData () {
        username     = CharacterBot.GetRandomName(),
        inventory    = this.CharacterID,
        level        = MinPlayerLevel,
        league_id    = 1,
        pet_id       = this.Pet,
        bot          = isBot,
        kills = 1,
        death_by_weapon = 1,
        games_played = 1,
        place_finished_1 = UnityEngine.Random.Range(30, 100),
        place_finished_2 = UnityEngine.Random.Range(30, 100),
        place_finished_3 = UnityEngine.Random.Range(30, 100),
        place_finished_4 = UnityEngine.Random.Range(30, 100),
      }.Serialize();
      // The spawned object becomes Character.LocalPlayer.
      Character.LocalPlayer = PhotonNetwork.Instantiate("Prefabs/Characters/Player", Vector3.zero, Quaternion.identity, 0, data);
    }

    void AddBot()
    {
      // botID picks the bot's inventory and also names its own skill, "skill_" + botID.
      string botID = this.RandomBotID ? Inventory.GetRandomInventory() : this.BotID;
      object[] data = new NetworkPlayerData () {
        username     = CharacterBot.GetRandomName(),
        inventory    = botID,
        level        = MinPlayerLevel,
        league_id    = 1,
        pet_id       = "polar_bear",
        bot          = true,
        kills = 1,
        death_by_weapon = 1,
        games_played = 1,
        place_finished_1 = UnityEngine.Random.Range(30, 100),
        place_finished_2 = UnityEngine.Random.Range(30, 100),
        place_finished_3 = UnityEngine.Random.Range(30, 100),
        place_finished_4 = UnityEngine.Random.Range(30, 100),
      }.Serialize();
      // Saved here and restored at the end, so spawning a bot leaves Character.LocalPlayer as it
      // was.
      GameObject current = Character.LocalPlayer;
      GameObject newPlayer = PhotonNetwork.Instantiate("Prefabs/Characters/Player", Vector3.zero, Quaternion.identity, 0, data);
      // OnPlayerAdded checks for the name "Bot" to skip the player's starting skills.
      newPlayer.name = "Bot";
      newPlayer.GetComponent<Character>().IsPlayer = false;

      SkillSystem.Cast("skill_" + botID, newPlayer);

      for (int i=0; i<this.startSkills.Count; i++)
        SkillSystem.Cast(this.startSkills[i], newPlayer);

      Character.LocalPlayer = current;
    }

    void ResetPlayer()
    {
      if (this.currentTestPlayer == null)
        return;
      this.currentTestPlayer.transform.position = this.m_playerStartPosition;
    }

    /// <summary>
    /// Keeps isPaused and the character's IsRaceRunning opposite to each other. With no player,
    /// only the flag changes.
    /// </summary>
    void SetPausedState(bool paused)
    {
      this.isPaused = paused;

      if (this.currentTestPlayer == null)
        return;

      this.currentTestPlayer.IsRaceRunning = !this.isPaused;
    }

    void OnPlayerAdded(NetworkEvent e)
    {
      // The event sender must be a PhotonView, or the cast throws.
      PhotonView player = (PhotonView)e.sender;
      this.currentTestPlayer = player.GetComponent<Character>();
      this.currentTestPlayer.Collision.SetPositionToGround(this.m_playerStartPosition);
      this.currentTestPlayer.IsRaceRunning = true;

      if (this.currentTestPlayer.IsBot)
        this.currentTestPlayer.GetComponent<CharacterBot>().StartRunning();

      RaceWorld.LocalPlayer = player;
      // Unpausing also turns off the camera pan and zoom keys.
      SetPausedState(false);

      LevelCamera.Get().SetToStart(Vector3.zero);
      LevelCamera.Get().SetTarget(player);
      LevelCamera.Get().cameraFollowSpeed = Globals.CAMERA_SIZE_SPEED_RACE;

      RaceWorld.AddPlayer(player, e.IsBot);

      // Only objects not named "Bot" get these skills. A TestAsPlayer(true) spawn keeps the prefab
      // name, so it gets them too, e.g. "skill_dutch" by default.
      if (player.gameObject.name != "Bot")
      {
        for (int i=0; i<this.startSkills.Count; i++)
          SkillSystem.Cast(this.startSkills[i], this.currentTestPlayer.gameObject);
        SkillSystem.Cast("skill_" + this.CharacterID, this.currentTestPlayer.gameObject);
      }

      RaceEvent.Emit("RACE_READY");
    }

    /// <summary>
    /// On teardown: ends the race, destroys the parallax, drops event subscriptions, then
    /// disconnects from the network.
    /// </summary>
    void OnDestroy()
    {
        RaceWorld.EndRace();
        this.parallax.Destroy();
        this.UnsubscribeAll();
        NetworkManager.Get().Disconnect();
    }

    void OnGUI()
    {
    }
}
