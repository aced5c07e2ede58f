/*
 * Holds a segment's name and world X span; IsInside checks inclusive bounds.
 */
using UnityEngine;

public class RaceSegment
{
    public string segmentName;
    public float startX;
    public float endX;

    public bool IsInside(float x)
    {
        if (startX > x || endX < x)
        {
            return false;
        }
        return true;
    }
}
