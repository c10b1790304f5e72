namespace CALBEREL.Atlas.User
{
    /// <summary>
    /// Password complexity rules.
    /// </summary>
    public enum ATUserPasswordComplexity
    {
        /// <summary>At least 8 characters from at least three of: upper-case letters, lower-case letters, digits, other characters.</summary>
        Normal
    }
}
