/*
 * Slides the race pet button on screen when the local player's star bar is full and off when it
 * drops below full or the player finishes. Pressing it emits MOUNT_PET unless the static
 * BUTTON_DISABLED flag is set. Skill events on the local player grey the icon while it has a
 * ghost, freeze, poison aura or stun modifier.
 */
using DashLegends;
using EltaDex.Utils;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UI_PetButton : View {

	public Image petButtonIcon;

	/// <summary>
	/// Guards ShowButton and HideButton so repeated star bar updates do not restart the slide
	/// animation.
	/// </summary>
	private bool m_isVisible = false;

	public static bool BUTTON_DISABLED = false;

	public override void OnViewShow() {
		InitAnimation(UITransitionDirection.LEFT, 1f);

		// At the start there's a countdown/loading cutscene
		viewButtons["Button_Pet"].interactable = false;
		m_isVisible = false;

		this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", e => {
			HideButton();
		});

		this.On<PlayerEvent>("STAR_BAR_UPDATED", e => {
			Character c = e.character;
			if(c == null || !c.IsPlayer) return;

			if(e.StarBarValue < 1f) {
				HideButton();
			} else {
				ShowButton();
			}
		});

		this.On<SkillEvent>(new string[] {
			SkillEvent.ON_FREEZE,
			SkillEvent.ON_POISON_AURA,
			SkillEvent.ON_GHOST,
			SkillEvent.ON_BOLAS_STUN
		}, e => {
			if(e.caster != Character.LocalPlayer) return;

			UpdatePressState(e.caster);
		});

		this.On<SkillEvent>(new string[] {
			SkillEvent.ON_POISON_AURA_DEACTIVATE,
			SkillEvent.ON_UNFREEZE,
			SkillEvent.ON_GHOST_DEACTIVATE,
			SkillEvent.ON_BOLAS_STUN_DEACTIVATE
		}, e => {
			if(e.caster != Character.LocalPlayer) return;

			UpdatePressState(e.caster);
		});
	}

	public void ShowButton() {
		if(m_isVisible) return;
		m_isVisible = true;

		viewButtons["Button_Pet"].interactable = true;
		// Playing the transition backwards brings the button on screen; restarting it slides it
		// off.
		animationTweener.PlayBackwards();
	}

	public void HideButton() {
		if(!m_isVisible) return;
		m_isVisible = false;

		viewButtons["Button_Pet"].interactable = false;
		animationTweener.Restart(true);
	}

	public void OnButton_Pet() {
		if(BUTTON_DISABLED) return;

		PlayerEvent.Emit("MOUNT_PET", null);
	}

	/// <summary>
	/// The icon turns white only when none of the four modifiers is present; this changes the
	/// colour alone, not whether the button can be pressed.
	/// </summary>
	private void UpdatePressState(GameObject player) {
		// Button can be pressed by any player
		bool state = !(SkillSystem.HasModifier(player, SkillConstants.MODIFIER_GHOST) ||
			SkillSystem.HasModifier(player, SkillConstants.MODIFIER_FREEZE) ||
			SkillSystem.HasModifier(player, SkillConstants.MODIFIER_POISON_AURA) ||
			SkillSystem.HasModifier(player, SkillConstants.MODIFIER_STUNNED)
		);

		SetPressState(state);
	}

	private void SetPressState(bool isEnabled) {
		petButtonIcon.color = isEnabled ? Color.white : Color.gray;
	}
}
