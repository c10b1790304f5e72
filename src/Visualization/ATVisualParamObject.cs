using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Base of the parameter objects: parameter infos for the client and change tracking.
    /// AddChangeListener takes a snapshot of every field and property of the derived classes
    /// (nested objects, collections and DataSets by content); HasChanged compares against it.
    /// </summary>
    [Serializable]
    public class ATVisualParamObject : IATVisualParamObject
    {
        private const int c_maxDepth = 4;
        private readonly Dictionary<string, ATVisualParameterInfo> m_parameterInfos = new Dictionary<string, ATVisualParameterInfo>();
        [NonSerialized]
        private List<Tuple<string, string, object>> m_snapshot;

        /// <summary>
        /// The parameter infos by parameter name.
        /// </summary>
        public IReadOnlyDictionary<string, ATVisualParameterInfo> ParameterInfos
        {
            get { return m_parameterInfos; }
        }

        /// <summary>
        /// Sets the info of one parameter; a second info for the same name replaces the first.
        /// </summary>
        public void SetParameterInfo(ATVisualParameterInfo a_info)
        {
            m_parameterInfos[a_info.Name] = a_info;
        }

        /// <summary>
        /// Starts change tracking: snapshots the current values.
        /// </summary>
        public void AddChangeListener()
        {
            m_snapshot = TakeSnapshot();
        }

        /// <summary>
        /// True when any value differs from the snapshot, or when no snapshot was taken.
        /// </summary>
        public bool HasChanged()
        {
            return HasChanged(null);
        }

        /// <summary>
        /// True when the member named by a_propertyId (class name + member name, e.g.
        /// "CFGPBXParamInactive") differs from the snapshot, or when no snapshot was taken.
        /// </summary>
        public bool HasChanged(string a_propertyId)
        {
            if (m_snapshot == null)
            {
                return true;
            }
            string l_runtimeName = GetType().Name;
            List<Tuple<string, string, object>> l_now = TakeSnapshot();
            for (int i = 0; i < l_now.Count; i++)
            {
                bool l_match = a_propertyId == null || a_propertyId == l_now[i].Item1 + l_now[i].Item2 || a_propertyId == l_runtimeName + l_now[i].Item2;
                if (l_match && !Same(l_now[i].Item3, m_snapshot[i].Item3))
                {
                    return true;
                }
            }
            return false;
        }

        private List<Tuple<string, string, object>> TakeSnapshot()
        {
            List<Tuple<string, string, object>> l_list = new List<Tuple<string, string, object>>();
            foreach (Tuple<Type, MemberInfo> l_member in Members(GetType(), true))
            {
                l_list.Add(Tuple.Create(l_member.Item1.Name, l_member.Item2.Name, Fingerprint(Read(l_member.Item2, this), 0)));
            }
            return l_list;
        }

        private static IEnumerable<Tuple<Type, MemberInfo>> Members(Type a_type, bool a_withProperties)
        {
            const BindingFlags l_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type l_type = a_type; l_type != null && l_type != typeof(ATVisualParamObject) && l_type != typeof(object); l_type = l_type.BaseType)
            {
                foreach (FieldInfo l_field in l_type.GetFields(l_flags))
                {
                    // Auto-property backing fields are skipped only where the properties themselves are read.
                    if ((!a_withProperties || !l_field.Name.Contains('<')) && !typeof(Delegate).IsAssignableFrom(l_field.FieldType))
                    {
                        yield return Tuple.Create(l_type, (MemberInfo)l_field);
                    }
                }
                if (!a_withProperties)
                {
                    continue;
                }
                foreach (PropertyInfo l_property in l_type.GetProperties(l_flags))
                {
                    if (l_property.CanRead && l_property.GetIndexParameters().Length == 0)
                    {
                        yield return Tuple.Create(l_type, (MemberInfo)l_property);
                    }
                }
            }
        }

        private static object Read(MemberInfo a_member, object a_owner)
        {
            try
            {
                return a_member is FieldInfo l_field ? l_field.GetValue(a_owner) : ((PropertyInfo)a_member).GetValue(a_owner);
            }
            catch (Exception l_ex)
            {
                return "<" + l_ex.GetType().Name + ">";
            }
        }

        private static object Fingerprint(object a_value, int a_depth)
        {
            if (a_value == null || a_value is string || a_value.GetType().IsValueType)
            {
                return a_value;
            }
            if (a_depth >= c_maxDepth)
            {
                return a_value;
            }
            if (a_value is DataSet l_set)
            {
                return l_set.Tables.Cast<DataTable>().Select(t => Fingerprint(t, a_depth + 1)).ToList();
            }
            if (a_value is DataTable l_table)
            {
                return l_table.Rows.Cast<DataRow>().Select(r => (object)(r.RowState + ":" + (r.RowState == DataRowState.Deleted ? string.Empty
                    : string.Join("\u001f", r.ItemArray.Select(v => Convert.ToString(v)))))).ToList();
            }
            if (a_value is IEnumerable l_items)
            {
                return l_items.Cast<object>().Select(v => Fingerprint(v, a_depth + 1)).ToList();
            }
            if (a_value is Delegate)
            {
                return a_value;
            }
            return Members(a_value.GetType(), false).Select(m => Fingerprint(Read(m.Item2, a_value), a_depth + 1)).ToList();
        }

        private static bool Same(object a_left, object a_right)
        {
            if (a_left is List<object> l_left && a_right is List<object> l_right)
            {
                return l_left.Count == l_right.Count && l_left.Zip(l_right, Same).All(b => b);
            }
            return Equals(a_left, a_right);
        }
    }
}
