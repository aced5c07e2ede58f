/*
 * Runs one networked race screen. OnShow resets the per-race flags and builds the level, then
 * waits until every player has a race order. It then emits the arrange and ready events and polls
 * every tenth of a second until all players report ready. The master client broadcasts the
 * countdown. Once the first finisher's time is known, it starts the race timeout. When the timeout
 * expires, it ranks unfinished players by x position and teleports them to the finish line.
 * Handlers registered in SubscribeEvents drive these steps, and OnHide stops the view's timers,
 * ends the race and disconnects.
 */
using UnityEngine;
using DG.Tweening;
using EltaDex.Utils;

public class RaceView : BaseView, EltaDex.Utils.IGameEvent
{
	/// <summary>
	/// Timer tags; the ready-wait and first-finished timers stop themselves by these names from
	/// inside their own step callbacks.
	/// </summary>
	const string tagAllPlayersReady = "tagAllPlayerReady";
	const string tagRunWaitForReady = "tagRunWaitForReady";
	const string tagWaitForReadyPlayers = "tagWaitForReadyPlayers";
	const string tagWaitForFirstFinished = "tagWaitForFirstFinished";

	public Camera m_playerCamera;

	public RectTransform settingsPanel;
	/// <summary>
	/// Captured once in OnViewInit so InitGUI can put the panel back at its layout position before
	/// rebuilding the hide tween.
	/// </summary>
	Vector2 m_settingsPanelAnchorPosition;
	/// <summary>
	/// Finish point of the place-0 player; each firework spawns at a random offset from it.
	/// </summary>
	Vector3 m_fireworksLocation;

	public LevelParallax parallax;

	DG.Tweening.Tweener hideSettingsTween;

	/// <summary>
	/// A negative value means no first finisher yet; CheckForFirstFinishedPlayer waits while it
	/// stays below zero.
	/// </summary>
	double firstFinishedTime = -1f;

	bool m_raceHasStarted;
	/// <summary>
	/// Set once a race sort arrives, so a later master-client switch does not sort the players
	/// again.
	/// </summary>
	bool m_gotRaceSorted;
	bool m_timeoutStarted;
	bool m_allPlayersSorted;
	bool playerHasReachedPlatform;
	/// <summary>
	/// While set, a Photon disconnect is expected and shows no error dialog.
	/// </summary>
	bool m_isQuiting;
	/// <summary>
	/// Stays false if level loading fails, which keeps Race_CheckIfSorted from ever starting the
	/// ready sequence.
	/// </summary>
	bool m_levelLoaded;

	public override void OnViewInit () 
	{
		// Read before any tween has moved the panel.
		m_settingsPanelAnchorPosition = settingsPanel.anchoredPosition;
	}

	public override void InitGUI () 
	{
		settingsPanel.gameObject.SetActive (true);
		viewButtons ["Button_ShowSettings"].gameObject.SetActive (true);

		settingsPanel.anchoredPosition = m_settingsPanelAnchorPosition;
		// Built from the reset position: it is played backwards to bring the panel in and
		// restarted to hide it.
		hideSettingsTween = UIHelpers.CreateHideAnchoredTween (settingsPanel, UITransitionDirection.TOP, .5f, true, string.Empty);

		SetLabel ("Text_RewardRace", EltaDex.Utils.L.T ("reward_button_race","More Rewards!"));
		SetLabel ("Label_CloseBtn", EltaDex.Utils.L.T ("button_exit"));
		SetLabel ("Label_HideSettings", EltaDex.Utils.L.T ("button_hide"));

		OverrideOnBackButton = true;

	}

