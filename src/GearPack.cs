/*
 * A store good that grants random cards and gear when given. FromLua builds a pack from a Lua
 * table, filling in defaults. Give rolls CardsCount cards, plus gear from each GearDropChance
 * whose roll passes, and grants both. For packs not priced in "inapp", it also charges the
 * currency. It then emits GEAR_PACK_REWARD with the resulting GearDrop. "inapp" marks packs bought
 * through the market.
 */
using UnityEngine;
using System.Collections.Generic;
using EltaDex.Utils;
using EltaDex.Economy;
using EltaDex.Misc;
using Soomla.Store;
using MoonSharp.Interpreter;
using LuaFramework;

public class GearPack : SingleUseVG {
	public string CurrencyID = "inapp";
	public float Price;
	public int CardsCount;
	public string ItemID;
	public string Category;
	public List<GearDropChance> GearDropList;
	public GearDrop drop;

	/// <summary>
	/// ItemID is passed to the base as name, description and ID alike.
	/// </summary>
	public GearPack(string ItemID, string Category, float Price, string CurrencyID, int CardsCount, List<GearDropChance> GearDropList, PurchaseType purchaseType) : base (ItemID, ItemID, ItemID, purchaseType) {
		this.ItemID = ItemID;
		this.Category = Category;
		this.Price = Price;
		this.CurrencyID = CurrencyID;
		this.CardsCount = CardsCount;
		this.GearDropList = GearDropList;
	}

	private static List<GearItem> GenerateDrop(List<GearDropChance> droplist) {
		List<GearItem> drop = new List<GearItem>();

		for(int i = 0; i < droplist.Count; i++) {
			GearDropChance dc = droplist[i];
			// Each entry is rolled on its own, so a drop can hold gear from several entries or
			// from none.
			if(dc.RollChance() == false) 
				continue;
			drop.AddRange(Gear.GetRandomGear(dc));
		}
		return drop;
	}

	public bool CanAfford() {
		// Market purchases need no in-game balance.
		if(this.CurrencyID == "inapp") {
			return true;
		}
		return Store.GetItemBalance(this.CurrencyID) >= Price;
	}

	/// <summary>
	/// Always permits the purchase; affordability is checked separately through CanAfford.
	/// </summary>
	protected override bool canBuy(){
		return true; 
	}

	public void Give() {
		this.drop = new GearDrop(){ cards = SkillCards.GetRandomCards(CardsCount), gear = GenerateDrop(GearDropList) };

		if(this.CurrencyID == "inapp") {
			// Gear from market-bought packs is marked to bypass the tier gate.
			drop.gear.ForEach(delegate(GearItem item) {
				item.bypassTierGate = true;
			});
		}

		// Give cards
		for(int i = 0; i < drop.cards.Count; i++) {
			UserCards.Give(drop.cards[i]);
		}
		DashLegends.UserEconomy.SyncCardsPurchases();

		// Give Gear
		Gear.Add(drop.gear);

		if(this.ItemId == "gear_survivor_pack") {
			// The survivor pack gives 4 diamonds when no gear dropped and 2 otherwise.
			this.drop.diamonds = this.drop.gear.Count == 0 ? 4 : 2;
			Store.Give("diamonds", this.drop.diamonds);
		}

		// "Take" the currency
		if(this.CurrencyID != "inapp") {
			// Price is truncated to an int here, so a price of 9.9 takes 9.
			Store.Take(this.CurrencyID, (int)this.Price);
			DashLegends.UserEconomy.SyncVirtualItemPurchases();
		}

		GearDrop result = this.drop;
		UIEvent.Emit("GEAR_PACK_REWARD", (Reward)null, ErrorCode.NONE, string.Empty, result);
	}

	public static GearPack FromLua(DynValue luaTable) {
		string itemID = luaTable.Table.Get("ItemID").CastToString();
		// A missing Price becomes 0, a missing CurrencyID becomes "inapp", missing Cards becomes 0
		// and a missing Gear table gives an empty drop list. ItemID doubles as the market product
		// ID.
		float price = luaTable.Table.Get("Price").IsNilOrNan() ? 0.0f : (float)luaTable.Table.Get("Price").CastToNumber().Value;
		string currencyID = luaTable.Table.Get("CurrencyID").IsNotNil() ? luaTable.Table.Get("CurrencyID").CastToString() : "inapp";
		int cardsCount = luaTable.Table.Get("Cards").IsNilOrNan() ? 0 : (int)luaTable.Table.Get("Cards").CastToNumber().Value;
		return new GearPack(itemID, "gearpack", price, currencyID, cardsCount, ReadGearDropList(luaTable.Table.Get("Gear")), new PurchaseWithMarket(itemID, (double)price));
	}

	private static List<GearDropChance> ReadGearDropList(DynValue luaTable) {
		if (luaTable.IsNil()) {
			return new List<GearDropChance>();
		}

		List<GearDropChance> dropList = new List<GearDropChance>();
		foreach (var drop in luaTable.Table.Pairs) {
			dropList.Add(LuaReader.Read<GearDropChance>(drop.Value));
		}
		return dropList;
	}
}
