/*
 * Ends the dice mini game. On entry the winning alien plays victory and every other alien plays
 * defeat. A non-repeating end timer then runs, after which the music stops and the application
 * finishes the mini game. Meanwhile the camera drifts toward the winner.
 */
using System;
using Microsoft.Xna.Framework;

using GarroZa;

namespace BRARATIA
{
    public class DiceMiniGameEndState : State<MiniGame>
    {
        protected const float END_TIME = 60.0f;

        protected Timer m_endTimer;
        protected Alien m_winner; 

        public override void Enter(MiniGame owner)
        {
            m_endTimer = new Timer(END_TIME);
            m_endTimer.Repeating = false;

            foreach (Alien alien in owner.Aliens)
            {
                DiceAlien diceAlien = alien as DiceAlien;

                if (diceAlien != null)
                {
                    if (diceAlien.PlayerNumber == owner.Winner)
                    {
                        diceAlien.FSM.ChangeState(new DiceAlienVictoryState()); 
                        m_winner = diceAlien; 
                    }
                    else
                    {
                        diceAlien.FSM.ChangeState(new DiceAlienDefeatState());
                    }
                }
            }
        }

        public override void Update(MiniGame owner, float elapsedTime ) 
        {
            if (m_endTimer.Update(elapsedTime))
            {
                owner.StopMusic();  
                //result screen 
                ((BRARATIAApplication)Root.Instance.Application).FinishMiniGame();
            }

            // Moves 0.08 per unit of elapsed time along the unit vector toward the winner, so the
            // speed does not depend on the distance.
            Root.Instance.Camera.Position += Vector3.Normalize(m_winner.Position - Root.Instance.Camera.Position) * 0.08f * elapsedTime;
        }
    }
}