	public override void OnShow (object data = null) 
	{
		// One-shot flag: the offline notice is shown once and then cleared.
		if (ConnectionIntegrity.RevertToOffline) 
		{
			DashLegends.Notifications.Show (EltaDex.Utils.L.T ("no_internet_access"), 4f);
			ConnectionIntegrity.RevertToOffline = false;
		}

		EltaDex.Pool.AssetPool.PreAllocate (EltaDex.Pool.AssetPoolItemCategory.GAME);

		UISprites.LoadData ("Skills");
		UISprites.LoadData ("Status");

		GameNotificationMap.Init();
		GameNotification.Init ();

		// Every flag is reset because the view can be shown again for another race, and stale
		// values would skip sorting or the timeout.
		m_raceHasStarted = false;
		m_allPlayersSorted = false;
		m_gotRaceSorted = false;
		playerHasReachedPlatform = false;
		m_isQuiting = false;
		m_levelLoaded = false;
		firstFinishedTime = -1;
		m_timeoutStarted = false;

		var levelGo = RaceWorld.GenerateLevel ();
		levelGo.transform.parent = gameObject.transform;

		parallax.Init (DashLegends.Themes.GetBackground (RaceWorld.Theme));

		// On a failed level load, the method goes to the Shop and returns before m_levelLoaded is
		// set.
		if(LevelGenerator.currentLevel == null) {
			
			Debug.Log ("Error loading Level..");
			ViewManager.TransitionTo ("Shop", null, false, false);
			return;
		}

		// Returning here leaves no timers or platform handler registered for this race.
		if (RaceWorld.LocalPlayer == null) {
			Debug.Log ("LocalPlayer is Null!");
			return;
		}

		NetworkManager.CheckForSlowPing ();

		// Must be set before this first check, because Race_CheckIfSorted returns early until the
		// level is loaded.
		m_levelLoaded = true;
		Race_CheckIfSorted ();

		GetButton ("Button_Reward").gameObject.SetActive (false);
		GetButton ("Button_Shop").gameObject.SetActive (false);

		// Repeating check, owned by this view, that ends by its tag once the master has sent the
		// timeout RPC.
		EltaDex.Utils.Timer.Create (2f, -1).Tag (tagWaitForFirstFinished).Owner (this).OnStep ( CheckForFirstFinishedPlayer ).Start ();

		// Separate from the SubscribeEvents handler for the same event: only the place-0 finisher
		// triggers fireworks at their finish position.
		this.On ("PLAYER_REACHED_PLATFORM", delegate (RaceEvent e) 
			{
				var d = e.playerFinishData;

				int place = (int)d ["place"];
				Vector3 finishPosition = (Vector3)d ["finishPosition"];

				if(place == 0) {
					StartFireworks(finishPosition);
				}

			});
	}

	public void StartFireworks(Vector3 location) {

		m_fireworksLocation = location;

		// This timer has no owner, so OnHide must stop it by its tag; Unique keeps a second winner
		// from adding another fireworks timer.
		EltaDex.Utils.Timer.Create (2f, -1).RandomizeTime (0.5f, 2f).Tag ("fireworks").Unique ().OnStep (this.SpawnFireworks).OnStep ().Start ();

	}

	private void SpawnFireworks() {

		// The int overload of Random.Range excludes its maximum, so the x offset is -5..4 and the
		// y offset 5..8 above the finish point.
		var position = m_fireworksLocation + new Vector3 (Random.Range (-5, 5), Random.Range (5, 9), 0f);

		object param = position;

		PlayerEvent.Emit ("ON_FIREWORKS", null, null, string.Empty, string.Empty, string.Empty, 0f, null, null, param, string.Empty, string.Empty, 1f);
	}


	public override void OnHide () 
	{
		// StopOwnedBy below would miss the unowned fireworks timer.
		EltaDex.Utils.Timer.Stop ("fireworks");

		m_raceHasStarted = false;

		EltaDex.Utils.Timer.StopOwnedBy (this);

		RaceWorld.EndRace ();

		NetworkManager.Get ().Disconnect ();

		// The sound bank is unloaded only on low-profile devices.
		if (DeviceInfo.IsLowProfile) {
			EltaDex.SoundBank.Unload ();
		}

		EltaDex.Audio.StopAll();
		EltaDex.Audio.ResetListener();

		parallax.Destroy ();

		Developer.TestSegment = false;

		EltaDex.Pool.AssetPool.ReleaseMemoryAsync (EltaDex.Pool.AssetPoolItemCategory.GAME);

		// Also removes the PLAYER_REACHED_PLATFORM handler added in OnShow.
		this.UnsubscribeAll ();

	}

