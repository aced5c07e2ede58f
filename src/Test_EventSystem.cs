/*
 * Defines PetEventTest, a GameEvent that carries a pet id and a health value, next to an empty
 * test component.
 */
using UnityEngine;
using DashLegends;
using EltaDex.Utils;

public class Test_EventSystem : MonoBehaviour
{
	// Use this for initialization
	void Start () {

        
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}

public class PetEventTest : GameEvent
{
    public const string MOUNTED = "pet_mounted";
    public const string UNMOUNTED = "pet_unmounted";
    public const string KILLED = "pet_killed";

    public string petID;
    public int health;

    /// <summary>
    /// Every Emit call refills and sends this single shared instance, so the next Emit overwrites
    /// what a listener saw, and listeners must copy any value they keep.
    /// </summary>
    static PetEventTest e = new PetEventTest();

    public static void Emit(string type, string petID, int health)
    {
        e.petID = petID;
        e.health = health;
        e.type = type;
        // When no sender object is given, the PetEventTest type is passed as the sender.
        Emit<PetEventTest>(typeof(PetEventTest), e);
    }

    public static void Emit(object sender, string type, string petID, int health)
    {
        e.petID = petID;
        e.health = health;
        e.type = type;
        Emit<PetEventTest>(sender, e);
    }
}
