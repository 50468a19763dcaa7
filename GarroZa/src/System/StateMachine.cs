namespace GarroZa
{
    /// <summary>
    /// Finite state machine for an owner: a current, a previous and a global state.
    /// Any of them may be null.
    /// </summary>
    public class StateMachine<OwnerType>
    {
        protected OwnerType m_owner;
        protected State<OwnerType> m_currentState;
        protected State<OwnerType> m_previousState;
        protected State<OwnerType> m_globalState;

        /// <summary>
        /// Creates the state machine and enters the initial state.
        /// </summary>
        /// <param name="owner">The owner the states act on</param>
        /// <param name="currentState">The state to start with</param>
        /// <param name="previousState">The state to revert to</param>
        /// <param name="globalState">The state updated every frame before the current one</param>
        public StateMachine(OwnerType owner, State<OwnerType> currentState, State<OwnerType> previousState, State<OwnerType> globalState)
        {
            m_owner = owner;
            m_currentState = currentState;
            m_previousState = previousState;
            m_globalState = globalState;

            // Only the current state is entered here. The previous and global states never receive
            // Enter from this class.
            if (m_currentState != null)
            {
                m_currentState.Enter(m_owner);
            }
        }

        /// <summary>
        /// Updates the global state, then the current state.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time since the last update</param>
        public void Update(float elapsedTime)
        {
            // The global state runs first. If it calls ChangeState, the Update below runs on the
            // new state.
            if (m_globalState != null)
            {
                m_globalState.Update(m_owner, elapsedTime);
            }

            if (m_currentState != null)
            {
                m_currentState.Update(m_owner, elapsedTime);
            }
        }

        /// <summary>
        /// Exits the current state and enters the new one (which may be null).
        /// </summary>
        /// <param name="newState">The state to change to</param>
        public void ChangeState(State<OwnerType> newState)
        {
            // Previous is recorded before Exit. Changing to the same state still exits and
            // re-enters it, and null leaves the machine idle.
            m_previousState = m_currentState;

            if (m_currentState != null)
            {
                m_currentState.Exit(m_owner);
            }

            m_currentState = newState;

            if (m_currentState != null)
            {
                m_currentState.Enter(m_owner);
            }
        }

        /// <summary>
        /// Changes back to the previous state.
        /// </summary>
        public void RevertToPreviousState()
        {
            // Reverting makes the state being left the new previous, so two calls toggle back. If
            // previous is null, the current state becomes null.
            ChangeState(m_previousState);
        }
    }
}