	public void Rematch () 
	{
		Debug.Log ("Rematch Race");

		// Set before quitting so the coming disconnect does not raise the error dialog.
		m_isQuiting = true;

		RaceEvent.Emit ("PLAYER_QUIT_RACE");
		string seedInfo = RaceWorld.LevelSeed.ToString ();

		var gamePassword = NetworkManager.FriendRacePassword;
		// The current seed's digit count is cut from the end of the password and the seed
		// appended, e.g. "room42" with seed 77 becomes "room"+"77" = "room77"; the password must
		// be at least as long as the seed text.
		var gameParts = NetworkManager.FriendRacePassword.Substring (0, NetworkManager.FriendRacePassword.Length - seedInfo.Length);
		var newGamePassword = gameParts + seedInfo;

		DashLegends.UserRequests.UpdateGameID (gamePassword, newGamePassword);

		ViewManager.TransitionTo ("Lobby", newGamePassword);
	}

	public void Quit (string transitionTo = "Shop") 
	{
		// Unsubscribing first means none of this view's handlers react to the quit event or to
		// later network events.
		this.UnsubscribeAll ();

		Debug.Log ("Quit Race");
		m_isQuiting = true;

		RaceEvent.Emit ("PLAYER_QUIT_RACE");

		LoadingScreen.Show ();
		ViewManager.TransitionTo (transitionTo);
	}

	public void ShowAd()
	{
		bool showAd = false;

		if (Ads.GetFirstReadyVendor () != null) 
		{
			showAd = true;
		}
			
		// In the editor the reward button is shown even with no ad vendor ready.
		if (Application.isEditor) {
			showAd = true;
		}

		if (!showAd) 
		{
			return;
		}

		GetButton ("Button_Reward").gameObject.SetActive (true);
		GetButton ("Button_Reward").transform.DOPunchScale (new Vector3 (0.6f, 0.6f, 0.6f), 0.6f, 5, 0.2f);
	}

	public void ShowShopButton ()
	{
		SetLabel ("Text_Home_Shop", EltaDex.Utils.L.T ("home_shop"));

		// The button becomes visible only when the delayed punch starts, one second later.
		GetButton ("Button_Shop").transform.DOPunchScale (new Vector3 (0.6f, 0.6f, 0.6f), 0.6f, 5, 0.2f).SetDelay(1f).OnStart( () => {

			GetButton ("Button_Shop").gameObject.SetActive (true);

		});
	}

	/// <summary>
	/// Rank is the number of other entries with a larger x, so 0 is the furthest right. On an exact
	/// tie, this entry is nudged left and loses the tie. Because the list is shared across calls,
	/// the nudge also separates the later ranks. For x = [10, 10, 5], index 0 becomes 9.9999 and
	/// gets rank 1, and index 1 then gets rank 0.
	/// </summary>
	public int ResolveFinalPositionFromX( ref System.Collections.Generic.List<Vector3> l, int index ) 
	{
		int finalPosition = 0;

		for (int i = 0; i < l.Count; i++) 
		{
			if (index == i) 
			{
				continue;
			}

			if (l[index].x == l [i].x) 
			{
				l[index] -= new Vector3 (0.0001f, 0f, 0f);
			}

			if (l[index].x < l [i].x) 
			{
				finalPosition++;
			}
		}

		return finalPosition;
	}

