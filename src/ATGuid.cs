using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// A GUID value; its text is the standard "D" form.
    /// </summary>
    [Serializable]
    public struct ATGuid : IEquatable<ATGuid>, IComparable<ATGuid>
    {
        private readonly Guid m_guid;

        /// <summary>
        /// The empty GUID.
        /// </summary>
        public static readonly ATGuid Empty = new ATGuid(Guid.Empty);

        /// <summary>
        /// GUID from its text; null or empty text gives Empty, other invalid text throws FormatException.
        /// </summary>
        public ATGuid(string a_guid)
        {
            m_guid = string.IsNullOrWhiteSpace(a_guid) ? Guid.Empty : Guid.Parse(a_guid.Trim());
        }

        /// <summary>
        /// GUID from a System.Guid.
        /// </summary>
        public ATGuid(Guid a_guid)
        {
            m_guid = a_guid;
        }

        /// <summary>
        /// The value as System.Guid.
        /// </summary>
        public Guid Guid
        {
            get { return m_guid; }
        }

        /// <summary>
        /// True for the empty GUID.
        /// </summary>
        public bool IsEmptyGuid
        {
            get { return m_guid == Guid.Empty; }
        }

        /// <summary>
        /// The empty GUID.
        /// </summary>
        public static ATGuid EmptyGuid()
        {
            return Empty;
        }

        /// <summary>
        /// A new random GUID.
        /// </summary>
        public static ATGuid NewGuid()
        {
            return new ATGuid(Guid.NewGuid());
        }

        /// <summary>
        /// GUID from its text; throws FormatException on invalid text.
        /// </summary>
        public static ATGuid Parse(string a_guid)
        {
            return new ATGuid(Guid.Parse(a_guid));
        }

        /// <summary>
        /// True when a_guid is the text of a GUID.
        /// </summary>
        public static bool IsValidGuid(string a_guid)
        {
            return a_guid != null && Guid.TryParse(a_guid, out _);
        }

        /// <summary>
        /// Standard "D" form.
        /// </summary>
        public override string ToString()
        {
            return m_guid.ToString("D");
        }

        /// <summary>
        /// Equal when both hold the same GUID.
        /// </summary>
        public bool Equals(ATGuid a_other)
        {
            return m_guid == a_other.m_guid;
        }

        /// <summary>
        /// Equal to an ATGuid or System.Guid with the same value.
        /// </summary>
        public override bool Equals(object a_other)
        {
            return (a_other is ATGuid l_at && Equals(l_at)) || (a_other is Guid l_guid && l_guid == m_guid);
        }

        /// <summary>
        /// Hash of the GUID.
        /// </summary>
        public override int GetHashCode()
        {
            return m_guid.GetHashCode();
        }

        /// <summary>
        /// Order of the GUIDs.
        /// </summary>
        public int CompareTo(ATGuid a_other)
        {
            return m_guid.CompareTo(a_other.m_guid);
        }

        /// <summary>
        /// Same GUID.
        /// </summary>
        public static bool operator ==(ATGuid a_left, ATGuid a_right)
        {
            return a_left.Equals(a_right);
        }

        /// <summary>
        /// Different GUIDs.
        /// </summary>
        public static bool operator !=(ATGuid a_left, ATGuid a_right)
        {
            return !a_left.Equals(a_right);
        }
    }
}
