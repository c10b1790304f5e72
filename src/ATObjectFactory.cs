using System;
using System.Collections.Concurrent;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Process-wide registry of server objects by interface type.
    /// </summary>
    public sealed class ATObjectFactory
    {
        /// <summary>
        /// The registry.
        /// </summary>
        public static readonly ATObjectFactory Instance = new ATObjectFactory();

        private readonly ConcurrentDictionary<Type, object> m_objects = new ConcurrentDictionary<Type, object>();

        private ATObjectFactory()
        {
        }

        /// <summary>
        /// The server objects, handed to ATTAdmin and ATContractWrapper.Create: this registry.
        /// </summary>
        public ATObjectFactory ServerObjects
        {
            get { return this; }
        }

        /// <summary>
        /// Registers a_instance as the implementation of T; null removes the registration.
        /// </summary>
        public void Register<T>(T a_instance) where T : class
        {
            if (a_instance == null)
            {
                m_objects.TryRemove(typeof(T), out _);
            }
            else
            {
                m_objects[typeof(T)] = a_instance;
            }
        }

        /// <summary>
        /// A wrapper whose Interface is the registered T, or null when none is registered.
        /// Registrations are process-wide, so a_shared changes nothing.
        /// </summary>
        public ATContractWrapper<T> Resolve<T>(bool a_shared) where T : class
        {
            object l_instance;
            return new ATContractWrapper<T>(m_objects.TryGetValue(typeof(T), out l_instance) ? (T)l_instance : null);
        }
    }
}
