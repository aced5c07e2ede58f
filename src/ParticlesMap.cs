/*
 * Turns game, skill, level, lobby and UI events into particle effects, and into one animator flag.
 * Init builds a single static ParticlesMap and registers one handler per event name or array of
 * names through On. Each handler either starts an effect through the ParticleFX builder chain or
 * looks up a running effect with ParticleFX.Find and recycles it. Start and stop events come in
 * pairs that share an effect resource and owner object, so the stop handler can find what the
 * start handler made. Effects built without AutoRecycle or RecycleAfter keep running until a
 * matching stop event arrives.
 */
using EltaDex.Utils;
using EltaDex.FX;
using DashLegends;

/// <summary>
/// particles global event handling
/// </summary>
public class ParticlesMap : IGameEvent
{

    /// <summary>
    /// The single instance that holds every registration; it is set once and never cleared here, so
    /// handlers live for the rest of the program.
    /// </summary>
    static ParticlesMap map;

    /// <summary>
    /// Must run before any of these events are raised, or nothing plays. The null guard makes
    /// repeated calls do nothing, so no handler is ever registered twice.
    /// </summary>
    public static void Init()
	{
		if (map == null)
		{
			map = new ParticlesMap();
			// STOP_ALL looks effects up by the event's tag and sender rather than by resource id,
			// so it can reach effects built with Tag, such as the ghost walk below. The == null
			// check on the sender uses Unity's overload, so a destroyed sender also skips the
			// lookup.
			map.On("STOP_ALL", delegate(ParticleFXEvent e)
			{
				if (!(e.sender == null))
				{
					ParticleFX.Find(null, e.tag, -1, e.sender as UnityEngine.GameObject).Recycle();
				}
			});
			// Passes neither id nor tag, only the sender, and fades the result out with
			// RecycleSmooth instead of stopping it at once.
			map.On("STOP_ALL_SMOOTH", delegate(ParticleFXEvent e)
			{
				if (!(e.sender == null))
				{
					ParticleFX.Find(null, null, -1, e.sender as UnityEngine.GameObject).RecycleSmooth();
				}
			});
			// Unlike STOP_ALL, these two look up by the event's id and ignore its tag.
			map.On("STOP", delegate(ParticleFXEvent e)
			{
				if (!(e.sender == null))
				{
					ParticleFX.Find(e.id, null, -1, e.sender as UnityEngine.GameObject).Recycle();
				}
			});
			map.On("STOP_SMOOTH", delegate(ParticleFXEvent e)
			{
				if (!(e.sender == null))
				{
					ParticleFX.Find(e.id, null, -1, e.sender as UnityEngine.GameObject).RecycleSmooth();
				}
			});
			// Die plays once and recycles itself. Ghost has no recycle call and is owned by the
			// character's game object, so it stays until PLAYER_REVIVED finds it on that same
			// object.
			map.On("PLAYER_DIED", delegate(PlayerEvent e)
			{
				if (!(e.character == null))
				{
					Character character = e.character;
					ParticleFX.Create(R.Die).AttachTo(character.transform).Position(character.Center).CameraCulling()
						.AutoRecycle()
						.Play();
					ParticleFX.Create(R.Ghost).Owner(character.gameObject).AttachTo(character.gameObject.transform)
						.Position(character.Center)
						.Play();
				}
			});
			map.On("PLAYER_REVIVED", delegate(PlayerEvent e)
			{
				if (!(e.character == null))
				{
					Character character = e.character;
					ParticleFX.Find(R.Ghost, null, -1, character.gameObject).Recycle();
					ParticleFX.Create(R.Revive).Position(character.Center).AutoRecycle()
						.Play();
				}
			});
			map.On(SkillEvent.ON_CAT_PAW_PROTECT, delegate(SkillEvent e)
			{
				if (!(e.character == null))
				{
					Character character = e.character;
					ParticleFX.Create(R.Revive).Position(character.Center).AutoRecycle()
						.Play();
				}
			});
			map.On(SkillEvent.ON_PET_SURVIVED, delegate(SkillEvent e)
			{
				if (!(e.character == null))
				{
					Character character = e.character;
					ParticleFX.Create(R.AxeHit).Position(character.Center).AutoRecycle()
						.Play();
				}
			});
			// The caster is not null-checked here, and the effect ends after a fixed 3f instead of
			// on its own.
			map.On(SkillEvent.ON_SALAMANDER_BOOTS_PROTECT, delegate(SkillEvent e)
			{
				ParticleFX.Create(R.BurningHero).Position(e.caster.transform).AttachTo(e.caster.transform)
					.RecycleAfter(3f)
					.Play();
			});
			map.On("TARGET_COLLECTABLE_STAR", delegate(PlayerEvent e)
			{
				// The (object) cast makes this a plain reference comparison, skipping Unity's ==
				// overload. The coin effect plays only for the local player's own pickup.
				if (!(Character.LocalPlayer == null) && (object)Character.LocalPlayer.gameObject == e.sender)
				{
					ParticleFX.Create(R.PickCoin).Position((e.target as UnityEngine.GameObject).transform).AutoRecycle()
						.Play();
				}
			});
			map.On("ON_FIREWORKS", delegate(PlayerEvent e)
			{
				ParticleFX.Create(R.Fireworks).Position(e.Position).AutoRecycle()
					.Play();
			});
			map.On("ON_DOUBLE_JUMP", delegate(PlayerEvent e)
			{
				ParticleFX.Create(R.DoubleJump).Position(e.character.transform).AutoRecycle()
					.Play();
			});
			map.On("SNOW_ICEBLOCK_DESTROYED", delegate(LevelDesignEvent e)
			{
				// A direct cast, so a sender that is not a Transform throws here before the null
				// check. That check only covers a null or destroyed transform.
				UnityEngine.Transform transform = (UnityEngine.Transform)e.sender;
				if (!(transform == null))
				{
					ParticleFX.Create(R.IceBreakParticle).Position(transform.position).AutoRecycle()
						.Play();
				}
			});
			// The geyser runs in three steps on one transform. WILL_TRIGGER starts the warning
			// effect, TRIGGER replaces it with the main effect, and DEACTIVATED stops both. Each
			// Find passes the same game object that Owner was given here.
			map.On("SNOW_GEISER_WILL_TRIGGER", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform3 = e.sender as UnityEngine.Transform;
				ParticleFX.Create(R.GeiserTriggerParticles).Owner(transform3.gameObject).Position(transform3)
					.AttachTo(transform3)
					.Play();
			});
			map.On("SNOW_GEISER_TRIGGER", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform2 = e.sender as UnityEngine.Transform;
				ParticleFX.Find(R.GeiserTriggerParticles, null, -1, transform2.gameObject).Recycle();
				ParticleFX.Create(R.GeiserParticles).Owner(transform2.gameObject).Position(transform2)
					.AttachTo(transform2)
					.Play();
			});
			map.On("SNOW_GEISER_DEACTIVATED", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform = e.sender as UnityEngine.Transform;
				ParticleFX.Find(R.GeiserTriggerParticles, null, -1, transform.gameObject).Recycle();
				// The warning effect stops at once while the main one fades smoothly.
				ParticleFX.Find(R.GeiserParticles, null, -1, transform.gameObject).RecycleSmooth();
			});
			map.On("EGYPT_SCARAB_APPEARED", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform3 = e.sender as UnityEngine.Transform;
				ParticleFX.Create(R.Mount).Owner(transform3.gameObject).Position(transform3).AttachTo(transform3)
					.CameraCulling()
					.AutoRecycle()
					.Play();
			});
			map.On("EGYPT_SCARAB_DISAPPEARED", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform2 = e.sender as UnityEngine.Transform;
				ParticleFX.Create(R.Mount).Owner(transform2.gameObject).Position(transform2).AttachTo(transform2)
					.CameraCulling()
					.AutoRecycle()
					.Play();
			});
			map.On("EGYPT_SCARAB_WILL_APPEAR", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform = e.sender as UnityEngine.Transform;
				// The dig effect's lifetime comes from the event's timePeriod, not a fixed value.
				ParticleFX.Create(R.ScarabDig).Owner(transform.gameObject).Position(transform).AttachTo(transform)
					.CameraCulling()
					.RecycleAfter(e.timePeriod)
					.Play();
			});
			map.On("TARGET_COLLECTABLE_ORB", delegate(PlayerEvent e)
			{
				// Runs when there is no local player, or when the local player's object is the
				// sender. With a local player set and another sender, both negations are false and
				// the pickup is ignored.
				if (!(Character.LocalPlayer != null) || !((object)Character.LocalPlayer.gameObject != e.sender))
				{
					UnityEngine.BoxCollider component = (e.target as UnityEngine.GameObject).GetComponent<UnityEngine.BoxCollider>();
					if (!(component == null))
					{
						// The chain's result is cast back to ParticleFX to reach prefab. Position
						// uses the collider's bounds center, which is the middle of the box rather
						// than the transform origin.
						ParticleFX particleFX = (ParticleFX)ParticleFX.Create(R.PickBuff).AttachTo(component.transform).Position(component.bounds.center)
							.AutoRecycle();
						// Resets local rotation while still under the collider, then detaches the
						// effect so it no longer follows the collider's transform once the orb
						// moves or goes away.
						particleFX.prefab.transform.localRotation = UnityEngine.Quaternion.identity;
						particleFX.prefab.transform.parent = null;
						particleFX.Play();
					}
				}
			});
			map.On("ORB_CREATED", delegate(LevelDesignEvent e)
			{
				UnityEngine.Transform transform = e.sender as UnityEngine.Transform;
				// Owned by the orb's object and never recycled here; the rotation reset keeps it
				// from inheriting the orb's local rotation.
				ParticleFX particleFX = (ParticleFX)ParticleFX.Create(R.OrbShine).Owner(transform.gameObject).Position(transform).AttachTo(transform);
				particleFX.prefab.transform.localRotation = UnityEngine.Quaternion.identity;
				particleFX.Play();
			});

			map.On(SkillEvent.ON_FREEZE, (e) => {
				ParticleFX.Create(R.FreezeParticles)
					.Owner(e.caster)
					.Position(e.caster.transform)
					.AttachTo(e.caster.transform)
					.AutoRecycle()
					.Play();
            });
			// Stops the effect ON_FREEZE made on the same caster, even though that one would also
			// recycle itself.
			map.On(SkillEvent.ON_UNFREEZE, (e) => {
				ParticleFX.Find(R.FreezeParticles, null, -1, e.caster).Recycle();
            });
			map.On(SkillEvent.ON_FREEZE_IMMUNE, (e) => {
				ParticleFX.Create(R.IceBreakParticle)
					.Owner(e.caster)
					.Position(e.caster.transform)
					.AttachTo(e.caster.transform)
					.AutoRecycle()
					.Play();
			});
			// GhostWalk carries the event id as its tag and has no recycle call, so it keeps
			// running until a stop by tag and sender. It sits 1.4 units above the caster's origin,
			// while a separate Die burst plays at the origin.
			map.On(SkillEvent.ON_GHOST, (e) => { 
				ParticleFX.Create(R.GhostWalk) 
					.Owner(e.caster) 
					.Tag(e.id) 
					.AttachTo(e.caster.transform) 
					.Position(e.caster.transform.position + new UnityEngine.Vector3(0, 1.4f, 0)) 
					.CameraCulling() 
					.Play(); 
				ParticleFX.Create(R.Die) 
					.Position(e.caster.transform) 
					.CameraCulling() 
					.AutoRecycle() 
					.Play(); 
            });
			// One shared offset captured by the magic, whistle, roar and seduce handlers; raising
			// y here moves all four. For a caster at (2, 0, 5), the effect starts at (2, 1.2, 5).
			UnityEngine.Vector3 char_offset = new UnityEngine.Vector3(0f, 1.2f, 0f);
			map.On(SkillEvent.ON_CAST_MAGIC, (e) => { 
				ParticleFX.Create(R.ShootMagic)
					.Position(e.caster.transform.position + char_offset)
					.AttachTo(e.caster.transform)
					.AutoRecycle()
					.Play(); 
            });
			map.On(SkillEvent.ON_WEAPON_ULTIMATE_DISAPPEAR, (e) => { 
				ParticleFX.Create(R.FistsSmoke)
					.Position(e.transform)
					.CameraCulling()
					.AutoRecycle()
					.Play(); 
            });
			map.On(SkillEvent.ON_WEAPON_ULTIMATE_CRASH, (e) => { 
				ParticleFX.Create(R.Skulls)
					.Position(e.transform)
					.CameraCulling()
					.AutoRecycle()
					.Play(); 
            });
			map.On(SkillEvent.WEAPON_TIME_BOMB_EXPLOSION, (e) => { 
				ParticleFX.Create(R.Explosion)
					.Position(e.caster.transform)
					.CameraCulling()
					.AutoRecycle()
					.Play(); 
            });
			map.On(SkillEvent.WEAPON_TEAR_GAS_EXPLOSION, (e) => { 
				ParticleFX.Create(R.TearGasSmoke)
					.Position(e.caster.transform)
					.CameraCulling()
					.AutoRecycle()
					.Play(); 
            });
			map.On(SkillEvent.ON_TRICERATOPS_PLAYER_HIT, (e) => { 
				ParticleFX.Create(R.Bones)
					.Position(e.caster.transform) 
					.CameraCulling()
					.AutoRecycle()
					.Play(); 
            });
			map.On(SkillEvent.ON_DIE_DISAPPEAR, (e) => { 
				// No null check, so a caster without a Character component fails on c.transform;
				// the wisp handler below returns early in that case.
				Character c = e.caster.GetComponent<Character>();
				ParticleFX.Create(R.Die) 
					.AttachTo(c.transform) 
					.Position(c.Center) 
					.CameraCulling() 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(SkillEvent.ON_REVIVE_WISP_STARTED, (e) => { 
				Character c = e.caster.GetComponent<Character>(); 
				if (c == null) {
					return;
				}
				ParticleFX.Create(R.Ghost) 
					.Owner(c.gameObject) 
					.AttachTo(c.transform) 
					.Position(c.Center) 
					.Play(); 
            });
			map.On(SkillEvent.ON_USE_WEAPON_GLAIVE, (e) => { 
				ParticleFX.Create(R.AxeTrail) 
					.Owner(e.caster) 
					.AttachTo(e.caster.transform) 
					.Position(e.caster.transform) 
					.Play(); 
            });
			map.On(SkillEvent.ON_MIRROR_SKIN, e => { 
				ParticleFX.Create(R.Particle_MirrorSkin) 
					.Owner(e.caster) 
					.AttachTo(e.caster.transform) 
					.Position(e.caster.transform) 
					.Play(); 
            });
			map.On(SkillEvent.ON_MIRROR_SKIN_DEACTIVATE, e => { 
				ParticleFX.Find(R.Particle_MirrorSkin, null, -1, e.caster).RecycleSmooth();
            });
			// This event is also listed in the grouped glaive registration below, which recycles
			// the glaive trail.
			map.On(SkillEvent.ON_WEAPON_GLAIVE_SPIKE_HIT, (e) => { 
				ParticleFX.Create(R.AxeHit) 
					.Position(e.caster.transform) 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(SkillEvent.ON_USE_WHISTLE, (e) => { 
				ParticleFX.Create(R.WaveParticle) 
					.Position(e.caster.transform.position + char_offset) 
					.AttachTo(e.caster.transform) 
					.AutoRecycle() 
					.Play(); 
            });
			// The array form attaches one handler to both events.
			map.On(new[] { SkillEvent.ON_SKILL_CRO_CAST, SkillEvent.ON_TIGER_ROAR }, (e) => { 
				ParticleFX.Create(R.WaveParticle) 
					.Position(e.caster.transform.position + char_offset) 
					.AttachTo(e.caster.transform) 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(SkillEvent.ON_SEDUCED, (e) => { 
				ParticleFX.Create(R.HearthParticle) 
					.Position(e.caster.transform.position + char_offset) 
					.AttachTo(e.caster.transform) 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(new[] { SkillEvent.ON_WEAPON_GLAIVE_SPIKE_HIT, SkillEvent.ON_WEAPON_GLAIVE_GROUND_HIT, SkillEvent.ON_WEAPON_GLAIVE_DEACTIVATE }, (e) => {
				// Unlike the other lookups, the trail is found by the caster's instance ID with no
				// owner object. The as-cast gives null for a caster that is not a
				// UnityEngine.Object, and GetInstanceID then throws.
				int instanceID = (e.caster as UnityEngine.Object).GetInstanceID();
				ParticleFX.Find(R.AxeTrail, null, instanceID, null).Recycle();
            });
			map.On(SkillEvent.ON_TRAIL_CAST, (e) => { 
				Character character = e.caster.GetComponent<Character>();
				if (character == null) {
					return;
				}
				// Both position and attachment use Center, and VirtualLayerDepth sets a layer
				// depth of 100. With no recycle call, the trail stays until something stops it.
				ParticleFX.Create(R.Trail) 
					.Owner(e.caster) 
					.Position(character.Center) 
					.AttachTo(character.Center) 
					.VirtualLayerDepth(100) 
					.Play(); 
            });
			map.On(SkillEvent.ON_PET_CAST, e => { 
				ParticleFX.Create(R.Mount) 
					.Position(e.transform) 
					.AttachTo(e.transform) 
					.CameraCulling() 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(SkillEvent.ON_PET_DEACTIVATE, e => { 
				ParticleFX.Create(R.Unmount) 
					.Position(e.transform) 
					.CameraCulling() 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(SkillEvent.ON_USE_WEAPON_SHIELD, e => { 
				// The shield is owned by CharacterView, not the caster, and the deactivate handler
				// looks it up on that same view. Only deactivate checks the character for null.
				ParticleFX.Create(R.Shield_Particles) 
					.Owner(e.character.CharacterView) 
					.AttachTo(e.character.CharacterView.transform) 
					.Position(e.character.CharacterView.transform) 
					.Play(); 
            });
			map.On(SkillEvent.ON_WEAPON_SHIELD_DEACTIVATE, e => { 
				if (!(e.character == null)) {
					ParticleFX.Find(R.Shield_Particles, null, -1, e.character.CharacterView).Recycle();
				} 
            });
			map.On(SkillEvent.ON_USE_WEAPON_ARROW, e => { 
				// Rotation copies the caster's orientation, so the flame faces where the caster
				// faces; ON_WEAPON_ARROW_DEACTIVATE removes it by the same owner.
				ParticleFX.Create(R.ArrowFlame) 
					.Owner(e.caster) 
					.AttachTo(e.caster.transform) 
					.Rotation(e.caster.transform) 
					.Position(e.caster.transform) 
					.Play(); 
            });
			map.On(SkillEvent.ON_WEAPON_ARROW_DEACTIVATE, e => { 
				ParticleFX.Find(R.ArrowFlame, null, -1, e.caster).Recycle();
            });
			map.On(SkillEvent.ON_TELEPORT, e => { 
				ParticleFX.Create(R.TeleportFX) 
					.Position(e.position) 
					.AutoRecycle() 
					.Play(); 
            });
			map.On(SkillEvent.ON_POISON_AURA, (e) => { 
				ParticleFX.Create(R.PoisonAura) 
					.Owner(e.caster) 
					.AttachTo(e.caster.transform) 
					.Rotation(e.caster.transform) 
					.Position(e.caster.transform) 
					.Play(); 
            });
			map.On(SkillEvent.ON_POISON_AURA_DEACTIVATE, (e) => {
				ParticleFX.Find(R.PoisonAura, null, -1, e.caster).RecycleSmooth(); 
            });
			map.On(SkillEvent.ON_USE_WEAPON_HUNTING_TRAP, e => { 
				// No particles here: it sets the RunTrap flag on the first Animator found on the
				// caster or its children, and does nothing if there is none.
				UnityEngine.Animator componentInChildren = (e.caster as UnityEngine.GameObject).GetComponentInChildren<UnityEngine.Animator>();
				if (!(componentInChildren == null)) {
					componentInChildren.SetBool("RunTrap", value: true);
				} 
            });
			map.On("PLAYER_ARRANGED", delegate(LobbyEvent e)
			{
				// A direct cast again, so a sender that is not a GameObject throws.
				UnityEngine.GameObject gameObject = (UnityEngine.GameObject)e.sender;
				ParticleFX.Create(R.PlayerAppearLobby).Owner(gameObject).Position(gameObject.transform.position)
					.AutoRecycle()
					.Play();
			});
			map.On("SPARKLE_TAP", delegate(UIEvent e)
			{
				// The three UI handlers below differ only in effect resource; each plays a
				// self-recycling burst at the sender's world position.
				ParticleFX.Create(R.SparkExplosionSmall).Position((e.sender as UnityEngine.GameObject).transform.position).AutoRecycle()
					.Play();
			});
			map.On("SMOKE_PUFF", delegate(UIEvent e)
			{
				ParticleFX.Create(R.CardSmokeHit).Position((e.sender as UnityEngine.GameObject).transform.position).AutoRecycle()
					.Play();
			});
			map.On("SPARK_PUFF", delegate(UIEvent e)
			{
				ParticleFX.Create(R.SparkPuffSmall).Position((e.sender as UnityEngine.GameObject).transform.position).AutoRecycle()
					.Play();
			});
		}
	}
}
