using System.IO;
using EltaDex.Economy;
using LuaFramework;
using MoonSharp.Interpreter;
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
			if (Gear.map.Count == 0 && gearSource != null)
				Gear.LoadRemoteSource(gearSource);

			// The economy's Lua functions are set up by its Init, which only runs once.
			UserEconomy.Init();
			OfferPacks.Init();
			if (File.Exists(Path.Combine(UserEconomy.LOCAL_PATH, UserEconomy.FILENAME)))
				UserEconomy.CompileLocal();
			else if (economySource != null)
				UserEconomy.FromRemoteSource(economySource);

			// Quests compile when login has set the player's quest parameters.
			if (dailyQuestsSource != null)
				DailyQuestMap.SetSource(dailyQuestsSource);
		}

		/// <summary>
		/// After login: every loader compiles the shipped source and keeps it as its local copy,
		/// then the store goes live.
		/// </summary>
		public static void BootComplete()
		{
			if (gearSource != null)
				Gear.LoadRemoteSource(gearSource);

			if (skillsSource != null)
				SkillSystem.LoadRemoteSource(skillsSource);

			if (economySource != null)
				UserEconomy.FromRemoteSource(economySource);

			UserEconomy.Ready();
		}

		/// <summary>
		/// The text of Resources/Definitions/name, or null when the game ships no such file.
		/// </summary>
		static string Read(string name)
		{
			TextAsset asset = Resources.Load<TextAsset>(DEFINITIONS_PATH + name);
			if (asset == null)
			{
				Debug.LogError("RemoteSettings: no definitions for " + name);
				return null;
			}
			return asset.text;
		}
	}

	/// <summary>
	/// Offers in the economy source: OfferPack { ItemID, ProductID, HoursUntilExpire, Gifts = { ... } }
	/// adds an OfferPack to the store, the item the starter offer and its view look up. The store's
	/// own Lua functions have no offer, so it is registered here, before the economy compiles.
	/// </summary>
	public static class OfferPacks
	{
		public static void Init()
		{
			LuaMap.Init();
			LuaMap.Register("OfferPack", new System.Action<DynValue>(Add));
		}

		static void Add(DynValue luaTable)
		{
			OfferPack pack = LuaReader.Read<OfferPack>(luaTable);
			DynValue gifts = luaTable.Table.Get("Gifts");
			if (gifts.IsNotNil())
			{
				foreach (TablePair gift in gifts.Table.Pairs)
					pack.gifts.Add(LuaReader.Read<RewardGift>(gift.Value));
			}
			Store.Inventory.Add(pack);
		}
	}
}
