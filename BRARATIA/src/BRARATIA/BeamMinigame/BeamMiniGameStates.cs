/*
 * Three states run the beam mini game. The countdown places the aliens and sets up the camera and
 * grass floor, then switches to gameplay. Gameplay updates each player's remaining-points display,
 * clears out inactive targets and tops them up to a minimum. It ends once an alien reaches
 * MAX_SCORE. The end state gives each alien a victory or defeat state and moves the camera toward
 * the winner. When its timer runs out, it stops the music and finishes the mini game. Each level
 * state switches the aliens' own state machines as it takes over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    public class BeamMiniGameBeginState : State<MiniGame>
    {
        protected const float START_TIME = 30.0f;

        /// <summary>
        /// The first Update only does the setup and does not advance the countdown; the timer
        /// starts counting from the next frame.
        /// </summary>
        protected bool m_bInitialized = false;
        protected Timer m_startTimer;

        public override void Enter(MiniGame owner)
        {
            m_startTimer = new Timer(START_TIME);
        }

        public override void Update(MiniGame owner, float elapsedTime)
        {
            BeamMiniGame beamMiniGame = owner as BeamMiniGame;
            if (!m_bInitialized)
            {
                beamMiniGame.CountdownUI.Visible = true;

                float xDist = 5.0f;
                float zDist = 3.75f;
                Vector3[] spawns = 
                {
                    new Vector3(-xDist, BeamMiniGame.ALIEN_HEIGHT, -zDist),
                    new Vector3(xDist, BeamMiniGame.ALIEN_HEIGHT, -zDist),
                    new Vector3(-xDist, BeamMiniGame.ALIEN_HEIGHT, zDist),
                    new Vector3(xDist, BeamMiniGame.ALIEN_HEIGHT, zDist),
                };

                // i advances for every alien in the list, not only BeamAliens, so the nth alien in
                // the list gets spawn slot n.
                int i = 0;
                foreach (Alien alien in owner.Aliens)
                {
                    BeamAlien beamAlien = alien as BeamAlien;
                    if (beamAlien != null)
                    {
                        beamAlien.Position = spawns[i];
                        beamAlien.FSM.ChangeState(new BeamAlienIdleState());
                    }
                    i++;
                }

                Root.Instance.Renderer.CurrentCamera.Position = new Vector3(0.0f, 50.0f, 15.0f);
                Root.Instance.Renderer.CurrentCamera.LookAt(Vector3.Zero);
                Root.Instance.Renderer.ViewDistanceInUnits = 100.0f;
                Root.Instance.Renderer.ShadowDepthBias = 0.0001f;
                Root.Instance.Renderer.CurrentCamera.FarPlane = Root.Instance.Renderer.WorldUnit * Root.Instance.Renderer.ViewDistanceInUnits;
                Root.Instance.Renderer.FogEnabled = false;

                beamMiniGame.Grass = (LevelFloor)Root.Instance.EntityManager.CreateEntity("grass");
                beamMiniGame.Grass.GridScale = new Vector2(60.0f, 45.0f);
                beamMiniGame.Grass.TexScale = new Vector2(1.0f, 1.0f);

                m_bInitialized = true;
            }
            else if(m_startTimer.Update(elapsedTime))
            {
                owner.FSM.ChangeState(new BeamGameplayState());
            }

            // Shows the remaining time as (int)(remaining) / 10 + 1. For example, 25.5 left gives
            // 25 / 10 = 2, plus 1 = 3, and 9.9 left gives 0 + 1 = 1.
            beamMiniGame.CountdownUI.UIElements[0].Caption = "" + (((int)(m_startTimer.TimerLength - m_startTimer.ElapsedTime) / 10) + 1);
        }

        public override void Exit(MiniGame owner)
        {
            BeamMiniGame beamMiniGame = owner as BeamMiniGame;
            beamMiniGame.CountdownUI.Visible = false;
        }
    }

    public class BeamGameplayState : State<MiniGame>
    {
        protected List<BeamTarget> m_deadTargets = new List<BeamTarget>();

        public override void Enter(MiniGame owner)
        {
            foreach (Alien alien in owner.Aliens)
            {
                BeamAlien beamAlien = alien as BeamAlien;
                if (beamAlien != null)
                {
                    beamAlien.FSM.ChangeState(new BeamAlienGameplayState());
                }
            }

            // Target spawning and music start here, so they begin only when the countdown ends.
            for (int i = 0; i < BeamMiniGame.INIT_TARGETS; i++)
            {
                (owner as BeamMiniGame).SpawnRandomTarget();
            }
            owner.StartMusic();
        }

        public override void Update(MiniGame owner, float elapsedTime)
        {
            BeamMiniGame beamMiniGame = owner as BeamMiniGame;

            // Indexed by PlayerNumber, so player numbers must lie in 0–3.
            UISet[] playerScores = 
            {
                beamMiniGame.P1ScoreUI,
                beamMiniGame.P2ScoreUI,
                beamMiniGame.P3ScoreUI,
                beamMiniGame.P4ScoreUI
            };

            bool bEnd = false;
            foreach (Alien alien in owner.Aliens)
            {
                if (alien.Score >= BeamMiniGame.MAX_SCORE)
                {
                    owner.Winner = alien.PlayerNumber;
                    bEnd = true;
                }

                // Shows points still needed, never below 0: with MAX_SCORE 10 and a score of 7, it
                // shows 3.
                int score = Math.Max(BeamMiniGame.MAX_SCORE - alien.Score, 0);
                playerScores[alien.PlayerNumber].Visible = true;
                playerScores[alien.PlayerNumber].UIElements[0].Caption = "" + score;
            }

            // The switch happens after all aliens are checked. If several reach MAX_SCORE in the
            // same frame, Winner is whichever came last in the list.
            if (bEnd)
            {
                owner.FSM.ChangeState(new BeamMiniGameEndState());
            }

            // Inactive targets are collected first and removed in a second loop because Targets
            // cannot be modified while it is being enumerated.
            m_deadTargets.Clear();

            foreach (BeamTarget target in beamMiniGame.Targets)
            {
                if (!target.Active)
                {
                    m_deadTargets.Add(target);
                }
            }

            foreach (BeamTarget target in m_deadTargets)
            {
                beamMiniGame.Targets.Remove(target);
            }

            // Refills up to MIN_TARGETS; when the count is already at or above it, spawns is zero
            // or negative and the loop does nothing.
            int spawns = (BeamMiniGame.MIN_TARGETS - beamMiniGame.Targets.Count);
            for (int i = 0; i < spawns; i++)
            {
                beamMiniGame.SpawnRandomTarget();
            }
        }
    }

    public class BeamMiniGameEndState : State<MiniGame>
    {
        protected const float END_TIME = 60.0f;

        protected Timer m_endTimer;

        protected Alien m_winner;

        public override void Enter(MiniGame owner)
        {
            m_endTimer = new Timer(END_TIME);
            m_endTimer.Repeating = false;

            // Every alien is disarmed and its held target dropped before it gets its victory or
            // defeat state.
            foreach (Alien alien in owner.Aliens)
            {
                BeamAlien beamAlien = alien as BeamAlien;

                beamAlien.CanFire = false;
                if (beamAlien.Target != null)
                {
                    beamAlien.Target.Drop();
                }

                if (beamAlien != null)
                { 
                    if (beamAlien.PlayerNumber == owner.Winner)
                    {
                        beamAlien.FSM.ChangeState(new BeamAlienVictoryState());
                        m_winner = beamAlien;
                    }
                    else
                    {
                        beamAlien.FSM.ChangeState(new BeamAlienDefeatState());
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

            // Each frame the camera moves 0.35 × elapsedTime units along the unit direction toward
            // the winning alien.
            Root.Instance.Camera.Position += Vector3.Normalize(m_winner.Position - Root.Instance.Camera.Position) * 0.35f * elapsedTime;
        }
    }
}
