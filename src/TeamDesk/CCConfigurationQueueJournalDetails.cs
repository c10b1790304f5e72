namespace CALBEREL.Atlas.TeamDesk
{
    /// <summary>
    /// How much of a queue call is written to the journal.
    /// </summary>
    public enum CCConfigurationQueueJournalDetails
    {
        Default,
        None,
        Full
    }
}
