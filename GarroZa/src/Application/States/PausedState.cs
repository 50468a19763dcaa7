/*
 * Waits in the paused state until the pause action is tapped, then clears the executor's pause
 * flag and reverts to the prior state.
 */
namespace GarroZa
{
    public class PausedState : State<Application>
    {
        public override void Update(Application owner, float elapsedTime)
        {
            if (Root.Instance.InputManager.GetActionState(owner.PauseHandle) == InputManager.ActionState.Tap)
            {
                // Unpause & pop back to gameplay
                Root.Instance.Executor.Paused = false;

                // Do this last
                owner.FSM.RevertToPreviousState();
            }
        }
    }
}
