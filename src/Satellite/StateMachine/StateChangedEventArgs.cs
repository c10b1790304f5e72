using System;

namespace CALBEREL.Atlas.Satellite.StateMachine
{
    /// <summary>
    /// Data of a satellite's state change; the event's sender is the boxed satellite ATGuid.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the data of a move from <paramref name="a_oldState"/> to <paramref name="a_newState"/>.
        /// </summary>
        public StateChangedEventArgs(States a_oldState, States a_newState)
        {
            OldState = a_oldState;
            NewState = a_newState;
        }

        /// <summary>
        /// The state the satellite left.
        /// </summary>
        public States OldState { get; }

        /// <summary>
        /// The state the satellite entered.
        /// </summary>
        public States NewState { get; }
    }
}
