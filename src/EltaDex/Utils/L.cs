/*
 * Keeps a static localisation store. Languages listed in a Localization.json index are loaded from
 * per-language JSON files into LanguagePack. T looks up a term in the current language and fills
 * {tag} placeholders through registered tag parsers. On first run outside the editor, Init copies
 * the index and each listed language file from streaming assets to persistent storage; in the
 * editor both reads and writes use the streaming assets folder. Term edits stay in memory until
 * SyncLocal writes them, and SetAvailableLanguages rewrites the index with each language's
 * version.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace EltaDex.Utils
{
    public class L
    {
        public static string LOCALIZATION_SOURCE_DATA_PATH = Path.Combine(Application.streamingAssetsPath, "Localization/");
        /// <summary>
        /// Writable copy of the language files. InitAvailableLanguages repoints this to the source
        /// folder when running in the editor.
        /// </summary>
        public static string LOCALIZATION_DATA_PATH = Path.Combine(DeviceInfo.PersistentDataPath, "Localization/");
        public static SystemLanguage CurrentLanguage = SystemLanguage.English;
        public static Dictionary<SystemLanguage, Language> LanguagePack;
        private static Dictionary<SystemLanguage, TMP_FontAsset> fonts;
        /// <summary>
        /// Parsers keyed by context, tried in dictionary enumeration order by LookupTag.
        /// </summary>
        private static Dictionary<string, Func<string, string>> tagParsers = new Dictionary<string, Func<string, string>>();
        public static bool IsInitialized = false;

        /// <summary>
        /// Runs only once. InitAvailableLanguages creates empty Language entries from the index,
        /// and RefreshLanguagePacks then replaces them with data from each file.
        /// </summary>
        public static void Init()
        {
            if (IsInitialized)
                return;

            LanguagePack = new Dictionary<SystemLanguage, Language>();

            InitAvailableLanguages();
            RefreshLanguagePacks();

            IsInitialized = true;
            InitFontMap();
        }

        /// <summary>
        /// Adds an empty entry only when the language is absent, so already loaded data is kept.
        /// </summary>
        public static void InitLanguage(SystemLanguage language_id)
        {
            if (!LanguagePack.ContainsKey(language_id))
                LanguagePack.Add(language_id, new Language { ID = language_id });
        }

        /// <summary>
        /// Deletes the file and the entry, then rewrites the index so the language is no longer
        /// listed on the next start.
        /// </summary>
        public static void DeleteLanguage(SystemLanguage language)
        {
            DeleteLanguageData(language);
            LanguagePack.Remove(language);
            SetAvailableLanguages();
        }

        /// <summary>
        /// The .meta sidecar is removed only when the main file existed.
        /// </summary>
        public static void DeleteLanguageData(SystemLanguage language)
        {
            string path = LanguagePath(language.ToString());
            if (!File.Exists(path))
                return;
            File.Delete(path);

            string metaPath = path + ".meta";
            if (File.Exists(metaPath))
                File.Delete(metaPath);
        }

        /// <summary>
        /// A count mismatch is only logged. The loop follows terms, so more terms than strings
        /// throws on the index, while extra strings are ignored.
        /// </summary>
        public static void LoadLanguageData(SystemLanguage language, List<string> terms, List<string> strings)
        {
            if (strings.Count != terms.Count)
                Debug.Log("Terms and Strings are out of sync for : " + language.ToString());

            for (int i = 0; i < terms.Count; i++)
                AddTerm(language, terms[i], strings[i]);
        }

        public static string LanguagePath(string language_id)
        {
            return Path.Combine(LOCALIZATION_DATA_PATH, language_id + ".json");
        }

        public static string LanguagePath(Language language)
        {
            return Path.Combine(LOCALIZATION_DATA_PATH, language.ID.ToString() + ".json");
        }

        /// <summary>
        /// Keys are copied first because assigning into LanguagePack while enumerating it would
        /// invalidate the enumerator. When a file read gives an empty string, the method logs and
        /// returns at once. The remaining languages then keep their empty entries, and the index is
        /// not rewritten.
        /// </summary>
        public static void RefreshLanguagePacks()
        {
            List<SystemLanguage> dump = new List<SystemLanguage>();

            foreach (KeyValuePair<SystemLanguage, Language> item in LanguagePack)
            {
                dump.Add(item.Key);
            }

            for (int i = 0; i < dump.Count; i++)
            {
                SystemLanguage key = dump[i];

                string path = LanguagePath(key.ToString());
                string data = Helpers.OpenFileSync(path);
                if (data == String.Empty)
                {
                    Debug.LogError("No language file: " + key);
                    return;
                }
                LanguagePack[dump[i]] = Language.FromJSON(key, data);
            }

            SetAvailableLanguages();
        }

        /// <summary>
        /// The index maps language name to version, for example {"English":3}. It is written under
        /// LOCALIZATION_DATA_PATH, which is the source folder in the editor.
        /// </summary>
        public static void SetAvailableLanguages()
        {
            Dictionary<string, int> available_languages = new Dictionary<string, int>();
            foreach (var item in LanguagePack)
            {
                available_languages[item.Value.ID.ToString()] = item.Value.version;
            }

            string json = JsonMapper.ToJson(available_languages);
            File.WriteAllText(LOCALIZATION_DATA_PATH + "Localization.json", json);
        }

        /// <summary>
        /// The first-run copy happens only when the persistent folder is missing outside the
        /// editor. Once that folder exists, files are not copied from the build again. Each index
        /// key must be a SystemLanguage name, otherwise Enum.Parse throws.
        /// </summary>
        public static void InitAvailableLanguages()
        {
            if (!Directory.Exists(LOCALIZATION_DATA_PATH) && !Application.isEditor)
            {
                Directory.CreateDirectory(LOCALIZATION_DATA_PATH);
                string configuration = Helpers.OpenFileSync(LOCALIZATION_SOURCE_DATA_PATH + "Localization.json");
                File.WriteAllText(LOCALIZATION_DATA_PATH + "Localization.json", configuration);

                Dictionary<string, int> configuration_json = JsonMapper.ToObject<Dictionary<string, int>>(configuration);
                foreach (KeyValuePair<string, int> item in configuration_json)
                {
                    string path_to_source = LOCALIZATION_SOURCE_DATA_PATH + item.Key + ".json";
                    string path_to_persistant = LOCALIZATION_DATA_PATH + item.Key + ".json";
                    string language_data = Helpers.OpenFileSync(path_to_source);
                    File.WriteAllText(path_to_persistant, language_data);
                }
            }

            if (Application.isEditor)
                LOCALIZATION_DATA_PATH = LOCALIZATION_SOURCE_DATA_PATH;


            string configuration_path = LOCALIZATION_DATA_PATH + "Localization.json";
            // File.ReadAllText throws when the index file is missing.
            string configuration_data = File.ReadAllText(configuration_path);

            if (string.IsNullOrEmpty(configuration_data))
            {
                Debug.Log("Configuration localziation is not available");
                return;
            }

            Dictionary<string, int> json = JsonMapper.ToObject<Dictionary<string, int>>(configuration_data);
            foreach (KeyValuePair<string, int> item in json)
            {
                InitLanguage((SystemLanguage)Enum.Parse(typeof(SystemLanguage), item.Key));
            }
        }

        /// <summary>
        /// Builds the same name-to-version map as the index, but returns it instead of writing it.
        /// </summary>
        public static Dictionary<string, int> GetVersions()
        {
            Dictionary<string, int> versions = new Dictionary<string, int>();
            foreach (KeyValuePair<SystemLanguage, Language> item in LanguagePack)
            {
                versions[item.Value.ID.ToString()] = item.Value.version;
            }
            return versions;
        }

        /// <summary>
        /// Expects an array of objects with "language" and "source" fields. Languages not already
        /// in LanguagePack are skipped. The source is serialised back to JSON text, loaded into
        /// memory and saved.
        /// </summary>
        public static void LanguagesFromJSON(JsonData json)
        {
            for (int i = 0; i < json.Count; i++)
            {
                SystemLanguage language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), json[i]["language"].ToString());
                if (!LanguagePack.ContainsKey(language))
                    continue;

                string source = json[i]["source"].ToJson();
                LanguagePack[language].Load(source);
                LanguagePack[language].Save(source);
            }
        }

        public static void SyncLocal()
        {
            foreach (KeyValuePair<SystemLanguage, Language> item in LanguagePack)
                File.WriteAllText(LanguagePath(item.Value), item.Value.ToJSON());

        }

        public static void SyncLocal(Language language)
        {
            File.WriteAllText(LanguagePath(language), language.ToJSON());
        }

        public static void SetLanguage(SystemLanguage language)
        {
            CurrentLanguage = language;
        }

        /// <summary>
        /// Enum.Parse throws on a name that is not a SystemLanguage. Unknown is ignored and leaves
        /// the current language unchanged.
        /// </summary>
        public static void SetLanguage(string languageID)
        {
            if (string.IsNullOrEmpty(languageID))
                return;

            SystemLanguage lang = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), languageID);
            if (lang == SystemLanguage.Unknown)
                return;

            CurrentLanguage = lang;
        }

        public static string T(string termID, string defaultText = null)
        {
            return T(termID, CurrentLanguage, defaultText);
        }

        /// <summary>
        /// Falls back to termID when there are no packs or the language is missing. Each {tag} is
        /// replaced with its parser result, so "You have {coins}" with a parser returning "50"
        /// becomes "You have 50". A tag with no usable result stays as written. Replace swaps every
        /// occurrence of the same tag at once.
        /// </summary>
        public static string T(string termID, SystemLanguage language_id, string defaultText = null)
        {
            if (LanguagePack == null)
                return termID;
            if (!LanguagePack.ContainsKey(language_id))
                return termID;
            Language lang = LanguagePack[language_id];
            if (lang == null)
            {
                Debug.Log("Language pack: " + language_id + " not found.");
                return termID;
            }

            string ret = lang.FindText(termID, defaultText);

            if (!ret.Contains("{"))
                return ret;

            // Parse and replace all tags.
            for (var m = Regex.Match(ret, @"\{(.+?)\}", RegexOptions.Multiline); m.Success; m = m.NextMatch())
            {
                string tag = m.Groups[1].Value;
                string tag_lookup = LookupTag(tag);

                if (string.IsNullOrEmpty(tag_lookup) || tag_lookup == tag)
                    continue;

                ret = ret.Replace("{" + tag + "}", tag_lookup);
            }

            return ret;
        }

        /// <summary>
        /// Returns null when the current language has no entry.
        /// </summary>
        public static Language GetLanguage()
        {
            SystemLanguage language_id = CurrentLanguage;
            if (!LanguagePack.ContainsKey(language_id))
                return null;
            return LanguagePack[language_id];
        }

        /// <summary>
        /// A language not in LanguagePack is ignored.
        /// </summary>
        public static void AddTerm(SystemLanguage language_id, string termID, string text)
        {
            if (!LanguagePack.ContainsKey(language_id))
                return;

            Language language = LanguagePack[language_id];

            if (language == null)
                language = new Language { ID = language_id };

            language.UpdateTerm(termID, text);
        }

        /// <summary>
        /// Adds the term with empty text to every loaded language.
        /// </summary>
        public static void AddTerm(string termID)
        {
            foreach (KeyValuePair<SystemLanguage, Language> item in LanguagePack)
                item.Value.UpdateTerm(termID, string.Empty);
        }

        public static void AddTerm(string termID, string text)
        {
            foreach (KeyValuePair<SystemLanguage, Language> item in LanguagePack)
                item.Value.UpdateTerm(termID, text);
        }

        public static void RemoveTerm(string termID)
        {
            foreach (KeyValuePair<SystemLanguage, Language> item in LanguagePack)
                item.Value.RemoveTerm(termID);
        }

        /// <summary>
        /// The first parser registered for a context wins, and later ones are ignored until
        /// RemoveTagParser frees the context.
        /// </summary>
        public static void AddTagParser(string context, Func<string, string> lookup)
        {
            if (tagParsers.ContainsKey(context))
                return;

            tagParsers.Add(context, lookup);
        }

        public static void RemoveTagParser(string context)
        {
            if (!tagParsers.ContainsKey(context))
                return;

            tagParsers.Remove(context);
        }

        /// <summary>
        /// The first parser returning non-empty text different from the tag wins. Otherwise the tag
        /// itself is returned, which T treats as no replacement.
        /// </summary>
        public static string LookupTag(string tag)
        {
            if (tagParsers == null)
                return tag;

            string result = tag;

            foreach (KeyValuePair<string, Func<string, string>> item in tagParsers)
            {

                if (item.Value == null)
                    continue;

                string s = item.Value(tag);
                if (string.IsNullOrEmpty(s) || s == tag)
                    continue;

                result = s;
                break;
            }

            return result;
        }



        #region fonts

        /// <summary>
        /// Only English and Bulgarian are mapped, both to the same font asset. GetLanguageFont
        /// returns null for every other language.
        /// </summary>
        public static void InitFontMap()
        {
            fonts = new Dictionary<SystemLanguage, TMP_FontAsset>();
            fonts[SystemLanguage.English]  = Resources.Load<TMP_FontAsset>("Fonts/MyriadPro-SemiboldCond SDF");
            fonts[SystemLanguage.Bulgarian]  = Resources.Load<TMP_FontAsset>("Fonts/MyriadPro-SemiboldCond SDF"); 
        }

        public static TMP_FontAsset GetLanguageFont()
        {
            if (!fonts.ContainsKey(CurrentLanguage))
                return null;

            return fonts[CurrentLanguage];
        }

        /// <summary>
        /// The font is switched only when the text is non-empty. The text is assigned whenever the
        /// control exists.
        /// </summary>
        public static void SetText(TextMeshProUGUI control, string text)
        {
            if (control != null && !string.IsNullOrEmpty(text))
                control.font = GetLanguageFont();
            if (control != null)
                control.text = text;
        }

        #endregion
    }
}
