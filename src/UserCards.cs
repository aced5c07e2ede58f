/*
 * Tracks how many of each skill card the player owns in CardsInventory. It derives the lists of
 * usable cards, overall and by type, from those counts and the SkillCards definitions. Loading
 * zeroes every defined card, then applies counts from JSON, skips deprecated cards and, for server
 * data, adds coin compensation for them. Counts are written out to the local user JSON or to a
 * hashtable for RestAPI.UserUpdate. Take and Give change counts only, so UpdateAvailableCards must
 * run before Roll and RollAny see the change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DashLegends;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using EltaDex.Misc;

public class UserCards
{
    /// <summary>
    /// Cards in this list are skipped on load; IDs must match exactly.
    /// </summary>
    public static List<string> PATCH_DEPRECATED_CARDS = new List<string>
    {
        "card_arrow_ward", "card_be_prepared", "card_desecrator", "card_dirty_tricks", "card_glaive_ward",
        "card_horse_thief", "card_invisibility", "card_magnetism", "card_mine_ward", "card_phylactery",
        "card_pickpocket", "card_ultimate_ward", "card_while_empathy"
    };

    public static int PATCH_CARD_COMPENSATION_AMOUNT = 0;

    public static Dictionary<string, int> CardsInventory = new Dictionary<string, int>();
    public static Dictionary<int, List<SkillCard>> CardsAvailableByType = new Dictionary<int, List<SkillCard>>();
    public static List<SkillCard> CardsAvailable = new List<SkillCard>();

    /// <summary>
    /// Returns true for any listed card. Only server loads with a positive count add compensation:
    /// 3 copies add three times Globals.PATCH_1_0_48_CARD_COMPENSATION_COINS. The total accumulates
    /// across calls.
    /// </summary>
    static bool PATCH_CARD_DEPRECATED(string cardID, int cardsCount, bool IsLocal)
    {
        bool dep = PATCH_DEPRECATED_CARDS.Contains(cardID);
        if(!IsLocal && dep && cardsCount > 0)
        {
            PATCH_CARD_COMPENSATION_AMOUNT += (cardsCount * Globals.PATCH_1_0_48_CARD_COMPENSATION_COINS);
        }
        return dep;
    }

    public static void SyncRemote(Action<string> OnComplete = null)
    {
        RestAPI.UserUpdate(AsRemoteData(), OnComplete);
    }

    public static void ToJSONWriter(JsonWriter w)
    {
        w.WritePropertyName("cards");
        w.WriteObjectStart();
        foreach(KeyValuePair<string, int> pair in CardsInventory)
        {
            w.WritePropertyName(pair.Key);
            w.Write((long)pair.Value);
        }
        w.WriteObjectEnd();
    }

    public static void FromRemoteJSON(string json)
    {
        FromJSON(json, false);
    }

    public static void FromJSON(string json, bool IsLocal = true)
    {
        // ZeroBalanceAll runs first so that defined cards absent from the JSON end at 0. Without a
        // "cards" key the method returns after that, with the lists already rebuilt for zero
        // counts. Each count is parsed from the text of its JSON value.
        ZeroBalanceAll();
        JsonData collection = LitJson.JsonMapper.ToObject<JsonData>(json);
        if (!collection.Keys.Contains("cards")) {
            return;
        }
        foreach (string ID in (IEnumerable<string>)collection["cards"].Keys)
        {
            int count = int.Parse(collection["cards"][ID].ToString());
            if(PATCH_CARD_DEPRECATED(ID, count, IsLocal))
            {
                continue;
            }
            SetCount(ID, count);
        }
        UpdateAvailableCards();
    }

    public static void UpdateAvailableCards()
    {
        // Types 0, 1 and 2 are recreated on each call, so every defined card's CardType must be
        // one of them. Cards with a zero count or no definition are left out, and each card
        // appears once however many copies are owned.
        CardsAvailable.Clear();
        CardsAvailableByType.Clear();
        CardsAvailableByType[0] = new List<SkillCard>();
        CardsAvailableByType[1] = new List<SkillCard>();
        CardsAvailableByType[2] = new List<SkillCard>();
        foreach (KeyValuePair<string, int> pair in CardsInventory)
        {
            if (pair.Value == 0)
            {
                continue;
            }
            if (!SkillCards.CardsDefintions.ContainsKey(pair.Key))
            {
                continue;
            }
            SkillCard card = SkillCards.CardsDefintions[pair.Key];
            CardsAvailableByType[card.CardType].Add(card);
            UserCards.CardsAvailable.Add(card);
        }
    }

    public static int AvailableCards()
    {
        return CardsAvailable.Count;
    }

    /// <summary>
    /// Подготовка данных о картах в формате hashtable для передачи в restapi.UserUpdate()
    /// </summary>
    /// <returns>хэштэйбл данных</returns>
    public static System.Collections.Hashtable AsRemoteData()
    {
        // Zero counts are included, nested under a "cards" table.
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        Hashtable cards = new Hashtable();
        foreach(KeyValuePair<string, int> pair in CardsInventory)
        {
            cards[pair.Key] = pair.Value;
        }
        data["cards"] = cards;
        return data;
    }

    public static int TypeCount(SkillCardType type)
    {
        // Sums owned copies, not distinct cards: two cards of the type with counts 3 and 2 give 5.
        // Only cards currently in the available lists are counted.
        int itype = (int)type;
        if (!CardsAvailableByType.ContainsKey(itype))
        {
            return 0;
        }
        int num = 0;
        foreach (KeyValuePair<int, List<SkillCard>> pair in CardsAvailableByType)
        {
            if (pair.Key != itype)
            {
                continue;
            }
            int count = pair.Value.Count;
            for (int i = 0; i < count; i++)
            {
                num += GetCount(pair.Value[i].CardID);
            }
        }
        return num;
    }

    #region CardMethods
    public static void SetCount(string id, int amount)
    {
        CardsInventory[id] = amount;
    }

    public static int GetCount(string id)
    {
        if (!CardsInventory.ContainsKey(id))
        {
            return 0;
        }
        return CardsInventory[id];
    }

    /// <summary>
    /// Take card
    /// </summary>
    /// <param name="id">Card type</param>
    public static void Take(string id)
    {
        // Stops at zero. The available lists are not rebuilt, so a card taken down to 0 stays
        // rollable until UpdateAvailableCards runs.
        int cnt = GetCount(id);
        if (cnt <= 0) return;
        SetCount(id, --cnt);
    }

    /// <summary>
    /// Give card
    /// </summary>
    /// <param name="id">Card ID</param>
    public static void Give(string id)
    {
        // An unseen id is added with a count of 1. As with Take, the available lists are not
        // refreshed.
        int cnt = GetCount(id);
        SetCount(id, ++cnt);
    }
    #endregion

    /// <summary>
    /// Only cards in SkillCards.Cards are zeroed; any other IDs in CardsInventory keep their
    /// counts.
    /// </summary>
    private static void ZeroBalanceAll()
    {
        for (int i=0;i<SkillCards.Cards.Count;i++)
        {
            SetCount(SkillCards.Cards[i].CardID, 0);
        }
        UserCards.UpdateAvailableCards();
    }

    /// <summary>
    /// Roll random custom card according type
    /// </summary>
    /// <param name="currentCards">Card list with ignored values</param>
    public static SkillCard Roll(ref List<SkillCard> currentCards, SkillCardType type)
    {
        // Returns null when the type has no available cards, or when its only card is already in
        // currentCards. Otherwise it draws at random, with Random.Range excluding the upper bound,
        // up to 11 times and returns the first card not in currentCards. If all 11 draws hit used
        // cards it returns null, even when unused ones remain. currentCards is only read.
        if (UserCards.CardsAvailableByType[(int)type].Count == 0)
        {
            return null;
        }
        List<SkillCard> source = UserCards.CardsAvailableByType[(int)type];
        if (source.Count == 1 && currentCards.Contains(source[0]))
        {
            return null;
        }
        int iter = 0;
        while (true)
        {
            SkillCard tag = source[UnityEngine.Random.Range(0, source.Count)];
            if (!currentCards.Contains(tag))
            {
                return tag;
            }
            if (++iter > 10)
            {
                break;
            }
        }
        return null;
    }

    /// <summary>
    /// Roll any random skill card
    /// </summary>
    /// <param name="currentCards">Card list with ignored values</param>
    public static SkillCard RollAny(ref List<SkillCard> currentCards)
    {
        // Follows the same rules as Roll, but draws from CardsAvailable regardless of type.
        if (UserCards.CardsAvailable.Count == 0)
        {
            return null;
        }
        if (UserCards.CardsAvailable.Count == 1 && currentCards.Contains(UserCards.CardsAvailable[0]))
        {
            return null;
        }
        int iter = 0;
        while (true)
        {
            SkillCard tag = UserCards.CardsAvailable[UnityEngine.Random.Range(0, UserCards.CardsAvailable.Count)];
            if (!currentCards.Contains(tag))
            {
                return tag;
            }
            if (++iter > 10)
            {
                break;
            }
        }
        return null;
    }
}
