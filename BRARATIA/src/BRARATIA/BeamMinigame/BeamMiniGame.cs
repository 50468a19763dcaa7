/*
 * Sets up the beam minigame: it names the level file and starts the minigame state machine in
 * BeamMiniGameBeginState with no global state. It creates one BeamAlien per player, spawns random
 * cow or human targets into Targets, and binds the level's countdown and score UI sets. Initialize
 * needs the level that the MiniGame constructor loads and fails if any of the six UI sets is
 * missing.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA
{
    public class BeamMiniGame : MiniGame
    {
        public const float LEVEL_WIDTH = 20f;
        public const float LEVEL_HEIGHT = 15f;

        public const float ALIEN_HEIGHT = 7f;

        /// <summary>
        /// Ground height for targets: spawned targets start here, and BeamTargetFallingState clamps
        /// falling targets back to it.
        /// </summary>
        public const float TARGET_HEIGHT = -0.8f;
        public const float BEAMED_UP_HEIGHT = 4f;

        public const int MAX_SCORE = 10;
        public const int MIN_TARGETS = 3;
        public const int INIT_TARGETS = 7;

        /// <summary>
        /// Cow odds out of nine: SpawnRandomTarget draws 1 to 9, so draws of 1 and 2 give a cow,
        /// about 22 percent.
        /// </summary>
        public const int CHANCE_OF_COW = 2;

        protected Handle m_CountdownUIHandle = Handle.GetHandle("Countdown");
        protected Handle m_ScoreUIHandle = Handle.GetHandle("Score");

        protected Handle m_P1ScoreUIHandle = Handle.GetHandle("P1Score");
        protected Handle m_P2ScoreUIHandle = Handle.GetHandle("P2Score");
        protected Handle m_P3ScoreUIHandle = Handle.GetHandle("P3Score");
        protected Handle m_P4ScoreUIHandle = Handle.GetHandle("P4Score");
        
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

        public override string LevelFile
        {
            get
            {
                return "Content/Levels/beam_minigame.xml";
            }
        }

        protected LevelFloor m_grass;
        public LevelFloor Grass
        {
            get { return m_grass; }
            set { m_grass = value; }
        }
        
        //All the targets currently on the field
        protected List<BeamTarget> m_targets = new List<BeamTarget>();
        public List<BeamTarget> Targets
        {
            get { return m_targets; }
        }

        protected Random m_rand = new Random();
        public override State<MiniGame> GetInitialState()
        {
            return new BeamMiniGameBeginState();
        }

        public override State<MiniGame> GetGlobalState()
        {
            // MiniGame passes this null straight into its state machine as the global state.
            return null;
        }
        
        public override void AddPlayer(int playerNumber, Handle actionHandle, bool AI)
        {
            // A fifth alien is refused, as is any player number of 4 or more.
            if (m_Aliens.Count == MAX_ALIENS || playerNumber >= MAX_ALIENS)
            {
                throw new InvalidOperationException("Max players allowed is 4");
            }
            // Entity names are one-based, so player 0 gets beamalien1; the cast throws if that
            // entity is not a BeamAlien.
            BeamAlien alien = (BeamAlien)GarroZa.Root.Instance.EntityManager.CreateEntity("beamalien" + (playerNumber + 1));
            alien.PlayerNumber = playerNumber;
            alien.ActionHandle = actionHandle;
            alien.AI = AI;
            alien.MiniGame = this;
            // Resources are set up only after the alien knows its player, input, AI flag and
            // minigame.
            alien.InitResources();
            m_Aliens.Add(alien);
        }

        //Put a random target in the game. Use this for initiailizing and waiting for new ones
        public void SpawnRandomTarget()
        {
            //Create Cow or Human
            bool isCow = m_rand.Next(1, 10) <= CHANCE_OF_COW;
            BeamTarget target = (BeamTarget)GarroZa.Root.Instance.EntityManager.CreateEntity(isCow ? "beamcow" : "beamhuman");

            //Assign it a position in the level
            int xPos = m_rand.Next(0, 19) - 10;
            // Random.Next excludes its upper bound, so x spans -10 to 8 and z spans -7 to 6; draws
            // of 0 and 13 give (-10, -0.8, 6).
            int zPos = m_rand.Next(0, 14) - 7;
            target.Position = new Vector3(xPos, TARGET_HEIGHT, zPos);
            // Each target begins in BeamTargetSpawnState, which its constructor sets.
            Targets.Add(target);
        }

        public override void Initialize()
        {
            //Initialize the UIs
            m_CountdownUI = Level.UICollection.UISetMap[m_CountdownUIHandle];
            // Each set is fetched by its handle from the UI collection of the current level, which
            // the MiniGame constructor stores in Level.
            m_ScoreUI = Level.UICollection.UISetMap[m_ScoreUIHandle];
            m_P1ScoreUI = Level.UICollection.UISetMap[m_P1ScoreUIHandle];
            m_P2ScoreUI = Level.UICollection.UISetMap[m_P2ScoreUIHandle];
            m_P3ScoreUI = Level.UICollection.UISetMap[m_P3ScoreUIHandle];
            m_P4ScoreUI = Level.UICollection.UISetMap[m_P4ScoreUIHandle];
            //Asserts for existence of UISets
            if (m_CountdownUI == null || m_ScoreUI == null || m_P1ScoreUI == null || m_P2ScoreUI == null || m_P3ScoreUI == null || m_P4ScoreUI == null)
            {
                // Thrown if any lookup gave null, so later code can use all six sets without
                // checking them.
                throw new InvalidOperationException("Some level UI elements did not load properly");
            }

            // Only the score set is made visible here; the other sets keep their loaded
            // visibility.
            ScoreUI.Visible = true;
        }
    }
}
