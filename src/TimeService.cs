using System;
using UnityEngine;

/// <summary>
/// Countdowns by id, such as a timed offer's expiry. The end time is kept in PlayerPrefs, so a
/// countdown goes on across runs of the game; times are read off the server clock.
/// </summary>
public static class TimeService
{
	const string KEY_PREFIX = "timer_";

	/// <summary>
	/// Starts a countdown of the given length, replacing any earlier one with the same id.
	/// </summary>
	public static void Add(string id, TimeSpan duration)
	{
		DateTime end = RestTime.Now + duration;
		PlayerPrefs.SetString(KEY_PREFIX + id, end.ToBinary().ToString());
	}

	public static bool HasTimer(string id)
	{
		return PlayerPrefs.HasKey(KEY_PREFIX + id);
	}

	public static bool HasExpired(string id)
	{
		return HasTimer(id) && GetExpireTimespan(id).TotalSeconds <= 0;
	}

	/// <summary>
	/// Time left until the end, negative once it has passed; zero for an unknown id.
	/// </summary>
	public static TimeSpan GetExpireTimespan(string id)
	{
		if (!HasTimer(id))
			return TimeSpan.Zero;

		DateTime end = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(KEY_PREFIX + id)));
		return end - RestTime.Now;
	}
}
