/*
 * Holds one language's translation terms by id and converts them to and from JSON with an id, an
 * optional version and a terms array of id and text pairs, using LitJson. FromJSON builds a new
 * instance, Load refills an existing one, and ToJSON writes the same shape back. Save writes it
 * under L.LOCALIZATION_DATA_PATH and refreshes L's language list.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

using LitJson;
using System.Text;

namespace EltaDex.Utils
{
	public class Language
	{
		public int version = 0;
		public Dictionary<string, string> terms = new Dictionary<string, string>();
		public SystemLanguage ID;
		
		/// <summary>
		/// Shared placeholder with no terms; editing its terms affects every user of it.
		/// </summary>
		public static Language UNKNOWN = new Language() { ID = SystemLanguage.Unknown };

		public int TranslationProgress
		{
			get
			{
				if (terms.Count == 0) return 0;
				
				int progress = terms.Count(item => {
					return !string.IsNullOrEmpty(item.Value);
				});

				// Integer percentage of non-empty terms, rounded down: 2 filled of 3 gives 200 / 3
				// = 66.
				return 100 * progress / terms.Count;
			}
		}

		public static Language FromJSON(SystemLanguage language, string json)
        {
			JsonData jsonItems = JsonMapper.ToObject<JsonData>(json);

			// An id that is not a SystemLanguage name makes Enum.Parse throw.
			Language langItem = new Language()
			{
				ID = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), jsonItems["id"].ToString()),
                version = jsonItems.Keys.Contains("version") ? int.Parse(jsonItems["version"].ToString()) : 0
			};

			JsonData terms = new JsonData();
			terms = jsonItems["terms"];

			// A terms value that is not an array yields no terms.
			int termslength = (terms.IsArray) ? terms.Count : 0;

			for (int i = 0; i < termslength; i++)
			{
				// A repeated term id throws here, since Dictionary.Add rejects duplicates.
				langItem.terms.Add(terms[i]["id"].ToString(), terms[i]["text"].ToString());
			}

			return langItem;
        }

        /// <summary>
        /// Find a translation for a given translation id.
        /// If translation is not available returns passed default text
        /// If translation and default text are not available returns termID
        /// </summary>
        public string FindText(string termID, string defaultText = "")
        {
			// With no term and defaultText empty, FindText("menu_play") returns menu_play itself.
			string text = terms.ContainsKey(termID) ? terms[termID] : defaultText;
			
			if (string.IsNullOrEmpty(text))
                text = termID;

			return text;
        }

		/// <summary>
		/// Never overwrites; UpdateTerm is the way to change existing text.
		/// </summary>
		public void AddTerm(string termID, string text)
		{
			if (terms.ContainsKey(termID))
				return;

			terms[termID] = text;
        }

		public void AddTerm(string termID) {
			if (terms.ContainsKey(termID))
				return;

			// Registers the id with empty text, which TranslationProgress counts as untranslated.
			terms[termID] = string.Empty;
        }

		public void UpdateTerm (string termID, string text) {
			if (!terms.ContainsKey(termID))
				AddTerm(termID, text);

			terms[termID] = text;
        }

        public void RemoveTerm(string termID)
		{
			if (!terms.ContainsKey(termID))
				return;

			terms.Remove(termID);
        }

        /// <summary>
        /// Export the current language terms as JSON string
        /// </summary>
		public string ToJSON () {
			StringBuilder jsonSB = new StringBuilder();

			JsonWriter writer = new JsonWriter(jsonSB);
			
			writer.WriteObjectStart();
				writer.WritePropertyName("id");
				writer.Write(ID.ToString());

				writer.WritePropertyName("version");
				writer.Write(version);

				writer.WritePropertyName("terms");
				writer.WriteArrayStart();

					foreach (KeyValuePair<string, string> terem in terms) {
						writer.WriteObjectStart();
							writer.WritePropertyName("id");
							writer.Write(terem.Key);

							writer.WritePropertyName("text");
							writer.Write(terem.Value);
						writer.WriteObjectEnd();
					}

				writer.WriteArrayEnd();
			writer.WriteObjectEnd();

			return jsonSB.ToString();
        }

        /// <summary>
        /// Save the current language to file
        /// </summary>
		public void Save(string source = null) {
			// File name is the language enum name, for example English.json.
			string fileName = L.LOCALIZATION_DATA_PATH + ID.ToString() + ".json";
			File.WriteAllText(fileName, !string.IsNullOrEmpty(source) ? source : ToJSON() );

			L.SetAvailableLanguages();
		}

		public void Load (string json) {
			JsonData jsonItems = JsonMapper.ToObject<JsonData>(json);

			this.ID = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), jsonItems["id"].ToString());
			this.version = jsonItems.Keys.Contains ("version") ? int.Parse(jsonItems["version"].ToString()) : 0;
			
			JsonData terms = new JsonData();
			terms = jsonItems["terms"];

			int termslength = (terms.IsArray) ? terms.Count : 0;
			
			// Existing terms are replaced, not merged.
			this.terms.Clear();

			for(int i = 0; i < termslength; i++) {
				this.terms.Add(terms[i]["id"].ToString(), terms[i]["text"].ToString());
			}
		}
	}
}
