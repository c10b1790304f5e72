/*
 * Builds filters from filter elements behind private classes, so callers see only the interfaces.
 * An element carries a member name, label, allowed operators and where the member lives; its
 * FilterValue starts null and is set later. A filter pairs an object type with its elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Creates filters and filter elements.
    /// </summary>
    public static class ATVisualFilterFactory
    {
        /// <summary>
        /// Where the member of a filter element lives.
        /// </summary>
        public enum FilterElementType
        {
            XMLAttribute,
            LdapAttribute
        }

        /// <summary>
        /// A filter element without a value.
        /// </summary>
        public static IATVisualFilterElement CreateFilterElement(string a_memberName, string a_label, List<ATVisualFilterService.Operators> a_operators, FilterElementType a_type)
        {
            return new FilterElement(a_memberName, a_label, a_operators, a_type);
        }

        /// <summary>
        /// A filter over the given elements (in the dictionary's order).
        /// </summary>
        public static IATVisualFilter CreateFilter(string a_objectType, Dictionary<string, IATVisualFilterElement> a_elements)
        {
            // A null dictionary gives an empty element array. Otherwise the values are copied to a
            // new array in the dictionary's enumeration order, so later changes to the dictionary
            // do not reach the filter.
            return new Filter(a_objectType, a_elements == null ? new IATVisualFilterElement[0] : a_elements.Values.ToArray());
        }

        private sealed class FilterElement : IATVisualFilterElement
        {
            public FilterElement(string a_memberName, string a_label, List<ATVisualFilterService.Operators> a_operators, FilterElementType a_type)
            {
                MemberName = a_memberName;
                Label = a_label;
                // A null operator list becomes an empty one, and the copy to an array keeps later
                // changes to the caller's list out of the element.
                Operators = (a_operators ?? new List<ATVisualFilterService.Operators>()).ToArray();
                ElementType = a_type;
            }

            public string MemberName { get; }
            public string Label { get; }
            public IReadOnlyList<ATVisualFilterService.Operators> Operators { get; }
            public FilterElementType ElementType { get; }
            public object FilterValue { get; set; }
        }

        private sealed class Filter : IATVisualFilter
        {
            private readonly IATVisualFilterElement[] m_elements;

            public Filter(string a_objectType, IATVisualFilterElement[] a_elements)
            {
                ObjectType = a_objectType;
                m_elements = a_elements;
            }

            public string ObjectType { get; }

            public IATVisualFilterElement[] GetFilterElements()
            {
                // The stored array itself is returned, not a copy, so writing into it changes the
                // filter's elements.
                return m_elements;
            }
        }
    }
}
