/*
 * Boots the game and runs its login and reload cycle. Awake stores the singleton, fixes frame rate
 * and screen sleep, and adds the view, network and Photon view components. Start sets up
 * localization, the REST client and developer settings, shows "Loading", then runs Init a moment
 * later. Init loads the subsystems over several frames, reporting loading progress, then
 * subscribes the online, offline and login handlers and checks the connection. The online path
 * syncs time, checks the version and reaches Account.Init, while login success loads account data
 * and opens the first screen. Errors, a new Facebook link and long background stays all call
 * ReloadApp, which clears state and runs Init again.
 */
using System;
using UnityEngine;
using LitJson;
using Photon;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Utils;
using DashLegends;

public class GameBoot : Photon.MonoBehaviour, IGameEvent
{
	//assets
	public GameBalanceData m_gameBalanceData;
	public Achievements m_achievements;
	public LevelAssets assets;
	public Backgrounds levelBackgrounds;
	public LevelSegmentList levelSegmentList;

	/// <summary>
	/// Set in Awake; Get returns null before that, and InitSubSystems reads the inspector assets
	/// through Get(), so Init needs a live instance.
	/// </summary>
	private static GameBoot s_instance = null;
	public static DateTime ON_BACKGROUND_TIME = DateTime.UtcNow;
	/// <summary>
	/// When true, pausing still schedules notifications, but the background time is not recorded
	/// and resuming never reloads.
	/// </summary>
	public static bool IGNORE_BACKGROUND_CHECK = false;

	void Awake()
	{
		s_instance = this;

		//Setup json parser.
		AntiCheatLitJson.Register();

		Application.targetFrameRate = 60;
		Screen.sleepTimeout = (int)UnityEngine.SleepTimeout.NeverSleep;

		DeviceInfo.Init();
		DG.Tweening.DOTween.Init(false, true, null);

		ViewManager view = gameObject.AddComponent<ViewManager>();
		NetworkManager networkManager = gameObject.AddComponent<NetworkManager>();
		PhotonView networkView = gameObject.AddComponent<PhotonView>();
		networkView.viewID = 2;
	}

