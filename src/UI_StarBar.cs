/*
 * Shows the local player's star bar and pet icon during a race. The bar follows STAR_BAR_UPDATED
 * for the human player, and the icon punches once each time the bar becomes full. The panel slides
 * in through RACE_READY and SHOW_STAR_BAR and slides out when the local player finishes.
 */
using DG.Tweening;
using DashLegends;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_StarBar : View {

	public Image starBar;
	public Image petIcon;

	private bool m_starIconAnimated = false;

	private Vector3 petIconScale = Vector3.zero;

	protected override void OnViewAwake()
	{
		// The starting scale is kept so each punch starts from it and scale changes do not build
		// up.
		petIconScale = petIcon.transform.localScale;
	}

	public override void OnViewShow() {
		// Race has not started yet

		// Hide when not visible
		InitAnimation(UITransitionDirection.TOP, 2f);

		starBar.fillAmount = 0f;

		if(RaceWorld.LocalPlayer != null) {
			petIcon.sprite = UISprites.Get("Character", "icon_pet_" + RaceWorld.LocalPlayer.CharacterController().Pet.petID);
		}

		this.On<NetworkEvent>("PLAYER_READY", e => {
			PhotonView pView = (PhotonView)e.sender;
			Character c = pView.CharacterController();

			// Do not show for bots
			if(!c.IsPlayer) { return; }

			petIcon.sprite = UISprites.Get("Character", "icon_pet_" + c.Pet.petID);
		});

		this.On<PlayerEvent>("STAR_BAR_UPDATED", e => {
			Character c = e.character;
			if(c == null || !c.IsPlayer) return;

			starBar.fillAmount = e.StarBarValue;
			if(starBar.fillAmount < 1f) {
				// star bar is not full
				m_starIconAnimated = false;
				return;
			}

			if(m_starIconAnimated) return;

			m_starIconAnimated = true;
			petIcon.transform.localScale = petIconScale;
			petIcon.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 3, 1f);
		});

		this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", e => {
			animationTweener.Restart(true);
		});

		this.On<RaceEvent>("RACE_READY", e => {
			// RACE_READY is passed on as SHOW_STAR_BAR, which is what slides the panel in.
			RaceEvent.Emit("SHOW_STAR_BAR", null);
		});

		this.On<RaceEvent>("SHOW_STAR_BAR", e => {
			animationTweener.PlayBackwards(); // Brings the UI onto the screen
		});
	}
}
