using System;
using UnityEngine;
using EltaDex.Utils;

using Random = UnityEngine.Random;

/// <summary>
/// Drives a bot racer on the client that owns it. Running is done by CharacterPhysics; the bot
/// decides the rest: it jumps at the level's jump triggers and when stuck, and about once a
/// second it may mount its pet or use its weapon or queued skill. How often is set by the
/// difficulty preset picked from its kill/death ratio.
/// </summary>
public class CharacterBot : CharacterBehaviour, IGameEvent
{
	[NonSerialized]
	public BotShouldUseSkill ShouldUseSkill;

	private const float DECISION_TIME = 1f;

	private BotDifficultyPreset m_preset;
	private bool m_isRunning;
	private float m_decisionTime;
	private float m_stuckTime;
	private float m_lastX;

	public static string GetRandomName()
	{
		return BotName.Generate();
	}

	public override void OnAwake()
	{
		this.On<RaceEvent>("RACE_STARTED", (e) =>
		{
			if (m_character != null && m_character.IsBot)
			{
				StartRunning();
			}
		});
	}

	public void StartRunning()
	{
		BotDifficulty difficulty = GameBalance.GetBotDifficultyFromKillDeathRatio(m_character.GameAnalytics.KillDeathRatio());
		m_preset = GameBalance.GetBotDiffPreset(difficulty);

		m_decisionTime = DECISION_TIME;
		m_stuckTime = 0f;
		m_lastX = m_transform.position.x;
		m_isRunning = true;
	}

	private bool CanAct()
	{
		return m_isRunning && m_character != null && m_character.IsBot && m_character.Network.IsMine && !m_character.IsLocked && !m_character.IsPaused;
	}

	void OnTriggerEnter(Collider other)
	{
		if (!CanAct()) return;

		JumpTrigger jumpTrigger = other.GetComponent<JumpTrigger>();
		if (jumpTrigger == null) return;

		if (Random.value < jumpTrigger.jumpChance * m_preset.jumpChance)
		{
			m_character.Network.SendRPC_Jump(jumpTrigger.forceSingleJump);
		}
	}

	void Update()
	{
		if (!CanAct()) return;

		// Stuck against something: no progress to the right for waitStuckTime seconds.
		float x = m_transform.position.x;
		m_stuckTime = x - m_lastX > 0.1f ? 0f : m_stuckTime + Time.deltaTime;
		if (m_stuckTime > m_preset.waitStuckTime)
		{
			m_stuckTime = 0f;
			m_character.Network.SendRPC_Jump();
		}
		m_lastX = x;

		m_decisionTime -= Time.deltaTime;
		if (m_decisionTime > 0f) return;
		m_decisionTime = DECISION_TIME;

		if (m_character.CanMount() && Random.value < m_preset.mountChance)
		{
			m_character.Mount();
		}

		CharacterWeapon weapon = m_character.Weapon;
		bool hasSkill = weapon.CurrentWeapon != string.Empty || weapon.ActiveSkills.Count > 0;
		if (hasSkill && Random.value < m_preset.thrownWeaponChance)
		{
			weapon.UseWeapon();
		}
	}

	void OnDestroy()
	{
		this.UnsubscribeAll();
	}
}
