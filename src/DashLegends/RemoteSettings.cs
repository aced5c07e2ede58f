using System.IO;
using UnityEngine;

namespace DashLegends
{
	/// <summary>
	/// Hands the game's definitions to their loaders: skills, gear, economy and daily quests, Lua
	/// sources shipped as text assets under Resources/Definitions. Each loader keeps a local copy
	/// of what it last compiled. Login reads balances and gear into the economy and the gear map,
	/// so Init makes sure both are known before it; BootComplete hands every loader the shipped
	/// source once the player is in.
	/// </summary>
	public static class RemoteSettings
	{
		const string DEFINITIONS_PATH = "Definitions/";

		static string skillsSource;
		static string gearSource;
		static string economySource;
		static string dailyQuestsSource;

		public static void Init()
		{
			skillsSource = Read("skills");
			gearSource = Read("gear");
			economySource = Read("economy");
			dailyQuestsSource = Read("daily-quests");

			// Gear.Init has read the local copy already; without one the shipped source is used.
			if (Gear.map.Count == 0)
				Gear.LoadRemoteSource(gearSource);

			// The economy's Lua functions are set up by its Init, which only runs once.
			UserEconomy.Init();
			if (File.Exists(Path.Combine(UserEconomy.LOCAL_PATH, UserEconomy.FILENAME)))
				UserEconomy.CompileLocal();
			else
				UserEconomy.FromRemoteSource(economySource);

			// Quests compile when login has set the player's quest parameters.
			DailyQuestMap.SetSource(dailyQuestsSource);
		}

		/// <summary>
		/// After login: every loader compiles the shipped source and keeps it as its local copy,
		/// then the store goes live.
		/// </summary>
		public static void BootComplete()
		{
			Gear.LoadRemoteSource(gearSource);
			SkillSystem.LoadRemoteSource(skillsSource);
			UserEconomy.FromRemoteSource(economySource);
			UserEconomy.Ready();
		}

		/// <summary>
		/// The text of Resources/Definitions/name.
		/// </summary>
		static string Read(string name)
		{
			return Resources.Load<TextAsset>(DEFINITIONS_PATH + name).text;
		}
	}
}
