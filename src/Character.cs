/*
 * Central component of a racer. Awake collects the sibling character components and places an
 * instance of the animator prefab under the CharacterView child. It then decides whether this
 * object is the local player, subscribes to star and orb pickup events and, on the owning client,
 * casts the two collection skills. Status such as dead, stunned or mounted lives as SkillSystem
 * modifiers, which the boolean properties read or set. Stars fill a meter toward StarsToSummon,
 * Mount spends a full meter to summon the pet, and FixedUpdate and LateUpdate turn physics into
 * movement and animator parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using EltaDex;
using EltaDex.Utils;
using TMPro;
using DashLegends;

public class Character : MonoBehaviour, IGameEvent
{
    #region Constants
    #endregion

    #region Accessors
    /// <summary>
    /// GetCrossed in this version.
    /// </summary>
    public bool IsCrossedFinishLine
    {
        get
        {
            return m_IsCrossedFinishLine;
        }

        set
        {
            m_IsCrossedFinishLine = value;

            // Only a true value adds the not-targetable modifier; assigning false changes the
            // field alone.
            if (m_IsCrossedFinishLine)
            {
                SkillSystem.AddModifier(gameObject, SkillConstants.MODIFIER_NOT_TARGETABLE);
            }
        }
    }

    public bool IsStunned
    {
        get
        {
            return SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_STUNNED);
        }
    }

    public bool IsInvincible
    {
        get
        {
            return SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_INVINCIBLE);
        }
    }

    public bool IsMounted
    {
        get
        {
            return SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_MOUNTED);
        }
    }

    public bool IsDead
    {
        get
        {
            return SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_DEAD);
        }

        set
        {
            if (value)
            {
                SkillSystem.AddModifier(gameObject, SkillConstants.MODIFIER_DEAD);
            }
            else
            {
                SkillSystem.RemoveModifier(gameObject, SkillConstants.MODIFIER_DEAD);
            }
        }
    }

    /// <summary>
    /// The character cannot act while any of these hold, including before the race runs and after
    /// it has finished; Mount checks this.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return IsDead || IsStunned || IsFinished || !IsRaceRunning || IsCrossedFinishLine;
        }
    }

    public string InventoryID
    {
        get
        {
            return m_inventoryID;
        }
    }

    public bool SuperSlowDown
    {
        get
        {
            return SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_SUPER_SLOWED_DOWN);
        }
    }
    #endregion

    #region Unity Variables
    [SerializeField]
    [Header("Prefabs")]
    private GameObject m_characterAnimatorPrefab;

    [Header("Masks")]
    public LayerMask PlayerLayerMask;

    /// <summary>
    /// Static, so it holds the last local character to run Awake, shared across all instances.
    /// </summary>
    public static GameObject LocalPlayer;

    [Header("Visuals")]
    public TextMeshPro NameTag;
    public Transform Center;
    #endregion

    #region Public Non-Serialieble variables
    // Character states
    public float StarsToSummon = Globals.STARS_TO_SUMMON_PET;

    /// <summary>
    /// Stays -1 until something assigns a place.
    /// </summary>
    public int raceOrder = -1;
    public Vector3 LastGoodRespawnPosition = Vector3.zero;

    // Character References
    [System.NonSerialized]
    public GameObject CharacterView;
    [System.NonSerialized]
    public CharacterController Controller;
    [System.NonSerialized]
    public CharacterFX Effects;
    [System.NonSerialized]
    public CharacterPet Pet;
    [System.NonSerialized]
    public CharacterWeapon Weapon;
    [System.NonSerialized]
    public Animator Animator;
    [System.NonSerialized]
    public CharacterCollision Collision;
    [System.NonSerialized]
    public CharacterNetwork Network;
    [System.NonSerialized]
    public CharacterPhysics Physics;
    [System.NonSerialized]
    public CharacterBot Bot;

    [System.NonSerialized]
    public bool IsBot;
    [System.NonSerialized]
    public bool IsPlayer;
    [System.NonSerialized]
    public bool IsFinished;
    [System.NonSerialized]
    public bool IsRaceRunning;
    [System.NonSerialized]
    public bool IsReadyForRacing;
    [System.NonSerialized]
    public bool IsPaused;
    /// <summary>
    /// AddStars and TakeStars keep this between 0 and StarsToSummon, and Mount resets it to 0.
    /// </summary>
    public float StarsCollected;
    private bool m_IsCrossedFinishLine;

    public BEHAVIOUR_PET CurrentPetBehaviour;

    [System.NonSerialized]
    public string Username;

    [System.NonSerialized]
    public CameraTrigger LastCameraTrigger;

    private Inventory inventory;
    private string m_inventoryID;

    /// <summary>
    /// We can invoke timed actions on a per-player basis, such as powerups that wear off
    /// To do this, we need to do some sort of ID. To make things convenient, we use instanceID
    /// </summary>
    public string instanceID;

    // Used for player sorting
	public Transform m_transform;

    /// <summary>
    /// Used to sync values from all clients
    /// </summary>
    [System.NonSerialized]
    public int league;
    [System.NonSerialized]
    public int level;

    [System.NonSerialized]
    public UserGameEventAnalytics GameAnalytics;
    #endregion

    #region Hidden Variables
    /// <summary>
    /// Stays -1 until VirtualDepth is set; the setter also applies it to sprite sort order.
    /// </summary>
    private int m_virtualDepth = -1;
    [System.NonSerialized]
    public float SpeedMultiplier = 1;
    #endregion

    #region Unity Methods
    void Awake()
    {
        // The instance id string is the Timer key, so OnDisable and ResetToRunningState stop only
        // this character's timers.
        instanceID = GetInstanceID().ToString();

        // Init components
        Bot = GetComponent<CharacterBot>();
        Pet = GetComponent<CharacterPet>();
		Weapon = GetComponent<CharacterWeapon>();
		Effects = GetComponent<CharacterFX>();
		Collision = GetComponent<CharacterCollision>();
		Controller = GetComponent<CharacterController>();
		Network = GetComponent<CharacterNetwork>();
		Physics = GetComponent<CharacterPhysics>();
		m_transform = GetComponent<Transform>();

		// References
		CharacterView = transform.FindChild("CharacterView").gameObject;
        // A fresh prefab instance is parented under CharacterView at its local origin and Animator
        // is taken from its children, so all later animation code depends on this prefab
        // containing one.
        var animatorView = Instantiate(m_characterAnimatorPrefab);
        animatorView.transform.parent = CharacterView.transform;
        animatorView.transform.localPosition = Vector3.zero;
        Animator = animatorView.GetComponentInChildren<Animator>();

		// Apply network data such as username,etc
		Network.ApplyInstantiationData();

        // Check if is player
        if (PhotonNetwork.offlineMode)
        {
            // In offline mode every non-bot is treated as the local player; IsBot is assigned in
            // LoadNetworkData, so this reads whatever value it holds at this point.
            IsPlayer = !IsBot;
        }
        else
        {
            // Online, ownership of the network view decides, regardless of IsBot.
            IsPlayer = Network.View.owner == PhotonNetwork.player;
        }

        // Name gameobject LocalPlayer|RemotePlayer
        gameObject.name = IsPlayer ? "LocalPlayer" : "RemotePlayer";

        // Check if local player and do things thing
        if (IsPlayer)
		{
			// Attach control script
			gameObject.AddComponent<CharacterInput>();
		}

        // Set player and character state after adding the switching script
        if (IsPlayer)
        {
            LocalPlayer = gameObject;
        }

        // Hide nametag
        NameTag.gameObject.SetActive(false);

        // Events
        this.On<PlayerEvent>("TARGET_COLLECTABLE_STAR", (e) =>
        {
            // Each handler ignores events sent for other characters and any that arrive once this
            // character has finished.
            if (e.sender != gameObject) return;
            if (IsFinished) return;

            CollectStar(e.Multiplier);
        });

        this.On<PlayerEvent>("TARGET_COLLECTABLE_ORB", (e) =>
        {
            if (e.sender != gameObject) return;
            if (IsFinished) return;

            // While PickUpCooldownTime is above zero further orbs are ignored; a pickup sets it to
            // 1 before reloading the weapon.
            if (Weapon.PickUpCooldownTime > 0) return;

            Weapon.PickUpCooldownTime = 1f;
            // Apply
            Weapon.Reload(e.CurrentWeapon);
        });

        // Collects a star
        if (Network.photonView.isMine)
        {
            // Only the owning client casts the collection skills.
            SkillSystem.Cast("skill_collect_star", gameObject);

            SkillSystem.Cast("skill_collect_orb", gameObject);
        }
    }

    public void LoadCharacterProfile(string id)
    {
        m_inventoryID = id;

        // The same id drives inventory, face and sound loading from the child components.
        GetComponentInChildren<Inventory>().Load(id).DisableBoneMeshRenderers();
        GetComponentInChildren<FaceExpression>().SetFace(id);
        GetComponentInChildren<SoundSet>().Load(id);
    }

    public void LoadNetworkData(NetworkPlayerData playerData)
    {
        // The username goes to both the name tag and Username; level below is clamped to 0 through
        // Globals.MAX_LEVEL.
        var username = playerData.username;
        NameTag.text = username;
        Username = username;

        LoadCharacterProfile(playerData.inventory);

        // Player level
        level = Mathf.Clamp(playerData.level, 0, Globals.MAX_LEVEL);

        // League
        league = playerData.league_id;
        
        // Load pet
        Pet.petID = playerData.pet_id;

        IsBot = playerData.bot;

        #region Set Analytics
        GameAnalytics = (new UserGameEventAnalytics()).FromNetworkData(playerData);
        #endregion
    }

    public void CollectStar(float Multiplier = 1f)
    {
        List<BEHAVIOUR_MULTIPLIER> multiplierSkills = SkillSystem.GetBehaviours<BEHAVIOUR_MULTIPLIER>(gameObject);

        for (int i = 0; i < multiplierSkills.Count; i++) {
            if (multiplierSkills[i].Type != SkillConstants.MULTIPLIER_STARS) {
                continue;
            }

            // Star multipliers compound: a base of 1 with star multipliers of 2 and 1.5 yields 3
            // stars, and multipliers of other types are skipped.
            Multiplier *= multiplierSkills[i].Multiplier;
        }

        AddStars(Multiplier);
    }

    public void AddStars(float numStars)
    {
        // If we are about to overfill
        StarsCollected += numStars;

        // Overflow is discarded: with StarsToSummon at 10 and 9 held, adding 3 leaves 10, not 12.
        if (StarsCollected > StarsToSummon)
        {
            StarsCollected = StarsToSummon;
        }

        // Non-local characters still track stars but emit no bar update.
        if (!IsPlayer)
        {
            return;
        }

        // Notify everyone in because they might need to update the bar
        var filtered = Mathf.Clamp01(StarsCollected / StarsToSummon);
        // The bar gets the fill fraction, so 5 of 10 stars sends 0.5.
        PlayerEvent.Emit("STAR_BAR_UPDATED", gameObject, null, string.Empty, string.Empty, string.Empty, filtered, this);
    }

    /// <summary>
    /// Used when players get attacked
    /// </summary>
    /// <param name="numStars"></param>
    public void TakeStars(float numStars)
    {
        StarsCollected -= numStars;

        // Clamped at zero so an attack never leaves a negative count.
        if (StarsCollected < 0)
        {
            StarsCollected = 0;
        }

        if (!IsPlayer)
        {
            return;
        }

        // Notify everyone in because they might need to update the bar
        var filtered = Mathf.Clamp01(StarsCollected / StarsToSummon);
        PlayerEvent.Emit("STAR_BAR_UPDATED", gameObject, null, string.Empty, string.Empty, string.Empty, filtered, this);
    }

    public bool CanMount()
    {
        // True only with a full meter, which AddStars caps at exactly StarsToSummon.
        return StarsCollected >= StarsToSummon;
    }

    /// <summary>
    /// Called by the UI mount button or the twist gesture
    /// </summary>
    public void Mount()
    {
        // Check if its already mounted
        if (IsMounted || IsLocked || !Pet.photonView.isMine || !CanMount())
        {
            // Besides the lock and the meter, only the client owning the pet's network view may
            // mount; the freeze, ghost and poison aura modifiers below also block it.
            return;
        }

        if (SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_FREEZE))
        {
            return;
        }

		if (SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_GHOST))
		{
			return;
		}

		if (SkillSystem.HasModifier(gameObject, SkillConstants.MODIFIER_POISON_AURA))
		{
			return;
		}

		// Summon pet
		Pet.MountSkill();

        // Used for notifying achievements
        if (IsPlayer)
        {
            PlayerEvent.Emit("MOUNTED_PET");
        }

        // The meter is emptied after summoning, and the bar update is sent for any character,
        // unlike in AddStars and TakeStars.
        StarsCollected = 0;

        PlayerEvent.Emit("STAR_BAR_UPDATED", gameObject, null, string.Empty, string.Empty, string.Empty, 0f, this);
    }

    /// <summary>
    /// Runs after Awake, so each CharacterBehaviour gets OnAwake once this component's references
    /// exist; PLAYER_INITIALIZED is emitted before PLAYER_READY.
    /// </summary>
    private void Start()
    {
        CharacterBehaviour[] behaviours = GetComponents<CharacterBehaviour>();

        for (int i = 0; i < behaviours.Length; i++)
        {
            behaviours[i].OnAwake();
        }

        if(Network != null)
            NetworkEvent.Emit("PLAYER_INITIALIZED", Network.photonView, string.Empty, null, IsBot);

        if (Network != null)
            NetworkEvent.Emit("PLAYER_READY", Network.photonView, string.Empty, null, IsBot);
    }

    void OnDisable()
    {
        // Stops the timers registered under this character's instanceID and its particle effects.
        Timer.Stop(instanceID);
        ParticleFXEvent.Emit("STOP_ALL", gameObject);
    }

    void OnDestroy()
    {
        ParticleFXEvent.Emit("STOP_ALL", gameObject);
        StopAllCoroutines();
        // Removes the handlers subscribed in Awake.
        this.UnsubscribeAll();
    }
    #endregion

    #region Game Loop

    private void FixedUpdate()
    {
        // No movement while dead, paused or outside a running race.
        if (IsDead || !IsRaceRunning || IsPaused)
        {
            return;
        }
        

		if(Physics != null)
        {
			// Local movement runs only while Network.GotSync is false.
			if (!Network.GotSync)
			{
				Physics.Move();
			}
		}
    }

    void LateUpdate()
    {
        if (IsPaused)
        {
            return;
        }

        // This applies the correct animation speed to the player based on whether they're in slipstream or not, skills, etc
        SetAnimationSpeed(SpeedMultiplier);

        // The animation speed above is applied even while dead or before the race; everything
        // below runs only during a live race.
        if (IsDead || !IsRaceRunning) return;

        // Update physics. This allows outside components to modify physics parameters.
        Physics.motionVelocity = Physics.Velocity;

        // Downward speed is zeroed on the ground so that landing shows up as a vertical speed of
        // exactly zero.
        if (Physics.motionVelocity.y < 0 && Controller.isGrounded)
        {
            Physics.motionVelocity.y = 0;
        }
        // Control jump and till animations further
        bool justLanded = Physics.lastMotionVelocity.y < 0 && Physics.motionVelocity.y == 0;
        // Landing is the frame where the previous vertical speed was negative and the current one
        // is zero, for example -4 last frame and grounded now.
        if(justLanded)
        {
            Animator.SetBool("land", true);
        }
        else
        {
            // Check if falling or has Jumped this frame or just just mounted or ended the land anim
            AnimatorStateInfo animatorState = Animator.GetCurrentAnimatorStateInfo(0);
            // A normalizedTime of 1 or more means the land clip has played through once, which
            // releases the land flag.
            bool endedLand = animatorState.IsName("Base Layer.character_land") && animatorState.normalizedTime >= 1;
            if (Physics.motionVelocity.y < 0 || Physics.HasJumpedThisFrame || IsMounted || endedLand)
            {
                Animator.SetBool("land", false);
            }
        }

        Animator.SetBool("hittingGround", Controller.isGrounded);
        Animator.SetBool("mounted", IsMounted);
        Animator.SetFloat("runSpeed", Physics.motionVelocity.x);
        
        // The second jump of a chain plays double_jump and suppresses jump for that frame.
        bool doubleJumpCondition = Physics.JumpCount == 2 && Physics.HasJumpedThisFrame;

        Animator.SetBool("double_jump", doubleJumpCondition);

        if (doubleJumpCondition)
        {
            Animator.SetBool("jump", false);
        }
        else
        {
            Animator.SetBool("jump", Physics.HasJumpedThisFrame);//Only way to NOT use Update function is using this to get rid of the jump animation param
        }

        Animator.SetBool("dead", IsDead);

        Animator.SetFloat("motionVelocity", Physics.motionVelocity.y);

        // Set pet animator params
        if (IsMounted && CurrentPetBehaviour != null)
        {
            // A mounted pet receives the same movement parameters so both animators stay in step.
            CurrentPetBehaviour.Animator.SetFloat("motionVelocity", Physics.motionVelocity.y);
            CurrentPetBehaviour.Animator.SetBool("hittingGround", Controller.isGrounded);
            CurrentPetBehaviour.Animator.SetFloat("runSpeed", Physics.motionVelocity.x);
            CurrentPetBehaviour.Animator.SetBool("jump", Physics.HasJumpedThisFrame);
        }

        // Clearing the flag after it has been read makes jump a one-frame pulse; the velocity
        // saved below is what the next frame's landing check compares against.
        Physics.HasJumpedThisFrame = false;

        Physics.lastMotionVelocity = Physics.motionVelocity;
    }
    #endregion

    #region Public Methods
    public int VirtualDepth
    {
        get
        {
            return m_virtualDepth;
        }

        set
        {
            m_virtualDepth = value;
            // Needs Animator, which Awake creates, so this must not be set before Awake has run.
            Animator.gameObject.UpdateSpriteSortOrder(m_virtualDepth);
        }
    }

    public void SetAnimationSpeed(float speed, bool clamp = true)
    {
        // Clamp to avoid jittery animations
        if (clamp)
        {
            // A multiplier of 1.5 plays at 1.2, and 0.5 plays at 0.8.
            speed = Mathf.Clamp(speed, 0.8f, 1.2f);
        }

        // The super slowdown modifier overrides any speed, clamped or not.
        if (SuperSlowDown)
        {
            speed = 0.04f;
        }

        // Align one with the other
        if (Animator != null)
        {
            Animator.speed = speed;
        }

        // The mounted pet gets the same speed as the rider.
        if (IsMounted && CurrentPetBehaviour != null)
        {
            CurrentPetBehaviour.Animator.speed = speed;
        }
    }

    public void ResetToRunningState()
    {
        // Undoes timed effects, tint, physics, skill state, slowdown and death in turn, then
        // re-enables the collider and visuals so the character can race again.
        Timer.Stop(instanceID);

        Effects.Colorize(-1, Color.white);

        // Turn on animator object
        Animator.gameObject.SetActive(true);
        Physics.SetToZero();
        SkillSystem.ResetAllBehaviours(gameObject);

        SkillSystem.RemoveModifier(gameObject, SkillConstants.MODIFIER_SUPER_SLOWED_DOWN);
        SpeedMultiplier = 1;

        // Turn on collider
        Controller.enabled = true;

        // Undead
        IsDead = false;
        
        // Turn on animator visual
        CharacterView.SetActive(true);

        // Hide effects/particles
        ParticleFXEvent.Emit("STOP_ALL", gameObject);
    }
    #endregion
}
