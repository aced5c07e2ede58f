/*
 * Game-wide settings kept as public static fields, so any code can read them and, as none is const
 * or readonly, change them at runtime. Most are plain values grouped by area: tags, layers,
 * camera, networking, lobby, bots, paths and draw order. The one computed member, AssetPath, picks
 * the data folder depending on whether the game runs in the editor.
 */
using UnityEngine;
using System;

public class Globals {
    /// <summary>
    /// In the editor this is a Data folder inside the project's Assets folder, and in a build it is
    /// the streaming assets folder; SkillSystem.SKILLS_PATH is built on it.
    /// </summary>
    public static string AssetPath {
        get {
            if (Application.isEditor)
            {
                return Application.dataPath + "/Data";
            }
            return Application.streamingAssetsPath;
        }
    }

    public static string GAME_ID = "dash_legends_multiplayer";

    public static string GAME_VERSION = "0.1";
    public static bool DEBUG = false;
    public static bool ISDEVELOPER = false;
    public static bool AUTOPLAY = false;
    public static bool IsOnline = false;
    public static string GAME_WEBSITE = "http://www.racegame.example";
    public static string GAME_WEBSITE_POLICY = "http://www.racegame.example/help/privacy.html";
    public static string RATE_GAME_URL;
    public static string STORE_URL;
    public static int DAILY_QUEST_DAY_DURATION = 22; // in hours
    public static string STORE_URL_IOS = "https://itunes.apple.com/us/app/YOUR_APP_NAME/idYOUR_APP_ID?ls=1&mt=8";
    public static string STORE_URL_ANDROID = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
    public static int RATEUS_MAX_POPUPS = 1;
    public static int RATEUS_AT_RACE_NUM = 20;
    public static int RACES_TO_UNLOCK_LEAGUES = 5;
    public static int MAX_CHAT_MESSAGE_LENGTH = 1500;
    public static float DEVICE_LOW_END_TIME_THRESHOLD = 5;
    public static float TIME_BACKGROUND_TOO_LONG = 180f; // 3 minutes
    /// <summary>
    /// Holds the moment this class's static fields were initialized until some code overwrites it.
    /// </summary>
    public static System.DateTime TIME_ENTERED_BACKGROUND = System.DateTime.UtcNow;

    // TAGS
    public static string TAG_PLAYERS = "Player";
    /// <summary>
    /// These strings must equal tag names defined in the Unity project, since tags are matched by
    /// exact name, including case.
    /// </summary>
    public static string TAG_TRIGGER = "Triggers";
    public static string TAG_COLLECTABLES = "Collectable";
    public static string TAG_GROUND = "LevelGround";
    public static string TAG_DECORATION = "Decorations";
    public static string TAG_WEAPON_DROPPED = "DroppedWeapon";
    //Weapons
    public static string TAG_WEAPON = "Weapon";

    //WISP
    public static string TAG_WISP = "Wisp";

    /// <summary>
    /// Layer names are matched against the project's layer settings, so a name that is not defined
    /// there matches no layer.
    /// </summary>
    public static string LAYER_NAME_PLAYER = "Player";
    public static string LAYER_NAME_LEVEL = "Level";
    public static string LAYER_NAME_GROUND = "Ground";
    public static string LAYER_NAME_OBSTACLE = "Obstacles";
    public static string LAYER_NAME_COLLECTABLE = "Collectable";
    public static string LAYER_NAME_DECORATIONS= "Decorations";
    public static string LAYER_SHOP_CHARACTER= "ShopCharacter";

    public static float GLOBAL_TOP_SPEED = 20.0f;

    public static float CHARACTER_RADIUS = 0.6f;
    public static Vector3 CHARACTER_BOUNDS_SIZE = new Vector3(1.2f, 2.8f, 1.2f);

    public static int MAX_LEVEL = 999;
    public static int MAX_LEAGUE_ID = 21;
    public static int MAX_LEAGUE_POINTS = 999999;
    public static int MAX_LEAGUE_PLACE = 100;
    public static int MAX_RACE_CARDS = 3;


    public static float CAMERA_SIZE_START = 9;
    /// <summary>
    /// Works out to 7.68, smaller than the start and finish value of 9.
    /// </summary>
    public static float CAMERA_SIZE_RACE = (9 / 1.171875f);
    public static float CAMERA_SIZE_FINISH = 9;
    public static float CAMERA_BOTTOM_PADDING = 2;

    public static float CAMERA_SPEED_START = 0.5f;
    public static float CAMERA_SPEED_RACE = 0.01f;
    public static float CAMERA_SPEED_FINISH = 2;

    public static float CAMERA_SIZE_SPEED_START = 2;
    public static float CAMERA_SIZE_SPEED_RACE = 0.1f;
    public static float CAMERA_SIZE_SPEED_FINISH = 0.3f;

    /// <summary>
    /// A 4:3 ratio written as a float.
    /// </summary>
    public static float CAMERA_ASPECT = 1.33333333333333333333f;


    public static float LEVEL_MIN_Y = -80;

    public static bool PHOTON_ALWAYS_OFFLINE = false;

    public static float NETWORK_TIME_UPDATE_POSITION_RATE = 0.1f;
    public static float NETWORK_TIME_SERVER_SYNC_RATE = 3;
    public static int NETWORK_AVERAGE_PING_COUNT = 10;
    public static float NETWORK_HEARTBEAT_TIME = 1;
    public static float NETWORK_CLIENT_TIMEOUT = 12;
    public static float NETWORK_IN_BACKGROUND_TIMEOUT = 5;
    public static float NETWORK_MASTER_CLIENT_TIMEOUT = 2;

