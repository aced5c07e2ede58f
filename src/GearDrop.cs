/*
 * Holds what one GearPack.Give granted: gear items, card IDs and bonus diamonds.
 */
using System.Collections.Generic;

public class GearDrop {
	public List<GearItem> gear;
	public List<string> cards;
	public int diamonds;
}
