/*
 * Runs a networked skill test with Photon. Start initialises the game subsystems and connects, and
 * the master connection then creates or joins the "skill_test" room. Joining spawns a networked
 * player from serialised player data, marks it ready once it reports initialised, and hands it to
 * MultiSkillTest, which keeps it racing and casting a pressure mine. RunBehaviour separately walks
 * a target back and forth between two x bounds.
 */
using System.Collections.Generic;
using DashLegends;
using MoonSharp.Interpreter;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;
using EltaDex.Misc;

public class Test_Skills : Photon.MonoBehaviour, IGameEvent
{
	public static List<GameObject> PLAYERS = new List<GameObject>();
    public static List<GameObject> STARS = new List<GameObject>();

    public static void RunBehaviour(GameObject target)
    {
        Vector3 move = new Vector3(5, 0, 0);
        Vector2 right = new Vector3(10, 0, 0);
        Vector2 left = new Vector3(-10, 0, 0);
        // Both bounds keep the target's starting height, so snapping to a bound moves it only
        // sideways. Assigning these Vector2 values to the position sets z to 0.
        left.y = right.y = target.transform.position.y;

        Animator animator = target.GetComponentInChildren<Animator>();
        animator.Play("character_run");

        Timer.Create(0.016f, -1).OnStep(() =>
        {
            target.transform.position += move * Time.deltaTime;

            // Past a bound, the target is mirrored by negating scale x, clamped to the bound, and
            // reversed. For example, at x 10.05 moving right it snaps to 10 and then moves at -5
            // units per second.
            if (target.transform.position.x > right.x)
            {
                target.transform.localScale = new Vector3(-1 * target.transform.localScale.x, target.transform.localScale.y, target.transform.localScale.z);

                target.transform.position = right;
                move *= -1;
            }

            if (target.transform.position.x < left.x)
            {
                target.transform.localScale = new Vector3(-1 * target.transform.localScale.x, target.transform.localScale.y, target.transform.localScale.z);

                target.transform.position = left;
                move *= -1;
            }
        }).Start();
    }

    private void CreateRoom()
    {
        RoomOptions options = new RoomOptions() { IsOpen = true, IsVisible = true, MaxPlayers = 4 };
        PhotonNetwork.CreateRoom("skill_test", options, TypedLobby.Default);
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        // A room name already in use means the room exists, so this client joins it instead of
        // failing.
        if ((short)codeAndMsg[0] == ExitGames.Client.Photon.ErrorCode.GameIdAlreadyExists)
        {
            PhotonNetwork.JoinRoom("skill_test");
        }
    }

    public void AddLocalPlayerToRoom()
    {
        NetworkPlayerData localUser = new NetworkPlayerData();
        localUser.username = "Pop1";
        // The macOS standalone player gets the "farah" inventory, and every other platform gets
        // "dutch".
        localUser.inventory = (Application.platform == RuntimePlatform.OSXPlayer) ? "farah" : "dutch";
        localUser.level = 1;
        localUser.league_id = 1;
        localUser.pet_id = "Pet_Tiger";
        localUser.bot = false;
        localUser.kills = 0;
        localUser.death_by_weapon = 0;
        localUser.games_played = 1;
        localUser.place_finished_1 = 1;
        localUser.place_finished_2 = 1;
        localUser.place_finished_3 = 1;
        localUser.place_finished_4 = 1;

        // The serialised array is passed to PhotonNetwork.Instantiate as instantiation data, so
        // each client creates the player with these details.
        object[] userData = localUser.Serialize();

        GameObject localPlayer = GameObject.Find("Hero");
        Vector3 pos = localPlayer.transform.position + new Vector3(-9, 0, 0);

        GameObject go = PhotonNetwork.Instantiate("Prefabs/Characters/Player", pos, Quaternion.identity, 0, userData);

        this.On<NetworkEvent>("PLAYER_INITIALIZED", event_ =>
        {
            // The event's sender is expected to be the player's PhotonView, and the RPC asks all
            // clients to run SetReadyForRacing on it.
            PhotonView photonView = (PhotonView)event_.sender;
            photonView.RPC("SetReadyForRacing", PhotonTargets.All);
        });

        MultiSkillTest(go);
    }

    void OnConnectedToMaster()
    {
        CreateRoom();
    }

    void OnJoinedRoom()
    {
        Debug.Log("Room joined");
        SkillNetwork.SetupNetworkConnector();
        AddLocalPlayerToRoom();
    }

    void Start()
    {
        GameAssets.Init();
        AssetPool.Init();
        EltaDex.Audio.Init();

        ParticlesMap.Init();
        SkillSystem.Init();

        RaceWorld.Init();
        LevelCamera.Get().Init();

        EltaDex.Audio.MuteGroup("SFX");

        //Android Specific Photon Connection
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.UseRpcMonoBehaviourCache = true;
        PhotonNetwork.autoCleanUpPlayerObjects = true;
        //Make sure some values for sending and serializing network objects is 
        PhotonNetwork.sendRateOnSerialize = 10; //Network updates per second
        PhotonNetwork.sendRate = 12; //Network updates per second
        PhotonNetwork.playerName = "TestUser";

        //Android Specific Photon Connection
        PhotonNetwork.autoJoinLobby = false;

        //Enable CRC this should automatically be enabled
        PhotonNetwork.CrcCheckEnabled = true;

        // With autoJoinLobby off, a successful connection raises OnConnectedToMaster, which starts
        // room creation. Clients that use different version strings are kept apart.
        PhotonNetwork.ConnectUsingSettings("0.0.0");
    }

    public static void MultiSkillTest(GameObject caster)
    {
        Timer.Wait(15.0f).OnComplete(() =>
        {
        }).Start();

        Character character = caster.GetComponent<Character>();

        //Set our caster always running
        TimerTask loop = Timer.Create(2.0f, -1).OnStep(() =>
        {
            GameObject station = GameObject.Find("RemotePlayer");

            if (station != null)
            {
                station.GetComponent<Character>().IsRaceRunning = true;
            }

            // Unity's null check is also true once the caster is destroyed, so the step skips it
            // while the timer keeps running.
            if (caster == null)
            {
                return;
            }

            // Racing follows the ready flag, so the caster runs only once it is ready.
            character.IsRaceRunning = character.IsReadyForRacing;

            // Once it passes x 16, the caster is sent back to x -14 so it keeps running over the
            // same stretch.
            if (caster.transform.position.x > 16)
            {
                caster.transform.position = new Vector3(-14, 0.6f, 0f);
            }
            
        }).Start();

        // The tag is the caster's instance id, so each caster's casting timer carries its own tag.
        TimerTask casting = Timer.Create(0.1f, -1).Tag(caster.GetInstanceID().ToString()).OnStep(() =>
        {
            character.Physics.Jump(character.transform.position, false);

            SkillSystem.Cast("skill_pressure_mine", caster);

        }).Start();
    }
}
