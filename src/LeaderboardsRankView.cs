/*
 * Renders one leaderboard row from a JSON entry and its 1-based place. It highlights the row if
 * the entry's username equals the current user's, and opens that user's card when the profile
 * button is tapped. A league icon from the cached prefabs is shown when the entry has a league_id;
 * otherwise the plain place container is shown instead.
 */
using UnityEngine;
using LitJson;
using TMPro;
using UnityEngine.UI;
using DashLegends;

public class LeaderboardsRankView : MonoBehaviour
{
    public TextMeshProUGUI place;
    public TextMeshProUGUI level;
    public TextMeshProUGUI username;
    public TextMeshProUGUI xp;
    public RectTransform isYou;
	public Button profileButton;
    public Image backgroundImage;
	public RectTransform leagueIconContainer;
    public RectTransform leaguePlaceContainer;


    public void FromData(JsonData data, int placeNum)
    {
		// Rows can be filled more than once, so the previous league icon is cleared before a new
		// one may be added.
		leagueIconContainer.DestroyChildren();
		
		if (data["username"].ToString() != User.Current.username) {
			isYou.gameObject.SetActive(false);
			backgroundImage.color = Color.white;
			
		} else {
			backgroundImage.color = Color.yellow;
			isYou.gameObject.SetActive(true);
		}

		// Clearing first keeps one listener per fill; without it a reused row would open several
		// user cards per tap.
		profileButton.onClick.RemoveAllListeners();
		profileButton.onClick.AddListener(
			()=>
			{
				// The username is read at tap time from the captured entry.
				ViewManager.Show("UserCard", data["username"].ToString());
			}
		);


		place.text = placeNum.ToString();
		xp.text = data["league_points"].ToString();
		username.text = data["username"].ToString();
		level.text = data["level"].ToString();

        
		//Setup Pure League Icon
		if (data.Keys.Contains("league_id")) {
            leaguePlaceContainer.gameObject.SetActive(false);
            // The league id arrives as JSON and is parsed from its text, then mapped to a master
            // name whose cached prefab is named name + "Icon".
            string master = GameBalance.GetLeagueMasterNameById(int.Parse(data["league_id"].ToString()));
			GameObject leaguePrefab = Cache.Get<GameObject>(master + "Icon");
			GameObject leagueIconObject = Instantiate(leaguePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			RectTransform leagueIconTransform = leagueIconObject.GetComponent<RectTransform>();
        
			leagueIconTransform.SetParent(leagueIconContainer, false);

        }else {
             leaguePlaceContainer.gameObject.SetActive(true);
        }
    }
}
