using System;

namespace GarroZa
{
    /// <summary>
    /// The engine's root: holds the application and every subsystem.
    /// The application creates the subsystems and sets them here.
    /// </summary>
    public class Root
    {
        #region Members
        /// <summary>
        /// These stay null until the application assigns them. The setters do no checks, so
        /// whatever was set last is what every later caller gets.
        /// </summary>
        protected Application m_application;
        protected Renderer m_renderer;
        protected InputManager m_inputManager;
        protected UIManager m_uiManager;
        protected ResourceManager m_resourceManager;
        protected EntityManager m_entityManager;
        protected Collision m_collision;
        protected Executor m_executor;
        protected SoundManager m_soundManager;
        /// <summary>
        /// This is created with the root itself, so it is the only member ready before the
        /// application sets anything up. All callers draw from this one sequence.
        /// </summary>
        protected Random m_random = new Random();
        #endregion

        #region Properties
        /// <summary>
        /// The running application.
        /// </summary>
        public Application Application
        {
            get { return m_application; }
            set { m_application = value; }
        }

        /// <summary>
        /// The renderer.
        /// </summary>
        public Renderer Renderer
        {
            get { return m_renderer; }
            set { m_renderer = value; }
        }

        /// <summary>
        /// The input manager.
        /// </summary>
        public InputManager InputManager
        {
            get { return m_inputManager; }
            set { m_inputManager = value; }
        }

        /// <summary>
        /// The UI manager.
        /// </summary>
        public UIManager UIManager
        {
            get { return m_uiManager; }
            set { m_uiManager = value; }
        }

        /// <summary>
        /// The resource manager.
        /// </summary>
        public ResourceManager ResourceManager
        {
            get { return m_resourceManager; }
            set { m_resourceManager = value; }
        }

        /// <summary>
        /// The entity manager.
        /// </summary>
        public EntityManager EntityManager
        {
            get { return m_entityManager; }
            set { m_entityManager = value; }
        }

        /// <summary>
        /// The collision system.
        /// </summary>
        public Collision Collision
        {
            get { return m_collision; }
            set { m_collision = value; }
        }

        /// <summary>
        /// The executor (level entity spawns and the entity update).
        /// </summary>
        public Executor Executor
        {
            get { return m_executor; }
            set { m_executor = value; }
        }

        /// <summary>
        /// The sound manager.
        /// </summary>
        public SoundManager SoundManager
        {
            get { return m_soundManager; }
            set { m_soundManager = value; }
        }

        /// <summary>
        /// The renderer's current camera.
        /// </summary>
        public Camera Camera
        {
            // This is not cached. It is read from the renderer on every call, so it follows camera
            // switches. It throws NullReferenceException if read before Renderer is set.
            get { return m_renderer.CurrentCamera; }
        }

        /// <summary>
        /// Random number generator shared by the game.
        /// </summary>
        public Random Random
        {
            get { return m_random; }
        }
        #endregion

        // static instance
        protected static Root m_instance;
        /// <summary>
        /// The single instance, created on first use.
        /// </summary>
        public static Root Instance
        {
            get
            {
                if (m_instance == null)
                {
                    // This is created on the first read of Instance, and every later read returns
                    // this same object.
                    m_instance = new Root();
                }
                return m_instance;
            }
        }
    }
}
