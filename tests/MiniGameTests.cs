using System.Linq;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BRARATIA.Tests
{
    /// <summary>
    /// The three party minigames, started as the game select screen starts them: player 1 human, player 2 AI.
    /// </summary>
    public class MiniGameTests
    {
        private static MiniGame Start(GameSession s, Handle game)
        {
            s.ToJoinScreen();
            s.Press(Keys.Space);
            s.MainScreen.PlayerInfo[1].Active = true;
            s.MainScreen.PlayerInfo[1].AI = true;
            s.MainScreen.StartMiniGame(game);
            Assert.True(s.Until(() => s.Screen.StartsWith("P1 |"), 5));
            Assert.Equal(new[] { "3", "2", "1" }, s.Lines.Where(l => l.Length == 1).TakeLast(3));
            return s.MainScreen.CurrentGame;
        }

        /// <summary>Steps until the minigame is over and the results show; returns the winner.</summary>
        private static int PlayToResults(GameSession s, float maxSeconds)
        {
            MiniGame game = s.MainScreen.CurrentGame;
            Assert.True(s.Until(() => s.Screen.EndsWith("2 wins needed"), maxSeconds));
            Assert.Equal(1, s.MainScreen.PlayerInfo[game.Winner].Score);
            return game.Winner;
        }

        [Fact]
        public void Dice_AFullWindupHitsHardAndTheAIsHumanFallsToZeroFirst()
        {
            using (GameSession s = new GameSession())
            {
                MiniGame game = Start(s, s.MainScreen.DiceGameHandle);
                DiceAlien player = (DiceAlien)game.Aliens[0];
                Assert.Equal("P1 | 250 | P2 | 250", s.Screen);

                Assert.True(s.Until(() => player.PowerSprite.Visible, 3));
                s.Press(Keys.Space);
                Assert.InRange(250 - player.Human.Health, 8f, 10f);
                s.Seconds(0.5f);
                Assert.StartsWith("P1 | 24", s.Screen);

                s.Seconds(5);
                DiceAlien ai = (DiceAlien)game.Aliens[1];
                Assert.InRange(ai.Human.Health, 0f, 240f);

                Assert.Equal(1, PlayToResults(s, 120));
                Assert.Equal("0 | 1 | 2 wins needed", s.Screen);
            }
        }

        [Fact]
        public void Beam_HoldingThrustsAndAStillSaucerBeamsUpTargetsUntilOneHasTen()
        {
            using (GameSession s = new GameSession())
            {
                BeamMiniGame game = (BeamMiniGame)Start(s, s.MainScreen.BeamGameHandle);
                BeamAlien player = (BeamAlien)game.Aliens[0];
                Vector3 start = player.Position;
                for (int i = 0; i < 60; ++i)
                {
                    Keyboard.Type(Keys.Space);
                    s.Step(1);
                }
                Assert.True(Vector3.Distance(start, player.Position) > 1f);
                Assert.False(player.CanFire);

                BeamAlien ai = (BeamAlien)game.Aliens[1];
                Assert.True(s.Until(() => ai.Target != null, 60));
                Assert.True(s.Until(() => ai.Score > 0, 60));
                Assert.Contains(ai.Score, new[] { 1, 3 });
                Assert.EndsWith("P2 | " + (10 - ai.Score), s.Screen);

                Assert.Equal(1, PlayToResults(s, 300));
                Assert.True(ai.Score >= 10);
            }
        }

        [Fact]
        public void Traffic_HoldingTurnsTheOtherWayAndTouchingACarThrowsItUntilOneHasTen()
        {
            using (GameSession s = new GameSession())
            {
                TrafficMiniGame game = (TrafficMiniGame)Start(s, s.MainScreen.TrafficGameHandle);
                TrafficAlien player = (TrafficAlien)game.Aliens[0];
                s.Step(1);
                Assert.True(player.Clockwise);
                Keyboard.Type(Keys.Space);
                s.Step(2);
                Assert.False(player.Clockwise);
                s.Seconds(0.3f);
                Assert.True(player.Clockwise);

                TrafficAlien ai = (TrafficAlien)game.Aliens[1];
                Assert.True(s.Until(() => ai.Score > 0, 60));
                Assert.Contains(game.Vehicles, v => !v.EnableCollision);
                Assert.EndsWith("P2 | " + (10 - ai.Score), s.Screen);

                Assert.Equal(1, PlayToResults(s, 300));
                Assert.True(ai.Score >= 10);
            }
        }
    }
}
