/*
 * Drives the in-race button for the local player's current weapon or active skill. On show it
 * restores the saved scale, plays its entrance, clears the icon and subscribes to race, player and
 * skill events. WEAPON_CHANGED sets the icon and punches the scale. LOCAL_PLAYER_FINISHED restarts
 * animationTweener, and RACE_READY leads to playing it backwards. Freeze, poison aura, ghost and
 * bolas-stun events and their endings recheck the player's modifiers to grey or whiten the icon.
 * The static BUTTON_DISABLED flag suppresses the USE_WEAPON emit.
 */
using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;
using DG.Tweening;

using DashLegends;

public class UI_WeaponButton : View {
    /// <summary>
    /// This flag is static, so it is shared by every instance; while it is true, OnButton_Weapon
    /// emits nothing.
    /// </summary>
    public static bool BUTTON_DISABLED = false;
    // UI Components
    public Image         weaponButtonIcon;

    Tweener punchScale;

    Vector3 rectScale = Vector3.zero;

    protected override void OnViewAwake() {
        // First save the original scale
        rectScale = m_rectTransform.localScale;
    }

    public override void OnViewShow() {
        // Reset to original scale
        m_rectTransform.localScale = rectScale;

        // Play open animation
        InitAnimation(UITransitionDirection.LEFT, 1f);

        ResetButton();

        // Setup events
        this.On<PlayerEvent>("WEAPON_CHANGED", SetWeaponButton);

        this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", e => {
            // Play back animation
            animationTweener.Restart();
        });

        this.On<RaceEvent>("RACE_READY", e => {
            // RACE_READY only re-emits SHOW_WEAPON_BUTTON, so both events reach the same handler.
            RaceEvent.Emit("SHOW_WEAPON_BUTTON");
        });

        this.On<RaceEvent>("SHOW_WEAPON_BUTTON", e => {
            // Play back animation
            animationTweener.PlayBackwards();
        });

        this.On<SkillEvent>(new string[] {
            SkillEvent.ON_FREEZE,
            SkillEvent.ON_POISON_AURA,
            SkillEvent.ON_GHOST,
            SkillEvent.ON_BOLAS_STUN
        }, e => {
            // Effects on other characters are ignored.
            if (e.caster != Character.LocalPlayer) {
                return;
            }

            // Get all player's modifiers and check if button pressable
            UpdatePressState(e.caster);
        });

        // The end events run the same full modifier check, so the icon stays grey if another
        // modifier still applies, for example when freeze ends while ghost remains.
        this.On<SkillEvent>(new string[] {
            SkillEvent.ON_POISON_AURA_DEACTIVATE,
            SkillEvent.ON_UNFREEZE,
            SkillEvent.ON_GHOST_DEACTIVATE,
            SkillEvent.ON_BOLAS_STUN_DEACTIVATE
        }, e => {
            if (e.caster != Character.LocalPlayer) {
                return;
            }

            // Get all player's modifiers and check if button pressable
            UpdatePressState(e.caster);
        });
    }

    public override void OnViewHide() {
        // With the reference dropped, the next weapon change creates a new punch tween instead of
        // restarting the old one.
        punchScale = null;
    }

    public void SetWeaponButton(PlayerEvent e) {
        Character caster = e.character;

        if (caster == null || !caster.IsPlayer) {
            return;
        }

        UpdatePressState(caster.gameObject);

        // Show weapon in the button
        string skillId = e.CurrentWeapon;
        // When the weapon id is empty, the active skill's id is used instead.
        if (skillId == string.Empty && e.CurrentActiveSkill != null) {
            skillId = e.CurrentActiveSkill;
        }

        // With neither a weapon nor an active skill, the icon is hidden and the button made
        // non-interactable.
        if (skillId == string.Empty) {
            ResetButton();
            return;
        }

        // Punch button
        if (punchScale == null) {
            // SetAutoKill(false) keeps the tween alive after it finishes, so later changes can
            // Restart it.
            punchScale = m_rectTransform.DOPunchScale(new Vector3(0.3F, 0.3F, 0.3F), 0.3f, 2).SetAutoKill(false);
            punchScale.Play();
        } else {
            punchScale.Restart();
        }

        weaponButtonIcon.enabled = true;
        weaponButtonIcon.sprite  = UISprites.Get("Skills", "icon_" + skillId);
        viewButtons["Button_Weapon"].interactable = true;
    }

    public override void OnViewDestroy() {
        weaponButtonIcon = null;
    }

    // Button callback
    public void OnButton_Weapon() {
        if (BUTTON_DISABLED) {
            return;
        }

        PlayerEvent.Emit("USE_WEAPON");
    }

    void ResetButton() {
        weaponButtonIcon.enabled = false;
        viewButtons["Button_Weapon"].interactable = false;
    }

    void UpdatePressState(GameObject player) {
        // isPressable is true when any of the four modifiers is present; SetPressState gets its
        // negation, so any such modifier greys the icon.
        bool isPressable = SkillSystem.HasModifier(player, SkillConstants.MODIFIER_GHOST)
            || SkillSystem.HasModifier(player, SkillConstants.MODIFIER_FREEZE)
            || SkillSystem.HasModifier(player, SkillConstants.MODIFIER_POISON_AURA)
            || SkillSystem.HasModifier(player, SkillConstants.MODIFIER_STUNNED);

        SetPressState(!isPressable);
    }

    void SetPressState(bool isEnabled) {
        // Only the icon colour changes; whether the button is interactable is left as it is.
        weaponButtonIcon.color  = isEnabled ? Color.white : Color.gray;
    }
}
