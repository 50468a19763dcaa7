/*
 * Drives a GameSession from the title screen into the application's MainMenu, PauseMenu and
 * OptionsMenu UI sets with simulated key presses, then checks the results through Root.Instance.
 * Each test first waits for the title text within a limit of 6. It then makes a menu visible
 * through Show and steers it with Up, Down, Left/Right and Enter. Show, Visible and Option all
 * look sets up in the same UISetMap by Handle.GetHandle of the set name, so the names must match
 * the registered sets exactly.
 */
using System.Linq;
using GarroZa;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BRARATIA.Tests
{
    /// <summary>
    /// The engine's own flow and the UI handlers BRARATIAApplication registers, through the application's menus.
    /// </summary>
    public class EngineFlowTests
    {
        /// <summary>
        /// Makes a set visible by setting its flag instead of navigating to it, then steps one
        /// frame so the shown set is in place before the caller reads s.Screen or presses keys.
        /// </summary>
        private static UISet Show(GameSession s, string set)
        {
            UISet ui = s.App.UICollection.UISetMap[Handle.GetHandle(set)];
            ui.Visible = true;
            s.Step(1);
            return ui;
        }

        private static bool Visible(GameSession s, string set)
        {
            return s.App.UICollection.UISetMap[Handle.GetHandle(set)].Visible;
        }

        /// <summary>
        /// Both casts throw if OptionsMenu's element is not a Menu or the named child is not a
        /// ChangerButton.
        /// </summary>
        private static ChangerButton Option(GameSession s, string name)
        {
            Menu options = (Menu)s.App.UICollection.UISetMap[Handle.GetHandle("OptionsMenu")].GetElement("OptionsMenu");
            return (ChangerButton)options.GetChild(name);
        }

        [Fact]
        public void StartGame_OpensTheEngineTestLevelWherePauseToggles()
        {
            using (GameSession s = new GameSession())
            {
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                Show(s, "MainMenu");
                Assert.Contains("Start Game", s.Screen);
                // Enter picks the first MainMenu item, whose caption includes "Start Game", and
                // the test expects it to load the level named level_test.
                s.Press(Keys.Enter);
                Assert.Equal("level_test", Root.Instance.Renderer.CurrentLevel.Name);
                LevelDesc level = Root.Instance.Renderer.CurrentLevel;

                // P toggles the executor's pause. A second of play in between must not clear it,
                // and toggling back must keep the same LevelDesc object rather than reload the
                // level.
                s.Press(Keys.P);
                Assert.True(Root.Instance.Executor.Paused);
                s.Seconds(1);
                Assert.True(Root.Instance.Executor.Paused);
                s.Press(Keys.P);
                Assert.False(Root.Instance.Executor.Paused);
                Assert.Same(level, Root.Instance.Renderer.CurrentLevel);
            }
        }

        [Fact]
        public void PauseMenu_ResumeUnpausesAndQuitGameplayHandsBackToTheGame()
        {
            using (GameSession s = new GameSession())
            {
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                Show(s, "MainMenu");
                s.Press(Keys.Enter);
                s.Press(Keys.P);
                Show(s, "PauseMenu");
                Assert.Contains("Resume", s.Screen);
                // Resume is the focused item when the PauseMenu first shows, and Enter on it must
                // both unpause and hide the set.
                s.Press(Keys.Enter);
                Assert.False(Root.Instance.Executor.Paused);
                Assert.False(Visible(s, "PauseMenu"));

                Show(s, "PauseMenu");
                // The second PauseMenu item hides the menu. The Escape that follows must then exit
                // the game, which shows control has gone back to the game's own input.
                s.Press(Keys.Down);
                s.Press(Keys.Enter);
                Assert.False(Visible(s, "PauseMenu"));
                s.Press(Keys.Escape);
                Assert.True(s.Exited);
            }
        }

        [Fact]
        public void MainMenu_SwitchesToOptionsAndBackAndQuits()
        {
            using (GameSession s = new GameSession())
            {
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                Show(s, "MainMenu");
                // One step down from the initial MainMenu selection is the entry that swaps
                // MainMenu for OptionsMenu.
                s.Press(Keys.Down);
                s.Press(Keys.Enter);
                Assert.True(Visible(s, "OptionsMenu"));
                Assert.False(Visible(s, "MainMenu"));
                Assert.Contains("Resolution", s.Screen);

                // From the OptionsMenu's initial selection, one step up reaches the item that
                // swaps back to MainMenu.
                s.Press(Keys.Up);
                s.Press(Keys.Enter);
                Assert.True(Visible(s, "MainMenu"));
                Assert.False(Visible(s, "OptionsMenu"));

                // On the restored MainMenu, one step down and Enter exits the game.
                s.Press(Keys.Down);
                s.Press(Keys.Enter);
                Assert.True(s.Exited);
            }
        }

        [Fact]
        public void ApplyOptions_SetsTheDisplayModeAndShadowDetailAndCatchesAMissingChoice()
        {
            using (GameSession s = new GameSession())
            {
                Assert.True(s.Until(() => s.Screen == "Press A to begin", 6));
                // ResetOptionsUI refills the changers. The resolution list must hold exactly these
                // two captions, starting on 800x600, with fullscreen starting On.
                s.App.ResetOptionsUI();
                Assert.Equal(new[] { "800x600", "1024x768" }, Option(s, "ResolutionOption").Children.Select(c => c.Caption));
                Assert.Equal("800x600", Option(s, "ResolutionOption").SelectedChoice.Caption);
                Assert.Equal("On", Option(s, "FullscreenOption").SelectedChoice.Caption);

                Show(s, "OptionsMenu");
                // Right changes the focused changer and Down moves on: resolution goes to
                // 1024x768, fullscreen to off, the third changer to the shadow setting that maps
                // to High, and the last Down reaches the item Enter applies.
                s.Press(Keys.Right);
                s.Press(Keys.Down);
                s.Press(Keys.Right);
                s.Press(Keys.Down);
                s.Press(Keys.Right);
                s.Press(Keys.Down);
                Assert.Contains("1024x768", s.Screen);
                s.Press(Keys.Enter);
                Assert.Equal(1024, Root.Instance.Renderer.Options.DisplayMode.Width);
                Assert.False(Root.Instance.Renderer.Options.Fullscreen);
                Assert.Equal(DetailLevel.High, Root.Instance.Renderer.Options.ShadowDetail);
                Assert.True(Visible(s, "MainMenu"));
                Assert.False(Visible(s, "OptionsMenu"));

                // With its choices cleared, the resolution changer has no selected choice.
                // Applying must then keep the last display width of 1024 and still return to
                // MainMenu instead of failing.
                Option(s, "ResolutionOption").ClearChoices();
                Show(s, "OptionsMenu");
                s.Press(Keys.Enter);
                Assert.Equal(1024, Root.Instance.Renderer.Options.DisplayMode.Width);
                Assert.True(Visible(s, "MainMenu"));
            }
        }
    }
}
