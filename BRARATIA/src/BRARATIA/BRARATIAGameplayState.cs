using GarroZa;
using Microsoft.Xna.Framework;

namespace BRARATIA
{
    /// <summary>
    /// The gameplay state. Updates the main screen and exits on the quit action.
    /// </summary>
    public class BRARATIAGameplayState : State<Application>
    {
        protected Handle m_quitHandle = Handle.GetHandle("Quit");

        public override void Update(Application owner, float elapsedTime)
        {
            // Collision is updated before the main screen each frame.
            Root.Instance.Collision.Update(elapsedTime);
            ((BRARATIAApplication)owner).MainScreen.Update(elapsedTime);
            // Quit reacts to a Tap only, so holding the key does not call Exit again.
            if (Root.Instance.InputManager.GetActionState(m_quitHandle) == InputManager.ActionState.Tap)
            {
                owner.Exit();
            }
        }
    }
}
