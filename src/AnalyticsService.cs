/*
 * Chooses which analytics back ends receive game data and wires game events to them. Init empties
 * the inherited service list, adds one service object for each enabled static flag, subscribes the
 * event handlers, then sets IsEnabled to the opposite of Globals.ISDEVELOPER. Each handler turns
 * one game event into a single Analytics call, reading level, league or id from
 * DashLegends.User.Current when the event fires.
 */
using UnityEngine;
using EltaDex.Statistics;
using EltaDex.Utils;

public class AnalyticsService:Analytics {

	public static bool useGoogleAnalytics 	= true;
	public static bool useGameAnalytics 	= true;
	public static bool useUnityAnalytics 	= false;
	public static bool crashReport 			= false;
		
	public static void Init(){
		// Emptying the list first means a second Init call replaces the services instead of adding
		// a second copy of each.
		supportedServices.Clear();

		if (useGoogleAnalytics){
			supportedServices.Add(new DashLegends.Google_AnalyticsService());
		}
		if (useGameAnalytics){
			supportedServices.Add(new DashLegends.GA_AnalyticsService());
		}
		if (useUnityAnalytics){
			supportedServices.Add(new DashLegends.UA_AnalyticsService());
		}

		InitEvents();

		IsEnabled = !Globals.ISDEVELOPER;
	}

	public static void InitCrashReport(){
		if (crashReport){
			return;
		}

		// The flag is only set here, so a second call returns at the check above.
		crashReport = true;
	}
		
	public static void InitEvents(){

		// Every handler below is registered under the "Analytics" group, so removing that group
		// first lets InitEvents run again without firing each event twice.
		GameEvent.UnsubscribeAll("Analytics");

		GameEvent.On<ClientEvent>("Analytics", "USER_LOGIN_SUCCESS", (e) => {
			StartSession();
		} );

		GameEvent.On<ClientEvent>("Analytics", "USER_DATA_UPDATED_AFTER_LOGIN", (e) => {
			SetUserID(DashLegends.User.Current.id);
		} );

		GameEvent.On<RaceEvent>("Analytics", "RACE_READY", (e) => {
			SendActionEvent(DashLegends.AnalyticsGlobals.RaceStarted);
		} );

		GameEvent.On<RaceEvent>("Analytics", "LOCAL_PLAYER_FINISHED", (e) => {
			SendActionEvent(DashLegends.AnalyticsGlobals.RaceFinished);
		} );

		GameEvent.On<RaceEvent>("Analytics", "PLAYER_QUIT_RACE", (e) => {
			SendActionEvent(DashLegends.AnalyticsGlobals.RaceQuit);
		} );

		GameEvent.On<NetworkEvent>("Analytics", "PHOTON_ON_CONNECT_ERROR", (e) => {
			SendActionEvent(DashLegends.AnalyticsGlobals.RaceConnectError);
		} );

		GameEvent.On<UIEvent>("Analytics", "VIEW_SHOWING", (e) => {
			SendShowViewEvent(e.viewName);
		} );

		GameEvent.On<UserEvent>("Analytics", "ON_NEW_LEVEL", (e) => {
			SendLevelUpEvent((int)DashLegends.User.Current.level);
		} );

		GameEvent.On<UserEvent>("Analytics", "ON_NEW_LEAGUE", (e) => {
			SendLeagueUpEvent((int)DashLegends.User.Current.league_id);
		} );

	}
}
