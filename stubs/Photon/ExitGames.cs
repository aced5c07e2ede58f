// Stand-in for Photon's client library types (ExitGames.Client.Photon) that the game names: the
// property Hashtable, the event record, the peer states and PUN's operation error codes.
// ErrorCode lives here, not in the global namespace, so that the game's own EltaDex.Misc.ErrorCode
// stays visible to every global-namespace file that imports EltaDex.Misc.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Room and player properties: keys map to values, a missing key reads as null.</summary>
    public class Hashtable : System.Collections.Hashtable
    {
    }

    /// <summary>An event as the network layer hands it to NetworkingPeer.OnEvent.</summary>
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }

    public enum PeerStateValue : byte
    {
        Disconnected,
        Connecting,
        Connected,
    }

    /// <summary>Codes carried as the first element of codeAndMsg in the join/create failure callbacks.</summary>
    public static class ErrorCode
    {
        public const short GameDoesNotExist = 32758;
        public const short NoRandomMatchFound = 32760;
        public const short GameClosed = 32764;
        public const short GameFull = 32765;
        public const short GameIdAlreadyExists = 32766;
    }
}