	public void OnTimeoutExpired( RaceEvent e ) 
	{
		// Only the master decides the final places and sends the teleports.
		if (!PhotonNetwork.isMasterClient) 
		{
			return;
		}
		System.Collections.Generic.List<Vector3> finishedPositions = new System.Collections.Generic.List<Vector3>();
		System.Collections.Generic.List<PhotonView> remainingPlayers = new System.Collections.Generic.List<PhotonView> ();

		// Slots are indexed by x rank, so Players.Count must not exceed MAX_PLAYERS.
		for (int i = 0; i < Globals.MAX_PLAYERS; i++) 
		{
			remainingPlayers.Add (null);
		}

		// store positions of players
		for( int i = 0 ; i < RaceWorld.Players.Count ; i++ )
		{
			finishedPositions.Add( RaceWorld.Players[i].transform.position );
		}

		for (int i = 0; i < RaceWorld.Players.Count; i++) 
		{
			var n = RaceWorld.Players [i];

			// Finished players still count in the ranking through finishedPositions, but their
			// slots stay null and are skipped.
			if (RaceWorld.FinishedPlayers.Contains (n)) 
			{
				continue;
			}

			int position = ResolveFinalPositionFromX( ref finishedPositions, i );

			remainingPlayers[position] = n;
		}

		// get the first index after the finished players
		int placeIndex = RaceWorld.GetFirstFreePlaceIndex();

		for (int i = 0; i < remainingPlayers.Count; i++) 
		{
			if (remainingPlayers [i] == null) 
			{
				continue;
			}
				
			// Rank i is placed (4-i)*2.5 to the right of the finish line, e.g. rank 0 at +10 and
			// rank 4 at 0.
			remainingPlayers[i].RPC( "TeleportToFinishLine", PhotonTargets.All, new object[] { placeIndex++, RaceWorld.FinishLine.position + new Vector3((4-i)*2.5f, 0f, 0f) } );

		}
	}

	public void RaceEvent_PlayerFinished(RaceEvent data)
	{
		var d = data.playerFinishData;

		double time = (double)d ["time"];

		// Only the first finisher's time is kept; it becomes the timeout's reference.
		if (data.finishIndex == 0) 
		{
			firstFinishedTime = time;
		}
	}

	public void CheckForFirstFinishedPlayer()
	{
		// Sends at most once: TIMEOUT_STARTED sets m_timeoutStarted on receipt, and the timer is
		// stopped right after sending.
		if (!PhotonNetwork.isMasterClient || firstFinishedTime < 0 || m_timeoutStarted) 
		{
			return;
		}

		NetworkManager.Get().photonView.RPC ("StartRaceTimeout", PhotonTargets.All, new object[] { firstFinishedTime } );

		EltaDex.Utils.Timer.Stop (tagWaitForFirstFinished);
	}

	public void RaceEvent_LocalPlayerFinished(RaceEvent e) 
	{
		viewButtons ["Button_ShowSettings"].gameObject.SetActive (false);
	}

	public void Race_CheckIfSorted()
	{
		// don't trigger this if we're already done or if level isn't loaded
		if (m_allPlayersSorted || !m_levelLoaded) 
		{
			return;
		}

		// check if we're all sorted
		for (int i = 0; i < RaceWorld.NumPlayers; i++) 
		{
			var player = RaceWorld.Players [i];

			if (player.CharacterController ().raceOrder == -1) 
			{
				Debug.Log ("NON SORTED!");
				return;
			}
		}

		// Set before starting the timer so later calls from sort or removal events cannot start
		// the ready sequence twice.
		m_allPlayersSorted = true;

		EltaDex.Utils.Timer.Wait (0.1f, Race_WaitForReadyState).Owner (this).Tag(tagRunWaitForReady).Unique().Start ();
	}

