using System.Collections.Generic;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// One element of a filter: the member it tests and the value the client set.
    /// </summary>
    public interface IATVisualFilterElement
    {
        /// <summary>
        /// Member the element tests.
        /// </summary>
        string MemberName { get; }

        /// <summary>
        /// Label the client shows.
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Operators the element allows.
        /// </summary>
        IReadOnlyList<ATVisualFilterService.Operators> Operators { get; }

        /// <summary>
        /// Where the member lives.
        /// </summary>
        ATVisualFilterFactory.FilterElementType ElementType { get; }

        /// <summary>
        /// Value to filter by; null for none.
        /// </summary>
        object FilterValue { get; set; }
    }
}
