using System;
using System.Collections.Generic;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace BRARATIA
{
    /// <summary>
    /// This is the main screen state.
    /// </summary>
    public class MainScreen
    {
        /// <summary>
        /// Max players for minigames and main screen.
        /// </summary>
        public const int MAX_PLAYERS = 4;
        /// <summary>
        /// The number of minigames that will be played in a full match.
        /// </summary>
        public const int NUM_MINIGAMES = 3;
        /// <summary>
        /// The score needed to win a full match.
        /// </summary>
        public const int WINNING_SCORE = 2;
        /// <summary>
        /// The sound played when scores tick up.
        /// </summary>
        public const string TICK_SOUND = "button";

        /// <summary>
        /// Mainscreen music.
        /// </summary>
        public const string MAIN_SCREEN_MUSIC = "mainscreen";

        /// <summary>
        /// Mainscreen level file.
        /// </summary>
        public const string MAIN_SCREEN_LEVEL = "Content/Levels/main_screen.xml";

        /// <summary>
        /// Handles to the many minigames that will be played on the main screen.
        /// </summary>
        protected Handle m_DiceGameHandle = Handle.GetHandle("DiceGame");
        protected Handle m_InterceptGameHandle = Handle.GetHandle("InterceptGame");
        protected Handle m_BeamGameHandle = Handle.GetHandle("BeamGame");
        protected Handle m_TrafficGameHandle = Handle.GetHandle("TrafficGame");

        /// <summary>
        /// The main screen UI page.
        /// </summary>
        protected UISet m_TitleScreenUI;

        /// <summary>
        /// All the player join screens in the main screen.
        /// </summary>
        protected UISet[] m_PlayerScreenUI = new UISet[MAX_PLAYERS];

        /// <summary>
        /// The game selection ticker.
        /// </summary>
        protected UISet m_GameSelectUI;

        /// <summary>
        /// The result screen and player label UI.
        /// </summary>
        protected UISet m_ResultScreenUI;
        protected UISet m_PlayerLabels;

        /// <summary>
        /// Contains the current match state for all the players.
        /// </summary>
        protected PlayerInfo[] m_playerInfo = new PlayerInfo[MAX_PLAYERS];
        protected List<Handle> m_PlayedGames = new List<Handle>();

        /// <summary>
        /// The physical characters on the main screen and the join ticker UI.
        /// </summary>
        protected DiceAlien[] m_Aliens = new DiceAlien[MAX_PLAYERS];
        protected UISet m_JoinTickerUI;

        /// <summary>
        /// The winner panel UI.
        /// </summary>
        protected UISet m_WinnerUI;

        /// <summary>
        /// Current minigame.
        /// </summary>
        protected MiniGame m_CurrentGame;

        /// <summary>
        /// The number of points needed to win.
        /// </summary>
        protected int m_WinningScore = WINNING_SCORE;

        /// <summary>
        /// FSM for the main screen.
        /// </summary>
        protected StateMachine<MainScreen> m_FSM;

        /// <summary>
        /// Handles to UI elements we care about for different game states of the main screen.
        /// </summary>
        protected Handle m_TitleScreenUIHandle = Handle.GetHandle("TitleScreen");
        protected Handle m_P1JoinUIHandle = Handle.GetHandle("P1Join");
        protected Handle m_P2JoinUIHandle = Handle.GetHandle("P2Join");
        protected Handle m_P3JoinUIHandle = Handle.GetHandle("P3Join");
        protected Handle m_P4JoinUIHandle = Handle.GetHandle("P4Join");
        protected Handle m_PlayerLabelUIHandle = Handle.GetHandle("PlayerLabelsXbox");
        protected Handle m_GameSelectUIHandle = Handle.GetHandle("GameTicker");
        protected Handle m_ResultScreenUIHandle = Handle.GetHandle("ResultsPanel");
        protected Handle m_JoinTickerUIHandle = Handle.GetHandle("JoinTicker");
        protected Handle m_WinnerUIHandle = Handle.GetHandle("WinnerPanel");

        /// <summary>
        /// Handles to the action inputs the main screen will listen for from gamepads.
        /// </summary>
        protected static Handle m_Action1Handle = Handle.GetHandle("Action1");
        protected static Handle m_Action2Handle = Handle.GetHandle("Action2");
        protected static Handle m_Action3Handle = Handle.GetHandle("Action3");
        protected static Handle m_Action4Handle = Handle.GetHandle("Action4");

        /// <summary>
        /// Accessors
        /// </summary>
        public Handle DiceGameHandle { get { return m_DiceGameHandle; } }
        public Handle InterceptGameHandle { get { return m_InterceptGameHandle; } }
        public Handle BeamGameHandle { get { return m_BeamGameHandle; } }
        public Handle TrafficGameHandle { get { return m_TrafficGameHandle; } }

        public static Handle Action1Handle { get { return m_Action1Handle; } }
        public static Handle Action2Handle { get { return m_Action2Handle; } }
        public static Handle Action3Handle { get { return m_Action3Handle; } }
        public static Handle Action4Handle { get { return m_Action4Handle; } }

        public UISet TitleScreenUI { get { return m_TitleScreenUI; } }
        public UISet[] PlayerScreenUI { get { return m_PlayerScreenUI; } }
        public UISet GameSelectUI { get { return m_GameSelectUI; } }
        public UISet ResultScreenUI { get { return m_ResultScreenUI; } }
        public UISet PlayerLabelsUI { get { return m_PlayerLabels; } }
        public UISet JoinTickerUI { get { return m_JoinTickerUI; } }
        public UISet WinnerUI { get { return m_WinnerUI; } }
        public PlayerInfo[] PlayerInfo { get { return m_playerInfo; } }
        public List<Handle> PlayedGames { get { return m_PlayedGames; } }
        public MiniGame CurrentGame { get { return m_CurrentGame; } }
        public StateMachine<MainScreen> FSM { get { return m_FSM; } }
        public DiceAlien[] Aliens { get { return m_Aliens; } }
        public int WinningScore
        {
            get { return m_WinningScore; }
            set { m_WinningScore = value; }
        }

        /// <summary>
        /// Keep a reference to the music cue.
        /// </summary>
        protected Cue m_music;

        public MainScreen()
        {
            // The FSM is created in TitleScreenState before Initialize has loaded any UI. This is
            // why the title state null-checks TitleScreenUI. ResetGame then starts every player
            // inactive with score 0.
            m_FSM = new StateMachine<MainScreen>(this, new TitleScreenState(), null, null);
            // Initialize playerInfo
            ResetGame();
        }

        /// <summary>
        /// Sets up the aliens, UI and level objects.
        /// </summary>
        public void Initialize()
        {
            // Load the level
            Root.Instance.Application.LoadLevelAssets(MAIN_SCREEN_LEVEL);
            // LoadLevelAssets gives no return value here. The loaded level is read back from the
            // renderer, and null means the load failed.
            LevelDesc ld = Root.Instance.Renderer.CurrentLevel;
            if (ld == null)
            {
                throw new InvalidOperationException("Failed to load main screen level file");
            }

            // Get references to the UI sets.
            m_TitleScreenUI = ld.UICollection.UISetMap[m_TitleScreenUIHandle];
            m_GameSelectUI = ld.UICollection.UISetMap[m_GameSelectUIHandle];
            m_ResultScreenUI = ld.UICollection.UISetMap[m_ResultScreenUIHandle];
            m_PlayerLabels = ld.UICollection.UISetMap[m_PlayerLabelUIHandle];
            m_JoinTickerUI = ld.UICollection.UISetMap[m_JoinTickerUIHandle];
            m_WinnerUI = ld.UICollection.UISetMap[m_WinnerUIHandle];

            // The title caption is overwritten in code each time the level is loaded.
            m_TitleScreenUI.GetElement("Title3").Caption = "Press A to begin";

            // Set up player join handles
            int offset = 0;
            Handle[] playerHandles = { m_P1JoinUIHandle, m_P2JoinUIHandle, m_P3JoinUIHandle, m_P4JoinUIHandle };
            // Aliens.Length is always MAX_PLAYERS, so totalOffset = 3 * 1.5 / 2 = 2.25. This
            // matches a 4-player dice layout.
            float totalOffset = (Aliens.Length - 1) * DiceMiniGame.PLAYER_SPACING / 2f;
            // Set up player UI
            for (int i = 0; i < MAX_PLAYERS; ++i)
            {
                m_PlayerScreenUI[i] = ld.UICollection.UISetMap[playerHandles[i]];

                // Set up the alien characters on the main screen.
                DiceAlien da = (DiceAlien)Root.Instance.EntityManager.CreateEntity("dicealien" + (i + 1));
                if (da != null)
                {
                    // Place alien on main screen.
                    da.Position = new Vector3(offset * DiceMiniGame.PLAYER_SPACING - totalOffset, 0f, DiceMiniGame.PLAYER_DEPTH);
                    da.Direction = Vector3.Backward;

                    // Initialize alien.
                    da.PlayerNumber = i;
                    if (da.Human != null)
                    {
                        da.Human.Position = da.Position + new Vector3(0.5f, -1.1f, DiceMiniGame.HUMAN_OFFSET);
                        da.Human.Direction = Vector3.Right;
                    }
                    da.FSM.ChangeState(new DiceAlienIdleState());
                    // Aliens stay hidden until their player joins or the result screen shows them.
                    da.Visible = false;
                }
                Aliens[i] = da;

                ++offset;
            }

            // Set up camera
            Root.Instance.Renderer.CurrentCamera.Position = new Vector3(0f, 3f, 17f);
            Root.Instance.Renderer.CurrentCamera.LookAt(Vector3.Zero);

            // The cue is kept so StartMiniGame can stop it. Each Initialize, including the one in
            // FinishMiniGame, starts the loop again.
            m_music = Root.Instance.SoundManager.PlayLoop(MAIN_SCREEN_MUSIC);
        }

        /// <summary>
        /// Resets the main screen state machine's persistent data structures.
        /// </summary>
        public void ResetGame()
        {
            // Initialize playerInfo
            for (int i = 0; i < m_playerInfo.Length; ++i)
            {
                // Clears joins, scores and AI flags for all four slots, and empties the
                // played-game list. Runs at construction and again after a match is won.
                m_playerInfo[i].Active = false;
                m_playerInfo[i].Score = 0;
                m_playerInfo[i].AI = false;
            }
            PlayedGames.Clear();
        }

        /// <summary>
        /// Called at the end of each minigame.
        /// </summary>
        public void FinishMiniGame()
        {
            // Recycle Minigame resources.
            Root.Instance.Application.ResetSubsystems();

            // Reset the mainscreen to default level.
            Initialize();

            if (m_CurrentGame == null)
            {
                throw new InvalidOperationException("No game is set, cannot finish mini game");
            }

            int winner = m_CurrentGame.Winner;
            // The winner must be an active slot below MAX_PLAYERS. A negative index throws
            // IndexOutOfRangeException here instead.
            if (winner >= MAX_PLAYERS || !m_playerInfo[winner].Active)
            {
                throw new InvalidOperationException("Winner index is out of bounds or doesnt exist");
            }

            // Switch to result screen state.
            m_FSM.ChangeState(new ResultScreenState());
        }

        /// <summary>
        /// Begins a minigame to run and resets the state machines.
        /// </summary>
        public void StartMiniGame(Handle gameHandle)
        {
            // Stop the music
            if (m_music != null)
            {
                Root.Instance.SoundManager.StopLoop(m_music);
            }

            // Reset all the game systems to default.
            Root.Instance.Application.ResetSubsystems();

            // Initialize new game
            if (gameHandle == DiceGameHandle)
            {
                m_CurrentGame = new DiceMiniGame();
            }
            else if (gameHandle == BeamGameHandle)
            {
                m_CurrentGame = new BeamMiniGame();
            }
            else if (gameHandle == InterceptGameHandle)
            {
                m_CurrentGame = new InterceptMiniGame();
            }
            else if (gameHandle == TrafficGameHandle)
            {
                m_CurrentGame = new TrafficMiniGame();
            }
            else
            {
                throw new InvalidOperationException("Invalid minigame handle");
            }
            m_CurrentGame.Initialize();
            // Activate players
            Handle[] actionHandles = { Action1Handle, Action2Handle, Action3Handle, Action4Handle };
            // Slot i always uses Action{i+1} and keeps its slot number, so gaps are allowed: slots
            // 0 and 2 can play without 1.
            for (int i = 0; i < PlayerInfo.Length; ++i)
            {
                if (m_playerInfo[i].Active)
                {
                    m_CurrentGame.AddPlayer(i, actionHandles[i], m_playerInfo[i].AI);
                }
            }

            // Switch to running minigame.
            RunMiniGameState runState = new RunMiniGameState();
            runState.MiniGame = m_CurrentGame;
            FSM.ChangeState(runState);
        }

        /// <summary>
        /// Calls the main screen state machine's update function.
        /// </summary>
        public void Update(float elapsedTime)
        {
            m_FSM.Update(elapsedTime);
        }

        /// <summary>
        /// Adds a played game to the ticker.
        /// </summary>
        public void AddPlayedGame(Handle gameHandle)
        {
            m_PlayedGames.Add(gameHandle);
            // With NUM_MINIGAMES at 3, the list empties when the third game is added. Adding Dice,
            // Beam and Traffic leaves it empty again.
            if (m_PlayedGames.Count == NUM_MINIGAMES)
                m_PlayedGames.Clear();
        }
    }

    /// <summary>
    /// Title screen state.
    /// </summary>
    public class TitleScreenState : State<MainScreen>
    {
        public override void Enter(MainScreen owner)
        {
            if (owner.TitleScreenUI != null)
            {
                owner.TitleScreenUI.Visible = true;
            }
        }

        public override void Update(MainScreen owner, float elapsedTime)
        {
            // HACK: Force title screen if it got turned off.
            if (owner.TitleScreenUI != null && !owner.TitleScreenUI.Visible)
            {
                owner.TitleScreenUI.Visible = true;
            }

            // Update camera.
            Root.Instance.Renderer.CurrentCamera.Position = owner.Aliens[0].Position + new Vector3(0f, 1f, 2.7f);
            Root.Instance.Renderer.CurrentCamera.LookAt(Root.Instance.Renderer.CurrentCamera.Position + new Vector3(0f, 0f, -1f));
            
            // Set p1 alien visible.
            owner.Aliens[0].Visible = true;

            // Now check for input.
            InputManager im = Root.Instance.InputManager;
            if (im != null)
            {
                bool[] pressedStart = new bool[MainScreen.MAX_PLAYERS];
                pressedStart[0] = im.GetActionState(MainScreen.Action1Handle) == InputManager.ActionState.Tap;
                pressedStart[1] = im.GetActionState(MainScreen.Action2Handle) == InputManager.ActionState.Tap;
                pressedStart[2] = im.GetActionState(MainScreen.Action3Handle) == InputManager.ActionState.Tap;
                pressedStart[3] = im.GetActionState(MainScreen.Action4Handle) == InputManager.ActionState.Tap;

                // A tap on any of the four pads only leaves the title screen. Joining is handled
                // by PlayerScreenState.
                if (pressedStart[0] || pressedStart[1] || pressedStart[2] || pressedStart[3])
                {
                    owner.FSM.ChangeState(new PlayerScreenState());
                }
            }
        }

        public override void Exit(MainScreen owner)
        {
            if (owner.TitleScreenUI != null)
            {
                owner.TitleScreenUI.Visible = false;
            }

            // Reset the camera.
            Root.Instance.Renderer.CurrentCamera.Position = new Vector3(0f, 3f, 17f);
            Root.Instance.Renderer.CurrentCamera.LookAt(Vector3.Zero);

            // Hide p1 alien.
            owner.Aliens[0].Visible = false;
        }
    }
}
