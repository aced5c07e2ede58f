/*
 * Pairs one expression type with the sprite shown for it.
 */
using UnityEngine;

[System.Serializable]
public class FaceExpressionEntry
{
    public Sprite sprite;
    public FaceExpressionType expression;
}
