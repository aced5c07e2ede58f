/*
 * Keeps the signed-in player's account, social links, progress and league data in the static
 * Current instance, stored in one local JSON file per device. Init picks the file path, moving
 * devices to user.json first, and then loads it. SyncLocal writes Current back through ToJSON.
 * ToJSON writes the fields named in the two string tables by reflection, plus economy and card
 * blocks, and LoadFromLocal reads the same payload back through User, UserEconomy and UserCards,
 * so all three must agree on property names. Login, logout and service linking change flags on
 * Current and then save it.
 */
using System;
using System.IO;
using DashLegends;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;
using System.Reflection;
using EltaDex.Misc;
using EltaDex.Utils;

namespace DashLegends
{
    [Serializable]
    public class User : ISocialUser, IGameEvent
    {
        /// <summary>
        /// The order here sets the property order in ToJSON. Every name must be a public field of
        /// User, because WriteProperty looks each one up with GetField. "analytics" is absent
        /// because ToJSON writes it as its own nested object.
        /// </summary>
        static string[] JSON_USER_FIELDS = {
                "id",
                "username",
                "password",
                "fullname",
                "email",
                "country",
                "gender",
                "clientId",
                "clientSecret",
                "registered",
                "HasLoggedIn",
                // social fields
                "fbIsLinked",
                "fbId",
                "fbAccessToken",
                "googlePlayIsLinked",
                "googlePlayId",
                "gameCenterIsLinked",
                "gameCenterId",
                // game profile
	            "inventory",
                "pet_id",
                "xp",
                "level",
                // game league
                "league_id",
                "league_place",
                "league_points",
                // anticheat
                "hacked",
                "verified",
                // other info
                "referer",
                "paid", // played at least one game
                "rated" // simple "like" to the review
        };

        /// <summary>
        /// These names are looked up on UserGameEventAnalytics rather than User, and written inside
        /// the nested "analytics" object.
        /// </summary>
        static string[] JSON_ANALYTICS_FIELDS =
        {
            "games_played",
            "kills",
            "deaths",
            "death_by_obstacle",
            "death_by_weapon",
            "place_finished_1",
            "place_finished_2",
            "place_finished_3",
            "place_finished_4",
            "sessions",
            "days_since_registration",
            "pet_summons",
            "pet_rides",
            "cards_used",
            "stars_collected",
            "survived_attacks"
        };

        public string id;
        public string username;
        public string password;
        public string email;

        public string clientId;
        public string clientSecret;
        public bool registered = false;

        public string fbId;
        public string fbAccessToken;
        public bool fbIsLinked = false;

        public bool googlePlayIsLinked = false;
        public string googlePlayId;

        public bool gameCenterIsLinked = false;
        public string gameCenterId;

        public string fullname;
        public string country;
        public string gender;

        public string referer;

        /// <summary>
        /// Anticheat-wrapped integers; WriteProperty unwraps them to plain numbers when writing
        /// JSON.
        /// </summary>
        public ObscuredInt league_id;
        public ObscuredInt league_points;
        /// <summary>
        /// Stays -1 until LeagueRanks.GetCurrentPlace stores the place returned by the server.
        /// </summary>
        public ObscuredInt league_place = -1;

        public ObscuredInt level;
        public ObscuredInt xp;

        public string inventory = Globals.DEFAULT_CHARACTER_INVENTORY;

        public bool verified;
        public bool hacked;

        public bool rated;
        public bool paid;

        public UserGameEventAnalytics analytics = new UserGameEventAnalytics();
        public string pet_id = Globals.DEFAULT_CHARACTER_PET;

        /// <summary>
        /// Null when no local file exists. SyncRemoteInventory and SyncRemoteStatuses read it
        /// without a null check, so Init or a login must set it first.
        /// </summary>
        public static User Current;

        public bool HasLoggedIn = false;
        public static string LOCAL_DB_USER_KEY;
        public static string LOCAL_USER_FILE_STORAGE;

