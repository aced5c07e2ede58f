/*
 * Simulates races against the live user profile. OnInit logs the current user's stats and wires a
 * button that runs a chosen number of races at a chosen finishing place. The button merges the
 * resulting stat changes and achievement data into one table and sends it with RestAPI.UserUpdate.
 * Start initialises the developer, user and achievement systems.
 */
using System;
using System.Collections;
using DashLegends;
using EltaDex.Misc;
using UnityEngine;
using UnityEngine.UI;

public class Test_PlayerRanks: MonoBehaviour
{
	public GameBalanceData gameBalanceData;
    public Achievements achievementData;

	void Start()
    {
        Developer.Init();
		
        User.Init();

		Achievements.Init(achievementData);
    }

    private void OnInit()
    {
        Debug.Log("Logged in with user: " + User.Current.username);
        Debug.Log("League Points: " + User.Current.league_points);
        Debug.Log("League Id: " + User.Current.league_id);
        Debug.Log("Xp Points: " + User.Current.xp);

        GameBalance.Init(gameBalanceData);

        InputField gamesCountInput = GameObject.Find("gameCount").GetComponent<InputField>();
        InputField finishedPlaceInput = GameObject.Find("finishedPlace").GetComponent<InputField>();
        Button finishBtn = GameObject.Find("finishBtn").GetComponent<Button>();
        // Clearing the listeners first stops a repeated OnInit from stacking a duplicate handler.
        finishBtn.onClick.RemoveAllListeners();
        finishBtn.onClick.AddListener ( () => {

            int gamesCount = Convert.ToInt32(gamesCountInput.text);
            // The field holds a 1-based place, and subtracting one gives the 0-based index, so "1"
            // becomes 0. Non-numeric text makes Convert.ToInt32 throw.
            int finishedPlace = Convert.ToInt32(finishedPlaceInput.text) - 1;
            Hashtable merged = new Hashtable();

            // Each iteration applies the stats of one race, so a count of zero or less adds no
            // race stats.
            for (int i = 0; i < gamesCount; i++)
            {
                merged.Merge(GameBalance.UpdatePostRaceStats(finishedPlace));
            }
            
            Hashtable achievementsData = Achievements.AsRemoteData();

            if (achievementsData != null)
            {
                merged.Merge(achievementsData);
            }

            Debug.Log("Simulating Race...");
            Debug.Log(User.Current.xp);
            Debug.Log(User.Current.league_points);
            Debug.Log(User.Current.league_id);

            RestAPI.UserUpdate(merged, success =>
            {
                Debug.Log("Success");
                // Local user data is resynchronised only after the server accepts the update.
                User.SyncLocal(); //Synchronize all newly saved data
            }, error =>
            {
                Debug.Log(error);
            });

        });

    }
}
