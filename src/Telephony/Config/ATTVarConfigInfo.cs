namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Description of one known var-config setting.
    /// </summary>
    public class ATTVarConfigInfo
    {
        /// <summary>
        /// Creates the description.
        /// </summary>
        public ATTVarConfigInfo(string a_name, string a_description, string a_defaultValue, string a_fullDescription)
        {
            Name = a_name;
            Description = a_description;
            DefaultValue = a_defaultValue;
            FullDescription = a_fullDescription;
        }

        /// <summary>Key of the setting.</summary>
        public string Name { get; private set; }

        /// <summary>Short description.</summary>
        public string Description { get; private set; }

        /// <summary>Value used when the key is absent.</summary>
        public string DefaultValue { get; private set; }

        /// <summary>Description including the allowed values.</summary>
        public string FullDescription { get; private set; }
    }
}
