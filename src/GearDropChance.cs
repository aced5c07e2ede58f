/*
 * One entry of a gear pack's drop table: a Count, Rarity weights, and a percent Chance that
 * defaults to 100.
 */
using System.Collections.Generic;

public class GearDropChance {
	public int Count { get; set; }
	public List<float> Rarity { get; set; }

	private int chance = 100;
	public int Chance { 
		get {
			return chance;
		} set {
			chance = value;
		}
	}

	public string CalculateRarity() {
		// The weight order maps to COMMON, RARE, then LEGENDARY; any index past 1 gives LEGENDARY.
		int raretyIndex = Helpers.WeightedRandomIndex(Rarity);
		return raretyIndex == 0 ? "COMMON" : raretyIndex == 1 ? "RARE" : "LEGENDARY";
	}

	public bool RollChance() {
		// rolled runs from 0 to 100. With Chance 30, rolls 0 through 30 pass. The zero case below
		// makes Chance 0 fail on every roll.
		int rolled = (int)(UnityEngine.Random.value * 100.0f);

		if( rolled == 0 && chance == 0 ) {
			return false;
		}

		return chance >= rolled;
	}
}