        /// <summary>
        /// Moves storage to a fixed user.json. If that file doesn't exist yet but the per-device
        /// hashed file does, its contents are copied across unchanged. The path is switched to
        /// user.json in every case, so the hashed file only serves as a one-time source and all
        /// later loads and saves use user.json.
        /// </summary>
        static void PATCH_USER_DB()
        {
            string USER_JSON_DEP_PATH = DeviceInfo.PersistentDataPath + "/user.json";
            FileInfo FileDep = new FileInfo(USER_JSON_DEP_PATH);
            if (FileDep == null || !FileDep.Exists)
            {
                FileInfo FileCurrent = new FileInfo(LOCAL_USER_FILE_STORAGE);
                if (FileCurrent != null && FileCurrent.Exists)
                {
                    string payload = Helpers.OpenFileSync(LOCAL_USER_FILE_STORAGE);
                    File.WriteAllText(USER_JSON_DEP_PATH, payload);
                }
            }
            LOCAL_USER_FILE_STORAGE = USER_JSON_DEP_PATH;
        }

        /// <summary>
        /// Must run before any load or save because it sets LOCAL_USER_FILE_STORAGE. The order is
        /// key, path, migration, then LoadFromLocal, because the migration rewrites the path the
        /// load reads.
        /// </summary>
        public static void Init()
        {
            if(Application.isEditor)
            {
                // Editor builds mix RestAPI.Deployment into the MD5 of the device id, so switching
                // deployments gives a separate file. The editor also skips the user.json migration
                // and keeps the hashed name.
                LOCAL_DB_USER_KEY = GameGuard.Md5Sum(RestAPI.Deployment + DeviceInfo.id);
                LOCAL_USER_FILE_STORAGE = DeviceInfo.PersistentDataPath + "/user_" + LOCAL_DB_USER_KEY + ".json";
            }
            else
            {
                LOCAL_DB_USER_KEY = GameGuard.Md5Sum(DeviceInfo.id);
                LOCAL_USER_FILE_STORAGE = DeviceInfo.PersistentDataPath + "/user_" + LOCAL_DB_USER_KEY + ".json";
                PATCH_USER_DB();
            }

            // Current is loaded before UserGameEventAnalytics.Init runs.
            LoadFromLocal();
            UserGameEventAnalytics.Init();
        }

        public static void InitServices()
        {
            UserPolicy.Init();
            UserStatusService.Init();
            UserRequests.Init();
        }

        /// <summary>
        /// A missing file leaves Current null. A payload containing neither "username" nor
        /// "password" is treated as encoded and passed through GameGuard.Decode; otherwise it is
        /// parsed as it is. The same text then feeds the User mapper, the economy balance and the
        /// card counts.
        /// </summary>
        public static void LoadFromLocal()
        {
            FileInfo finfo = new FileInfo(LOCAL_USER_FILE_STORAGE);
            if (finfo == null || !finfo.Exists)
            {
                Current = null;
                return;
            }
            
            string payload = Helpers.OpenFileSync(LOCAL_USER_FILE_STORAGE);
            if (!payload.Contains("username") && !payload.Contains("password"))
            {
                payload = GameGuard.Decode(payload, true);
            }

            User user = LitJson.JsonMapper.ToObject<User>(payload);
            UserEconomy.BalanceFromJSON(payload);
            UserCards.FromJSON(payload);
            Current = user == null ? null : user;
        }

        /// <summary>
        /// Returns null instead of throwing when the JSON can't be mapped, and logs both the
        /// message and the raw data.
        /// </summary>
        public static User Create(string jsonData)
        {
            User user = null;
            try
            {
                user = JsonMapper.ToObject<User>(jsonData);
            }
            catch (Exception ex)
            {
                Debug.Log("Error parsing user account data: " + ex.Message);
                Debug.Log(jsonData);
            }
            return user;
        }

