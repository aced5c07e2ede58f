using EltaDex.Utils;

namespace DashLegends
{
	/// <summary>
	/// The player's lifetime counts of what happened in races, kept with the user data and sent
	/// to the server. Races, places, kills and deaths are counted where they happen; Init hooks
	/// the events behind the other counts. A Character carries a copy read from the player's
	/// network data.
	/// </summary>
	public class UserGameEventAnalytics
	{
		public int games_played;
		public int sessions;
		public int days_since_registration;

		public int kills;
		public int deaths;
		public int death_by_weapon;
		public int death_by_obstacle;

		public int pet_summons;
		public int pet_rides;
		public int cards_used;
		public int stars_collected;
		public int survived_attacks;

		public int place_finished_1;
		public int place_finished_2;
		public int place_finished_3;
		public int place_finished_4;

		const string OBSERVER = "UserGameEventAnalytics";

		/// <summary>
		/// Counts a session for the loaded user and follows the local player's race events.
		/// Runs on every boot; earlier subscriptions are dropped first.
		/// </summary>
		public static void Init()
		{
			GameEvent.UnsubscribeAll(OBSERVER);

			if (User.Current != null)
				User.Current.analytics.sessions++;

			GameEvent.On<PlayerEvent>(OBSERVER, "MOUNTED_PET", (e) =>
			{
				User.Current.analytics.pet_summons++;
			});

			GameEvent.On<SkillEvent>(OBSERVER, SkillEvent.ON_PET_CAST, (e) =>
			{
				if (e.character == RaceWorld.LocalCharacter)
					User.Current.analytics.pet_rides++;
			});

			GameEvent.On<SkillEvent>(OBSERVER, SkillEvent.ON_LOCAL_PLAYER_EQUIP_CARD, (e) =>
			{
				User.Current.analytics.cards_used++;
			});

			GameEvent.On<SkillEvent>(OBSERVER, SkillEvent.ON_GIVE_STARS, (e) =>
			{
				User.Current.analytics.stars_collected += (int)e.amount;
			});

			// An attack counts as survived when the local player reflects or deflects a weapon;
			// obstacles are not attacks.
			GameEvent.On<SkillEvent>(OBSERVER, new string[] { SkillEvent.ON_REFLECTED_PROJECTILE, SkillEvent.ON_PLAYER_DEFLECTED_ATTACK }, (e) =>
			{
				if (e.caster == Character.LocalPlayer && e.weapon != SkillConstants.WEAPON_OBSTACLE)
					User.Current.analytics.survived_attacks++;
			});
		}

		/// <summary>
		/// Takes the counts another player sends with their network data.
		/// </summary>
		public UserGameEventAnalytics FromNetworkData(NetworkPlayerData data)
		{
			kills = data.kills;
			death_by_weapon = data.death_by_weapon;
			games_played = data.games_played;
			place_finished_1 = data.place_finished_1;
			place_finished_2 = data.place_finished_2;
			place_finished_3 = data.place_finished_3;
			place_finished_4 = data.place_finished_4;
			return this;
		}

		/// <summary>
		/// Counts a finish at the zero-based place: 0 is first.
		/// </summary>
		public void IncrementPlaceIDFromFinishPos(int finishPositionIndex)
		{
			switch (finishPositionIndex)
			{
				case 0:
					place_finished_1++;
					break;
				case 1:
					place_finished_2++;
					break;
				case 2:
					place_finished_3++;
					break;
				case 3:
					place_finished_4++;
					break;
			}
		}

		/// <summary>
		/// Kills per death at another player's hands, the deaths that network data carries. With
		/// no such death the ratio is the kill count.
		/// </summary>
		public float KillDeathRatio()
		{
			return death_by_weapon == 0 ? kills : (float)kills / death_by_weapon;
		}

		/// <summary>
		/// Share of finishes at each place in whole percent, first place at index 0; all zero
		/// before the first finish.
		/// </summary>
		public int[] FinishPlaceDistribution()
		{
			int[] places = { place_finished_1, place_finished_2, place_finished_3, place_finished_4 };
			int total = place_finished_1 + place_finished_2 + place_finished_3 + place_finished_4;
			for (int i = 0; i < places.Length && total > 0; i++)
			{
				places[i] = places[i] * 100 / total;
			}
			return places;
		}
	}
}
