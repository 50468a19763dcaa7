/*
 * Loads game settings once, from an XML file at a fixed relative path, into a single shared
 * object. The static constructor runs before the first use of the type, such as reading Instance.
 * It checks that the file exists and then deserializes it with XmlSerializer. The result is stored
 * in a private static field that Instance exposes. Each public property wraps a protected field,
 * so XmlSerializer can fill any element it finds. A missing file or malformed XML fails type
 * initialization, and the type then stays unusable for the rest of the process.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace GarroZa
{
    using GarroZa;

    /// <summary>
    /// With no name given, XmlRoot makes the expected root element the class name, Defaults.
    /// </summary>
    [XmlRoot]
    public class Defaults
    {
        /// <summary>
        /// File containing defaults for this game
        /// </summary>
        protected const String DEFAULTS_FILE = "Content/Config/defaults.xml";
        #region private members
        /// <summary>
        /// These fields hold only what the XML supplied. A numeric element absent from the file
        /// leaves its field at zero, and nothing here checks ranges.
        /// </summary>
        protected Single m_SimStep;
        protected Int32 m_DefaultHealth;
        protected Int32 m_DefaultDamage;
        protected Int32 m_LevelWidth;
        protected Int32 m_LevelHeight;
        protected Single m_PlayerBulletSpeed;
        protected Single m_AttackCooldown;
        protected Single m_Gravity;
        #endregion
        #region properties
        #region gameplay parameters
        /// <summary>
        /// XmlElement with no name maps each property to an element of the same name. XmlSerializer
        /// needs both the getter and the setter to read it.
        /// </summary>
        [XmlElement]
        public Single SimStep
        {
            get { return m_SimStep; }
            set { m_SimStep = value; }
        }
        [XmlElement]
        public Int32 DefaultHealth
        {
            get { return m_DefaultHealth; }
            set { m_DefaultHealth = value; }
        }
        [XmlElement]
        public Int32 DefaultDamage
        {
            get { return m_DefaultDamage; }
            set { m_DefaultDamage = value; }
        }
        [XmlElement]
        public Int32 LevelWidth
        {
            get { return m_LevelWidth; }
            set { m_LevelWidth = value; }
        }
        [XmlElement]
        public Int32 LevelHeight
        {
            get { return m_LevelHeight; }
            set { m_LevelHeight = value; }
        }
        [XmlElement]
        public Single PlayerBulletSpeed
        {
            get { return m_PlayerBulletSpeed; }
            set { m_PlayerBulletSpeed = value; }
        }
        [XmlElement]
        public Single AttackCooldown
        {
            get { return m_AttackCooldown; }
            set { m_AttackCooldown = value; }
        }
        [XmlElement]
        public Single Gravity
        {
            get { return m_Gravity; }
            set { m_Gravity = value; }
        }
        #endregion
        #region assets
        /// <summary>
        /// Asset names are kept as plain strings exactly as written in the file. An element that is
        /// left out leaves its value null.
        /// </summary>
        protected String m_SoundBank;
        [XmlElement]
        public String SoundBank
        {
            get { return m_SoundBank; }
            set { m_SoundBank = value; }
        }

        protected String m_WaveBank;
        [XmlElement]
        public String WaveBank
        {
            get { return m_WaveBank; }
            set { m_WaveBank = value; }
        }

        protected String m_AudioEngine;
        [XmlElement]
        public String AudioEngine
        {
            get { return m_AudioEngine; }
            set { m_AudioEngine = value; }
        }

        protected String m_ToonEffect;
        [XmlElement]
        public String ToonEffect
        {
            get { return m_ToonEffect; }
            set { m_ToonEffect = value; }
        }

        protected String m_ToonSkinnedEffect;
        [XmlElement]
        public String ToonSkinnedEffect
        {
            get { return m_ToonSkinnedEffect; }
            set { m_ToonSkinnedEffect = value; }
        }

        protected String m_StandardEffect;
        [XmlElement]
        public String StandardEffect
        {
            get { return m_StandardEffect; }
            set { m_StandardEffect = value; }
        }

        protected String m_StandardSkinnedEffect;
        [XmlElement]
        public String StandardSkinnedEffect
        {
            get { return m_StandardSkinnedEffect; }
            set { m_StandardSkinnedEffect = value; }
        }

        protected String m_ShadowCasterEffect;
        [XmlElement]
        public String ShadowCasterEffect
        {
            get { return m_ShadowCasterEffect; }
            set { m_ShadowCasterEffect = value; }
        }

        protected String m_ShadowCasterSkinnedEffect;
        [XmlElement]
        public String ShadowCasterSkinnedEffect
        {
            get { return m_ShadowCasterSkinnedEffect; }
            set { m_ShadowCasterSkinnedEffect = value; }
        }

        protected String m_ShadowReceiverEffect;
        [XmlElement]
        public String ShadowReceiverEffect
        {
            get { return m_ShadowReceiverEffect; }
            set { m_ShadowReceiverEffect = value; }
        }

        protected String m_ParticleEffect;
        [XmlElement]
        public String ParticleEffect
        {
            get { return m_ParticleEffect; }
            set { m_ParticleEffect = value; }
        }

        protected String m_ParticleAlignedEffect;
        [XmlElement]
        public String ParticleAlignedEffect
        {
            get { return m_ParticleAlignedEffect; }
            set { m_ParticleAlignedEffect = value; }
        }

        protected String m_UIElementEffect;
        [XmlElement]
        public String UIElementEffect
        {
            get { return m_UIElementEffect; }
            set { m_UIElementEffect = value; }
        }

        protected String m_LineEffect;
        [XmlElement]
        public String LineEffect
        {
            get { return m_LineEffect; }
            set { m_LineEffect = value; }
        }

        protected String m_TextEffect;
        [XmlElement]
        public String TextEffect
        {
            get { return m_TextEffect; }
            set { m_TextEffect = value; }
        }

        protected String m_SkyboxEffect;
        [XmlElement]
        public String SkyboxEffect
        {
            get { return m_SkyboxEffect; }
            set { m_SkyboxEffect = value; }
        }

        protected String m_SpriteEffect;
        [XmlElement]
        public String SpriteEffect
        {
            get { return m_SpriteEffect; }
            set { m_SpriteEffect = value; }
        }

        /// <summary>
        /// These integers are parsed from element text. Text that is not a valid integer makes
        /// Deserialize throw, which fails the whole load.
        /// </summary>
        protected Int32 m_QuadTreeSize;
        [XmlElement]
        public Int32 QuadTreeSize
        {
            get { return m_QuadTreeSize; }
            set { m_QuadTreeSize = value; }
        }

        protected Int32 m_QuadTreeDepth;
        [XmlElement]
        public Int32 QuadTreeDepth
        {
            get { return m_QuadTreeDepth; }
            set { m_QuadTreeDepth = value; }
        }

        protected Int32 m_TerrainPatchResolution;
        [XmlElement]
        public Int32 TerrainPatchResolution
        {
            get { return m_TerrainPatchResolution; }
            set { m_TerrainPatchResolution = value; }
        }
        #endregion

        // static instance
        private static Defaults m_instance;
        /// <summary>
        /// There is no setter, so the only value Instance returns is the one the static constructor
        /// assigned.
        /// </summary>
        [XmlIgnore]
        public static Defaults Instance
        {
            get { return m_instance; }
        }
        #endregion
        /// <summary>
        /// Loads Defaults file
        /// </summary>
        static Defaults()
        {
            // The path is relative, so it resolves against the process's current working
            // directory. An exception thrown here surfaces to callers wrapped in
            // TypeInitializationException.
            if (!File.Exists(DEFAULTS_FILE))
            {
                throw new ArgumentException("Defaults file does not exist.");
            }
            // The serializer builds its own Defaults object through the implicit parameterless
            // constructor, which is separate from the shared instance.
            XmlSerializer serializer = new XmlSerializer(typeof(Defaults));
            // The using block disposes the reader even when Deserialize throws.
            using (TextReader reader = new StreamReader(DEFAULTS_FILE))
            {
                // The shared field is assigned only after deserialization has fully succeeded.
                m_instance = (Defaults)serializer.Deserialize(reader);
            }
        }
    }
}
