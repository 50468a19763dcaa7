/*
 * Plays the party game from launch through a GameSession. The path runs from the splash and title
 * to the join screen with its countdown, then game selection, a minigame's result, and back to the
 * title. Step, Seconds and Press advance the session. Screen is the current text, Lines is the
 * history of texts shown, and Until polls a condition up to a limit. Assertions also read the
 * MainScreen's PlayerInfo, PlayedGames and CurrentGame directly.
 */
using System.Linq;
using GarroZa;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BRARATIA.Tests
{
    /// <summary>
    /// The party game's screens, played from the start as Program.Main runs it.
    /// </summary>
    public class FlowTests
    {
        [Fact]
        public void Start_ShowsTheEngineSplashThenTheTitle()
        {
            using (GameSession s = new GameSession())
            {
                // After one frame the engine splash text is showing. Lines must then hold exactly
                // the splash and the title, with no other screen in between.
                s.Step(1);
                Assert.Equal("GarroZa", s.Screen);
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                Assert.Equal(new[] { "GarroZa", "Press A to begin" }, s.Lines);
            }
        }

        [Fact]
        public void Quit_EscapeExitsFromTheTitle()
        {
            using (GameSession s = new GameSession())
            {
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                s.Press(Keys.Escape);
                Assert.True(s.Exited);
            }
        }

        [Fact]
        public void Title_EachPlayersActionLeavesForTheJoinScreen()
        {
            // Each key is one player's action. A fresh session per key stops a join screen reached
            // by one key from affecting the next, and no player may be active yet.
            foreach (Keys key in new[] { Keys.Space, Keys.Enter, Keys.LeftControl, Keys.RightAlt })
            {
                using (GameSession s = new GameSession())
                {
                    Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                    s.Press(key);
                    s.Step(1);
                    Assert.Contains("Press A to join", s.Screen);
                    Assert.DoesNotContain(s.MainScreen.PlayerInfo, p => p.Active);
                }
            }
        }

        [Fact]
        public void Join_ToggleRestartsTheCountdownWhichWaitsWhileNobodyHasJoined()
        {
            using (GameSession s = new GameSession())
            {
                s.ToJoinScreen();
                // With nobody joined, the countdown stays at 10 even after 12 seconds.
                s.Seconds(12);
                Assert.EndsWith("| 10", s.Screen);

                // Space joins the first player and starts the countdown. Enter joins the second,
                // which restarts it: only half a second later the display is back to 9.
                s.Press(Keys.Space);
                Assert.True(s.MainScreen.PlayerInfo[0].Active);
                s.Seconds(4);
                Assert.EndsWith("| 5", s.Screen);

                s.Press(Keys.Enter);
                Assert.True(s.MainScreen.PlayerInfo[1].Active);
                s.Seconds(0.5f);
                Assert.EndsWith("| 9", s.Screen);

                // Pressing each key again toggles its player out. With nobody left, the countdown
                // returns to 10 and waits, and no game starts.
                s.Press(Keys.Enter);
                s.Press(Keys.Space);
                Assert.DoesNotContain(s.MainScreen.PlayerInfo, p => p.Active);
                s.Seconds(12);
                Assert.EndsWith("| 10", s.Screen);
                Assert.Null(s.MainScreen.CurrentGame);
            }
        }

        [Fact]
        public void Join_ALonePlayerGetsThreeAIOpponentsButTwoHumansGetNone()
        {
            using (GameSession s = new GameSession())
            {
                s.ToJoinScreen();
                s.Press(Keys.Space);
                s.Seconds(10);
                // A lone player is joined by three AI players, all active. With two humans (Space
                // and RightAlt, the first and fourth slots), no AI is added and the empty slots
                // stay inactive.
                Assert.Equal(new[] { false, true, true, true }, s.MainScreen.PlayerInfo.Select(p => p.AI));
                Assert.All(s.MainScreen.PlayerInfo, p => Assert.True(p.Active));
            }
            using (GameSession s = new GameSession())
            {
                s.ToJoinScreen();
                s.Press(Keys.Space);
                s.Press(Keys.RightAlt);
                s.Seconds(10);
                Assert.Equal(new[] { true, false, false, true }, s.MainScreen.PlayerInfo.Select(p => p.Active));
                Assert.DoesNotContain(s.MainScreen.PlayerInfo, p => p.AI);
            }
        }

        [Fact]
        public void GameSelect_CountsDownThenStartsDiceBeamOrTraffic()
        {
            using (GameSession s = new GameSession())
            {
                s.ToJoinScreen();
                s.Press(Keys.Space);
                Assert.True(s.Until(() => s.MainScreen.CurrentGame != null, 16));
                // The first game starts within 16 seconds, and the five lines from "5" onward show
                // a countdown of 5 to 1 before it.
                Assert.Equal(new[] { "5", "4", "3", "2", "1" }, s.Lines.SkipWhile(l => l != "5").Take(5));
                Assert.True(s.MainScreen.CurrentGame is DiceMiniGame || s.MainScreen.CurrentGame is BeamMiniGame
                    || s.MainScreen.CurrentGame is TrafficMiniGame);
                Assert.Same(s.MainScreen.CurrentGame.Level, Root.Instance.Renderer.CurrentLevel);
            }
        }

        [Fact]
        public void GameSelect_NoGameRepeatsWithinThree()
        {
            using (GameSession s = new GameSession())
            {
                s.ToJoinScreen();
                for (int round = 0; round < 10; ++round)
                {
                    // GameSelectScreenState.Enter is called directly so that the choice can be
                    // repeated many times. After two entries two different games are recorded, and
                    // the third entry empties the list. Ten rounds repeat this for every pick the
                    // selection can make.
                    new GameSelectScreenState().Enter(s.MainScreen);
                    new GameSelectScreenState().Enter(s.MainScreen);
                    Assert.Equal(2, s.MainScreen.PlayedGames.Distinct().Count());
                    new GameSelectScreenState().Enter(s.MainScreen);
                    Assert.Empty(s.MainScreen.PlayedGames);
                }
            }
        }

        [Fact]
        public void Results_TheWinnerScoresAndTwoPointsWinTheMatchThenTheTitleReturns()
        {
            using (GameSession s = new GameSession())
            {
                s.ToJoinScreen();
                s.Press(Keys.Space);
                s.Press(Keys.Enter);
                // Two players are joined, and the intercept game is started directly, skipping the
                // random selection.
                s.MainScreen.StartMiniGame(s.MainScreen.InterceptGameHandle);
                Assert.Equal("intercept_minigame", Root.Instance.Renderer.CurrentLevel.Name);
                s.Step(2);
                Assert.StartsWith("1 | 0 | 2", s.Screen);
                // After the result, 5.5 seconds later the screen is back to the 5 of the selection
                // countdown.
                s.Seconds(5.5f);
                Assert.Equal("5", s.Screen);

                s.MainScreen.StartMiniGame(s.MainScreen.InterceptGameHandle);
                s.Step(2);
                Assert.Contains("P1 Wins!", s.Screen);
                Assert.StartsWith("2 | 0 | 2", s.Screen);
                // The second win takes the match. The title must return within 16, with every
                // player inactive, human and on a score of 0, and with the played-game list
                // cleared.
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 16));
                Assert.All(s.MainScreen.PlayerInfo, p => Assert.True(!p.Active && p.Score == 0 && !p.AI));
                Assert.Empty(s.MainScreen.PlayedGames);
            }
        }
    }
}
