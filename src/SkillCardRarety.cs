/// <summary>
/// Rarity tiers run zero to two; ANY is minus one, outside them.
/// </summary>
public enum SkillCardRarety
{
	ANY = -1,
	NORMAL = 0,
	RARE = 1,
	LEGENDARY = 2
}