        /// <summary>
        /// Copies, by reflection, every public field whose name appears in UserdataKeys from
        /// account onto this instance, and skips names that account has no field for. Values are
        /// assigned as they are, so reference-typed fields end up shared by both objects.
        /// </summary>
        public void CopyUserdata(User account)
        {
            foreach (string name in Enum.GetNames(typeof(UserdataKeys)))
            {
                System.Reflection.FieldInfo src = account.GetType().GetField(name);
                if (src == null) continue;
                object value = src.GetValue(account);
                this.GetType().GetField(name).SetValue(this, value);
            }
        }

        /// <summary>
        /// Does nothing without Current. Otherwise it serializes with ToJSON, encodes with
        /// GameGuard.Encode and overwrites the whole file, which LoadFromLocal reads back through
        /// GameGuard.Decode.
        /// </summary>
        public static void SyncLocal()
        {
            if (Current == null) return;
            string json = Current.ToJSON();
            json = GameGuard.Encode(json);
            File.WriteAllText(LOCAL_USER_FILE_STORAGE, json);
        }

        /// <summary>
        /// Add XP operation
        /// </summary>
        /// <param name="points">Point amount</param>
        /// <returns>Whether user got new level or just endured XP</returns>
        public bool AddXP(int points)
        {
            // The ObscuredInt is unwrapped to int for the addition and wrapped again; for example,
            // xp 90 plus 25 stores 115. GameBalance.UserLevelUpCheck decides whether this is a new
            // level, and its result is returned.
            xp = (ObscuredInt)(((int)xp) + points);
            return GameBalance.UserLevelUpCheck();
        }

        /// <summary>
        /// Pushes only pet_id and inventory to the server.
        /// </summary>
        public static void SyncRemoteInventory()
        {
            System.Collections.Hashtable userdata = new System.Collections.Hashtable();
            userdata["pet_id"] = Current.pet_id;
            userdata["inventory"] = Current.inventory;
            RestAPI.UserUpdate(userdata);
        }

        /// <summary>
        /// Sends the four status flags. Success is ignored and a failure is only logged, so local
        /// and server values can differ afterwards.
        /// </summary>
        public static void SyncRemoteStatuses()
        {
            System.Collections.Hashtable userdata = new System.Collections.Hashtable
            {
                { "verified", Current.verified },
                { "hacked", Current.hacked },
                { "paid", Current.paid },
                { "rated", Current.rated }
            };
            RestAPI.UserUpdate(userdata, success =>
            {
                return;
            }, error =>
            {
                Debug.Log("Error updating user status data: " + error.Message());
                return;
            });
        }

        /// <summary>
        /// name must be a public field of target's type. ObscuredInt values are decrypted and
        /// written as long. Other types go through the JsonWriter.Write overload for the field
        /// type, with int mapped to the long overload. The resolved MethodInfo is cached under the
        /// type name, so the reflection lookup happens once per type; for example, a bool field
        /// resolves Write(bool) and a string field Write(string).
        /// </summary>
        public static void WriteProperty(ref JsonWriter writer, object target, string name)
        {
            writer.WritePropertyName(name);
            Type targetType = target.GetType();
            FieldInfo field = targetType.GetField(name);
            string fieldType = field.FieldType.ToString();
            
            if (fieldType.Contains("ObscuredInt"))
            {
                ObscuredInt nb = (ObscuredInt)field.GetValue(target);
                writer.Write((long)((int)nb));
                return;
            }

            Type wttype = fieldType == "System.Int32" ? typeof(long) : field.FieldType;
            MethodInfo writeMethod = Cache.Get<MethodInfo>(fieldType);
            if (writeMethod == null)
            {
                writeMethod = typeof(JsonWriter).GetMethod("Write", new Type[] { wttype });
                Cache.Set<MethodInfo>(fieldType, writeMethod);
            }
            writeMethod.Invoke(writer, new object[] { field.GetValue(target) });
        }

        /// <summary>
        /// Builds one object: the JSON_USER_FIELDS properties in table order, then the economy
        /// block, then the "cards" object, then a nested "analytics" object. The economy and card
        /// data come from their static classes, not from this instance.
        /// </summary>
        public string ToJSON()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter w = new JsonWriter(sb);
            w.WriteObjectStart();
            // write global players fields
            for (int i=0;i<JSON_USER_FIELDS.Length;i++)
            {
                WriteProperty(ref w, this, JSON_USER_FIELDS[i]);
            }

