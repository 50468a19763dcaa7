/*
 * Shows the splash screen, fades and grows its first UI element as the timer nears its end, then
 * hides the screen and switches to the title screen.
 */
namespace GarroZa
{
    /// <summary>
    /// State used for the loading screen.
    /// </summary>
    public class SplashScreenState : State<Application>
    {
        protected Timer m_splashScreenTimer = new Timer(40);

        /// <summary>
        /// Make the splash screen visible
        /// </summary>
        public override void Enter(Application owner)
        {
            owner.SplashScreen.Visible = true;
        }

        public override void Update(Application owner, float elapsedTime)
        {
            if (m_splashScreenTimer.Update(elapsedTime))
            {
                owner.SplashScreen.Visible = false;
                owner.FSM.ChangeState(owner.GetTitleScreenState());
            }
            else
            {
                // Alpha is the remaining time divided by 10, so it drops below 1 only in the last
                // 10 units; for example, 5 remaining gives alpha 0.5 and a size increase of 2 on
                // each axis for this update.
                float alpha = (m_splashScreenTimer.TimerLength - m_splashScreenTimer.ElapsedTime)/10;

                if (alpha < 1)
                {
                    owner.SplashScreen.UIElements[0].Alpha = alpha;
                    owner.SplashScreen.UIElements[0].Size += new Microsoft.Xna.Framework.Vector2(alpha * 4, alpha * 4);
                }
            }
        }
    }
}
