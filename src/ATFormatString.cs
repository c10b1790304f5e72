namespace CALBEREL.Atlas
{
    /// <summary>
    /// A message text handed to the logger.
    /// </summary>
    public class ATFormatString
    {
        private readonly string m_text;

        /// <summary>
        /// Message with the given text.
        /// </summary>
        public ATFormatString(string a_text)
        {
            m_text = a_text;
        }

        /// <summary>
        /// The text.
        /// </summary>
        public override string ToString()
        {
            return m_text ?? string.Empty;
        }
    }
}
