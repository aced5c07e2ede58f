/*
 * Shows one of two leaderboards, friends or the current league's top ranks, as a list of rank
 * rows. Loading may switch the chosen board, then asks LeagueRanks for that board's data; on
 * success it calls Updated, and on a real error it shows a dialog whose OK button returns to Home.
 * Drawing reads the cached list for the chosen board from LeagueRanks and fills one row per entry
 * with its place number.
 */
using UnityEngine;
using LitJson;
using TMPro;
using EltaDex.Misc;
using EltaDex.Utils;

public class RanksTableView : TableView
{
    /// <summary>
    /// Kept out of serialization, so it starts at the enum default and then holds the last board
    /// requested.
    /// </summary>
    [System.NonSerialized]
    public LeaderboardsType currentLeaderboard;

    public TextMeshProUGUI m_sectionTitleText;

	public override void OnLoadItems(object data)
    {
        // Null reloads the board already chosen, e.g. on a refresh.
        if (data != null)
        {
            // The data is unboxed as int first, so the enum must be passed as its integer value.
            LeaderboardsType leaderboardsType = (LeaderboardsType)(int)data;

            currentLeaderboard = leaderboardsType;
        }

        switch (currentLeaderboard)
        {
            case LeaderboardsType.FRIENDS:
                LeagueRanks.GetFriendsRanks(()=>
                {
                    Updated<RanksTableView>();
                },
                (errorCode) =>
                {
                    // ErrorCode.NONE reaches this callback too and is ignored.
                    if (errorCode != ErrorCode.NONE)
                    {
                        Debug.Log(errorCode.Message());

                        ViewManager.ShowErrorDialog(
                            errorMessage: errorCode.Message(), 
                            buttonLabel: "OK", 
                            action: () => { 
                                // Leaving to Home avoids staying on a list whose data failed to
                                // load.
                                ViewManager.TransitionTo("Home"); 
                            } );
                    }
                 }
                );
              break;
            case LeaderboardsType.TOP10:
                LeagueRanks.GetCurrentLeagueTopRanks(
                    () =>
                    {
                        Updated<RanksTableView>();
                    }, 
                    (errorCode) =>
                    {
                        if (errorCode != ErrorCode.NONE)
                        {
                            Debug.Log(errorCode.Message());

                            ViewManager.ShowErrorDialog(
                                errorMessage: errorCode.Message(),
                                buttonLabel: "OK",
                                action: () =>
                                {
                                    ViewManager.TransitionTo("Home");
                                });
                        }
                    }
                    );
                break;
        }
    }

    public override void OnUpdateItemsGUI()
    {
        // Any board value other than these two draws nothing.
        switch (currentLeaderboard)
        {
            case LeaderboardsType.FRIENDS:
                UpdateRanksUI(LeagueRanks.friendsRanks, L.T("friends_header_friends"));
                break;
            case LeaderboardsType.TOP10:
                UpdateRanksUI(LeagueRanks.currentLeagueTopRanks, L.T("top_10"));
                break;
        }
    }



	void UpdateRanksUI(System.Collections.Generic.List<JsonData> rankList, string sectionTitle)
    {
        L.SetText(m_sectionTitleText, sectionTitle);

        for (int i = 0; i < rankList.Count; i++)
        {
            GameObject rankViewObject = NewItem();

            // A failed row is skipped, but place numbers still come from the list index, so the
            // rows after it keep their true ranks.
            if (rankViewObject == null)
            {
                Debug.Log("League Item is null..");
                continue;
            }

            AddItem(rankViewObject);

            LeaderboardsRankView leagueRankView = rankViewObject.GetComponent<LeaderboardsRankView>();

            JsonData weeklyLeagueRank = rankList[i];

            // Places are 1-based: the entry at index 2 is shown as place 3.
            leagueRankView.FromData(weeklyLeagueRank, i+1);
        }
    }
}
