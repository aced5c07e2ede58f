/*
 * A gear item record. AsAPIData sends only id, hash, bypassTierGate and equiped to the API.
 */
using System.Collections;

public class GearItem {
    public string id;
    public string skill;
    public int tier;
    public string rarety;
    public string slot;
    public int sellPrice;
    public bool bypassTierGate;
    public float dropWeight = 100.0f;
    public string equiped;
    public string hash;

    public static Hashtable AsAPIData(GearItem item) {
	    return new Hashtable {
			{"id", item.id},
			{"hash", item.hash},
			{"bypassTierGate", item.bypassTierGate},
			{"equiped", item.equiped}
	    };
	}
}
