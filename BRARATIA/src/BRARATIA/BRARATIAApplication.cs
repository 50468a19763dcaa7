/*
 * Configures the game on top of the engine. The constructor registers named UI callbacks for the
 * pause, main and options menus. Initialize sets renderer defaults, binds four per-player actions
 * across mouse, keyboard and gamepads, and then loads the main screen. The MainScreen held here is
 * updated by BRARATIAGameplayState and is told when a minigame ends. ResetOptionsUI and the
 * ApplyOptions callback both rely on the menu children "FullscreenOption", "ShadowOption" and
 * "ResolutionOption".
 */
using System;
using System.Collections.Generic;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace BRARATIA
{
    /// <summary>
    /// The game application.
    /// </summary>
    public class BRARATIAApplication : Application
    {
        public override State<Application> GetTitleScreenState()
        {
            // The title state is the gameplay state itself, because MainScreen runs its own title,
            // join and result screens inside it; QuitGameplay also returns here.
            return new BRARATIAGameplayState();
        }

        /// <summary>
        /// Accessor for the EntityFactory subclass instance.
        /// Allows base engine to create custom Entities in levels.
        /// </summary>
        public override EntityFactory GetEntityFactory()
        {
            return new BRARATIAEntityFactory();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected MainScreen m_mainScreen = new MainScreen();
        /// <summary>
        /// The MainScreen is built by a field initializer, so its state machine and cleared player
        /// info exist before the constructor body runs, but its level, UI sets and aliens only
        /// appear after Initialize calls MainScreen.Initialize.
        /// </summary>
        public MainScreen MainScreen { get { return m_mainScreen; } }
        public BRARATIAApplication()
        {
            // Each callback is keyed by the handle of its name, and the whole map is handed to the
            // UIManager at the end of the constructor.
            Dictionary <Handle, UIManager.UIFunc> FunctionMap = new Dictionary<Handle, UIManager.UIFunc>();
            FunctionMap[Handle.GetHandle("Resume")] = delegate(object o, EventArgs e)
            {
                Root.Instance.Executor.Paused = false;
                Root.Instance.Application.UICollection.UISetMap[Handle.GetHandle("PauseMenu")].Visible = false;
            };
            FunctionMap[Handle.GetHandle("QuitGameplay")] = delegate(object o, EventArgs e)
            {
                Root.Instance.Application.UICollection.UISetMap[Handle.GetHandle("PauseMenu")].Visible = false;
                // Leaving gameplay hides the pause menu first, then replaces the application state
                // with a fresh BRARATIAGameplayState from GetTitleScreenState.
                Root.Instance.Application.FSM.ChangeState(GetTitleScreenState());
            };
            FunctionMap[Handle.GetHandle("QuitGame")] = delegate(object o, EventArgs e)
            {
                Root.Instance.Application.Exit();
            };
            FunctionMap[Handle.GetHandle("StartGame")] = delegate(object o, EventArgs e)
            {
                Root.Instance.Application.FSM.ChangeState(new GameplayState());
            };
            FunctionMap[Handle.GetHandle("SwitchToOptionsMenu")] = delegate(object o, EventArgs e)
            {
                UICollection col = Root.Instance.Application.UICollection;
                col.UISetMap[Handle.GetHandle("MainMenu")].Visible = false;
                col.UISetMap[Handle.GetHandle("OptionsMenu")].Visible = true;
            };
            FunctionMap[Handle.GetHandle("SwitchToMainMenu")] = delegate(object o, EventArgs e)
            {
                UICollection col = Root.Instance.Application.UICollection;
                col.UISetMap[Handle.GetHandle("OptionsMenu")].Visible = false;
                col.UISetMap[Handle.GetHandle("MainMenu")].Visible = true;
            };
            FunctionMap[Handle.GetHandle("ApplyOptions")] = delegate(object o, EventArgs e)
            {
                UICollection col = Root.Instance.Application.UICollection;
                UISet optionsSet = UICollection.UISetMap[Handle.GetHandle("OptionsMenu")];
                Menu optionsMenu = (Menu)optionsSet.GetElement("OptionsMenu");
                // Maps the shadow option's caption text to a detail level, so the selected caption
                // must be exactly "Low", "Medium" or "High".
                Dictionary<string, DetailLevel> map = new Dictionary<string, DetailLevel>();
                map["Low"] = DetailLevel.Low;
                map["Medium"] = DetailLevel.Medium;
                map["High"] = DetailLevel.High;

                try
                {
                    int width = 0, height = 0;
                    string caption = ((ChangerButton)optionsMenu.GetChild("ResolutionOption")).SelectedChoice.Caption;
                    // A caption such as "1024x768" splits into "1024" and "768"; any caption that
                    // does not yield exactly two tokens leaves width and height at 0 for
                    // SetDisplayMode.
                    string[] tokens = caption.Split('x'); 
                    if(tokens.Length == 2)
                    {
                        width = Convert.ToInt32(tokens[0]);
                        height = Convert.ToInt32(tokens[1]);
                    }
                    Root.Instance.Renderer.Options.Fullscreen = ((ChangerButton)optionsMenu.GetChild("FullscreenOption")).SelectedChoice.Caption == "On";
                    Root.Instance.Renderer.Options.ShadowDetail = map[((ChangerButton)optionsMenu.GetChild("ShadowOption")).SelectedChoice.Caption];
                    Root.Instance.Renderer.SetDisplayMode(width, height, Root.Instance.Renderer.Options.Fullscreen, true);
                }
                catch(NullReferenceException) { }

                // After the try block, including when a NullReferenceException was caught, the
                // options menu closes and the main menu is shown again.
                optionsSet.Visible = false;
                col.UISetMap[Handle.GetHandle("MainMenu")].Visible = true;
            };

            // Pass function map to UIManager.
            Root.Instance.UIManager.Functions = FunctionMap;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Set up renderer
            Root.Instance.Renderer.ClearColor = Color.Pink;
            Root.Instance.Renderer.Options.ToonDetail = DetailLevel.Low;
            Root.Instance.Renderer.Options.Glow = false;
            Root.Instance.InputManager.CenterMouse = false;

            // Set up bindings
            Root.Instance.InputManager.UseGamepad = true;
            // Action1
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action1"), InputManager.MouseButton.Left);
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action1"), Keys.Space);
            // Each ActionN is player N's input: the A button of gamepad N-1 plus keyboard keys
            // and, for the first two, a mouse button; MainScreen hands ActionN to player N-1 when
            // a minigame starts, so Action1 goes with pad 0.
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action1"), InputManager.GamePadButton.A, 0);

            // Action2
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action2"), InputManager.MouseButton.Right);
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action2"), Keys.Enter);
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action2"), InputManager.GamePadButton.A, 1);

            // Action3
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action3"), Keys.LeftControl);
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action3"), InputManager.GamePadButton.A, 2);

            // Action4
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action4"), Keys.RightAlt);
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Action4"), InputManager.GamePadButton.A, 3);

            // Escape maps to Quit, which BRARATIAGameplayState checks on each update, exiting the
            // application on a tap.
            Root.Instance.InputManager.BindAction(Handle.GetHandle("Quit"), Keys.Escape);

            // Runs last: it loads the main screen level, gathers its UI sets, creates the four
            // aliens and starts the music, after the renderer and bindings above are set.
            MainScreen.Initialize();
        }

        /// <summary>
        /// Rebuilds the options menu from the renderer's current settings: selects the fullscreen
        /// and shadow choices by name, then replaces all resolution choices with labels built from
        /// display modes and styled after the first existing choice.
        /// </summary>
        public void ResetOptionsUI()
        {
            UISet optionsSet = UICollection.UISetMap[Handle.GetHandle("OptionsMenu")];
            Menu optionsMenu = (Menu)optionsSet.GetElement("OptionsMenu");
            ChangerButton resButton = null;
            UIElement choiceRef = null;
            // Any failure finding or casting the expected children is rethrown as
            // InvalidOperationException, so resButton and choiceRef are set when the code below
            // runs.
            try
            {
                ((ChangerButton)optionsMenu.GetChild("FullscreenOption")).SetSelection(Root.Instance.Renderer.Options.Fullscreen ? "FullscreenOn" : "FullscreenOff");
                ((ChangerButton)optionsMenu.GetChild("ShadowOption")).SetSelection(Root.Instance.Renderer.Options.ShadowDetail == DetailLevel.High ? "ShadowHigh" : (Root.Instance.Renderer.Options.ShadowDetail == DetailLevel.Medium ? "ShadowMedium" : "ShadowLow"));
                resButton = (ChangerButton)optionsMenu.GetChild("ResolutionOption");
                // The template choice is read before ClearChoices empties the button, so its style
                // can still be copied into each new label.
                choiceRef = resButton.Children[0];
            }
            catch (Exception)
            {
                throw new InvalidOperationException("Invalid UI definition");
            }
            resButton.ClearChoices();
            foreach (DisplayMode mode in Root.Instance.Renderer.DisplayModes)
            {
                // Restrict widescreen resolutions
                if ((float)mode.Width / mode.Height > 1.7677778f) continue;

                // Restrict list to resolutions at least as big as 800x600
                if (mode.Width < 800 || mode.Height < 600) continue;

                string captionText = mode.Width + "x" + mode.Height;
                Label res = new Label();
                res.Name = captionText;
                res.AlignX = choiceRef.AlignX;
                res.AlignY = choiceRef.AlignY;
                res.TextAlignX = choiceRef.TextAlignX;
                res.TextAlignY = choiceRef.TextAlignY;
                res.Caption = captionText;
                res.Effect = choiceRef.Effect;
                res.Font = choiceRef.Font;
                res.Position = choiceRef.Position;
                res.Size = choiceRef.Size;
                res.TextColor = choiceRef.TextColor;
                res.TextPosition = choiceRef.TextPosition;
                res.TextureName = choiceRef.TextureName;
                res.Visible = false;
                resButton.AddChoice(res);
                if(mode == Root.Instance.Renderer.Options.DisplayMode)
                {
                    resButton.SetSelection(captionText);
                }
                Root.Instance.UIManager.AddUIElement(res);
                Root.Instance.Renderer.AddRenderable(res);
            }
        }

        public void FinishMiniGame()
        {
            // Called when a minigame ends; MainScreen resets subsystems, reloads its level, checks
            // the winner and switches to its result screen.
            MainScreen.FinishMiniGame();
        }
    }
}
