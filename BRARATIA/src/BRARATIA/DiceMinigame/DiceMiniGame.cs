/*
 * Configures the dice mini game: it names the level file, starts in DiceMiniGameBeginState with no
 * global state, creates one DiceAlien per added player and binds the level's countdown and score
 * UI sets. AddPlayer creates and initializes each alien, including its human and power sprite,
 * before adding it to the alien list. Initialize needs the level loaded, since it looks the UI
 * sets up in the level's UI collection. The state classes then read those sets through the
 * properties.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA 
{
    public class DiceMiniGame : MiniGame
    {
        public override string LevelFile
        {
            get
            {
                return "Content/Levels/dice_minigame.xml"; 
            }
        }


        protected Handle m_CountdownUIHandle = Handle.GetHandle("Countdown");
        protected Handle m_ScoreUIHandle     = Handle.GetHandle("Score");
        protected Handle m_P1ScoreUIHandle   = Handle.GetHandle("P1Score");
        protected Handle m_P2ScoreUIHandle   = Handle.GetHandle("P2Score");
        protected Handle m_P3ScoreUIHandle   = Handle.GetHandle("P3Score");
        protected Handle m_P4ScoreUIHandle   = Handle.GetHandle("P4Score");

        protected UISet m_CountdownUI;
        protected UISet m_ScoreUI;
        protected UISet m_P1ScoreUI;
        protected UISet m_P2ScoreUI;
        protected UISet m_P3ScoreUI;
        protected UISet m_P4ScoreUI;


        public UISet CountdownUI
        {
            get
            {
                return m_CountdownUI;
            }
        }


        public UISet ScoreUI 
        {
            get 
            {
                return m_ScoreUI; 
            }
        }

        public UISet P1ScoreUI
        {
            get
            {
                return m_P1ScoreUI;
            }
        }

        public UISet P2ScoreUI
        {
            get
            {
                return m_P2ScoreUI;
            }
        }

        public UISet P3ScoreUI
        {
            get
            {
                return m_P3ScoreUI;
            }
        }

        public UISet P4ScoreUI
        {
            get
            {
                return m_P4ScoreUI;
            }
        }

        /// <summary>
        /// Layout values used by the begin state: PLAYER_SPACING separates aliens along x,
        /// PLAYER_DEPTH is their z, and HUMAN_OFFSET moves each human toward the camera.
        /// </summary>
        public const float LEVEL_WIDTH = 10.0f;
        public const float PLAYER_DEPTH = 6.0f;
        public const float PLAYER_SPACING = 1.5f;
        public const float HUMAN_OFFSET = 0.7f;


        public override State<MiniGame> GetInitialState()
        {
            return new DiceMiniGameBeginState(); 
        }

        public override State<MiniGame> GetGlobalState()
        {
            return null; 
        }

        public override void AddPlayer(int playerNumber, Handle actionHandle, bool AI)
        {
            // Rejects a new player when the alien list is already full or the number is not below
            // MAX_ALIENS.
            if (m_Aliens.Count == MAX_ALIENS || playerNumber >= MAX_ALIENS)
            {
                throw new InvalidOperationException("Max players allowed is 4"); 
            }

            // The entity name uses the one-based player number, so player 0 loads "dicealien1".
            // PlayerNumber is set before InitResources because its error message uses it.
            DiceAlien newAlien = (DiceAlien)Root.Instance.EntityManager.CreateEntity("dicealien" + (playerNumber + 1));
            newAlien.PlayerNumber = playerNumber;
            newAlien.ActionHandle = actionHandle;
            newAlien.AI = AI; 

            newAlien.InitResources();

            m_Aliens.Add(newAlien); 
        }

        public override void Initialize()
        {
            m_CountdownUI = Level.UICollection.UISetMap[m_CountdownUIHandle];
            m_ScoreUI = Level.UICollection.UISetMap[m_ScoreUIHandle];
            m_P1ScoreUI = Level.UICollection.UISetMap[m_P1ScoreUIHandle];
            m_P2ScoreUI = Level.UICollection.UISetMap[m_P2ScoreUIHandle];
            m_P3ScoreUI = Level.UICollection.UISetMap[m_P3ScoreUIHandle];
            m_P4ScoreUI = Level.UICollection.UISetMap[m_P4ScoreUIHandle];


            // A null set from any lookup aborts initialization. Only the shared score set is shown
            // here; the per-player sets are shown once play begins.
            if(m_CountdownUI == null
             ||m_ScoreUI == null 
             ||m_P1ScoreUI == null
             ||m_P2ScoreUI == null
             ||m_P3ScoreUI == null
             ||m_P4ScoreUI == null)
            {
                throw new InvalidOperationException("Some level UI elements did not load properly");
            }
            ScoreUI.Visible = true;
        }

    }
}
