/*
 * Card data plus static lookups that turn rarities and types into strings. Rarity indices 0, 1, 2
 * and the gear names COMMON, RARE, LEGENDARY both map to bronze, silver and gold. An unknown
 * rarity falls back to bronze, or to index 0 for gear. TypeString and RaretyString return an empty
 * string for unknown values.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using EltaDex.Utils;
using LuaFramework;

public class SkillCard {
    public string CardID { get; set; }
    public int CardType { get; set; }
    public int Rarety { get; set; }
    public string SkillID { get; set; }

    public static string ColorByRarety(int rarety) {
    	switch(rarety) {
    		case 0: return "bronze";
    		case 1: return "silver";
    		case 2: return "gold";
    		default: return "bronze";
    	}
    }

    public static string ColorByGearRarety(string rarety) {
    	switch(rarety) {
    		case "COMMON": return "bronze";
    		case "RARE": return "silver";
    		case "LEGENDARY": return "gold";
    		default: return "bronze";
    	}
    }

    public static int GearRaretyToIndex(string rarety) {
    	switch(rarety) {
    		case "COMMON": return 0;
    		case "RARE": return 1;
    		case "LEGENDARY": return 2;
    		default: return 0;
    	}
    }

    public static string TypeString(int type) {
    	switch(type) {
    		case 0: return "active";
    		case 1: return "passive";
    		case 2: return "triggered";
    		default: return string.Empty;
    	}
    }

    public static string RaretyString(int rarety) {
    	switch(rarety) {
    		case 0: return "Normal";
    		case 1: return "Rare";
    		case 2: return "Legendary";
    		default: return string.Empty;
    	}
    }
}
