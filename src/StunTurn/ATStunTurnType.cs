using System;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// Kind of a STUN/TURN server entry: plain STUN or TURN servers, or TURN relays of a provider.
    /// </summary>
    public enum ATStunTurnType
    {
        /// <summary>A STUN server.</summary>
        Stun,
        /// <summary>A TURN server.</summary>
        Turn,
        /// <summary>The Itcc relay service.</summary>
        Itcc,
        /// <summary>The B6 relay service.</summary>
        B6,
        /// <summary>The NexSpeed relay service.</summary>
        NexSpeed
    }

    /// <summary>
    /// The server kinds by the names the provider type of a server row uses (same values as ATStunTurnType).
    /// </summary>
    public static class StunTurnType
    {
        /// <summary>A STUN server.</summary>
        public const ATStunTurnType Stun = ATStunTurnType.Stun;
        /// <summary>A TURN server.</summary>
        public const ATStunTurnType Turn = ATStunTurnType.Turn;
        /// <summary>The Itcc relay service.</summary>
        public const ATStunTurnType Itcc = ATStunTurnType.Itcc;
        /// <summary>The B6 relay service.</summary>
        public const ATStunTurnType B6 = ATStunTurnType.B6;
        /// <summary>The NexSpeed relay service.</summary>
        public const ATStunTurnType NexSpeed = ATStunTurnType.NexSpeed;
    }
}
