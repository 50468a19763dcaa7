/*
 * Runs the traffic mini game. Players join as TrafficAlien entities, and vehicles spawn in six
 * lanes and drive from one side toward LANE_END. Level states follow a countdown, gameplay and end
 * sequence. Initialize must run before Update, because it fetches the level's UI sets and creates
 * the spawn timer that Update advances. During gameplay the state removes inactive vehicles and
 * tops up to MIN_TARGETS with SpawnRandomTarget(false), which waits on the spawn timer. The first
 * INIT_TARGETS vehicles skip the timer. A player reaching MAX_SCORE switches the game to
 * TrafficMiniGameEndState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    public class TrafficMiniGame : MiniGame
    {
        public const float LEVEL_WIDTH = 21.0f;
        public const float LEVEL_HEIGHT = 14.0f;
        public const float ALIEN_HEIGHT = 0.0f;
        public const int MAX_SCORE = 10;
        public const int MIN_TARGETS = 3;
        public const int INIT_TARGETS = 4;
        /// <summary>
        /// Vehicles in lanes with positive z get End = 14, and the others get -14. Each starts at x
        /// = -End, so it crosses the whole level.
        /// </summary>
        public const float LANE_END = 14.0f;
        public const float SPAWN_TIME = 10.0f;

        protected Timer m_spawnTimer;

        protected UISet m_CountdownUI;
        public UISet CountdownUI
        {
            get { return m_CountdownUI; }
        }
        protected UISet m_ScoreUI;
        public UISet ScoreUI
        {
            get { return m_ScoreUI; }
        }

        protected UISet m_P1ScoreUI;
        public UISet P1ScoreUI
        {
            get { return m_P1ScoreUI; }
        }
        protected UISet m_P2ScoreUI;
        public UISet P2ScoreUI
        {
            get { return m_P2ScoreUI; }
        }
        protected UISet m_P3ScoreUI;
        public UISet P3ScoreUI
        {
            get { return m_P3ScoreUI; }
        }
        protected UISet m_P4ScoreUI;
        public UISet P4ScoreUI
        {
            get { return m_P4ScoreUI; }
        }

        protected List<TrafficVehicle> m_vehicles = new List<TrafficVehicle>();
        public List<TrafficVehicle> Vehicles
        {
            get { return m_vehicles; }
        }

        public override string LevelFile
        {
            get { return "Content/Levels/traffic_minigame.xml"; }
        }

        protected Random m_rand = new Random();
        /// <summary>
        /// Index of the last lane used for a spawn. Starting at -1 lets the first vehicle take any
        /// lane, and after that no two spawns in a row share a lane.
        /// </summary>
        protected int m_lastLane = -1;

        protected Handle m_CountdownUIHandle = Handle.GetHandle("Countdown");
        protected Handle m_ScoreUIHandle = Handle.GetHandle("Score");
        protected Handle m_P1ScoreUIHandle = Handle.GetHandle("P1Score");
        protected Handle m_P2ScoreUIHandle = Handle.GetHandle("P2Score");
        protected Handle m_P3ScoreUIHandle = Handle.GetHandle("P3Score");
        protected Handle m_P4ScoreUIHandle = Handle.GetHandle("P4Score");

        public override State<MiniGame> GetInitialState()
        {
            return new TrafficMiniGameBeginState();
        }

        public override State<MiniGame> GetGlobalState()
        {
            return null;
        }

        public override void AddPlayer(int playerNumber, Handle actionHandle, bool AI)
        {
            // Rejects a player when the list is full or the number is out of range. Player 0
            // creates the entity named "trafficalien1".
            if (m_Aliens.Count == MAX_ALIENS || playerNumber >= MAX_ALIENS)
            {
                throw new InvalidOperationException("Max players allowed is 4");
            }

            TrafficAlien alien = (TrafficAlien)Root.Instance.EntityManager.CreateEntity("trafficalien" + (playerNumber + 1));
            alien.PlayerNumber = playerNumber;
            alien.ActionHandle = actionHandle;
            alien.AI = AI;
            alien.MiniGame = this;
            alien.InitResources();
            m_Aliens.Add(alien);
        }

        public void SpawnRandomTarget(bool ignoreTimer)
        {
            // Without ignoreTimer, a vehicle spawns only once the non-repeating spawn timer has
            // elapsed. Each spawn sets the elapsed time to 0 and calls Update(0) so the timer's
            // state is refreshed and the next timed spawn waits again.
            if (ignoreTimer || m_spawnTimer.TimerElapsed)
            {
                // "car" appears twice, so it is picked in 2 of 3 draws and "car1" in 1 of 3.
                string[] types =
                {
                    "car", "car1", "car"
                };

                // Negative lanes run toward -LANE_END and positive ones toward +LANE_END. For
                // example, z = 3 gives End = 14 and a start of (-14, 0, 3).
                float[] lanes =
                {
                    -2.0f, -4.0f, -6.0f,
                    1.0f, 3.0f, 5.0f
                };

                TrafficVehicle vehicle = (TrafficVehicle)Root.Instance.EntityManager.CreateEntity(types[Root.Instance.Random.Next(0, types.Length)]);
                int lane;
                // Redraws until the lane differs from the previous spawn's lane.
                do
                {
                    lane = Root.Instance.Random.Next(0, lanes.Length);
                } while (lane == m_lastLane);

                float zLane = lanes[lane];
                vehicle.End = zLane > 0 ? TrafficMiniGame.LANE_END : -TrafficMiniGame.LANE_END;
                vehicle.Position = new Vector3(-vehicle.End, ALIEN_HEIGHT, zLane);
                m_lastLane = lane;

                vehicle.Initialize();
                Vehicles.Add(vehicle);
                m_spawnTimer.ElapsedTime = 0.0f;
                m_spawnTimer.Update(0.0f);
            }
        }

        public override void Initialize()
        {
            // The six UI sets are looked up by handle in the level's UI map; if any of them is
            // null, the check below throws.
            m_CountdownUI = Level.UICollection.UISetMap[m_CountdownUIHandle];
            m_ScoreUI = Level.UICollection.UISetMap[m_ScoreUIHandle];
            m_P1ScoreUI = Level.UICollection.UISetMap[m_P1ScoreUIHandle];
            m_P2ScoreUI = Level.UICollection.UISetMap[m_P2ScoreUIHandle];
            m_P3ScoreUI = Level.UICollection.UISetMap[m_P3ScoreUIHandle];
            m_P4ScoreUI = Level.UICollection.UISetMap[m_P4ScoreUIHandle];

            if (CountdownUI == null || ScoreUI == null ||
                P1ScoreUI == null || P2ScoreUI == null || 
                P3ScoreUI == null || P4ScoreUI == null)
            {
                throw new InvalidOperationException("Some level UI elements did not load properly");
            }

            ScoreUI.Visible = true;

            // The spawn timer is created only here, so SpawnRandomTarget and Update depend on
            // Initialize having run.
            m_spawnTimer = new Timer(SPAWN_TIME);
            m_spawnTimer.Repeating = false;
        }

        public override void Update(float elapsedTime)
        {
            // The spawn timer advances before base.Update, so any spawn check later in this frame
            // sees the updated time.
            m_spawnTimer.Update(elapsedTime);
            base.Update(elapsedTime);
        }
    }

    public class TrafficMiniGameBeginState : State<MiniGame>
    {
        protected const float START_TIME = 30.0f;

        protected bool m_bInitialized = false;
        protected Timer m_startTimer;

        public override void Enter(MiniGame owner)
        {
            m_startTimer = new Timer(START_TIME);
        }

        public override void Update(MiniGame owner, float elapsedTime)
        {
            TrafficMiniGame trafficMiniGame = owner as TrafficMiniGame;
            if (!m_bInitialized)
            {
                trafficMiniGame.CountdownUI.Visible = true;

                float xDist = 5.25f;
                float zDist = 3.5f;
                Vector3[] spawns = 
                {
                    new Vector3(-xDist, TrafficMiniGame.ALIEN_HEIGHT, -zDist),
                    new Vector3(xDist, TrafficMiniGame.ALIEN_HEIGHT, -zDist),
                    new Vector3(-xDist, TrafficMiniGame.ALIEN_HEIGHT, zDist),
                    new Vector3(xDist, TrafficMiniGame.ALIEN_HEIGHT, zDist),
                };

                // Unlike the beam game, i advances only for TrafficAlien entries, so spawn slots
                // are filled in order by traffic aliens alone.
                int i = 0;
                foreach (Alien alien in owner.Aliens)
                {
                    TrafficAlien trafficAlien = alien as TrafficAlien;
                    if (trafficAlien != null)
                    {
                        trafficAlien.Position = spawns[i];
                        trafficAlien.FSM.ChangeState(new TrafficAlienIdleState());
                        i++;
                    }
                }

                Root.Instance.Renderer.CurrentCamera.Position = new Vector3(0.0f, 39.0f, 10.0f);
                Root.Instance.Renderer.CurrentCamera.LookAt(new Vector3(0.0f, 0.0f, -1.2f));
                Root.Instance.Renderer.ViewDistanceInUnits = 100.0f;
                Root.Instance.Renderer.CurrentCamera.FarPlane = Root.Instance.Renderer.WorldUnit * Root.Instance.Renderer.ViewDistanceInUnits;
                Root.Instance.Renderer.ShadowDepthBias = -0.1f;
                Root.Instance.Renderer.FogEnabled = false;

                // Takes out the renderer's first light, re-aims it down and toward -z, dims it to
                // 60% grey, then adds it back.
                DirectionalLight l = Root.Instance.Renderer.Lights[0] as DirectionalLight;
                Root.Instance.Renderer.RemoveLight(l);
                l.LightDirection = new Vector4(0.0f, -0.5f, -0.5f, 1.0f);
                l.DiffuseColor = new Vector4(0.6f, 0.6f, 0.6f, 1.0f);
                Root.Instance.Renderer.AddLight(l);

                // The setup above runs once; the countdown only starts advancing from the next
                // Update.
                m_bInitialized = true;
            }
            else if (m_startTimer.Update(elapsedTime))
            {
                owner.FSM.ChangeState(new TrafficGameplayState());
            }

            // Uses the same (int)(remaining) / 10 + 1 formula: 15.2 left shows 2, and 0 left shows
            // 1.
            trafficMiniGame.CountdownUI.UIElements[0].Caption = "" + (((int)(m_startTimer.TimerLength - m_startTimer.ElapsedTime) / 10) + 1);
        }

        public override void Exit(MiniGame owner)
        {
            TrafficMiniGame trafficMiniGame = owner as TrafficMiniGame;
            trafficMiniGame.CountdownUI.Visible = false;
        }
    }

    public class TrafficGameplayState : State<MiniGame>
    {
        protected List<TrafficVehicle> m_deadTargets = new List<TrafficVehicle>();

        public override void Enter(MiniGame owner)
        {
            foreach (Alien alien in owner.Aliens)
            {
                TrafficAlien trafficAlien = alien as TrafficAlien;
                if (trafficAlien != null)
                {
                    trafficAlien.FSM.ChangeState(new TrafficAlienGameplayState());
                }
            }

            // Passing true skips the spawn timer, so all INIT_TARGETS vehicles appear together
            // when gameplay starts.
            for (int i = 0; i < TrafficMiniGame.INIT_TARGETS; i++)
            {
                (owner as TrafficMiniGame).SpawnRandomTarget(true);
            }

            owner.StartMusic();
        }

        public override void Update(MiniGame owner, float elapsedTime)
        {
            TrafficMiniGame trafficMiniGame = owner as TrafficMiniGame;

            UISet[] playerScores = 
            {
                trafficMiniGame.P1ScoreUI,
                trafficMiniGame.P2ScoreUI,
                trafficMiniGame.P3ScoreUI,
                trafficMiniGame.P4ScoreUI
            };

            bool bEnd = false;
            foreach (Alien alien in owner.Aliens)
            {
                if (alien.Score >= TrafficMiniGame.MAX_SCORE)
                {
                    owner.Winner = alien.PlayerNumber;
                    bEnd = true;
                }

                int score = Math.Max(TrafficMiniGame.MAX_SCORE - alien.Score, 0);
                playerScores[alien.PlayerNumber].Visible = true;
                playerScores[alien.PlayerNumber].UIElements[0].Caption = "" + score;
            }

            // The end state is requested after every score display has been updated. The rest of
            // this Update still runs in the same frame.
            if (bEnd)
            {
                owner.FSM.ChangeState(new TrafficMiniGameEndState());
            }

            // Inactive vehicles are collected first and removed afterwards, so Vehicles is not
            // changed while it is being enumerated.
            m_deadTargets.Clear();

            foreach (TrafficVehicle vehicle in trafficMiniGame.Vehicles)
            {
                if (!vehicle.Active)
                {
                    m_deadTargets.Add(vehicle);
                }
            }

            foreach (TrafficVehicle vehicle in m_deadTargets)
            {
                trafficMiniGame.Vehicles.Remove(vehicle);
            }

            // Each call passes false, so top-ups wait on the spawn timer. Because every successful
            // spawn restarts the timer, a shortfall is refilled gradually rather than all at once.
            int spawns = TrafficMiniGame.MIN_TARGETS - trafficMiniGame.Vehicles.Count;
            for (int i = 0; i < spawns; i++)
            {
                trafficMiniGame.SpawnRandomTarget(false);
            }
        }
    }
}
