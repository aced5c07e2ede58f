using UnityEngine;

/// <summary>
/// Marked serializable so Unity can store and edit these public fields.
/// </summary>
[System.Serializable]
public class LeagueDefinition
{
    public int points;
    public string name;
    public int id;
    public int division;
}
