/*
 * Drives the three party minigames end to end through a GameSession, reading only alien state and
 * the last printed screen line. Start walks from the splash through the join screen, makes player
 * 2 an active AI and starts the given game. It then waits for the countdown and the first score
 * line. Each test then steps frames, presses Space and checks health, movement, targets and
 * scores. PlayToResults waits for the results line and checks that the winner got a point.
 */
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
            // Space on the join screen, which prompts for A, joins player 1 before player 2 is set
            // up by hand.
            s.Press(Keys.Space);
            s.MainScreen.PlayerInfo[1].Active = true;
            s.MainScreen.PlayerInfo[1].AI = true;
            s.MainScreen.StartMiniGame(game);
            Assert.True(s.Until(() => s.Screen.StartsWith("P1 |"), 5));
            // The countdown numbers are the only one-character lines printed, so the last three of
            // them must be 3, 2, 1 in that order.
            Assert.Equal(new[] { "3", "2", "1" }, s.Lines.Where(l => l.Length == 1).TakeLast(3));
            return s.MainScreen.CurrentGame;
        }

        /// <summary>Steps until the minigame is over and the results show; returns the winner.</summary>
        private static int PlayToResults(GameSession s, float maxSeconds)
        {
            MiniGame game = s.MainScreen.CurrentGame;
            // The results line ends with the wins-needed text, and the winner's score is 1 after
            // this single round.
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

                // An early tap hits before the windup has filled; the second press waits until the
                // power sprite shows.
                s.Press(Keys.Space);
                float early = 250 - player.Human.Health;
                Assert.True(s.Until(() => player.PowerSprite.Visible, 3));
                s.Press(Keys.Space);
                float full = 250 - early - player.Human.Health;
                // A full windup takes 8 to 10 health off the P1 human, and the early tap at most
                // half of that: a full hit of 9 allows an early hit of up to 4.5.
                Assert.InRange(full, 8f, 10f);
                Assert.InRange(early, 0f, full / 2);
                s.Seconds(0.5f);
                // The score line prints health cut to a whole number, so 241.7 shows as 241.
                Assert.StartsWith("P1 | " + (int)player.Human.Health + " |", s.Screen);

                s.Seconds(5);
                DiceAlien ai = (DiceAlien)game.Aliens[1];
                // Five seconds on, the AI has cost its human at least 10 health.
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
                // Typing Space every frame for one second keeps it held; the saucer must then have
                // moved more than one unit and cannot fire.
                for (int i = 0; i < GameSession.FramesPerSecond; ++i)
                {
                    Keyboard.Type(Keys.Space);
                    s.Step(1);
                }
                Assert.True(Vector3.Distance(start, player.Position) > 1f);
                Assert.False(player.CanFire);

                BeamAlien ai = (BeamAlien)game.Aliens[1];
                BeamCow cow = null;
                // Random spawns may not be cows, so spawning repeats until a cow exists.
                while (cow == null)
                {
                    game.SpawnRandomTarget();
                    cow = game.Targets.OfType<BeamCow>().FirstOrDefault();
                }
                // the AI seeks the cow, then humans; each point a saucer gets is what it beamed up: a human 1, a cow 3
                int[] scores = { player.Score, ai.Score };
                BeamTarget[] beamed = { player.Target, ai.Target };
                bool cowScored = false, humanScored = false, beamShown = false;
                Assert.True(s.Until(() =>
                {
                    beamShown |= Root.Instance.EntityManager.Entities.OfType<Beam>().Any(b => b.Alien.Target != null && b.BeamSprite.Visible);
                    for (int i = 0; i < 2; ++i)
                    {
                        BeamAlien alien = (BeamAlien)game.Aliens[i];
                        if (alien.Score != scores[i])
                        {
                            // A score change must match the last target beamed: a cow adds 3 and a
                            // human adds 1.
                            Assert.Equal(scores[i] + (beamed[i] is BeamCow ? 3 : 1), alien.Score);
                            cowScored |= beamed[i] is BeamCow;
                            humanScored |= beamed[i] is BeamHuman;
                            scores[i] = alien.Score;
                        }
                        // Target clears once a beam ends, so the last non-null target is kept for
                        // the score check.
                        beamed[i] = alien.Target ?? beamed[i];
                    }
                    // The AI is steered to the cow while it is active, then to the first active
                    // beamable human, else keeps its target.
                    ai.AISeekTarget = cow.Active ? cow : game.Targets.OfType<BeamHuman>().FirstOrDefault(h => h.Active && h.Beamable) ?? ai.AISeekTarget;
                    return cowScored && humanScored;
                }, 60));
                // P2's entry shows points still needed: with MAX_SCORE 10 and a score of 4 it
                // reads 6.
                Assert.EndsWith("P2 | " + (BeamMiniGame.MAX_SCORE - ai.Score), s.Screen);
                Assert.True(beamShown);

                // the still human saucer beams up what walks under it, and may get to 10 first
                int winner = PlayToResults(s, 300);
                Assert.True(game.Aliens[winner].Score >= BeamMiniGame.MAX_SCORE);
            }
        }

        [Fact]
        public void Traffic_HoldingTurnsTheOtherWayAndTouchingACarThrowsItUntilOneHasTen()
        {
            using (GameSession s = new GameSession())
            {
                TrafficMiniGame game = (TrafficMiniGame)Start(s, s.MainScreen.TrafficGameHandle);
                TrafficAlien player = (TrafficAlien)game.Aliens[0];
                Assert.Equal(TrafficMiniGame.INIT_TARGETS, game.Vehicles.Count);
                s.Step(1);
                Assert.True(player.Clockwise);
                // A typed Space flips the turn direction within two frames, and it returns to
                // clockwise within 0.3 seconds once the key is let go.
                Keyboard.Type(Keys.Space);
                s.Step(2);
                Assert.False(player.Clockwise);
                s.Seconds(0.3f);
                Assert.True(player.Clockwise);

                TrafficAlien ai = (TrafficAlien)game.Aliens[1];
                Assert.True(s.Until(() => ai.Score > 0, 60));
                // A car that was hit has collision turned off.
                Assert.Contains(game.Vehicles, v => !v.EnableCollision);
                Assert.EndsWith("P2 | " + (TrafficMiniGame.MAX_SCORE - ai.Score), s.Screen);

                // the human runs into cars too, and may get to 10 first
                int winner = PlayToResults(s, 300);
                Assert.True(game.Aliens[winner].Score >= TrafficMiniGame.MAX_SCORE);
            }
        }
    }
}
