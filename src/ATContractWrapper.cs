using System;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Access to a registered server object by its interface.
    /// </summary>
    public sealed class ATContractWrapper<T> : IDisposable where T : class
    {
        internal ATContractWrapper(T a_interface)
        {
            Interface = a_interface;
        }

        /// <summary>
        /// Wrapper over the T registered in a_serverObjects.
        /// </summary>
        public static ATContractWrapper<T> Create(ATObjectFactory a_serverObjects)
        {
            return (a_serverObjects ?? ATObjectFactory.Instance).Resolve<T>(true);
        }

        /// <summary>
        /// The server object, or null when none is registered.
        /// </summary>
        public T Interface { get; }

        /// <summary>
        /// True when a server object is registered.
        /// </summary>
        public bool IsConnected
        {
            get { return Interface != null; }
        }

        /// <summary>
        /// Releases nothing: registered objects live as long as the process.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