	public static GameBoot Get()
	{
		return s_instance;
	}
	void Start()
	{
		L.Init();

		RestAPI.Init(DEPLOYMENT_TYPE.PRODUCTION);

		Developer.Init();
		Globals.RATE_GAME_URL = Developer.StoreURL();
		// Developers use the language from their developer settings; everyone else uses the saved
		// preference, or "English" if none is saved.
		L.SetLanguage(Globals.ISDEVELOPER ? Developer.Language().ToString() : PlayerPrefs.GetString("user_langauge", "English"));

		ViewManager.Show("Loading");

		// The timer is owned by "GameManager", the same owner name the event subscriptions use.
		Timer.Wait(0.1f, Init).Owner("GameManager").Start();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			UIEvent.Emit("BACK_BUTTON");
		}
	}

	public static void Init()
	{
		// InitSubSystems receives this flow's step and advances it only after its own steps
		// finish, so handlers and the connection check come after every subsystem is loaded.
		ControlFlow.Create()
			.Add(InitSubSystems)
			.Add((step) =>
			{
				InitEvents();
				ConnectionIntegrity.CheckConnection();

				step.SuccessNext();
			})
			.Start();
	}

	public static void ReloadApp()
	{
		UserStatusService.StopPolling();
		NetworkManager.ReloadApp ();

		ViewManager.HideAllModal();
		ViewManager.TransitionTo("Loading");

		// The connection is checked again, which ConnectionIntegrity skips while it counts as online.
		Globals.IsOnline = false;
		Init();
	}

	public static void InitEvents()
	{
		// Clearing this owner's subscriptions first keeps repeated Init calls from ReloadApp from
		// stacking handlers; the Once handlers then fire a single time per run.
		GameEvent.UnsubscribeAll("GameManager");

		GameEvent.Once<ClientEvent>("GameManager", "ONLINE_MODE", ClientEvent_ONLINE);
		GameEvent.Once<ClientEvent>("GameManager", "OFFLINE_MODE", ClientEvent_OFFLINE);
		GameEvent.Once<ClientEvent>("GameManager", "USER_LOGIN_SUCCESS", ClientEvent_UserLoginSucess);
		GameEvent.Once<ClientEvent>("GameManager", "USER_LOGIN_ERROR", ClientEvent_UserLoginError);

		GameEvent.On<ErrorEvent>("GameManager", "ERROR_THROWN", (e) =>
		{
			// A missing user while still on the Loading screen is left to the login flow, so no
			// dialog appears.
			if(e.code == ErrorCode.USER_NOT_FOUND && ViewManager.IsViewVisible("Loading"))
			{
				return;
			}

			string userID = User.Current != null ? User.Current.id : string.Empty;
			string clientID = User.Current != null ? User.Current.clientId : string.Empty;
			// Offline errors are dropped silently, even though the user ids were already read.
			if (Globals.IsOnline == false) return;

			ViewManager.ShowErrorDialog(e.message, "OK", () =>
			{
				ReloadApp();
			});
			Debug.Log("GameManager::ERROR_THROWN:" + e.code + " " + e.message + ", " + userID + ", " + clientID);
		});
	}

	public static void InitSubSystems(IControlFlowStep completed)
	{
		ControlFlow.Create()
			.Add( (step) =>
			{
				Ads.Init();
				Gear.Init();
				DashLegends.RemoteSettings.Init();
				GameAssets.Init();
				SkillCards.Init();
				UserEconomy.Init();
				User.Init();
				DailyQuestMap.Init();
				// Achievements and GameBalance take their data from the assets assigned to this
				// component in the inspector.
				Achievements.Init(Get().m_achievements);
				GameBalance.Init(Get().m_gameBalanceData);
				NotificationPopup.Init();

				AnalyticsService.Init();

				// Progress goes 0.3, 0.6 and 0.8 across these steps, and reaches 1.0 on login
				// success.
				ClientEvent.Emit("LOADING_PROGRESS", null, 0.3f, "Loading Audio..");
				step.SuccessNext();
			})
			.WaitAFrame()
			.Add( (step) =>
			{
				AssetPool.Init();
				AssetPool.PreAllocate(AssetPoolItemCategory.BOOT);

				ParticlesMap.Init();
				EltaDex.Audio.Init();
				SkillSystem.Init();

				ClientEvent.Emit("LOADING_PROGRESS", null, 0.6f, "Loading Graphics..");
				step.SuccessNext();
			} )
			.WaitAFrame()
			.Add( (step) =>
			{
				Themes.Init(Get().assets, Get().levelBackgrounds);
				LevelSegmentList.Init(Get().levelSegmentList);
				RaceWorld.Init();

				DeviceInfo.DetectDeviceProfile();

				ClientEvent.Emit("LOADING_PROGRESS", null, 0.8f, "Logging In..");
				step.SuccessNext();
			})
			.Start( (result) =>
			{
				// completed is null-checked so this method can also run outside a parent flow.
				if(completed != null)
				{
					completed.SuccessNext();
				}
			});
	}

	public static void InitOffline()
	{
		Globals.IsOnline = false;

		// With no cached user there is nothing to play offline, so the player can only reload.
		if(User.Current == null)
		{
			ViewManager.ShowErrorDialog(ErrorCode.SERVER_ERROR.Message(), "OK", () =>
			{
				ReloadApp();
			});
			return;
		}

		UserPolicy.Init();
		ViewManager.TransitionTo("Shop");
	}

	public static void ClientEvent_OFFLINE(ClientEvent e)
	{
		Debug.Log("Client is offline..");
		InitOffline();
	}
	public static void ClientEvent_ONLINE(ClientEvent e)
	{
		RestTime.Sync(() =>
		{
			PerformLatestVersionCheck();
		});
	}

	public static void PerformLatestVersionCheck()
	{
		VersionManager.IsNewVersionAvailable((manifest) =>
		{
			// A manifest equal to the local one means no update, so boot continues; otherwise boot
			// stops at the update dialog.
			if(manifest == VersionManager.GetLocalManifest())
			{
				Account.Init();
				return;
			}

			// The CHANGES_NONE marker is replaced with an empty string so it never shows in the
			// dialog.
			string changes = manifest.changes == PlatformManifest.CHANGES_NONE ? string.Empty : manifest.changes;
			ViewManager.ShowNotificationDialog("New version available: " + manifest.version + "\n\n" + changes, L.T("button_get", "GET"), () =>
			{
				Application.OpenURL(manifest.updateURL); 
			});
		},
		(error) =>
		{
			ViewManager.ShowErrorDialog(ErrorCode.NO_INTERNET_ACCESS.Message(), "OK", () =>
			{
				ReloadApp();
			});
		});
	}

	public static void ClientEvent_UserLoginSucess(ClientEvent e)
	{
		ClientEvent.Emit("LOADING_PROGRESS", null, 1f, "LOGGED IN..");

		if(Developer.UseHeatmap())
		{
			Heatmap.Init();
		}

		RestAPI.GetCurrentAccountData((userData) =>
		{
			Achievements.FromRemoteUserData(userData);

			User newCurrent = User.Create(userData);

			// Server data is copied into the existing User.Current instead of replacing it.
			User.Current.CopyUserdata(newCurrent);

			// A newly linked Facebook id is saved as linked and the app reloads; on the second
			// pass fbIsLinked is true, so login continues normally.
			if(newCurrent.fbId.Length > 0 && !User.Current.fbIsLinked)
			{
				User.Current.fbIsLinked = true;
				User.SyncLocal();

				ReloadApp();
				return;
			}

			DailyQuestMap.Ready();
			User.InitServices();            
			ChatSystem.Init();
			UserEconomy.BalanceFromJSON(userData);
            UserEconomy.CheckDueRewards();
			UserCards.FromRemoteJSON(userData);
			Gear.FromJSON(userData);
			User.SyncLocal();

			AnalyticsService.InitCrashReport();

			Debug.Log("Welcome user: " + User.Current.username);
			ClientEvent.Emit("USER_DATA_UPDATED_AFTER_LOGIN");
			GameBalance.ValidateProgressCurve();

			ViewManager.TransitionTo(User.Current.verified ? "Shop" : "HeroSelect");

			// Unverified users see HeroSelect once; marking them verified sends later logins to
			// the Shop.
			if(!User.Current.verified)
			{
				User.Current.verified = true;
				User.SyncRemoteStatuses();
			}

			DashLegends.RemoteSettings.BootComplete();
		}
		,(error) =>
		{
			Debug.Log("Rest API: " + error.Message());

			ViewManager.ShowErrorDialog(error.Message(), "OK", () =>
			{
				ReloadApp();
			});
		});
	}

	public static void ClientEvent_UserLoginError(ClientEvent e)
	{
		ErrorCode errorCode = e.errorCode;

		// Other error codes are ignored here while a user exists.
		if(errorCode == ErrorCode.SERVER_ERROR || User.Current == null)
		{
			ViewManager.ShowErrorDialog(errorCode.Message(), "OK", () =>
			{
				ReloadApp();
			});

			return;
		}
	}

	private void OnDestroy()
	{
		this.UnsubscribeAll();
	}

	public static bool IsBackgroundTooLong()
	{
		// Example: entering the background at 10:00:00 and checking at 10:05:00 compares 300
		// seconds against TIME_BACKGROUND_TOO_LONG.
		return (DateTime.UtcNow - Globals.TIME_ENTERED_BACKGROUND).TotalSeconds > Globals.TIME_BACKGROUND_TOO_LONG;
	}

	public static bool IsNetworkTimedout()
	{
		// This returns false when the stay already counts as too long or no race is running; only
		// a shorter stay during a race is compared against NETWORK_IN_BACKGROUND_TIMEOUT.
		if(IsBackgroundTooLong() || NetworkManager.raceType == RaceType.NONE) 
		{
			return false;
		}

		return (DateTime.UtcNow - Globals.TIME_ENTERED_BACKGROUND).TotalSeconds > Globals.NETWORK_IN_BACKGROUND_TIMEOUT;
	}

	private void OnApplicationPause(bool isPaused)
	{
		// Notifications toggle before the ignore check, so this happens even when
		// IGNORE_BACKGROUND_CHECK is set.
		if(isPaused)
		{
			UserPolicy.ScheduleLocalNotifications();
		}
		else
		{
			UserPolicy.UnscheduleLocalNotifications();
		}
		
		if(IGNORE_BACKGROUND_CHECK)
		{
			return;
		}

		if(isPaused)
		{
			Globals.TIME_ENTERED_BACKGROUND = DateTime.UtcNow;
		}
		else
		{
			// Resuming before a login has completed never reloads, however long the app was away.
			if(User.Current == null || User.Current.HasLoggedIn == false)
			{
				return;
			}

			if(IsBackgroundTooLong())
			{
				ReloadApp();
			}
		}
	}

	private void OnApplicationQuit()
	{
		ClientEvent.Emit("APP_IS_QUITING");
	}
}