            // write user cards
            UserEconomy.ToJSONWriter(w);
            UserCards.ToJSONWriter(w);

            // analytics
            w.WritePropertyName("analytics");
            w.WriteObjectStart();
            for (int i = 0; i < JSON_ANALYTICS_FIELDS.Length; i++)
            {
                WriteProperty(ref w, this.analytics, JSON_ANALYTICS_FIELDS[i]);
            }
            w.WriteObjectEnd();

            w.WriteObjectEnd();
            return sb.ToString();
        }

        /// <summary>
        /// Clears the three link flags and HasLoggedIn but keeps the ids, the token and the Current
        /// reference. It then saves and emits USER_LOGOUT.
        /// </summary>
        public static void Logout()
        {
            if (Current == null) return;

            Current.fbIsLinked = false;
            Current.googlePlayIsLinked = false;
            Current.gameCenterIsLinked = false;
            Current.HasLoggedIn = false;

            SyncLocal();
            ClientEvent.Emit("USER_LOGOUT");
        }

        /// <summary>
        /// account replaces Current outright and is saved with HasLoggedIn set.
        /// </summary>
        public static void LoginLocalWithAccount(User account)
        {
            Current = account;
            Current.HasLoggedIn = true;
            SyncLocal();
        }

        /// <summary>
        /// Matches on the full type name from Type.ToString, so only these exact DashLegends types
        /// count. The fake Google service shares the Google Play flag, and any other type returns
        /// false.
        /// </summary>
        public override bool IsLinkedToService(Type service)
        {
            string name = service.ToString();
            switch(name)
            {
                case "DashLegends.FB_SocialService":
                    return fbIsLinked;
                case "DashLegends.GG_SocialService":
                    return googlePlayIsLinked;
                case "DashLegends.FakeGG_SocialService":
                    return googlePlayIsLinked;
                case "DashLegends.GameCenter_SocialService":
                    return gameCenterIsLinked;
            }
            return false;
        }

        /// <summary>
        /// Uses the same name matching as IsLinkedToService; an unknown service gives an empty
        /// string.
        /// </summary>
        public override string LocalServiceUserID(ISocialService service)
        {
            string name = service.GetType().ToString();
            switch (name)
            {
                case "DashLegends.FB_SocialService":
                    return fbId;
                case "DashLegends.GG_SocialService":
                    return googlePlayId;
                case "DashLegends.FakeGG_SocialService":
                    return googlePlayId;
                case "DashLegends.GameCenter_SocialService":
                    return gameCenterId;
            }
            return string.Empty;
        }

        /// <summary>
        /// Facebook also marks the account registered and logged in and stores the token, leaving
        /// the other link flags untouched. Google Play, real or fake, and Game Center each clear
        /// the other two flags.
        /// </summary>
        public override void LinkToService(ISocialService service)
        {
            string name = service.GetType().ToString();

            switch (name)
            {
                case "DashLegends.FB_SocialService":
                    registered = true;
                    HasLoggedIn = true;
                    fbIsLinked = true;
                    fbAccessToken = service.Token;
                    fbId = service.UserId;
                    break;
                case "DashLegends.GG_SocialService":
                case "DashLegends.FakeGG_SocialService":
                    googlePlayIsLinked = true;
                    googlePlayId = service.UserId;
                    fbIsLinked = false;
                    gameCenterIsLinked = false;
                    break;
                case "DashLegends.GameCenter_SocialService":
                    gameCenterId = service.UserId;
                    gameCenterIsLinked = true;
                    fbIsLinked = false;
                    googlePlayIsLinked = false;
                    break;
            }

            // SyncLocal saves Current, not this instance, so linking a User that isn't Current is
            // not written to disk here.
            if (User.Current != null)
            {
                User.SyncLocal();
            }
        }
    }
}
