namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// What UserSave writes.
    /// </summary>
    public enum ATUserSaveFlag
    {
        /// <summary>The user's data and assignments.</summary>
        UpdateAssignments
    }
}
