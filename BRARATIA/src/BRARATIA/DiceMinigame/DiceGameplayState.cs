/*
 * Runs the play phase of the dice mini game. On entry every dice alien switches to its gameplay
 * state and the music starts. Each frame, the health of every alien's human is shown in that
 * player's score panel. When a human's health reaches zero, the alien that beat it becomes the
 * winner and the mini game moves to its end state.
 */
using System;
using Microsoft.Xna.Framework;

using GarroZa;

namespace BRARATIA
{
    public class DiceGameplayState : State<MiniGame>
    {

        public override void Enter(MiniGame owner)
        {
            foreach (Alien alien in owner.Aliens)
            {
                DiceAlien diceAlien = alien as DiceAlien;

                if (diceAlien != null)
                {
                    diceAlien.FSM.ChangeState(new DiceAlienGameplayState()); 
                }
            }

            owner.StartMusic();  
        }

        public override void Update(MiniGame owner, float elapsedTime )
        {
            DiceMiniGame miniGame = owner as DiceMiniGame;

            if (miniGame == null)
            {
                throw new InvalidOperationException("Unexpected error getting minigame"); 
            }

            UISet[] playerScores = new UISet[] { miniGame.P1ScoreUI, miniGame.P2ScoreUI, 
                                                 miniGame.P3ScoreUI, miniGame.P4ScoreUI };

            bool isGameOver = false;

            foreach(Alien alien in owner.Aliens)
            {
                DiceAlien diceAlien = alien as DiceAlien;

                if (diceAlien != null)
                {
                    // If several humans fall on the same frame, the last such alien in the list
                    // becomes Winner.
                    if (diceAlien.Human != null && diceAlien.Human.Health <= 0.0f)
                    {
                        owner.Winner = alien.PlayerNumber;
                        isGameOver = true;
                    }

                    // Health is clamped at zero and truncated for display, so 37.8 shows 37 and -3
                    // shows 0; the panel is picked by PlayerNumber.
                    float hp = Math.Max(diceAlien.Human.Health, 0.0f);

                    playerScores[diceAlien.PlayerNumber].Visible = true; 
                    playerScores[diceAlien.PlayerNumber].UIElements[0].Caption = ((int)hp).ToString(); 
                }
            }

            if (isGameOver)
            {
                owner.FSM.ChangeState(new DiceMiniGameEndState()); 
            }
        }
    }
}
