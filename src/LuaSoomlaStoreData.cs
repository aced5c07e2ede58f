/*
 * Supplies Soomla's store assets from Lua definitions. Init clears the shared lists and registers
 * the "VirtualCurrencyPack" and "GearPack" callbacks, which fill those lists while the Lua runs.
 * The constructor then copies the lists into the arrays returned by GetGoods and GetCurrencyPacks.
 * So Init, then the Lua, then construction is the order that yields a full catalogue. Currencies
 * are fixed to coins and diamonds, and categories are empty.
 */
using System.Collections.Generic;
using Soomla.Store;
using EltaDex.Utils;
using MoonSharp.Interpreter;

public class LuaSoomlaStoreData : IGameEvent, IStoreAssets {
	public VirtualCurrencyPack[] AllVirtualPacks;
	public VirtualGood[] AllVirtualGoods;

	static List<VirtualCurrencyPack> virtualPacksList = new List<VirtualCurrencyPack>();
	static List<VirtualGood> virtaulGoodsList = new List<VirtualGood>();

	int version = 0;

	public static void Init(){
		LuaMap.Init();

		virtualPacksList.Clear();
		virtaulGoodsList.Clear();
		// Init also empties Store.gear, so running the definitions again does not leave packs from
		// an earlier run in it.
		EltaDex.Economy.Store.gear.Clear();
		
		LuaMap.Register("VirtualCurrencyPack", AddVirtualCurrencyPack);
		LuaMap.Register("GearPack", AddGearPack);
	}

	private static void AddGearPack(DynValue luaValue) {
		GearPack pack = GearPack.FromLua(luaValue);
		EltaDex.Economy.Store.gear.Add(pack);
		// Each gear pack is listed both in Store.gear and among the Soomla goods.
		virtaulGoodsList.Add(pack);
	}

	public static void AddVirtualCurrencyPack(DynValue luaValue){
		string itemId = luaValue.Table.Get("ItemID").CastToString();
		string productId = luaValue.Table.Get("ProductID").CastToString();
		double? price = luaValue.Table.Get("DefaultPrice").CastToNumber();
		double? amount = luaValue.Table.Get("Amount").CastToNumber();
		string currencyId = luaValue.Table.Get("CurrencyID").CastToString();
		// Name and description are both the literal "[localized]". The amount is truncated to an
		// int.
		VirtualCurrencyPack pack = new VirtualCurrencyPack("[localized]", "[localized]", itemId, (int)amount, currencyId, new PurchaseWithMarket(productId, (double)price));
		virtualPacksList.Add(pack);
	}

	/// <summary>
	/// The arrays are copies, so packs registered after construction do not appear in them.
	/// </summary>
	public LuaSoomlaStoreData() {
		AllVirtualPacks = virtualPacksList.ToArray();
		AllVirtualGoods = virtaulGoodsList.ToArray();
		// Version comes from the Lua global SOOMLA_STORE_VERSION and stays 0 when that global is
		// nil.
		version = LuaMap.Get("SOOMLA_STORE_VERSION").IsNotNil() ? (int)LuaMap.Get("SOOMLA_STORE_VERSION").CastToNumber().Value : version;
	}

	public int GetVersion() {
		return version;
	}

	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[] {
			new VirtualCurrency("coins", "coins", "coins"),
			new VirtualCurrency("diamonds", "diamonds", "diamonds")
		};
	}

	public VirtualGood[] GetGoods() {
		return AllVirtualGoods;
	}

	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return AllVirtualPacks;
	}

	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
}
