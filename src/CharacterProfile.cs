/*
 * Holds one character's id, inventory, face expression and sound set as public fields.
 */
using UnityEngine;

public class CharacterProfile
{
    public string id;
    public Inventory inventory;
    public FaceExpression faceExpression;
    public EltaDex.SoundSet soundSet;
}
