namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// State of a STUN/TURN server entry: Running, Ready, Failed, Unknown without a check (from the
    /// last check); Reachable, Unreachable, NotCheckedYet, Default with a check.
    /// </summary>
    public enum ATStunTurnState
    {
        /// <summary>Disabled, not checked.</summary>
        Unknown,
        /// <summary>Enabled, not checked yet.</summary>
        Ready,
        /// <summary>Enabled and reachable at the last check.</summary>
        Running,
        /// <summary>Enabled and unreachable at the last check.</summary>
        Failed,
        /// <summary>A provider relay: nothing to check.</summary>
        Default,
        /// <summary>The check reached the server.</summary>
        Reachable,
        /// <summary>The check did not reach the server.</summary>
        Unreachable,
        /// <summary>Disabled, so not checked.</summary>
        NotCheckedYet
    }
}
