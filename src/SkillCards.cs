/*
 * Loads skill card definitions from Lua and rolls random cards from them. LoadDefinitions runs the
 * Lua, whose SkillCard calls reach AddCard, then sorts Cards by localized title. Rolling first
 * picks a rarity, weighted by Globals chances, from a filter list. It then picks uniformly among
 * loaded cards of that rarity. RollPack combines such rolls into fixed booster pack contents.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using UnityEngine;
using EltaDex.Utils;
using LuaFramework;

public class SkillCards {

	public static List<SkillCard> Cards = new List<SkillCard>();
	public static Dictionary<string, SkillCard> CardsDefintions = new Dictionary<string, SkillCard>();

	/// <summary>
	/// The weights built in RollRarety follow this list's order, so it is NORMAL, LEGENDARY, RARE.
	/// </summary>
	private static List<SkillCardRarety> cardAllType = new List<SkillCardRarety>() {
		SkillCardRarety.NORMAL,
		SkillCardRarety.LEGENDARY,
		SkillCardRarety.RARE
	};

	private static List<SkillCardRarety> cardRareOrLegendaryType = new List<SkillCardRarety>() {
		SkillCardRarety.LEGENDARY,
		SkillCardRarety.RARE
	};

	private static List<SkillCardRarety> cardLegendaryType = new List<SkillCardRarety>() {
		SkillCardRarety.LEGENDARY
	};


	public static void Init() {
		string path = Path.Combine(Globals.AssetPath, "skill-cards.lua");
		string text = Helpers.OpenFileSync(path);
		// In the editor the file is read as plain text; other builds pass it through
		// GameGuard.Decode first.
		if (!Application.isEditor) {
			text = GameGuard.Decode(text, false);
		}
		if(text == string.Empty) {
			Debug.LogError("Invalid Skill Cards definition");
			return;
		}
		LoadDefinitions(text);
	}

	public static void LoadDefinitions(string source) {
		CardsDefintions.Clear();
		Cards.Clear();
		LuaMap.Init();
		LuaMap.Register("SkillCard", AddCard);

		// Running the source fills Cards and CardsDefintions through AddCard before the sort
		// below.
		LuaMap.Compile(source);

		Cards.Sort(delegate(SkillCard cardA, SkillCard cardB) {
			// The title key is SkillID plus "_title", with SkillID as the fallback text.
			string cardATitle = L.T(cardA.SkillID+ "_title", cardA.SkillID);
			string cardBTitle = L.T(cardB.SkillID+ "_title", cardB.SkillID);

			return cardATitle.CompareTo(cardBTitle);
		});
	}

	public static void AddCard(DynValue luaTable) {
		SkillCard card = LuaReader.Read<SkillCard>(luaTable);
		Cards.Add(card);
		CardsDefintions[card.CardID] = card;
	}

	/// <summary>
	/// This overload adds to Cards only; CardsDefintions is not updated.
	/// </summary>
	public static void AddCard(SkillCard c) {
		Cards.Add(c);
	}

	public static List<string> RollPack(string packID) {
		List<string> pickedCards = new List<string>();

		// Pack 3 gives 3 distinct cards of any rarity. Pack 6 gives 1 rare-or-legendary plus 5
		// any. Pack 9 gives 1 legendary, 2 rare-or-legendary and 6 any. Packs 6 and 9 allow
		// repeats, and an unknown packID yields an empty list.
		switch(packID) {
			case "booster_pack_3":
				GetRandomCards(3, ref pickedCards, true, cardAllType); // 3 Random Cards
				break;
			case "booster_pack_6":
				GetRandomCards(1, ref pickedCards, false, cardRareOrLegendaryType);
				GetRandomCards(5, ref pickedCards, false, cardAllType);
				break;
			case "booster_pack_9":
				GetRandomCards(1, ref pickedCards, false, cardLegendaryType);
				GetRandomCards(2, ref pickedCards, false, cardRareOrLegendaryType);
				GetRandomCards(6, ref pickedCards, false, cardAllType);
				break;
		}
		return pickedCards;
	}

	private static float GetChanceForRarety(SkillCardRarety rarety) {
		switch(rarety) {
			case SkillCardRarety.NORMAL:
				return Globals.CARD_CHANCE_NORMAL;
			case SkillCardRarety.RARE:
				return Globals.CARD_CHANCE_RARE;
			case SkillCardRarety.LEGENDARY:
				return Globals.CARD_CHANCE_LEGENDARY;
			default:
				return 0.0f;
		}
	}


	private static SkillCardRarety RollRarety(List<SkillCardRarety> rarety) {
		List<float> chanceList = new List<float>();
		for(int i = 0; i < rarety.Count; ++i) {
			chanceList.Add(GetChanceForRarety(rarety[i]));
		}
		// For cardAllType the weights are [NORMAL, LEGENDARY, RARE] chances, and the returned
		// index selects from the same list.
		return rarety[Helpers.WeightedRandomIndex(chanceList)];
	} 

	private static SkillCard RollCard(List<SkillCardRarety> raretyFilter) {
		List<SkillCard> rarityFilteredCards = new List<SkillCard>();
		SkillCardRarety rarety = RollRarety(raretyFilter);
		for(int i = 0; i < Cards.Count; ++i) {
			if(Cards[i].Rarety != (int)rarety) {
				continue;
			}
			rarityFilteredCards.Add(Cards[i]);
		}
		// Needs at least one loaded card of the rolled rarity to pick from.
		return rarityFilteredCards[UnityEngine.Random.Range(0, rarityFilteredCards.Count)];
	} 

	public static List<string> GetRandomCards(int count) {
		List<string> pickedCards = new List<string>();
		GetRandomCards(count, ref pickedCards, false, cardAllType);
		return pickedCards;
	}


	public static void GetRandomCards(int count, ref List<string> alreadyPicked, bool unique = false, List<SkillCardRarety> raretyFilter = null ) {
		int index = 0;
		while(index < count) {
			SkillCard rolledCard = RollCard(raretyFilter);
			// Without unique every roll counts. With unique, a card ID already in the list is
			// rerolled until a new one appears.
			if(!unique) {
				alreadyPicked.Add(rolledCard.CardID);
				index += 1;
			} else 
			if(!alreadyPicked.Contains(rolledCard.CardID)) {
				alreadyPicked.Add(rolledCard.CardID);
				index += 1;
			}
		}
	}

	/// <summary>
	/// Candidates match the type, or every card for ANY, minus those already in rolledCards. The
	/// picked card is not added to rolledCards, so callers must add it to keep later picks unique.
	/// </summary>
	public static SkillCard GetUniqueRandomCardOfType(ref List<SkillCard> rolledCards, SkillCardType type) {
		List<SkillCard> skillCardsByType = new List<SkillCard>();

		for(int i = 0; i < Cards.Count; ++i) {
			if(Cards[i].CardType == (int)type || type == SkillCardType.ANY) {
				if(!rolledCards.Contains(Cards[i])) {
					skillCardsByType.Add(Cards[i]);
				}
			}
		}
		return skillCardsByType[UnityEngine.Random.Range(0, skillCardsByType.Count)];
	}
}