    public static int NETWORK_SLOW_PING = 280;
    public static int MAX_PLAYERS = 4;
    public static int TIME_COUNTDOWN = 3;
    public static int LEVEL_SEGMENT_NUM = 6;
    public static float LEVEL_LENGTH = 600;
    /// <summary>
    /// Lower and upper ends of one range; keep the minimum at or below the maximum, as with the bot
    /// join times.
    /// </summary>
    public static float TIME_TO_WAIT_IN_LOBBY_MIN = 5f;
    public static float TIME_TO_WAIT_IN_LOBBY_MAX = 10f;

    //BOTS
    public static bool BOTS_USE = true;
    public static float BOTS_JOIN_MINTIME = 1.5f;
    public static float BOTS_JOIN_MAXTIME = 3.5f;
    /// <summary>
    /// A fraction between 0 and 1, unlike the card chances below, which are percentages.
    /// </summary>
    public static float BOTS_ROLL_CHANCE = 0.5f;

    //rolling
    public static float LOBBY_ROLL_TIME = 5f;


    public static float RACE_TIMEOUT_AFTER_FINISH = 15f;
    public static float OBSTACLES_RESPAWN_TIME = 2.5f;

    public static float REQUESTS_NOTIFICATIONS_POLL_TIME = 1f;
    public static float STATUS_POLL_TIME = 15; // how often we check for the user status on the server
    public static float CONNECTION_POLL_TIME = 5; // how often we check for device connection to the internet

    public static int LOBBY_NUM_ROLLS = 3;

    public static float MIN_TUTORIAL_DIALOG_TIME = 2f;

    /// <summary>
    /// The three card chances add up to 100.
    /// </summary>
    public static float CARD_CHANCE_NORMAL = 70;
    public static float CARD_CHANCE_RARE = 20;
    public static float CARD_CHANCE_LEGENDARY = 10;

    // IAP
    public static string STARTER_PACK_ID_KEY = "starter_pack_id";
    public static string STARTER_PACK_MEN = "offer_starter_pack_men";
    public static string STARTER_PACK_WOMEN = "offer_starter_pack_women";

    // PATHS
    public static string PATH_LEVEL_PREFABS = "";
    public static string PATH_LEVEL = "Prefabs/Levels";
    /// <summary>
    /// Static fields are initialized in textual order, so PATH_LEVEL must stay above these lines;
    /// they come out as Prefabs/Levels/Segments and Prefabs/Levels/Segments/Special.
    /// </summary>
    public static string PATH_LEVEL_SEGMENTS = PATH_LEVEL + "/Segments";
    public static string PATH_LEVEL_SEGMENTS_SPECIAL = PATH_LEVEL_SEGMENTS + "/Special";
    public static string PATH_LEVEL_TEXTURES = "Textures/Levels";
    public static string PATH_EDITOR_SEGMENTS_PREFABS_DIR = "Assets/LevelEditor/Level/Segments";
    public static string PATH_EDITOR_SEGMENTS_SPECIAL_PREFABS_DIR = "Assets/LevelEditor/Level/SpecialSegments";
    public static string PATH_EDITOR_SEGMENTS_MESHES_DIR = "Assets/LevelEditor/Levels/Segments/Meshes";
    /// <summary>
    /// The baked directories sit under Assets/Resources followed by the same relative path as
    /// PATH_LEVEL_SEGMENTS.
    /// </summary>
    public static string PATH_BAKED_SEGMENTS_PREFABS_DIR = "Assets/Resources/Prefabs/Levels/Segments";
    public static string PATH_BAKED_SEGMENTS_MESHES_DIR = "Assets/Resources/Prefabs/Levels/Meshes";

    /// <summary>
    /// These paths end with a slash, unlike the level paths above, which are joined with an
    /// explicit slash.
    /// </summary>
    public static string PATH_CHARACTER_INVENTORY = "Prefabs/Inventory/";
    public static string PATH_CHARACTER_INVENTORY_ITEMS = "Prefabs/InventoryItems/";
    public static string PATH_CHARACTER_INVENTORY_TEXTURE_PARTS = "Assets/Textures/Characters/";
    public static string PATH_CHARACTER_FACES = "Prefabs/Faces/";
    public static string PATH_CHARACTER_SKINS = "Textures/Characters/Skins/";
    public static string PATH_SOUND_SETS = "Audio/SoundSets/";
    public static string PATH_AUDIO = "Audio/";

    public static string PATH_PREFABS_UI_SETTINGS = "Prefabs/UI/Settings";
    public static string PATH_PREFABS_UI_LEADERBOARDS = "Prefabs/UI/Leaderboards";

    public static string PATH_UI_SPRITES_PATH = "Data/Sprites";

    // GAMEPLAY SETTINGS
    public static string DEFAULT_CHARACTER_INVENTORY = "dutch";
    public static string DEFAULT_CHARACTER_PET = "wolf";
    public static float STARS_TO_SUMMON_PET = 55;
    public static float ROTATION_OFFSET = 10;
    public static float SCALE_OFFSET = 0.12f;

    // ORDER IN LAYER
    public static int ORDER_OBSTACLES = 50;
    /// <summary>
    /// Ground at 35 lies between decorations at 25 and obstacles at 50.
    /// </summary>
    public static int ORDER_DECORATIONS = 25;
    public static int ORDER_GROUND = 35;
    public static int DEPTH_RANGE_PER_VIRTUAL_LAYER = 500;
    public static int PATCH_1_0_48_CARD_COMPENSATION_COINS = 100;
}
