/*
 * Loads the "Adventurer" loadout into the Inventory on the CharacterRig object. If the rig is
 * missing, GetComponent throws.
 */
using UnityEngine;
using EltaDex;

public class Test_Cache : MonoBehaviour {

    void Start () {
        GameObject rig = GameObject.Find("CharacterRig");
        Inventory inventory = rig.GetComponent<Inventory>();
        inventory.Load("Adventurer");
    }
}
