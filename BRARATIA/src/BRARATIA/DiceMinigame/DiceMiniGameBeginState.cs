/*
 * Prepares the dice mini game and counts down to play. The first Update lines the aliens up,
 * places their humans, puts every alien in idle and aims the camera. Later updates advance a
 * non-repeating start timer and switch to DiceGameplayState when it reports. The countdown caption
 * is refreshed on every update, and Exit hides it.
 */
using Microsoft.Xna.Framework.Graphics;

using GarroZa;

namespace BRARATIA 
{
    public class DiceMiniGameBeginState : State<MiniGame>
    {
        protected const float START_TIME = 30.0f;

        protected bool m_bInitialized;
        protected Timer m_startTimer;

        public override void Enter(MiniGame owner)
        {
            m_startTimer = new Timer(START_TIME);
            m_startTimer.Repeating = false;
        }

        public override void Update(MiniGame owner, float elapsedTime)
        {
            DiceMiniGame miniGame = owner as DiceMiniGame;

            if (!m_bInitialized)
            {
                miniGame.CountdownUI.Visible = true;

                int i = 0;
                // Centres the row on x = 0: with four aliens the offset is 1.5 * 3 / 2 = 2.25,
                // giving x = -2.25, -0.75, 0.75 and 2.25.
                float totalOffset = (DiceMiniGame.PLAYER_SPACING * (owner.Aliens.Count - 1)) / 2.0f;

                foreach (Alien alien in owner.Aliens)
                {
                    DiceAlien diceAlien = alien as DiceAlien;
               
                    if (diceAlien != null)
                    {
                        diceAlien.Position = new Microsoft.Xna.Framework.Vector3(i * DiceMiniGame.PLAYER_SPACING - totalOffset, 0.0f, DiceMiniGame.PLAYER_DEPTH);
                        diceAlien.Direction = Microsoft.Xna.Framework.Vector3.Backward;

                        if (diceAlien.Human != null)
                        {
                            // Each human sits 0.5 along x, 1.1 lower and HUMAN_OFFSET nearer the
                            // camera than its alien.
                            diceAlien.Human.Position = diceAlien.Position + 
                                                    new Microsoft.Xna.Framework.Vector3(0.5f, -1.1f, DiceMiniGame.HUMAN_OFFSET);
                            diceAlien.Human.Direction = Microsoft.Xna.Framework.Vector3.Right;
                        }

                        diceAlien.FSM.ChangeState(new DiceAlienIdleState());
                    }
                   
                    // i counts every list entry, so an entry that is not a DiceAlien still takes
                    // up a slot in the row.
                    ++i;
                }

                //set up camera
                Root.Instance.Renderer.CurrentCamera.Position = new Microsoft.Xna.Framework.Vector3(0.0f, 3.0f, DiceMiniGame.PLAYER_DEPTH + 11.0f);
                Root.Instance.Renderer.CurrentCamera.LookAt(Microsoft.Xna.Framework.Vector3.Zero);

                Root.Instance.Renderer.ShadowDepthBias = 0.005f;

                m_bInitialized = true; 
            }
            else if (m_startTimer.Update(elapsedTime))
            {
                owner.FSM.ChangeState(new DiceGameplayState());
            }

            // Shows the remaining time in tens plus one: with 25 left it shows 25 / 10 + 1 = 3,
            // and with under 10 left it shows 1.
            miniGame.CountdownUI.UIElements[0].Caption = ((int)(m_startTimer.TimerLength - m_startTimer.ElapsedTime) / 10 + 1).ToString();
        }

        public override void Exit(MiniGame owner)
        {
            DiceMiniGame miniGame = owner as DiceMiniGame;
            miniGame.CountdownUI.Visible = false;
        }
    }
}
