using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GarroZa
{
    /// <summary>
    /// The engine's application: creates the subsystems, runs the application state machine
    /// and ticks the subsystems every frame. Games subclass it.
    /// </summary>
    public class Application : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// File holding the application's UI (splash screen and menus)
        /// </summary>
        protected const string APPLICATION_UI_FILE = "Content/UI/application.xml";

        #region Members
        protected GraphicsDeviceManager m_graphics;
        protected StateMachine<Application> m_FSM;
        protected UICollection m_uiCollection;
        protected UISet m_splashScreen;
        protected Handle m_pauseHandle = Handle.GetHandle("Pause");
        #endregion

        #region Methods
        /// <summary>
        /// Creates the graphics device manager and the subsystems.
        /// </summary>
        public Application()
        {
            // Created in the constructor so the Renderer can be given it before Initialize.
            m_graphics = new GraphicsDeviceManager(this);

            Root root = Root.Instance;
            root.Application = this;
            root.Renderer = new Renderer(m_graphics);
            root.ResourceManager = new ResourceManager(Content);
            root.InputManager = new InputManager();
            // Takes the InputManager, so it must be created after it.
            root.UIManager = new UIManager(root.InputManager);
            root.EntityManager = new EntityManager();
            // No world quad tree: setting Collision.Terrain will not build one.
            root.Collision = new Collision(false);
            root.Executor = new Executor();
            root.SoundManager = new SoundManager();
        }

        /// <summary>
        /// Loads the renderer's resources and the application UI, binds the pause action
        /// and starts the state machine on the splash screen.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            Root.Instance.Renderer.PreCacheResources();

            // The UI is loaded after the game has set the UIManager's function map
            m_uiCollection = Root.Instance.ResourceManager.GetUICollection(APPLICATION_UI_FILE);
            m_splashScreen = m_uiCollection.UISetMap[Handle.GetHandle("SplashScreen")];

            // Must be set before any entity is created; subclasses supply their own through
            // GetEntityFactory.
            Root.Instance.EntityManager.EntityFactory = GetEntityFactory();

            Root.Instance.InputManager.BindAction(PauseHandle, Keys.P);

            // Do this last: the splash screen state uses the UI
            m_FSM = new StateMachine<Application>(this, new SplashScreenState(), null, null);
        }

        /// <summary>
        /// Ticks the subsystems: input, UI, level spawns and entities, the application state, sound.
        /// Game logic counts time in simulation steps (Defaults.SimStep seconds each).
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Converts real seconds into simulation steps. For example, with a SimStep of 1/60, a
            // 1/30 s frame gives 2.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds / Defaults.Instance.SimStep;

            Root.Instance.InputManager.Update(elapsedTime);
            Root.Instance.UIManager.Update(elapsedTime);
            Root.Instance.Executor.Update(elapsedTime);
            // Runs after input is updated, so states see this frame's actions.
            m_FSM.Update(elapsedTime);
            Root.Instance.SoundManager.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// Renders the frame; the renderer gets real seconds.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            Root.Instance.Renderer.Render((float)gameTime.ElapsedGameTime.TotalSeconds);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Loads a level and makes it the current one.
        /// </summary>
        /// <param name="levelFile">The level file</param>
        public void LoadLevelAssets(string levelFile)
        {
            LevelDesc level = Root.Instance.ResourceManager.GetLevel(levelFile);
            Root.Instance.Renderer.CurrentLevel = level;

            // The collision terrain is only replaced when the level has one.
            if (level.Terrain != null)
            {
                Root.Instance.Collision.Terrain = level.Terrain;
            }
        }

        /// <summary>
        /// Clears entities, collision, renderables, lights, UI, the executor and the cached levels and UI,
        /// then registers the application UI again.
        /// </summary>
        public void ResetSubsystems()
        {
            Root.Instance.EntityManager.Entities.Clear();
            Root.Instance.EntityManager.NewEntities.Clear();
            Root.Instance.Collision.ClearAll();
            // The setter skips the AABB cache on null, and Collision.Update then skips the
            // triangle pass.
            Root.Instance.Collision.LevelCollision = null;
            Root.Instance.Renderer.ClearAll();
            Root.Instance.Renderer.CurrentLevel = null;
            Root.Instance.UIManager.ClearAll();
            Root.Instance.Executor.Clear();
            Root.Instance.ResourceManager.FreeResources();

            // The managers were just cleared, so the application UI held by this collection is
            // registered again.
            foreach (UISet set in m_uiCollection.UISets)
            {
                foreach (UIElement element in set.UIElements)
                {
                    RegisterUIElement(element);
                }
            }
        }

        /// <summary>
        /// Registers a UI element and its children with the UI manager and the renderer.
        /// </summary>
        protected void RegisterUIElement(UIElement element)
        {
            Root.Instance.UIManager.AddUIElement(element);
            Root.Instance.Renderer.AddRenderable(element);

            foreach (UIElement child in element.Children)
            {
                RegisterUIElement(child);
            }
        }

        /// <summary>
        /// The state the splash screen leads to.
        /// </summary>
        public virtual State<Application> GetTitleScreenState()
        {
            return new TitleScreenState();
        }

        /// <summary>
        /// The gameplay state.
        /// </summary>
        public virtual State<Application> GetGameplayState()
        {
            return new GameplayState();
        }

        /// <summary>
        /// The paused state.
        /// </summary>
        public virtual State<Application> GetPausedState()
        {
            return new PausedState();
        }

        /// <summary>
        /// The factory that creates the game's entities.
        /// </summary>
        public virtual EntityFactory GetEntityFactory()
        {
            return new EntityFactory();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The application state machine.
        /// </summary>
        public StateMachine<Application> FSM
        {
            get { return m_FSM; }
        }

        /// <summary>
        /// The application's UI collection (splash screen and menus).
        /// </summary>
        public UICollection UICollection
        {
            get { return m_uiCollection; }
        }

        /// <summary>
        /// The splash screen's UI set.
        /// </summary>
        public UISet SplashScreen
        {
            get { return m_splashScreen; }
        }

        /// <summary>
        /// The action that toggles pause.
        /// </summary>
        public Handle PauseHandle
        {
            get { return m_pauseHandle; }
        }
        #endregion
    }
}
