/*
 * Closes a traffic minigame. Enter freezes every TrafficAlien, putting the winner into a victory
 * state and the rest into a defeat state. Update drifts the camera toward the winner and, once the
 * one-shot timer expires, stops the music and hands control back to the main screen through
 * FinishMiniGame.
 */
using System;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    /// <summary>
    /// The MiniGameEndState where an alien will win the game.
    /// </summary>
    public class TrafficMiniGameEndState : State<MiniGame>
    {
        // How long the end state lasts.
        protected const float END_TIME = 60f;
        protected Timer m_endTimer;
        protected Alien m_winner;

        public override void Enter(MiniGame owner)
        {
            m_endTimer = new Timer(END_TIME);
            m_endTimer.Repeating = false;

            foreach (Alien alien in owner.Aliens)
            {
                TrafficAlien ta = alien as TrafficAlien;
                if (ta != null)
                {
                    ta.EnableCollision = false;
                    ta.Velocity = Vector3.Zero;
                    ta.Acceleration = Vector3.Zero;
                    // Winner is a player index, matched against each alien's PlayerNumber.
                    if (ta.PlayerNumber == owner.Winner)
                    {
                        // The winner will play a victory dance.
                        ta.FSM.ChangeState(new TrafficAlienVictoryState());
                        m_winner = ta;
                    }
                    else
                    {
                        // The defeated will just cry.
                        ta.FSM.ChangeState(new TrafficAlienDefeatState());
                    }
                }
            }
        }

        public override void Update(MiniGame owner, float elapsedTime)
        {
            if (m_endTimer.Update(elapsedTime))
            {
                owner.StopMusic();
                ((BRARATIAApplication)Root.Instance.Application).FinishMiniGame();
            }

            // The camera moves 0.45 units per second toward the winner; at an elapsedTime of 0.5
            // it steps 0.225 units.
            Root.Instance.Camera.Position += Vector3.Normalize(m_winner.Position - Root.Instance.Camera.Position) * 0.45f * elapsedTime;
        }
    }
}