	void Race_WaitForReadyState()
	{
		RaceEvent.Emit ("RACE_ARRANGE");
		RaceEvent.Emit ("RACE_READY");

		// After this, player removals no longer re-check sorting and a master switch no longer
		// re-sorts.
		m_raceHasStarted = true;

		// Start time for the 30-second limit on waiting for ready players.
		System.DateTime stateTimeStart = System.DateTime.UtcNow;

		EltaDex.Utils.Timer.Create (0.1f, -1).Owner (this).OnStep (delegate () {

			bool allReady = true;

			for(int i=0; i < PhotonNetwork.playerList.Length; i++)
			{
				var playerInfo = PhotonNetwork.playerList[i];

				if(playerInfo == null)
				{
					continue;
				}

				var player = RaceWorld.GetPlayerByPlayerID(playerInfo.ID);

				// Players without a character or controller are skipped and count as ready.
				if( player == null || player.CharacterController() == null )
				{
					continue;
				}
				else if( !player.CharacterController().IsReadyForRacing )
				{
					allReady = false;
					break;
				}
			}

			if( allReady )
			{
				Globals.NETWORK_MASTER_CLIENT_TIMEOUT = 2f;

				// The master handles ALL_PLAYERS_READY by sending StartCountdown to everyone with
				// PhotonNetwork.time.
				EltaDex.Utils.Timer.Wait (0.1f, delegate {
					RaceEvent.Emit("ALL_PLAYERS_READY");
				}).Owner(this).Tag(tagAllPlayersReady).Start ();
				

				EltaDex.Utils.Timer.Stop (tagWaitForReadyPlayers);
			}

			// After 30 seconds without all players ready, an error dialog sends the player out
			// through Quit.
			if( (System.DateTime.UtcNow-stateTimeStart).TotalSeconds > 30 ) 
			{
				ViewManager.ShowErrorDialog( EltaDex.Utils.L.T("lobby_photon_timeout"), EltaDex.Utils.L.T("button_ok"), delegate {
					Quit();
				});
				EltaDex.Utils.Timer.Stop (tagWaitForReadyPlayers);
			}

		}).Tag(tagWaitForReadyPlayers).Owner(this).Unique().Start();
	}

