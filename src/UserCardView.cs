/*
 * Modal card showing a player's name, level, league, pet, character and game stats, with an
 * add-friend button. Given a Character object it renders directly; given a username it fetches
 * account data and renders the JSON, or shows the error in the loading label. The isFake flag set
 * while rendering decides which friend-request call the button makes, and currentUserId holds the
 * target id.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using EltaDex.Utils;
using EltaDex.Misc;
using DashLegends;

public class UserCardView : ModalView, IGameEvent {

	public RectTransform userCardPanel;
	public Image Icon_Character;
	public Image Icon_Pet;
	public Image Icon_League;

	string currentUsername = string.Empty;
	string currentUserId = string.Empty;

	bool isFake = false;

	public override void InitGUI ()
	{
		// The panel stays hidden with the loading text showing until one of the UpdateUserCardGUI
		// overloads reveals it.
		userCardPanel.gameObject.SetActive (false);

		GetLabel ("Text_Loading").gameObject.SetActive (true);
		SetLabel("Text_KDRatio", L.T("stats_kdratio"));
		SetLabel("Text_AddFriend", L.T("add_friend"));
	}

	public override void OnShow (object data)
	{
		GetButton ("Button_Close").gameObject.SetActive (true);

		currentUsername = data as string;
		Character dataCharacter = null;

		// Exact type checks only: a Character goes straight to the local render, a string triggers
		// a fetch, anything else shows nothing.
		if (data.GetType () == typeof(Character)) {
			dataCharacter = data as Character;
		} else if (data.GetType () == typeof(string)) {
			currentUsername = data as string;
		} else {
			return;
		}

		if(dataCharacter != null)
		{
			UpdateUserCardGUI (dataCharacter);
			return;
		}

        RestAPI.GetUserAccountData(
				currentUsername,														// Username
				userData => { UpdateUserCardGUI (userData); },								// onSuccess
				error => { 
					// On failure the loading label turns red and holds the error, and the close
					// button stays usable.
					GetLabel ("Text_Loading").color = Color.red;
					SetLabel ("Text_Loading", error.Message ()); 
					GetButton( "Button_Close" ).gameObject.SetActive( true );
				}														// error
			);
	}

	void UpdateRankPanel(UserGameEventAnalytics analytics)
	{
		SetLabel("Text_KDRatio_Value", analytics.KillDeathRatio().ToString("F2"));

		SetLabel("Text_RankPanelTitle", L.T("total_games", "Total Games") + ": " + analytics.games_played.ToString());

		// Progress bars are paired with places by index, so bar 0 shows place 1.
		int[] placePercentages = analytics.FinishPlaceDistribution();

		RankProgresBar[] progressbars = GetComponentsInChildren<RankProgresBar>(true);

		for (int i = 0; i < progressbars.Length; ++i) {
			// Captions join the number and suffix, e.g. index 1 gives "2nd".
			progressbars [i].SetCaption((i + 1).ToString() + PlaceID(i));
			progressbars [i].SetValue (placePercentages [i]);
		}
	}

	//From UserCard view with Character
	public void UpdateUserCardGUI(Character c)
	{
		//this is fake
		isFake = true;

		SetLabel ("Text_Username", c.Username);

		// Always offered here, without the friend or self check used by the backend overload.
		GetButton ("Button_AddFriend").gameObject.SetActive (true);
		GetButton ("Button_AddFriend").interactable = true;
		SetLabel ("Text_Level", c.level.ToString ());

		UpdateRankPanel(c.GameAnalytics);


		string leagueMaster = GameBalance.GetLeagueMasterNameById(c.league);

		SetLabel ("Text_League", GameBalance.GetLeagueNameById(c.league, true));

		Icon_League.sprite = UISprites.Get ("League", "icon_"+leagueMaster);
		Icon_Pet.sprite = UISprites.Get("Character", "icon_pet_" + c.Pet.petID);
		// Shows the raw pet id, while the backend path shows a localized pet title.
		SetLabel ("Text_Pet", c.Pet.petID);

		Icon_Character.sprite = UISprites.Get("Character", "icon_character_" + c.InventoryID);

		userCardPanel.gameObject.SetActive (true);

		GetLabel ("Text_Loading").gameObject.SetActive (false);
		GetButton ("Button_Close").gameObject.SetActive (true);

	}

	/// <summary>
	/// Index 0 to 2 give st, nd, rd; every other index gives th.
	/// </summary>
	string PlaceID(int i)
	{
		if (i == 0)
			return "st";
		else if (i == 1)
			return "nd";
		else if (i == 2)
			return "rd";
		else if (i == 3)
			return "th";
		else
			return "th";
	}

	// From Backend
	public void UpdateUserCardGUI(string userData)
	{
		JsonData jsonData = JsonMapper.ToObject<JsonData> ( userData );

		// Without a "fake" key the user is treated as real.
		isFake = jsonData.Keys.Contains ("fake") ? jsonData ["fake"].GetBoolean () : false;

		User user = User.Create (userData);

		if (user == null) {
			// An unreadable user leaves the loading text showing and the panel hidden.
			return;
		}

		currentUserId = user.id;

		// No button for existing friends or for the player's own card.
		if (UserFriends.IsFriend (user.id) || user.id == User.Current.id) {
			GetButton ("Button_AddFriend").gameObject.SetActive (false);
		} else {
			GetButton ("Button_AddFriend").gameObject.SetActive (true);
			GetButton ("Button_AddFriend").interactable = true;
		}

		SetLabel ("Text_Username", user.username);
		SetLabel ("Text_Level", user.level.ToString());

		UpdateRankPanel(user.analytics);
			
		string inventoryID = user.inventory;
		string petId = user.pet_id;
		// League id is cast to int for the GameBalance lookups that name the league and pick its
		// icon.
		string leagueMaster = GameBalance.GetLeagueMasterNameById((int)user.league_id);

		SetLabel ("Text_League", GameBalance.GetLeagueNameById((int)user.league_id, true));

		Icon_League.sprite = UISprites.Get("League", "icon_"+ leagueMaster);
		Icon_Pet.sprite = UISprites.Get("Character", "icon_pet_" + petId);
		SetLabel ("Text_Pet", L.T("pet_" + petId + "_title"));

		Icon_Character.sprite = UISprites.Get("Character", "icon_character_" + inventoryID);

		userCardPanel.gameObject.SetActive (true);

		GetLabel ("Text_Loading").gameObject.SetActive (false);
		GetButton ("Button_Close").gameObject.SetActive (true);
	}

	public void OnButton_AddFriend()
	{
		// Disabled at once so repeat taps cannot send duplicate requests until a callback returns.
		viewButtons ["Button_AddFriend"].interactable = false;

		if (isFake) {
			UserFriends.FakeRequestFriendShip(currentUserId, 
				() => {
                    // Success hides the button; failure re-enables it for a retry.
                    GetButton ("Button_AddFriend").gameObject.SetActive (false);
				}, () => {
                GetButton("Button_AddFriend").interactable = true;
				});

			return;
		}
			
        UserFriends.RequestFriendship(currentUserId,
				() => {
                    GetButton ("Button_AddFriend").gameObject.SetActive (false);
				}, () => {
                GetButton("Button_AddFriend").interactable = true;
				}
			);
	}
}
