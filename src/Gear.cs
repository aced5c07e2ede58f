/*
 * Holds the gear catalogue (map), the player's owned items and per-character slot counts as static
 * state. Init registers RegisterGear and AddGear with LuaMap before compiling the cached
 * definitions script. Compiling either that script or a remote one rebuilds map through
 * RegisterGear. Owned items come from FromJSON or from server responses and take tier, rarity,
 * skill, slot and sell price from the catalogue, so the catalogue should be loaded first. Equip,
 * sell, slot and unlock operations change local objects first, then call RestAPI and emit UI and
 * analytics events.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using DashLegends;
using MoonSharp.Interpreter;
using EltaDex.Statistics;
using EltaDex.Utils;

public class Gear
{
    /// <summary>
    /// Encoded copy of the last definitions script, written by SaveLocalSource.
    /// </summary>
    public static string DEFINITIONS_FILE = System.IO.Path.Combine(DeviceInfo.PersistentDataPath, "gear.map");

    public static List<GearItem> map = new List<GearItem>();
    public static List<GearItem> inventory = new List<GearItem>();
    /// <summary>
    /// КОнтроль слотов локальный
    /// </summary>
    public static Dictionary<string, int> availableSlots = new Dictionary<string, int>();

    /// <summary>
    /// Read from GEAR_VERSION through LuaMap; keeps its previous value when that is nil.
    /// </summary>
    public static string version = "0";

    private static bool initialized = false;

    public static void Init()
    {
        // The guard turns repeat calls into no-ops, so the callbacks are registered and the cached
        // script compiled only once.
        if (initialized) return;
        LuaMap.Init();
        LuaMap.Register("Gear", new Action<DynValue>(RegisterGear));
        LuaMap.Register("AddGear", new Action<string>(AddGear));

        LoadLocalSource();
        initialized = true;
    }

    public static void AddGear(string id)
    {
        Add(id);
    }

    /// <summary>
    /// Десериализация данных о предметах
    /// </summary>
    /// <param name="json">входная строка</param>
    public static void FromJSON(string json)
    {
        // inventory is cleared up front, so input without a "gear" key leaves it empty.
        // availableSlots is replaced only when present and otherwise keeps its previous contents.
        // A missing, non-array or empty "inventory" adds nothing.
        inventory.Clear();

        JsonData data = LitJson.JsonMapper.ToObject<JsonData>(json);
        if (!data.Keys.Contains("gear"))
        {
            return;
        }

        if (data["gear"].Keys.Contains("availableSlots"))
        {
            availableSlots = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, int>>(data["gear"]["availableSlots"].ToJson());
        }

        if (!data["gear"].Keys.Contains("inventory"))
        {
            return;
        }

        JsonData itemsArray = data["gear"]["inventory"];
        if (!itemsArray.IsArray || itemsArray.Count == 0) return;

        for (int i = 0; i < itemsArray.Count; i++)
        {
            GearItem item = LitJson.JsonMapper.ToObject<GearItem>(itemsArray[i].ToJson());
            // Catalogue values override whatever the JSON carried for these properties.
            item = UpdateDefaultMapProperties(item);
            inventory.Add(item);
        }
    }

    /// <summary>
    /// Finds the catalogue entry with the same id and copies its tier, rarity, skill, slot and sell
    /// price onto item in place. An id with no catalogue entry is returned unchanged.
    /// </summary>
    static GearItem UpdateDefaultMapProperties(GearItem item)
    {
        GearItem defaults = map.Find(match => match.id == item.id);
        if (defaults == null) return item;
        item.tier = defaults.tier;
        item.rarety = defaults.rarety;
        item.skill = defaults.skill;
        item.slot = defaults.slot;
        item.sellPrice = defaults.sellPrice;
        return item;
    }

    static void ReadVersion()
    {
        version = LuaMap.Get("GEAR_VERSION").IsNotNil() ? LuaMap.Get("GEAR_VERSION").CastToString() : version;
    }

    /// <summary>
    /// Builds one catalogue entry per definition table. tier and sellPrice are truncated to int,
    /// and a nil or NaN dropWeight becomes 100.
    /// </summary>
    static void RegisterGear(DynValue definition)
    {
        Table t = definition.Table;
        var tmp = new GearItem
        {
            id = t.Get("id").CastToString(),
            skill = t.Get("skill").CastToString(),
            rarety = t.Get("rarety").CastToString(),
            slot = t.Get("slot").CastToString(),
            tier = (int)t.Get("tier").CastToNumber().Value,
            sellPrice = (int)t.Get("sellPrice").CastToNumber().Value,
            dropWeight = t.Get("dropWeight").IsNilOrNan() ? 100.0f :
                (float)t.Get("dropWeight").CastToNumber().Value
        };
        map.Add(tmp);
    }

    public static List<GearItem> GetRandomGear(GearDropChance drop)
    {
        List<GearItem> res = new List<GearItem>();
        // CalculateRarity runs once per call, so every item is matched against the same rarity.
        var rarity = drop.CalculateRarity();
        List<GearItem> taggedByRarety = map.FindAll(item => item.rarety == rarity);
        // An empty rarity pool returns an empty result.
        if (taggedByRarety.Count == 0) return res;
        List<float> weights = new List<float>();
        taggedByRarety.ForEach(item => weights.Add(item.dropWeight));
        // Each draw is independent, so the same item can appear more than once. weights shares its
        // indices with taggedByRarety, which lets the picked index map back to an item.
        for (int i = 0; i < drop.Count; i++)
        {
            int rdx = Helpers.WeightedRandomIndex(weights);
            res.Add(taggedByRarety[rdx]);
        }
        return res;
    }

    public static void LoadLocalSource()
    {
        // A missing file returns before clearing, so any existing map is kept.
        if (!System.IO.File.Exists(DEFINITIONS_FILE)) return;
        string payload = Helpers.OpenFileSync(DEFINITIONS_FILE);
        // Cleared just before compiling so that entries added again by RegisterGear don't stack on
        // top of the old ones.
        map.Clear();
        LuaMap.Compile(GameGuard.Decode(payload, false));
        ReadVersion();
    }

    /// <summary>
    /// Compiles the raw source, then stores an encoded copy so the next LoadLocalSource can rebuild
    /// the same catalogue.
    /// </summary>
    public static void LoadRemoteSource(string source)
    {
        map.Clear();
        LuaMap.Compile(source);
        ReadVersion();
        SaveLocalSource(source);
    }

    public static void SaveLocalSource(string source)
    {
        System.IO.File.WriteAllText(DEFINITIONS_FILE, GameGuard.Encode(source, false));
    }

    /// <summary>
    /// Вернуть привязанные к персонажу предметы
    /// </summary>
    /// <param name="id">Идентификатор персонажа</param>
    /// <returns>Лист привязанного снаряжения</returns>
    public static List<GearItem> GetGearForCharacter(string id)
    {
        // Matches on the equiped string, so unequipped items, whose value is empty, match only an
        // empty id.
        return inventory.FindAll(item => item.equiped == id);
    }

    /// <summary>
    /// Кол-во слотов доступных для персонажа
    /// </summary>
    /// <param name="id">Идентификатор персонажа</param>
    /// <returns>Кол-во слотов</returns>
    public static int GetAvailableSlotsForCharacter(string id)
    {
        // An unknown character has 0 slots.
        return availableSlots.ContainsKey(id) ? availableSlots[id] : 0;
    }

    /// <summary>
    /// Кол-во занятых слотов для персонажа
    /// </summary>
    /// <param name="id">Идентификатор персонажа</param>
    /// <returns>кол-во занятых слотов</returns>
    public static int GetEquipedSlotsForCharacter(string id)
    {
        int tx = 0;
        for (int i = 0; i < inventory.Count; i++)
        {
            if (inventory[i].equiped == id) tx++;
        }
        return tx;
    }

    public static bool HasUnlockedSlotsForCharacter(string id)
    {
        // Free slots are the available count minus the equipped count. For example, 3 available
        // and 2 equipped gives true, while 2 and 2 gives false.
        return availableSlots.ContainsKey(id) && GetAvailableSlotsForCharacter(id) - GetEquipedSlotsForCharacter(id) > 0;
    }

    /// <summary>
    /// Добавить еще один слот для персонажа
    /// </summary>
    /// <param name="id">Идентификатор персонажа</param>
    public static void IncreaseAvailablSlotsForCharacter(string id)
    {
        // The first unlock for a character creates the entry at 0, so it ends at 1. The local
        // count rises before RestAPI.GearSlotInc is called, without waiting for its result.
        if (!availableSlots.ContainsKey(id))
        {
            availableSlots[id] = 0;
        }
        availableSlots[id]++;

        RestAPI.GearSlotInc(id);
        UIEvent.Emit("GEAR_SLOT_UNLOCKED", id);
    }

    /// <summary>
    /// Добавить в инвентарь предмет по идентификатору
    /// </summary>
    /// <param name="id">Идентификатор гира</param>
    public static void Add(string id)
    {
        if (string.IsNullOrEmpty(id)) return;
        Add(new GearItem { id = id });
    }

    /// <summary>
    /// Добавить в инвентарь предмет
    /// </summary>
    /// <param name="item">Запись о предмете</param>
    public static void Add(GearItem item)
    {
        if (item == null) return;
        Add(new List<GearItem> { item });
    }

    public static void Add(List<GearItem> list)
    {
        if (list == null) return;
        // The items passed in are not added directly. This method adds only the entries in the
        // server response's "gear" array, each refreshed from the catalogue and announced with its
        // own event. An unparsable response is logged and adds nothing.
        RestAPI.GearAdd(list, (payload) =>
        {
            JsonData collection = null;
            try
            {
                collection = LitJson.JsonMapper.ToObject<JsonData>(payload);
            }
            catch
            {
                Debug.Log("Can't add gear items");
                return;
            }

            JsonData gearCollection = collection["gear"];
            if (!gearCollection.IsArray) return;

            for (int i = 0; i < gearCollection.Count; i++)
            {
                GearItem tx = LitJson.JsonMapper.ToObject<GearItem>(gearCollection[i].ToJson());
                tx = UpdateDefaultMapProperties(tx);
                inventory.Add(tx);
                UIEvent.Emit("GEAR_ITEM_ADDED", tx);
                Analytics.SendActionEvent("GEAR_ITEM_ADDED");
            }
        });
    }

    /// <summary>
    /// Снять предмет с персонажа
    /// </summary>
    /// <param name="item">Инвентаризационная запись</param>
    public static void Unequip(GearItem item)
    {
        // The item is cleared locally before the server call, which identifies it by hash.
        item.equiped = string.Empty;
        RestAPI.GearUnequip(item.hash);
        UIEvent.Emit("GEAR_ITEM_UNEQUIPED", item);
        Analytics.SendActionEvent("GEAR_ITEM_UNEQUIPED");
    }

    /// <summary>
    /// Закрепить предмет за персонажем
    /// </summary>
    /// <param name="item">Запись о предмете</param>
    /// <param name="characterID">Идентификатор персонажа</param>
    public static void Equip(GearItem item, string characterID)
    {
        item.equiped = characterID;
        RestAPI.GearEquip(item.hash, characterID);
        UIEvent.Emit("GEAR_ITEM_EQUIPED", item);
        Analytics.SendActionEvent("GEAR_ITEM_EQUIPED");
    }

    /// <summary>
    /// Наиболее оптимизированный способ поменять 2 предмета местами за 1 запрос к серверу
    /// </summary>
    /// <param name="item1"></param>
    /// <param name="item2"></param>
    public static void Swap(GearItem item1, GearItem item2)
    {
        // item2 takes over item1's character before item1 is cleared, and both go to the server in
        // one GearUpdate. Reversing the two assignments would give item2 an empty value.
        item2.equiped = item1.equiped;
        item1.equiped = string.Empty;
        RestAPI.GearUpdate(new List<GearItem> { item1, item2 });
        UIEvent.Emit("GEAR_ITEM_UNEQUIPED", item1);
        UIEvent.Emit("GEAR_ITEM_EQUIPED", item2);
        Analytics.SendActionEvent("GEAR_ITEM_SWAP");
    }

    /// <summary>
    /// Продать предмет из инвентаря
    /// </summary>
    /// <param name="item">Инвентарная запись</param>
    public static void Sell(GearItem item)
    {
        // Removed by reference before the server call.
        inventory.Remove(item);
        RestAPI.GearSell(item.hash);
        UIEvent.Emit("GEAR_ITEM_SOLD", item);
        Analytics.SendActionEvent("GEAR_ITEM_SOLD");
    }

    /// <summary>
    /// Разблокировать предмет по достижению определенного уровня
    /// </summary>
    /// <param name="item">Инвентарная запись</param>
    public static void Unlock(GearItem item)
    {
        item.bypassTierGate = true;
        RestAPI.GearUpdate(new List<GearItem> { item });
        UIEvent.Emit("GEAR_ITEM_UNLOCKED", item);
        Analytics.SendActionEvent("GEAR_ITEM_UNLOCKED");
    }

    /// <summary>
    /// Стоимость разблокировки предмета в текущей ситуации
    /// </summary>
    /// <param name="item">Инвентарная запись</param>
    /// <returns>Разница в кол-ве монет</returns>
    public static int GetGearCurrentUnlockPrice(GearItem item)
    {
        // Compares tier with the player's level and needs User.Current: tier 7 at level 4 gives 3,
        // and at level 9 gives 0.
        int diff = item.tier - (int)User.Current.level;
        if(diff < 0)
        {
            diff = 0;
        }
        return diff;

    }
}
