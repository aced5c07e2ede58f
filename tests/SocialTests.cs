/*
 * Drives the booted game's social screens through their own buttons: friends and their requests,
 * game invites, the support chat, the leaderboards, the username change and the Facebook link.
 * Other accounts are made over HTTP by Player and act as the other devices. Each test taps with
 * Press, waits with Harness.Until, then checks the views and the server's recorded state through
 * game.Server.State. Shop() is the common starting point and claims the one-time gift only once
 * per run of the class, and every test ends with NoErrors so that engine exceptions caught along
 * the way fail it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using DashLegends;
using EltaDex.Utils;
using GameServerStub;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// The social jobs, run on the booted game against the server stand-in; the other players are other
/// devices, made here over HTTP.
/// </summary>
[Collection("Booted game")]
public class SocialTests
{
    /// <summary>
    /// Shared through the "Booted game" collection, so every test works on the same running game
    /// and the same server, and state left by one test is seen by the next.
    /// </summary>
    readonly BootFixture game;
    readonly ITestOutputHelper output;

    public SocialTests(BootFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
        // xUnit builds a new instance for each test, so this runs before every test. The wait
        // after it passes a condition that never holds, which only lets the game run for the given
        // span so the closing dialogs can settle.
        ViewManager.HideAllModal();   // what an earlier job left open
        Harness.Until(() => false, 0.4f);
    }

    /// <summary>Another player's device: an account of its own on the server stand-in.</summary>
    internal sealed class Player
    {
        /// <summary>
        /// One client is shared by every Player, and its synchronous Send is used, so each call
        /// finishes before the test goes on.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly string url, token;
        public readonly string Id, Name;

        /// <summary>
        /// Creates a fresh account, then logs in with the password grant using the credentials that
        /// the creation returned. The order is fixed because the token request needs the id,
        /// password and client pair from the first call.
        /// </summary>
        public Player(GameServer server, string name = null)
        {
            url = server.Url;
            // The token field is still null here, so Call sends this request without an
            // Authorization header.
            var user = Call("POST", "/user", new JsonObject { ["inventory"] = "mike", ["pet_id"] = "wolf" });
            Id = (string)user["id"];
            Name = (string)user["username"];
            token = (string)Call("POST", "/oauth/token", new JsonObject { ["grant_type"] = "password", ["userId"] = Id,
                ["password"] = (string)user["password"], ["client_id"] = (string)user["clientId"], ["client_secret"] = (string)user["clientSecret"] })["access_token"];
            // Name is set inside the initializer, so it holds the requested name rather than the
            // generated one, whatever the server answers.
            if (name != null) Call("PUT", "/user", new JsonObject { ["username"] = Name = name });
        }

        /// <summary>
        /// Wraps an existing token without creating an account; BecomeFriendsOfTheGame uses it to
        /// speak as the game's own signed-in user.
        /// </summary>
        public Player(string url, string token) { this.url = url; this.token = token; }

        public JsonNode Call(string method, string path, JsonObject body = null)
        {
            var rq = new HttpRequestMessage(new HttpMethod(method), url + path);
            if (token != null) rq.Headers.Add("Authorization", "Bearer " + token);
            if (body != null) rq.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
            // The status code is not checked, so an error body is parsed and returned just like a
            // success.
            string text = http.Send(rq).Content.ReadAsStringAsync().Result;
            // An empty body comes back as null, so a caller that indexes into it throws.
            return text.Length == 0 ? null : JsonNode.Parse(text);
        }

        /// <summary>Friends already, set over HTTP with the game's own account; neither side is left a request to answer.</summary>
        public void BecomeFriendsOfTheGame()
        {
            var me = new Player(url, RestAPI.AccessToken);
            // This device asks first and the game's account answers with PUT, the same call the
            // first test uses to accept a request.
            Call("POST", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
            me.Call("PUT", "/friends", new JsonObject { ["friendUserId"] = Id });
            // Both sides read their status after the exchange. Later tests take the friend's first
            // /status request as the newest news, so these reads must come before any invite is
            // sent.
            me.Call("GET", "/status");
            Call("GET", "/status");
        }
    }

    /// <summary>
    /// Fetches the view instance whether or not it is visible. Callers wait on
    /// ViewManager.IsViewVisible first when that matters.
    /// </summary>
    static T View<T>() where T : BaseView => ViewManager.Get().GetView<T>();

    /// <summary>A tap: only on a button that is on screen and takes taps.</summary>
    static void Press(Component view, string name) => Press(view.GetComponentsInChildren<Button>(true).First(b => b.name == name));

    /// <summary>
    /// The name-based overload also searches inactive children, so a hidden button is still found
    /// and then fails this assert with its name, instead of failing because no element matched.
    /// </summary>
    static void Press(Button button)
    {
        Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name + " cannot be tapped");
        button.onClick.Invoke();
    }

    /// <summary>The player's landing screen, with the shop's one-time gift claimed.</summary>
    static bool landed;

    /// <summary>
    /// Does nothing but return the view if the shop is already visible. Otherwise it closes modals
    /// and transitions, and after the first call the static landed flag cuts the wait from 1 to
    /// 0.2, since the gift can only appear the first time.
    /// </summary>
    ShopView Shop()
    {
        if (!ViewManager.IsViewVisible("Shop"))
        {
            ViewManager.HideAllModal();
            ViewManager.TransitionTo("Shop");
            Harness.Until(() => false, landed ? 0.2f : 1f);
            landed = true;
            if (ViewManager.IsViewVisible("GenericDialog"))   // the shop's one-time gift, claimed
            {
                Press(View<GenericDialogView>(), "Button_Action");
                // Waits until the gift dialog has closed, so the caller's next tap does not land
                // under it.
                Harness.Until(() => !ViewManager.IsViewVisible("GenericDialog"));
            }
        }
        return View<ShopView>();
    }

    /// <summary>
    /// Each exception is written to the test output before the assert, so a failing run shows what
    /// was thrown and not only the count.
    /// </summary>
    void NoErrors()
    {
        foreach (var e in EngineLoop.Exceptions) output.WriteLine(e.ToString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FriendRequestAcceptedAndDeleted()
    {
        // Random.Next excludes its upper bound, so the suffix has six digits from 100000 to
        // 999998. This keeps names apart between runs on the shared server.
        string name = "Ann" + new System.Random().Next(100000, 999999);
        var other = new Player(game.Server, name);
        // The namesake's name has the other name as its prefix. The search below waits for exactly
        // 2 rows, so it relies on the search matching that prefix, and the test then proves that
        // only the tapped row gets a request.
        var namesake = new Player(game.Server, name + "a");
        Shop().OnButton_Friends();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Friends")));
        Press(View<FriendsView>(), "Button_AddFriends");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("FriendsSearch")));
        var search = View<FriendsSearch>();
        search.usernameInput.text = other.Name;
        Press(search, "Button_SearchFriends");
        Assert.True(Harness.Until(() => search.GetComponentsInChildren<FriendSearchItemView>().Length == 2));
        // Single picks the exact match by its label; it throws if both rows showed the same name.
        var row = search.GetComponentsInChildren<FriendSearchItemView>().Single(r => r.usernameText.text == other.Name);
        Press(row.addFriendButton);
        // The add button hides once the request has gone out; the server then records the pending
        // state as "requested by" the asker's id.
        Assert.True(Harness.Until(() => !row.addFriendButton.gameObject.activeSelf));
        Assert.Equal("requested by " + User.Current.id, game.Server.State.FriendState(User.Current.id, other.Id));
        Assert.Null(game.Server.State.FriendState(User.Current.id, namesake.Id));

        // The other device answers; the status poll brings the news in a Request popup.
        Assert.Equal(0, (int)other.Call("GET", "/friends")["friends"][0]["state"]);
        // The other device accepts with PUT; the game learns of it only when it next polls.
        other.Call("PUT", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
        Press(search, "Button_Close");
        Press(View<FriendsView>(), "Button_Close");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Friends")));
        // Reopening the friends screen brings the acceptance in as a Request popup, whose OK
        // button must be showing.
        Shop().OnButton_Friends();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Request")));
        var request = View<RequestView>();
        Assert.Equal(other.Name, request.GetLabel("Text_Username").text);
        Assert.True(request.GetButton("Button_OK").gameObject.activeSelf);
        Press(request, "Button_OK");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Request")));

        // The list shows the friend online; deleting asks first.
        var friends = View<FriendsView>();
        Press(friends, "Button_Refresh");
        // A local function rather than a kept reference, because the list can be rebuilt by the
        // refresh and by the delete, and each call searches afresh.
        FriendItemView Row() => friends.GetComponentsInChildren<FriendItemView>().SingleOrDefault(f => f.usernameText.text == other.Name);
        Assert.True(Harness.Until(() => Row() != null));
        var friend = Row();
        Assert.Equal(L.T("status_online"), friend.onlineStatus.text);
        // Deleting first opens a confirmation dialog; only its action button removes the row and
        // the server's friend state.
        Press(friend.deleteButton);
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("GenericDialog")));
        Press(View<GenericDialogView>(), "Button_Action");
        Assert.True(Harness.Until(() => Row() == null));
        Assert.Null(game.Server.State.FriendState(User.Current.id, other.Id));
        Press(friends, "Button_Close");
        NoErrors();
    }

    [Fact]
    public void FriendRequestsFromOtherDevicesAnsweredInThePopup()
    {
        var asker = new Player(game.Server);
        var declined = new Player(game.Server);
        // Both requests are posted before the friends screen opens, so its poll finds both and
        // shows them one popup at a time.
        asker.Call("POST", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
        declined.Call("POST", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
        Shop().OnButton_Friends();

        // The wait matches each popup by username, so accept and decline reach the right asker
        // whichever order the popups come in.
        foreach (var (from, button) in new[] { (asker, "Button_Accept"), (declined, "Button_Decline") })
        {
            Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Request") && View<RequestView>().GetLabel("Text_Username").text == from.Name));
            var request = View<RequestView>();
            Assert.Equal(L.T("request_friend"), request.GetLabel("Text_Title").text);
            Press(request, button);
            Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Request")));
        }
        // Accepted becomes "friends" on the server, and a declined request leaves no state at all
        // (null).
        Assert.True(Harness.Until(() => game.Server.State.FriendState(User.Current.id, asker.Id) == "friends"
                                && game.Server.State.FriendState(User.Current.id, declined.Id) == null));
        var friends = View<FriendsView>();
        // Intersect keeps the order of the list and drops names that are not asked about, so the
        // check passes only when the accepted friend is listed and the declined one is not.
        Assert.True(Harness.Until(() => friends.GetComponentsInChildren<FriendItemView>().Select(f => f.usernameText.text)
                                       .Intersect(new[] { asker.Name, declined.Name }).SequenceEqual(new[] { asker.Name })));
        // The accepted asker's next status read reports a friendaccept request.
        Assert.Equal("friendaccept", (string)asker.Call("GET", "/status")["requests"][0]["type"]);

        // A request taken back before it is approved in the list: the approval fails and the row's buttons come back.
        var withdrawn = new Player(game.Server);
        // The request arrives but is not answered by popup here. The refresh lists it as a row
        // with approve and delete buttons.
        withdrawn.Call("POST", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
        Press(friends, "Button_Refresh");
        FriendItemView row = null;
        // The row is captured inside the wait so the later steps use the same item that was found.
        Assert.True(Harness.Until(() => (row = friends.GetComponentsInChildren<FriendItemView>().SingleOrDefault(f => f.usernameText.text == withdrawn.Name)) != null));
        // The request is taken back on the server before the tap, so the approval that follows
        // must fail.
        withdrawn.Call("DELETE", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
        Press(row.approveButton);
        // Pressing disables the approve button at once, before any answer comes back.
        Assert.False(row.approveButton.interactable);
        // Up to 5 are allowed for the failed call to come back and re-enable both buttons.
        Assert.True(Harness.Until(() => row.approveButton.interactable && row.deleteButton.interactable, 5));
        Assert.Null(game.Server.State.FriendState(User.Current.id, withdrawn.Id));
        // The withdrawn request still arrives as a popup afterwards and is declined to leave
        // nothing open.
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Request") && View<RequestView>().GetLabel("Text_Username").text == withdrawn.Name));
        Press(View<RequestView>(), "Button_Decline");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Request")));
        Press(friends, "Button_Close");
        NoErrors();
    }

    [Fact]
    public void GameInviteBecomesARequestUntilItExpires()
    {
        var friend = new Player(game.Server);
        friend.BecomeFriendsOfTheGame();
        // racePassword is an opaque string; the tests only check that the same value comes back in
        // the decline.
        friend.Call("POST", "/gameinvite", new JsonObject { ["friendUserId"] = User.Current.id, ["racePassword"] = "eu=race-1" });
        Shop().OnButton_Friends();
        // Invites show only from friends the list has loaded.
        Assert.True(Harness.Until(() => View<FriendsView>().GetComponentsInChildren<FriendItemView>().Any(f => f.usernameText.text == friend.Name)));

        // The invite pops up as a request; declining tells the inviter.
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Request")));
        var request = View<RequestView>();
        Assert.Equal(L.T("request_game_invite"), request.GetLabel("Text_Title").text);
        Assert.Equal(friend.Name, request.GetLabel("Text_Username").text);
        Press(request, "Button_Decline");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Request")));
        JsonNode declined = null;
        // The friend's status is polled until a request appears. Because BecomeFriendsOfTheGame
        // already read the friendship news, the first entry is the decline.
        Assert.True(Harness.Until(() => (declined = friend.Call("GET", "/status")["requests"].AsArray().FirstOrDefault()) != null));
        Assert.Equal("gamedecline", (string)declined["type"]);
        Assert.Equal("eu=race-1", (string)declined["racePassword"]);

        // A second invite, left unanswered, waits in the friends' game invites until it goes stale.
        friend.Call("POST", "/gameinvite", new JsonObject { ["friendUserId"] = User.Current.id, ["racePassword"] = "eu=race-2" });
        // Closing and reopening the friends screen makes the poll show the second invite. Closing
        // that popup with Button_Close neither accepts nor declines, so the invite stays in the
        // game invites table.
        Press(View<FriendsView>(), "Button_Close");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Friends")));
        Shop().OnButton_Friends();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Request")));
        Press(View<RequestView>(), "Button_Close");
        var invites = View<FriendsView>().GetComponentInChildren<GameInviteTableView>();
        // One row only: the declined race-1 invite is gone and race-2 remains.
        Assert.True(Harness.Until(() => invites.GetComponentsInChildren<GameInviteTableViewItem>().Length == 1));
        var row = invites.GetComponentsInChildren<GameInviteTableViewItem>()[0];
        Assert.True(row.approveButton.gameObject.activeSelf);

        // The invite is aged in the client's own request list. Moving its received time back by
        // exactly EXPIRE_MINUTES makes the row count as stale at that boundary.
        var invite = UserRequests.requestList.Single(r => r.racePassword == "eu=race-2");
        invite.dateTimeReceived = DateTime.UtcNow.AddMinutes(-UserRequest.EXPIRE_MINUTES);
        // Nothing else redraws the table when only the time has changed, so a redraw is asked for,
        // and after the short wait the row is fetched again instead of reusing the earlier
        // reference.
        TableView.NeedsUpdate<GameInviteTableView>();
        Harness.Until(() => false, 0.2f);
        row = invites.GetComponentsInChildren<GameInviteTableViewItem>()[0];
        Assert.False(row.approveButton.gameObject.activeSelf);
        Assert.True(row.expiredText.gameObject.activeSelf);
        Press(row.deleteButton);   // a stale invite is dropped without telling the inviter
        Assert.True(Harness.Until(() => invites.GetComponentsInChildren<GameInviteTableViewItem>().Length == 0));
        Assert.DoesNotContain(invite, UserRequests.requestList);
        // Waits a full 1 so that any message to the inviter would already have reached the server
        // before the empty status is checked.
        Harness.Until(() => false, 1);
        Assert.Empty(friend.Call("GET", "/status")["requests"].AsArray());

        // The player's own invite from a friend race (the lobby's friend row sends it), declined: a popup tells it
        // and the lobby's list hears that the friend may be invited again.
        LobbyEvent heard = null;
        // The handler is registered under the key "SocialTests" so that UnsubscribeAll below
        // removes it, and it does not hear later tests' events.
        GameEvent.On<LobbyEvent>("SocialTests", LobbyEvent.GAME_INVITE_DECLINE, e => heard = e);
        bool sent = false;
        // The game sends the invite itself; the callback only sets the flag the wait looks for.
        RestAPI.GameInviteFriend("eu=race-3", friend.Id, payload => sent = true);
        Assert.True(Harness.Until(() => sent));
        Assert.Equal("eu=race-3", (string)friend.Call("GET", "/status")["requests"][0]["racePassword"]);
        friend.Call("POST", "/gamedecline", new JsonObject { ["friendUserId"] = User.Current.id, ["racePassword"] = "eu=race-3" });
        // A poll is called directly instead of waiting for the game's own schedule, so the decline
        // is seen at once.
        UserRequests.PollForRequests();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Request")));
        GameEvent.UnsubscribeAll("SocialTests");
        Assert.Equal(L.T("request_game_decline"), View<RequestView>().GetLabel("Text_Title").text);
        // A decline only informs: its popup hides the accept button.
        Assert.False(View<RequestView>().GetButton("Button_Accept").gameObject.activeSelf);
        // The tuple compares the handler's username and racePassword in one assert.
        Assert.Equal((friend.Name, "eu=race-3"), (heard.username, heard.racePassword));
        Press(View<RequestView>(), "Button_Close");   // or it fades away by itself
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Request")));
        Press(View<FriendsView>(), "Button_Close");
        NoErrors();
    }

    [Fact]
    public void SupportChatMessageRoundTrip()
    {
        // Feedback opens the chat with support; one message view appears once the send succeeds.
        Shop().OnButton_Feedback();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Chat")));
        var chat = View<ChatView>();
        chat.input.text = "My pet ran away";
        Press(chat, "Button_Submit");
        Assert.True(Harness.Until(() => chat.grid.GetComponentsInChildren<ChatMessageView>().Length == 1));
        // The server holds the message addressed to "support_agent" from this user, and the input
        // is cleared after the send.
        var sent = game.Server.State.MessagesTo("support_agent").Single(m => (string)m["from"] == User.Current.id);
        Assert.Equal("My pet ran away", (string)sent["message"]);
        Assert.Equal("", chat.input.text);

        // The reply is made on the server side; the chat picks it up by itself, and a second
        // message view appears.
        var reply = game.Server.State.SupportReply(User.Current.id, "It is back in your stable");
        Assert.True(Harness.Until(() => chat.grid.GetComponentsInChildren<ChatMessageView>().Length == 2));
        var shown = chat.grid.GetComponentsInChildren<ChatMessageView>()[0];   // the newest on top
        Assert.Equal("It is back in your stable", shown.message.text);
        Assert.Equal("Support", shown.author.text);
        // Showing the reply makes the game mark it read on the server, found by the reply's own
        // _id.
        Assert.True(Harness.Until(() => (bool)game.Server.State.MessagesTo(User.Current.id).Single(m => (string)m["_id"] == (string)reply["_id"])["read"]));
        Press(chat, "Button_Close");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Chat")));
        NoErrors();
    }

    [Fact]
    public void LeaderboardsTopTenPlaceFriendsAndAPlayerCard()
    {
        var rival = new Player(game.Server);
        // The rival gets 45 league points, level 3 and 4 games played, so it should top the league
        // board and show those values on its card.
        rival.Call("PUT", "/user", new JsonObject { ["league_points"] = 45, ["level"] = 3,
            ["analytics"] = new JsonObject { ["games_played"] = 4, ["place_finished_1"] = 3, ["place_finished_2"] = 1 } });
        var friend = new Player(game.Server);
        // 44 points puts the friend below the rival but, as the only friend, first on the friends'
        // board.
        friend.Call("PUT", "/user", new JsonObject { ["league_points"] = 44 });
        friend.BecomeFriendsOfTheGame();

        // Locked until the player has run the races the code counts.
        var analytics = User.Current.analytics;
        int played = analytics.games_played;
        // One race short of the threshold locks the button. The real count is saved first and put
        // back as the larger of it and the threshold, so the player is unlocked and never lower
        // than before.
        analytics.games_played = Globals.RACES_TO_UNLOCK_LEAGUES - 1;
        // Hiding the shop makes Shop() transition again, so the button is rebuilt with the changed
        // race count.
        ViewManager.Hide("Shop");
        var leaderboards = Shop().GetButton("Button_Leaderboards");
        Assert.False(leaderboards.interactable);
        Assert.True(leaderboards.transform.Find("Locked").gameObject.activeSelf);
        analytics.games_played = Math.Max(played, Globals.RACES_TO_UNLOCK_LEAGUES);
        ViewManager.Hide("Shop");
        Press(Shop(), "Button_Leaderboards");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Leaderboards")));
        var boards = View<LeaderboardsView>();
        var ranks = boards.GetComponentInChildren<RanksTableView>();
        // Each row reads as "place username", for example "1 " plus the rival's name for the top
        // row.
        string[] Board() => ranks.GetComponentsInChildren<LeaderboardsRankView>().Select(r => r.place.text + " " + r.username.text).ToArray();

        // The top 10 of the player's league, the player's place in it.
        Assert.True(Harness.Until(() => boards.GetLabel("Text_Place").text != "?" && Board().Length > 0));
        var top = Board();
        Assert.Equal("1 " + rival.Name, top[0]);
        Assert.InRange(top.Length, 2, 10);
        Assert.Equal(User.Current.league_place.ToString(), boards.GetLabel("Text_Place").text);
        // Place above 2 means at least two players are ahead of this user.
        Assert.True(User.Current.league_place > 2);

        // The friends' board: the player and the friends, by league points.
        Press(boards, "Button_Friends");
        Assert.True(Harness.Until(() => Board().Contains("1 " + friend.Name)));
        Assert.Contains(Board(), r => r.EndsWith(" " + User.Current.username));
        // The rival is not a friend, so it must not appear on the friends' board.
        Assert.DoesNotContain(Board(), r => r.EndsWith(" " + rival.Name));

        // A row opens the player card.
        Press(boards, "Button_Top10");
        // Switching back waits until the top row is the rival again before tapping it.
        Assert.True(Harness.Until(() => Board().FirstOrDefault() == "1 " + rival.Name));
        Press(ranks.GetComponentsInChildren<LeaderboardsRankView>()[0].profileButton);
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("UserCard") && View<UserCardView>().userCardPanel.gameObject.activeSelf));
        var card = View<UserCardView>();
        Assert.Equal(rival.Name, card.GetLabel("Text_Username").text);
        // Level and total games come from the rival's PUT above: level 3 and games_played 4.
        Assert.Equal("3", card.GetLabel("Text_Level").text);
        Assert.Equal(L.T("total_games", "Total Games") + ": 4", card.GetLabel("Text_RankPanelTitle").text);
        // The card offers Add Friend because the rival is not a friend of the player.
        Assert.True(card.GetButton("Button_AddFriend").gameObject.activeSelf);
        Press(card, "Button_Close");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("UserCard")));
        NoErrors();
    }

    [Fact]
    public void UsernameChangeKeepsAFreeNameAndRefusesATakenOne()
    {
        var other = new Player(game.Server, "Taken" + new System.Random().Next(100000, 999999));
        string free = "Free" + new System.Random().Next(100000, 999999);
        // Only makes sure the shop is up and the gift claimed before the offer is shown over it.
        Shop();

        // The policy offers the change (the lobby tutorial's last step sets it), which the characters screen shows as
        // below; the offer keeps a free name.
        UserPolicy.OfferUsernameChange = true;
        ViewManager.Show("ChangeUsernameOffer");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("ChangeUsernameOffer")));
        var offer = View<ChangeUsernameOfferView>();
        // The offer starts filled with the current name.
        Assert.Equal(User.Current.username, offer.newUsername.text);
        offer.newUsername.text = free;
        Press(offer, "Button_Save");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("ChangeUsernameOffer")));
        Assert.Equal(free, User.Current.username);
        Assert.Equal(free, (string)game.Server.State.UserDocument(User.Current.id)["username"]);
        // A successful save clears the offer flag.
        Assert.False(UserPolicy.OfferUsernameChange);

        // A taken name is refused with its error, in the offer and in the game's error dialog, whose OK reloads the app.
        UserPolicy.OfferUsernameChange = true;
        ViewManager.Show("ChangeUsernameOffer");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("ChangeUsernameOffer")));
        // The same view instance is reused, so its field is overwritten with the taken name.
        offer.newUsername.text = other.Name;
        Press(offer, "Button_Save");
        // The expected text comes from the game's own error map for that code, so the test does
        // not depend on its wording.
        string refused = EltaDex.Misc.ErrorMap.Message(EltaDex.Misc.ErrorCode.USERNAME_ALREDY_REGISTERED);
        Assert.True(Harness.Until(() => offer.GetLabel("Text_ErrorMessage").text == refused));
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("GenericDialog")));
        Assert.Equal(refused, View<GenericDialogView>().GetLabel("Text_Message").text);
        Assert.Equal(free, User.Current.username);
        // OK in the error dialog reloads the app; the wait for the shop allows 10 for the reload.
        Press(View<GenericDialogView>(), "Button_Action");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Loading")));
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Loading") && ViewManager.IsViewVisible("Shop"), 10));
        // The free name survives both the refusal and the reload, on the client and in the
        // server's document.
        Assert.Equal(free, User.Current.username);
        Assert.Equal(free, (string)game.Server.State.UserDocument(User.Current.id)["username"]);
        NoErrors();
    }

    [Fact]
    public void FacebookConnectLinksTheAccountAndTheAppReloadsWithIt()
    {
        Shop();
        ViewManager.TransitionTo("Home");
        Harness.Until(() => ViewManager.IsViewVisible("Home"));
        var home = View<HomeView>();
        // The Facebook button on Home opens the connect screen; Connect then reloads the app.
        home.OnButton_Facebook();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("FacebookConnect")));
        Press(View<FacebookConnectView>(), "Button_Connect");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Loading")));
        // User.Current is checked too, since the reload replaces the signed-in user.
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Loading") && User.Current != null && ViewManager.IsViewVisible("Shop"), 10));
        var doc = game.Server.State.UserDocument(User.Current.id);
        Assert.True((bool)doc["fbIsLinked"]);
        Assert.True(User.Current.fbIsLinked);
        // The client's fbId must match the server document, and the social hub must now be the
        // Facebook service, logged in.
        Assert.Equal((string)doc["fbId"], User.Current.fbId);
        Assert.IsType<FB_SocialService>(SocialHub.Current);
        Assert.True(SocialHub.Current.IsLoggedIn);
        // The invite call has no assert of its own; any exception it raises is caught by NoErrors
        // at the end.
        home.OnButton_InviteFacebook();

        // Friends can then be searched on Facebook too.
        Shop().OnButton_Friends();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("Friends")));
        Press(View<FriendsView>(), "Button_AddFriends");
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("FriendsSearch")));
        var search = View<FriendsSearch>();
        // Once linked, the search screen shows the Facebook button.
        Assert.True(search.GetButton("Button_Facebook").gameObject.activeSelf);
        Press(search, "Button_Close");
        Press(View<FriendsView>(), "Button_Close");
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("Friends")));
        NoErrors();
    }
}
