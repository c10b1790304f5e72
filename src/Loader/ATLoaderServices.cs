using System;
using System.Collections.Concurrent;

namespace CALBEREL.Atlas.Loader
{
    /// <summary>
    /// Process-wide registry of named objects per module, filled by the program's start.
    /// </summary>
    public static class ATLoaderServices
    {
        private static readonly ConcurrentDictionary<Tuple<string, string>, object> s_objects = new ConcurrentDictionary<Tuple<string, string>, object>();

        /// <summary>
        /// Registers a_object under module and name; null removes the entry.
        /// </summary>
        public static void Register(string a_module, string a_name, object a_object)
        {
            Tuple<string, string> l_key = Tuple.Create(a_module, a_name);
            if (a_object == null)
            {
                s_objects.TryRemove(l_key, out _);
            }
            else
            {
                s_objects[l_key] = a_object;
            }
        }

        /// <summary>
        /// The object registered under module and name, or null.
        /// </summary>
        public static object GetObject(string a_module, string a_name)
        {
            object l_object;
            return s_objects.TryGetValue(Tuple.Create(a_module, a_name), out l_object) ? l_object : null;
        }
    }
}
