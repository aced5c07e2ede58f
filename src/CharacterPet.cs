/*
 * Mounts a pet by casting the skill named "skill_pet_" plus petID on the character, and unmounts
 * it by deactivating the pet behaviour's parent.
 */
using EltaDex.Utils;
using DashLegends;

public class CharacterPet : CharacterBehaviour, IGameEvent
{
	public string petID = string.Empty;

	private void Awake()
	{
		m_character = GetComponent<Character>();
	}

	public void MountSkill()
	{
		SkillSystem.Cast("skill_pet_" + petID, m_character.gameObject);
	}

	public void Unmount()
	{
		// Only the owning client unmounts, and only while the character is mounted.
		if (!photonView.isMine || !m_character.IsMounted)
		{
			return;
		}

		var petBehaviour = SkillSystem.GetBehaviour<BEHAVIOUR_PET>(m_character.gameObject);
		if (null != petBehaviour)
		{
			petBehaviour.parent.Deactivate();
		}
	}

	private void OnDisable()
	{
		this.UnsubscribeAll();
	}
}
