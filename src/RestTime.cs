/*
 * Keeps a clock that follows server time. Sync stores the server's UTC time together with the
 * local UTC time at that moment, and Now adds the local time elapsed since then, e.g. server
 * 12:00:00 plus 90 s elapsed gives 12:01:30. A failed sync clears the synced flag, so Now falls
 * back to local UTC time. onSync runs on success and on failure alike.
 */
using System;
using LitJson;
using EltaDex;
using EltaDex.Misc;
public class RestTime
{
    private static DateTime m_localLastSyncedUTC;
    private static DateTime m_serverTimeUTC;
    private static bool m_synced = false;

    public static void Sync(Action onSync = null)
    {
		RestAPI.GetServerTime((string payload)=>
		{							
			JsonData data = JsonMapper.ToObject<JsonData>(payload);
            double jsTimestamp = Double.Parse(data["time"].ToString());
            // Epoch seconds may be fractional, so AddSeconds keeps sub-second precision.
            DateTime utcTimestamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(jsTimestamp); 

            m_localLastSyncedUTC = DateTime.UtcNow;
            m_serverTimeUTC = utcTimestamp;
            m_synced = true;

            if (onSync != null) onSync();
		}, 
        (ErrorCode errorCode) =>
        {
            if (m_synced) m_synced = false;
            if (onSync != null) onSync();
        });
    }

    public static DateTime Now
    {
        get
        {
            if (m_synced)
            {
                TimeSpan timePassed = DateTime.UtcNow - m_localLastSyncedUTC;
                return m_serverTimeUTC + timePassed;
            }
            return DateTime.UtcNow;
        }
    }

    public static bool IsSynced { get { return m_synced; } }
}
