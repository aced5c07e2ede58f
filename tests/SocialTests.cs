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
    readonly BootFixture game;
    readonly ITestOutputHelper output;

    public SocialTests(BootFixture game, ITestOutputHelper output) { this.game = game; this.output = output; }

    /// <summary>Another player's device: an account of its own on the server stand-in.</summary>
    sealed class Player
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url, token;
        public readonly string Id, Name;

        public Player(GameServer server, string name = null)
        {
            url = server.Url;
            var user = Call("POST", "/user", new JsonObject { ["inventory"] = "mike", ["pet_id"] = "wolf" });
            Id = (string)user["id"];
            Name = (string)user["username"];
            token = (string)Call("POST", "/oauth/token", new JsonObject { ["grant_type"] = "password", ["userId"] = Id,
                ["password"] = (string)user["password"], ["client_id"] = (string)user["clientId"], ["client_secret"] = (string)user["clientSecret"] })["access_token"];
            if (name != null) Call("PUT", "/user", new JsonObject { ["username"] = Name = name });
        }

        public JsonNode Call(string method, string path, JsonObject body = null)
        {
            var rq = new HttpRequestMessage(new HttpMethod(method), url + path);
            if (token != null) rq.Headers.Add("Authorization", "Bearer " + token);
            if (body != null) rq.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
            string text = http.Send(rq).Content.ReadAsStringAsync().Result;
            return text.Length == 0 ? null : JsonNode.Parse(text);
        }
    }

    /// <summary>
    /// Frames at the pace of the clock, as on a device: the game's polls and its spacing of requests
    /// (half a second apart, by the clock) then keep their proportions.
    /// </summary>
    static bool Until(Func<bool> condition, float seconds = 5f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        float start = Time.time;
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            EngineLoop.Step();
            double ahead = Time.time - start - clock.Elapsed.TotalSeconds;
            if (ahead > 0) System.Threading.Thread.Sleep((int)(ahead * 1000));
        }
        return true;
    }

    static T View<T>() where T : BaseView => ViewManager.Get().GetView<T>();

    static void Press(Component view, string button) =>
        view.GetComponentsInChildren<Button>(true).First(b => b.name == button).onClick.Invoke();

    /// <summary>The player's landing screen; what Shop's own description lacks is not this job's.</summary>
    ShopView Shop()
    {
        if (!ViewManager.IsViewVisible("Shop"))
        {
            ViewManager.HideAllModal();
            ViewManager.TransitionTo("Shop");
            Until(() => ViewManager.IsViewVisible("Shop"), 5);
        }
        Until(() => false, 1);
        EngineLoop.Exceptions.Clear();
        return View<ShopView>();
    }

    void NoErrors()
    {
        foreach (var e in EngineLoop.Exceptions) output.WriteLine(e.ToString());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FriendRequestAcceptedAndDeleted()
    {
        string name = "Ann" + new System.Random().Next(100000, 999999);
        var other = new Player(game.Server, name);
        var namesake = new Player(game.Server, name + "a");
        Shop().OnButton_Friends();
        Assert.True(Until(() => ViewManager.IsViewVisible("Friends")));
        Press(View<FriendsView>(), "Button_AddFriends");
        Assert.True(Until(() => ViewManager.IsViewVisible("FriendsSearch")));
        var search = View<FriendsSearch>();
        search.usernameInput.text = other.Name;
        Press(search, "Button_SearchFriends");
        Assert.True(Until(() => search.GetComponentsInChildren<FriendSearchItemView>().Length == 2));
        var row = search.GetComponentsInChildren<FriendSearchItemView>().Single(r => r.usernameText.text == other.Name);
        row.addFriendButton.onClick.Invoke();
        Assert.True(Until(() => !row.addFriendButton.gameObject.activeSelf));
        Assert.Equal("requested by " + User.Current.id, game.Server.State.FriendState(User.Current.id, other.Id));
        Assert.Null(game.Server.State.FriendState(User.Current.id, namesake.Id));

        // The other device answers; the status poll brings the news in a Request popup.
        Assert.Equal(0, (int)other.Call("GET", "/friends")["friends"][0]["state"]);
        other.Call("PUT", "/friends", new JsonObject { ["friendUserId"] = User.Current.id });
        Press(search, "Button_Close");
        Press(View<FriendsView>(), "Button_Close");
        Assert.True(Until(() => !ViewManager.IsViewVisible("Friends")));
        Shop().OnButton_Friends();
        Assert.True(Until(() => ViewManager.IsViewVisible("Request")));
        var request = View<RequestView>();
        Assert.Equal(other.Name, request.GetLabel("Text_Username").text);
        Assert.True(request.GetButton("Button_OK").gameObject.activeSelf);
        Press(request, "Button_OK");
        Assert.True(Until(() => !ViewManager.IsViewVisible("Request")));

        // The list shows the friend online; deleting asks first.
        var friends = View<FriendsView>();
        Press(friends, "Button_Refresh");
        Assert.True(Until(() => friends.GetComponentsInChildren<FriendItemView>().Length == 1));
        var friend = friends.GetComponentsInChildren<FriendItemView>()[0];
        Assert.Equal(other.Name, friend.usernameText.text);
        Assert.Equal(L.T("status_online"), friend.onlineStatus.text);
        friend.deleteButton.onClick.Invoke();
        Assert.True(Until(() => ViewManager.IsViewVisible("GenericDialog")));
        Press(View<GenericDialogView>(), "Button_Action");
        Assert.True(Until(() => friends.GetComponentsInChildren<FriendItemView>().Length == 0));
        Assert.Null(game.Server.State.FriendState(User.Current.id, other.Id));
        NoErrors();
    }
}