	public override void SubscribeEvents ()
	{
		this.On ("BACK_BUTTON", delegate (UIEvent e) {
			hideSettingsTween.PlayBackwards ();
		});

		this.On<RaceEvent> ("PLAYER_FINISHED", RaceEvent_PlayerFinished );

		this.On<RaceEvent> ("LOCAL_PLAYER_FINISHED", RaceEvent_LocalPlayerFinished );

		this.On<RaceEvent> ("TIMEOUT_EXPIRED", OnTimeoutExpired );

		this.On ("TIMEOUT_STARTED", delegate (RaceEvent e) {
			m_timeoutStarted = true;
		});

		// Only IsPlayer characters set the flag, which then suppresses the disconnect dialog.
		this.On ("PLAYER_REACHED_PLATFORM", delegate (RaceEvent e) {
			if(!e.character.IsPlayer) {
				return;
			}

			playerHasReachedPlatform = true;
		});

		this.On ("COUNTDOWN_STARTED", delegate (RaceEvent e) {
			LevelCamera.Get().Init();
			LoadingScreen.Hide();
		} );

        this.On("ALL_PLAYERS_READY", delegate (RaceEvent e)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }

            Debug.Log("Sending StartCountdown");
            NetworkManager.Get().photonView.RPC("StartCountdown", PhotonTargets.All, new object[] { PhotonNetwork.time });
        });

		this.On ("PHOTON_ON_DISCONNECT", delegate (NetworkEvent e) {

			if (playerHasReachedPlatform || m_isQuiting) 
			{
				return;
			}

			ViewManager.ShowErrorDialog( EltaDex.Utils.L.T("lobby_photon_disconnect"), EltaDex.Utils.L.T("button_ok"), delegate {
				Quit();
			});
		});

		this.On ("PHOTON_ON_CONNECT_ERROR", delegate (NetworkEvent e) {

			var msg = e.errorMessage;
		
			Debug.Log ("Photon Network Error: " + msg);

			ViewManager.ShowErrorDialog( EltaDex.Utils.L.T("lobby_photon_disconnect"), EltaDex.Utils.L.T("button_ok"), delegate {

				Quit();
			});

		});

		this.On ("PHOTON_MASTERCLIENT_ROLE", delegate (NetworkEvent e) {

			// A client that becomes master sorts the lobby only before the race starts and before
			// any sort has arrived.
			if (!m_raceHasStarted && !m_gotRaceSorted) 
			{
				NetworkManager.SortPlayersInLobby ();
			}
		});

		this.On ("RACE_SORT_RECEIVED", delegate (RaceEvent e) {
			m_gotRaceSorted = true;
			Race_CheckIfSorted();
		});

		this.On ("PLAYER_REMOVED", delegate (NetworkEvent e) {

			// Before the start, a removed player may have been the last unsorted one, so sorting
			// is checked again.
			if (m_raceHasStarted) 
			{
				return;
			}

			Race_CheckIfSorted();

		});

		this.On ("LOCAL_PLAYER_REACHED_PLATFORM", delegate (RaceEvent e) {
			ShowAd();
		});

		// only show tuts once
		if (DashLegends.User.Current.analytics.games_played == 0) 
		{
			this.On ("RACE_STARTED", delegate (RaceEvent e) {
				
				EnableTutorialHints ();

			});
		}
	}

	void EnableTutorialHints()
	{
		// first run 
		DashLegends.Notifications.Show (EltaDex.Utils.L.T ("tap_to_jump", "Tap to Jump"), 4f);

		// Local flags captured by the handlers, so each hint appears at most once per
		// EnableTutorialHints call.
		bool hasShownWeaponNotif = false;

		this.On ("TARGET_COLLECTABLE_ORB", delegate (PlayerEvent e) {

			// When there is no LocalPlayer, the sender check is skipped and any sender's event
			// counts.
			if (Character.LocalPlayer != null && e.sender != Character.LocalPlayer.gameObject) 
			{
				return;
			}

			if (hasShownWeaponNotif) 
			{
				return;
			}

			hasShownWeaponNotif = true;

			DashLegends.Notifications.Show (EltaDex.Utils.L.T ("tap_use_weapon", "Tap the WEAPON BUTTON"), 4f);
		});
			
		bool hasShownPetNotif = false;

		this.On ("STAR_BAR_UPDATED", delegate (PlayerEvent e) {

			var player = e.character;
		
			if (player == null || !player.IsPlayer) 
			{
				return;
			}

			if (!player.CanMount ()) 
			{
				return;
			}

			if (hasShownPetNotif) 
			{
				return;
			}

			hasShownPetNotif = true;

			DashLegends.Notifications.Show (EltaDex.Utils.L.T ("tap_to_use_pet", "Tap the PET BUTTON"), 4f);
		});

		this.Once ("PERFORM_KILL", delegate (PlayerEvent e) {

			DashLegends.Notifications.Show (EltaDex.Utils.L.T ("encourage_kill", "HA! You're a PRO!"), 4f);
		});
	}

	public override void OnButton_Close () 
	{
		// Skill cards are burned only when leaving through the close button.
		if (RaceWorld.LocalCharacter != null && RaceWorld.LocalCharacter.Weapon != null) 
		{
			RaceWorld.LocalCharacter.Weapon.BurnSkillCards ();
		}

		Quit();
	}

	public void OnButton_Home () 
	{
		Quit ();
	}

	/// <summary>
	/// Friend races rematch with a new game ID, offline practice reconnects in place, and all other
	/// race types return to the Lobby.
	/// </summary>
	public void OnButton_Race() 
	{
		if (NetworkManager.raceType == RaceType.FRIEND_RACE) 
		{
			Rematch ();
			return;
		}

		if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE ) 
		{
			ViewManager.Hide ("Race", null);
			LoadingScreen.Show (true, true);

			EltaDex.Statistics.Analytics.SendActionEvent ("OfflinePractice");

			NetworkManager.SetRaceOptions (RaceType.OFFLINE_PRACTICE, string.Empty);
			NetworkManager.Get ().Connect ();
			return;
		}

		Quit ("Lobby");
	}

	public void OnButton_ShowSettings () 
	{
		hideSettingsTween.PlayBackwards ();
	}

	public void OnButton_HideSettings () 
	{
		hideSettingsTween.Restart ();
	}

	public void OnButton_Reward ()
	{
		EltaDex.Statistics.Analytics.SendActionEvent ("RewardRace");

		DashLegends.UserEconomy.ShowIncentivizedAd (delegate {

			EltaDex.Economy.Store.GiveReward ("watch_ad");

		});
	}

	void OnApplicationPause(bool isPaused) 
	{
		// On resume, a timed-out network session is ended by disconnecting Photon.
		if (!isPaused && GameBoot.IsNetworkTimedout ()) 
		{
			PhotonNetwork.Disconnect ();
		}
	}

}
