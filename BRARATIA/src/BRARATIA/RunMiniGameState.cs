/*
 * Forwards each main-screen update to the running mini game, if one is set, so the mini game's own
 * state machine drives play.
 */
using GarroZa;

namespace BRARATIA 
{
    public class RunMiniGameState : State<MainScreen>
    {
        public MiniGame MiniGame
        {
            get
            {
                return m_miniGame;
            }

            set
            {
                m_miniGame = value;
            }
        }

        protected MiniGame m_miniGame;

        public override void Update(MainScreen owner, float elapsedTime)
        {
            if (MiniGame != null)
            {
                MiniGame.Update(elapsedTime);
            }
        }
    }
}
