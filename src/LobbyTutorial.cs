/*
 * Drives the scripted lobby tutorial as a chain of actor dialogs triggered by lobby events.
 * Joining the room shows the first dialog; once the room reaches Globals.MAX_PLAYERS the skills
 * dialog opens, and each later dialog's action opens the next: buy cards, tap cards, ready for
 * race. Buying cards or tapping a card hides the current dialog with its action kept, which
 * advances the chain. The last step restores the close button, records the tutorial as passed and
 * starts the race countdown.
 */
using UnityEngine;
using EltaDex.Misc;
using DashLegends;
using EltaDex.Utils;

public class LobbyTutorial : MonoBehaviour, IGameEvent
{
	private LobbyView view;

	// Use this for initialization
	void Awake ()
	{
		view = GetComponent<LobbyView> ();

		// Without a LobbyView every handler below would fail when it uses view.
		if (view == null)
		{
			Debug.Log("LobbyTutorial is missing a View!");
			return;
		}
	}

    private void OnEnable()
    {
        // Subscriptions follow enable and disable, so events are only handled while the component
        // is active.
        this.On<LobbyEvent>("LOCAL_PLAYER_JOINED_ROOM", OnLocalPlayerJoined);
        this.On<LobbyEvent>("LOBBY_NEW_PLAYER", OnPlayerJoined);
        this.On<LobbyEvent>("CARD_OFFER_BUY", CardsBought);
        this.On<UIEvent>("LOBBY_CARD_DRAW", CardTapped);
    }

    private void OnDisable()
    {
        // Disabling mid-tutorial also closes any open dialog and removes the focus highlight, so
        // neither is left on screen; the dialog's actions are dropped, or they would open the next step's.
        ActorDialogView.Hide(cancelActions: true);

		FocusControl.RemoveFocus();
        this.UnsubscribeAll();

    }

    public void OnLocalPlayerJoined(LobbyEvent e)
    {
        ActorDialogView.Show("tutorial_lobby_player_join", message: "tutorial_lobby_player_join",minTime:2f,onAfterHideAction: ()=> {
			// The close button stays hidden until StartRace, so the player cannot leave
			// mid-tutorial.
			view.GetButton ("Button_Close").gameObject.SetActive (false);
			view.LobbyEvent_TimeExpiredFromMaster (null);
		});
    }

	public void OnPlayerJoined(LobbyEvent e)
    {
		// Fires for every joining player, but continues only once the room is full, e.g. with a
		// maximum of 4 it returns for the 2nd and 3rd players.
		if(RaceWorld.NumPlayers < Globals.MAX_PLAYERS) return;
		
		view.skillsRollPanel.gameObject.SetActive (true);

        ActorDialogView.Show("tutorial_lobby_skills", message: "tutorial_lobby_skills", minTime:2f ,onAfterHideAction:SkillTutorial);
    }

    public void SkillTutorial()
    {
		LobbyEvent.Emit ("CARDS_PUNCH_SCALE");

        ActorDialogView.Show("tutorial_lobby_buy_cards", null, "tutorial_lobby_buy_cards", "tutorial_lobby_buy_cards_continue", false, 0f, null, TapCards);

		FocusControl.SetFocus (view.GetButton ("Button_BuyCards").gameObject);
    }

    public void CardsBought(LobbyEvent e)
    {
		FocusControl.RemoveFocus ();
		// Keeping actions lets the pending TapCards step open as the dialog hides.
		ActorDialogView.Hide(cancelActions:false);
    }

    public void TapCards()
    {
        ActorDialogView.Show("tutorial_lobby_tap_cards", null, "tutorial_lobby_tap_cards", "tutorial_lobby_tap_cards_continue", false, 0f, null, ReadyForRace);
    }

    public void CardTapped(UIEvent e)
    {
        // As in CardsBought, the kept action moves on to ReadyForRace.
        ActorDialogView.Hide(cancelActions: false);
    }

    public void ReadyForRace()
    {
        System.Action action = new System.Action(StartRace);

        ActorDialogView.Show("tutorial_lobby_ready_for_race", null, "tutorial_lobby_ready_for_race", string.Empty, true, 0f, null, action);
    }
    public void StartRace()
    {
        view.GetButton ("Button_Close").gameObject.SetActive (true);

        // Setting this flag marks the tutorial as passed for UserPolicy.
        UserPolicy.HasPassedLobbyTutorial = true;
		
		//start on showing username change
		UserPolicy.OfferUsernameChange = true;

        view.StartRaceCountdown ();
    }
}
