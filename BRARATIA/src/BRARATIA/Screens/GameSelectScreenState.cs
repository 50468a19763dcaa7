/*
 * Picks the next mini game and counts down before starting it. Enter draws random games from the
 * three candidates until it finds one not in PlayedGames, then records it as played. Update starts
 * the chosen game through the owner when the non-repeating sequence timer reports, and it
 * refreshes the countdown caption every frame.
 */
using System;
using GarroZa;

namespace BRARATIA
{
    public class GameSelectScreenState : State<MainScreen>
    {
        protected const float TICK_LENGTH = 5.0f;
        protected const float TICK_SEQUENCE_LENGTH = 50.0f;
        protected const float GAME_START_DELAY = 30.0f;

        protected Handle m_chosenGame;
        protected Timer m_TickTimer;
        protected Timer m_SequenceTimer;
        protected Timer m_DelayTimer;

        public override void Enter(MainScreen owner)
        {
            m_TickTimer = new Timer(TICK_LENGTH);
            m_SequenceTimer = new Timer(TICK_SEQUENCE_LENGTH);
            m_SequenceTimer.Repeating = false;
            m_DelayTimer = new Timer(GAME_START_DELAY);
            m_DelayTimer.Repeating = false;

            if (owner.GameSelectUI != null)
            {
                owner.GameSelectUI.Visible = true;
            }

            Handle[] possibleGames = new Handle[] { owner.DiceGameHandle, owner.BeamGameHandle, owner.TrafficGameHandle };
            
            do
            {
                // Next(3) yields 0..2, one index per candidate; the loop draws again while the
                // drawn game is already in PlayedGames.
                int gameNumber = Root.Instance.Random.Next(possibleGames.Length);

                m_chosenGame = possibleGames[gameNumber];
                
            }
            while (owner.PlayedGames.Contains(m_chosenGame));

            owner.AddPlayedGame(m_chosenGame);


        }

        public override void Update(MainScreen owner, float elapsedTime)
        {
            if (m_SequenceTimer.Update(elapsedTime))
            {
                owner.StartMiniGame(m_chosenGame); 
            }
            else
            {
                m_TickTimer.Update(elapsedTime);
            }

            // With the 50-unit sequence, 45 units left shows 45 / 10 + 1 = 5.
            owner.GameSelectUI.UIElements[0].Caption = ((int)(m_SequenceTimer.TimerLength - m_SequenceTimer.ElapsedTime) / 10 + 1).ToString();
        }

        public override void Exit(MainScreen owner)
        {
            if (owner.GameSelectUI != null)
            {
                owner.GameSelectUI.Visible = false;
            }
        }

    }

}
