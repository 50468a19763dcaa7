namespace GarroZa
{
    /// <summary>
    /// Main gameplay state.
    /// </summary>
    public class GameplayState : State<Application>
    {
        /// <summary>
        /// The flag lives on this instance, so only re-entering the same instance skips the reload;
        /// a new GameplayState always reloads.
        /// </summary>
        protected bool m_bInitialized = false;

        public override void Enter(Application owner)
        {
            // Coming back from the paused state resumes the level as it was
            if (m_bInitialized)
            {
                return;
            }
            m_bInitialized = true;

            owner.ResetSubsystems();
            owner.LoadLevelAssets("Content/Levels/level_test.xml");
        }

        public override void Update(Application owner, float elapsedTime)
        {
            // Handle key events.
            if (Root.Instance.InputManager.GetActionState(owner.PauseHandle) == InputManager.ActionState.Tap)
            {
                // Pause & change state to paused
                Root.Instance.Executor.Paused = true;

                // Do this last
                owner.FSM.ChangeState(owner.GetPausedState());
            }

            // Collision is stepped only here, so no collision pass runs while another state is
            // active.
            Root.Instance.Collision.Update(elapsedTime);
        }
    }
}
