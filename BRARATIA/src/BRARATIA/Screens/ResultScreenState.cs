/*
 * Shows the outcome of a finished mini game, then either returns to game selection or ends the
 * match. Enter takes the winner from the current game, gives that player a point, sets victory or
 * defeat states on the aliens and fills the score labels. Update waits for the result delay, then
 * goes back to GameSelectScreenState. If the winner has reached WINNING_SCORE, it instead waits
 * the game-over delay, resets the game and returns to the title screen. Exit restores the label
 * captions from their descriptions.
 */
using GarroZa;

namespace BRARATIA
{
    public class ResultScreenState : State<MainScreen>
    {
        protected const float RESULT_SCREEN_LENGTH = 50.0f;
        protected const float GAMEOVER_SCREEN_LENGTH = 100.0f;

        protected Timer m_DelayTimer;
        protected Timer m_GameOverTimer;
        protected int m_Winner;

        public override void Enter(MainScreen owner)
        {
            if(owner.ResultScreenUI != null)
            {
                owner.ResultScreenUI.Visible = true;

                // Prefixes the description's caption with the owner's WinningScore.
                owner.ResultScreenUI.UIElements[0].Caption = owner.WinningScore + owner.ResultScreenUI.UIElementDescs[0].Caption;
            }

            if(owner.CurrentGame != null)
            {
                // Without a current game, m_Winner keeps its field value (0 on a fresh instance),
                // and that player gets the point.
                m_Winner = owner.CurrentGame.Winner; 
            }

            m_DelayTimer = new Timer(RESULT_SCREEN_LENGTH);
            m_DelayTimer.Repeating = false;

            m_GameOverTimer = new Timer(GAMEOVER_SCREEN_LENGTH);
            m_GameOverTimer.Repeating = false;

            for (int i = 0; i < owner.PlayerInfo.Length; ++i)
            {
                owner.Aliens[i].Visible = owner.PlayerInfo[i].Active;

                if (m_Winner == i)
                {
                    owner.Aliens[i].FSM.ChangeState(new DiceAlienVictoryState());  
                }
                else
                {
                    owner.Aliens[i].FSM.ChangeState(new DiceAlienDefeatState()); 
                }
            }

            owner.PlayerInfo[m_Winner].Score++;

            owner.PlayerLabelsUI.Visible = true;

            for (int i = 0; i < MainScreen.MAX_PLAYERS; ++i )
            {
                owner.PlayerLabelsUI.UIElements[i].Visible = owner.PlayerInfo[i].Active;
                owner.PlayerLabelsUI.UIElements[i].Caption = owner.PlayerInfo[i].Score.ToString(); 
            }

            if (owner.PlayerInfo[m_Winner].Score >= MainScreen.WINNING_SCORE)
            {
                owner.WinnerUI.Visible = true;

                // m_Winner is zero-based, so winner 2 reads "P3 Wins!".
                owner.WinnerUI.UIElements[0].Caption = "P" + (m_Winner + 1) + " Wins!";
            }
        }

        public override void Update(MainScreen owner, float elapsedTime)
        {
            if (m_DelayTimer.Update(elapsedTime))
            {

                if (owner.PlayerInfo[m_Winner].Score >= MainScreen.WINNING_SCORE)
                {
                    // The game-over timer advances only on updates where the result delay timer
                    // reports.
                    if (m_GameOverTimer.Update(elapsedTime))
                    {

                        // Every entry of Aliens is cast to DiceAlien here, set back to idle and
                        // hidden before the reset.
                        foreach (DiceAlien alien in owner.Aliens)
                        {
                            alien.FSM.ChangeState(new DiceAlienIdleState());
                            alien.Visible = false;
                        }

                        owner.ResetGame(); 

                        owner.FSM.ChangeState(new TitleScreenState());
                    }
                }
                else
                {
                    owner.FSM.ChangeState(new GameSelectScreenState()); 
                }
            }

        }

        public override void Exit(MainScreen owner)
        {
            if (owner.ResultScreenUI != null)
            {
                owner.ResultScreenUI.Visible = false;
            }

            for(int i = 0; i < MainScreen.MAX_PLAYERS; ++i)
            {
                owner.PlayerLabelsUI.UIElements[i].Caption = owner.PlayerLabelsUI.UIElementDescs[i].Caption; 
            }

            owner.PlayerLabelsUI.Visible = false;
            owner.WinnerUI.Visible = false;

        }
    }
}
