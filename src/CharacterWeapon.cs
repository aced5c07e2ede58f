/*
 * Manages a racing character's held weapon and its skill cards for one race. OnAwake sizes the
 * card slots. PrepareSkills fills them, queues the active cards and casts the rest at once.
 * UseWeapon casts either the held weapon or the next queued card, then SetWeapon clears the held
 * weapon and announces the change. RollSkill fills one slot, and UpdateRoomProperties publishes
 * all slots in the Photon room's custom properties.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DashLegends;

using Photon;
using ExitGames.Client.Photon;
using UnityEngine.Networking;

using Random = UnityEngine.Random;

using EltaDex.Utils;
using EltaDex.Statistics;

public class CharacterWeapon : CharacterBehaviour, IGameEvent
{
    public Vector3 offset;

    /// <summary>
    /// Id of the weapon currently held; string.Empty means none, which lets UseWeapon fall back to
    /// the active-skill queue and lets Reload hand out a new one.
    /// </summary>
    [NonSerialized]
    public string CurrentWeapon;
    /// <summary>
    /// One slot per race card, Globals.MAX_RACE_CARDS long after OnAwake; empty slots stay null so
    /// RollSkill and PrepareSkills can address a slot by index.
    /// </summary>
    public List<SkillCard> CardsInRace = new List<SkillCard>();
    /// <summary>
    /// Active cards from PrepareSkills, in slot order; UseWeapon dequeues the front card only when
    /// no weapon is held, and SetWeapon peeks it to report the next skill.
    /// </summary>
    public Queue<SkillCard> ActiveSkills = new Queue<SkillCard>();

    /// <summary>
    /// Seconds left on the pick-up cooldown; -1 means inactive, and Update counts it down only
    /// while positive, so it ends at or just below zero.
    /// </summary>
    [NonSerialized]
    public float PickUpCooldownTime = -1f;

    public override void OnAwake()
    {
        CurrentWeapon = string.Empty;

        // Fills the list with nulls rather than leaving it empty, so assignments to
        // CardsInRace[idx] in RollSkill and PrepareSkills are in range for every idx below
        // MAX_RACE_CARDS.
        CardsInRace.Clear();
        for (int i = 0; i < Globals.MAX_RACE_CARDS; i++)
        {
            CardsInRace.Add(null);
        }
    }

    void OnEnable()
    {
        // Only the player character reacts to USE_WEAPON; OnDisable calls UnsubscribeAll to pair
        // with this subscription.
        this.On<PlayerEvent>("USE_WEAPON", (e) =>
        {
            if (!m_character.IsPlayer)
                return;

            UseWeapon();
        });
    }

    void OnDisable()
    {
        this.UnsubscribeAll();
    }

    /// <summary>
    /// Forces a specific weapon id to be cast; since UseWeapon ends with SetWeapon(), the id is
    /// cleared again afterwards, unless a modifier or lock stops UseWeapon first, in which case the
    /// id stays held.
    /// </summary>
    public void UseWeaponOfType(string type)
    {
        CurrentWeapon = type;
        UseWeapon();
    }

    public void UseWeapon()
    {
        // Any of the poison aura, ghost or freeze modifiers blocks use entirely, leaving the held
        // weapon and the queue untouched.
        bool ls_SoulSucked = SkillSystem.HasModifier(m_character.gameObject, SkillConstants.MODIFIER_POISON_AURA);
        bool gs_GhostOn = SkillSystem.HasModifier(m_character.gameObject, SkillConstants.MODIFIER_GHOST);
        bool isFreezed = SkillSystem.HasModifier(m_character.gameObject, SkillConstants.MODIFIER_FREEZE);

        if (ls_SoulSucked || gs_GhostOn || isFreezed)
            return;

        if (m_character.IsLocked)
            return; //nếu đang bị khóa, thì k sử dụng item

        string skillToUse = CurrentWeapon;
        // The held weapon takes priority; a queued active card is consumed only when nothing is
        // held. Example: nothing held and queue [A, B] casts A and leaves [B].
        if (CurrentWeapon == string.Empty && ActiveSkills.Count > 0)
        {
            skillToUse = ActiveSkills.Dequeue().SkillID; //vẫn lưu chức năng xài item nằm trong hàng chờ
        }

        DashLegends.SkillSystem.Cast(skillToUse, m_character.gameObject);

        // Only the player raises the local-use skill event; bots cast without it.
        if (m_character.IsPlayer)
        {
            var liCast = skillToUse;
            SkillEvent.Emit(SkillEvent.ON_LOCAL_PLAYER_USE_SKILL, null, null, null, null, null, null, null, null, string.Empty, 0, null, liCast);
        }

        // Clears the held weapon and broadcasts WEAPON_CHANGED, so after each use the character
        // holds nothing until Reload or SetWeapon gives a new one.
        SetWeapon();
    }

    /// <summary>
    /// Sets the held weapon (empty by default, meaning none) and emits WEAPON_CHANGED carrying the
    /// character, the new weapon id and the id of the next queued active card, or null when the
    /// queue is empty.
    /// </summary>
    public void SetWeapon(string weapon = "")
    {
        CurrentWeapon = weapon;
        var liChar = m_character;
        var liWeapon = CurrentWeapon;
        var liSkill = ActiveSkills.Count > 0 ? ActiveSkills.Peek().SkillID : null;

        PlayerEvent.Emit("WEAPON_CHANGED", m_character.gameObject, null, string.Empty, string.Empty, string.Empty, 0, liChar, null, null, liWeapon, liSkill);
    }

    /// <summary>
    /// Only refills an empty hand, so a held weapon is kept. With no argument the weapon comes from
    /// GameBalance.GetWeightedRandomWeapon; otherwise the given id is used.
    /// </summary>
    public void Reload(string weapon = "")
    {
        if (CurrentWeapon != string.Empty)
            return;

        SetWeapon(string.IsNullOrEmpty(weapon) ? GameBalance.GetWeightedRandomWeapon() : weapon);
    }

    private void Update()
    {
        if (PickUpCooldownTime > 0f)
        {
            PickUpCooldownTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns null once the character is gone, and also for characters that are neither player nor
    /// bot. Players roll through UserCards and bots get a card of any type from SkillCards; both
    /// receive the slot list by ref. A non-null card is written to slot idx, which must be below
    /// CardsInRace.Count, and the room properties are republished.
    /// </summary>
    public SkillCard RollSkill(int idx)
    {
        if (m_character == null)
            return null; //end of race, cannot RollSkill anymore

        SkillCard card = null;

        if (m_character.IsPlayer)
        {
            card = UserCards.RollAny(ref CardsInRace);
        }
        else if (m_character.IsBot)
        {
            card = SkillCards.GetUniqueRandomCardOfType(ref CardsInRace, SkillCardType.ANY);
        }

        if (card != null)
        {
            CardsInRace[idx] = card;
            UpdateRoomProperties();
        }

        return card;
    }

    /// <summary>
    /// Serialises the slots into one comma-separated string, with an empty entry for each null
    /// slot, and stores it under this character's view id. Example: three slots holding cards 3,
    /// null and 7 give "3,,7", stored under "1001_cards" for view 1001.
    /// </summary>
    public void UpdateRoomProperties()
    {
        string cardsId = string.Empty;
        for (int idx = 0; idx < CardsInRace.Count; idx++)
        {
            if (CardsInRace[idx] != null)
            {
                cardsId += CardsInRace[idx].CardID;
            }

            if (idx < CardsInRace.Count - 1)
            {
                cardsId += ",";
            }
        }

        var room = PhotonNetwork.room;
        var key = m_character.Network.photonView.viewID + "_cards";
        var props = room.customProperties;

        props[key] = cardsId;
        room.SetCustomProperties(props);
    }

    /// <summary>
    /// Player only: passes the id of every non-null slot to UserCards.Take. It then runs the local
    /// and remote syncs and the available-card refresh once, and skips all three when no slot held
    /// a card.
    /// </summary>
    public void BurnSkillCards()
    {
        if (!m_character.IsPlayer)
            return;

        bool someCardsBurned = false;
        for (int i = 0; i < CardsInRace.Count; i++)
        {
            var skillCard = CardsInRace[i];
            if (skillCard == null)
                continue;

            UserCards.Take(skillCard.CardID);
            someCardsBurned = true;
        }

        if (!someCardsBurned)
            return;

        User.SyncLocal();
        UserCards.SyncRemote();
        UserCards.UpdateAvailableCards();
    }

    /// <summary>
    /// Prepare skill cards before start race
    /// </summary>
    public void PrepareSkills()
    {
        // Only the client that owns this character's network view prepares skills, so the casts
        // below are not repeated on other clients.
        if (!m_character.Network.IsMine)
            return;

        // In developer builds the test list overwrites slot i for each non-null entry, so the list
        // must not be longer than CardsInRace; null entries keep the existing slot.
        if (Globals.ISDEVELOPER)
        {
            if (m_character.IsPlayer || Developer.equipSkillsToBots)
            {
                for (int i = 0; i < Developer.testSkillsList.Count; i++)
                {
                    if(Developer.testSkillsList[i] != null)
                        CardsInRace[i] = Developer.testSkillsList[i];
                }
            }
        }


        //kích hoạt Skill chỗ tượng trưng có nguồn gốc từ skill_inventoryID
        DashLegends.SkillSystem.Cast("skill_" + m_character.InventoryID, m_character.gameObject);


        int totalEquipedSkills = 0;
        for (int i = 0; i < CardsInRace.Count; i++)
        {
            SkillCard card = CardsInRace[i];
            if (card == null)
                continue;

            // Equip events go out only for the local character, while every non-null card is still
            // counted and activated.
            if (this.m_character == RaceWorld.LocalCharacter)
            {
                SkillCard equipCard = CardsInRace[i];
                SkillEvent.Emit(SkillEvent.ON_LOCAL_PLAYER_EQUIP_CARD, null, null, null, null, null, null, null, null, string.Empty, 0, equipCard, string.Empty);
            }


            // Counts every non-null card, including types that are neither queued nor cast; the
            // total is sent to analytics at the end.
            totalEquipedSkills++;

            // Active cards wait in the queue in slot order; passive and triggered cards are cast
            // at once.
            if (card.CardType == (int)SkillCardType.ACTIVE)
            {
                ActiveSkills.Enqueue(CardsInRace[i]);
            }
            else if (card.CardType == (int)SkillCardType.PASSIVE || card.CardType == (int)SkillCardType.TRIGGERED)
            {
                DashLegends.SkillSystem.Cast(CardsInRace[i].SkillID, m_character.gameObject);
            }
        }


        Analytics.SendStats("CardsInRace", totalEquipedSkills);

    }
}
