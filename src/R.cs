/// <summary>
/// Holds static string fields whose values each equal their own field name, so code can refer to
/// these names through members instead of repeating literals. The constructor does nothing and
/// every member is static. The fields are plain public static strings, not const or readonly, so an
/// assignment anywhere changes the value for every later reader. The names mix casing styles, such
/// as WEAPON_ARROW and Weapon_Fists, and any code comparing these values must match the exact
/// casing given here.
/// </summary>
internal class R {

    public R () {
    }

    public static string Skulls = "Skulls";
    public static string ArrowFlame = "ArrowFlame";
    public static string AxeHit = "AxeHit";
    public static string Revive = "Revive";
    public static string Ghost = "Ghost";
    public static string ShootMagic = "ShootMagic";
    public static string AxeTrail = "AxeTrail";
    public static string PickCoin = "PickCoin";
    public static string Mount = "Mount";
    public static string Fireworks = "Fireworks";
    public static string Die = "Die";
    public static string DoubleJump = "DoubleJump";
    public static string Trail = "Trail";
    public static string FistsSmoke = "FistsSmoke";
    public static string Explosion = "Explosion";
    public static string Unmount = "Unmount";
    public static string PickBuff = "PickBuff";
    public static string PetAnimation = "PetAnimation";
    public static string NotificationMessage = "NotificationMessage";
    public static string FriendsTableViewItem = "FriendsTableViewItem";
    public static string RanksTableViewItem = "RanksTableViewItem";
    public static string FriendsSearchTableViewItem = "FriendsSearchTableViewItem";
    public static string GameInviteTableViewItem = "GameInviteTableViewItem";
    public static string FriendInviteTableViewItem = "FriendInviteTableViewItem";
    public static string ScarabDig = "ScarabDig";
    public static string Fire = "Fire";
    public static string WEAPON_TIME_BOMB = "WEAPON_TIME_BOMB";
    public static string WEAPON_PRESSURE_MINE = "WEAPON_PRESSURE_MINE";
    public static string Weapon_Fists = "Weapon_Fists";
    public static string Weapon_Shield = "Weapon_Shield";
    public static string Shield_Particles = "Shield_Particles";
    public static string WEAPON_ARROW = "WEAPON_ARROW";
    public static string Collectable = "Collectable";
    public static string PoisonAura = "PoisonAura";
    public static string WEAPON_TEAR_GAS_GRENADE = "WEAPON_TEAR_GAS_GRENADE";
    public static string FreezeParticles = "FreezeParticles";
    public static string GeiserParticles = "GeiserParticles";
    public static string GeiserTriggerParticles = "GeiserTriggerParticles";
    public static string IceBreakParticle = "IceBreakParticle";
    public static string WEAPON_JUNGLE_TRAP = "WEAPON_JUNGLE_TRAP";
    public static string WEAPON_EGYPT_TRAP = "WEAPON_EGYPT_TRAP";
    public static string WEAPON_SNOW_TRAP = "WEAPON_SNOW_TRAP";
    public static string WEAPON_BOLAS = "WEAPON_BOLAS";
    public static string GhostWalk = "GhostWalk";
    public static string Snowfall = "Snowfall";
    public static string CharacterAnimation = "CharacterAnimation";
    public static string ShopInAppItem = "ShopInAppItem";
    public static string ShopCharacterIcon = "ShopCharacterIcon";
    public static string Notification_Frozen = "Notification_Frozen";
    public static string Notification_Displaced = "Notification_Displaced";
    public static string Notification_Invisible = "Notification_Invisible";
    public static string Notification_PetStolen = "Notification_PetStolen";
    public static string Notification_Poison = "Notification_Poison";
    public static string Notification_Reflected = "Notification_Reflected";
    public static string Notification_Revenant = "Notification_Revenant";
    public static string Notification_Seduced = "Notification_Seduced";
    public static string Notification_Speed = "Notification_Speed";
    public static string Notification_Star = "Notification_Star";
    public static string Notification_Stunned = "Notification_Stunned";
    public static string Notification_Trap = "Notification_Trap";
    public static string Notification_Warded = "Notification_Warded";
    public static string Notification_StarStolen = "Notification_StarStolen";
    public static string PlayerEventNotificationItem = "PlayerEventNotificationItem";
    public static string LobbyPlayerParticle = "LobbyPlayerParticle";
    public static string PlayerLobbyView = "PlayerLobbyView";
    public static string WEAPON_GLAIVE = "WEAPON_GLAIVE";
    public static string Notification_TapToBreakFree = "Notification_TapToBreakFree";
    public static string StatusIcon = "StatusIcon";
    public static string PlayerStanding = "PlayerStanding";
    public static string Reward_coins = "Reward_coins";
    public static string Reward_LeaguePoints = "Reward_LeaguePoints";
    public static string Reward_XP = "Reward_XP";
    public static string ShopItem_coins = "ShopItem_coins";
    public static string ShopItem_cardpack = "ShopItem_cardpack";
    public static string Card_Rare = "Card_Rare";
    public static string Card_Normal = "Card_Normal";
    public static string Card_Legendary = "Card_Legendary";
    public static string SmallCard = "SmallCard";
    public static string AchievementCard = "AchievementCard";
    public static string Particle_MirrorSkin = "Particle_MirrorSkin";
    public static string SkillCard = "SkillCard";
    public static string ProgressReward_diamonds = "ProgressReward_diamonds";
    public static string ProgressReward_coins = "ProgressReward_coins";
    public static string TransparentOverlay = "TransparentOverlay";
    public static string ActorDialog = "ActorDialog";
    public static string PointArrow = "PointArrow";
    public static string SparkExplosionSmall = "SparkExplosionSmall";
    public static string CardSmokeHit = "CardSmokeHit";
    public static string SparkPuffSmall = "SparkPuffSmall";
    public static string PlayerAppearLobby = "PlayerAppearLobby";
    public static string ShopItem_freecoins = "ShopItem_freecoins";
    public static string OrbShine = "OrbShine";
    public static string DailyQuestCard = "DailyQuestCard";
    public static string WaveParticle = "WaveParticle";
    public static string HearthParticle = "HearthParticle";
    public static string Bones = "Bones";
    public static string TeleportFX = "TeleportFX";
    public static string Notification_PetScared = "Notification_PetScared";
    public static string diamonds = "diamonds";
    public static string coins = "coins";
    public static string StarCollectable = "StarCollectable";
    public static string WeaponCollectable = "WeaponCollectable";
    public static string LanguageButton = "LanguageButton";
    public static string ChatMessage = "ChatMessage";
    public static string TearGasSmoke = "TearGasSmoke";
    public static string GearItemButton = "GearItemButton";
    public static string TabItem = "TabItem";
    public static string GearRewardSlot = "GearRewardSlot";
    public static string BurningHero = "BurningHero";
}
