using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace GarroZa
{
    /// <summary>
    /// A texture cut into a grid of equally sized sprites, and the animations played on it
    /// </summary>
    [XmlRootAttribute]
    public class SpriteSheet
    {
        #region Variables
        /// <summary>
        /// Sprites are counted row by row: a 256-pixel-wide sheet of 64-pixel sprites holds four
        /// per row, so index 5 is the second sprite of the second row.
        /// </summary>
        protected string m_textureName;
        protected int m_spriteWidth;
        protected int m_spriteHeight;
        protected int m_sheetWidth;
        protected int m_sheetHeight;
        protected Align m_alignX;
        protected Align m_alignY;
        /// <summary>
        /// When a file has no SpriteAnimation elements the serializer leaves this alone and the
        /// list stays empty.
        /// </summary>
        protected List<SpriteAnimation> m_spriteAnimations = new List<SpriteAnimation>();
        #endregion

        /// <summary>
        /// Name of the texture holding the sprites
        /// </summary>
        [XmlAttributeAttribute]
        public string TextureName
        {
            // Each property marked XmlAttribute is read from an attribute of the same name, so
            // renaming a property changes the file format.
            get { return m_textureName; }
            set { m_textureName = value; }
        }

        /// <summary>
        /// Width of one sprite in pixels
        /// </summary>
        [XmlAttributeAttribute]
        public int SpriteWidth
        {
            get { return m_spriteWidth; }
            set { m_spriteWidth = value; }
        }

        /// <summary>
        /// Height of one sprite in pixels
        /// </summary>
        [XmlAttributeAttribute]
        public int SpriteHeight
        {
            get { return m_spriteHeight; }
            set { m_spriteHeight = value; }
        }

        /// <summary>
        /// Width of the whole sheet in pixels
        /// </summary>
        [XmlAttributeAttribute]
        public int SheetWidth
        {
            get { return m_sheetWidth; }
            set { m_sheetWidth = value; }
        }

        /// <summary>
        /// Height of the whole sheet in pixels
        /// </summary>
        [XmlAttributeAttribute]
        public int SheetHeight
        {
            get { return m_sheetHeight; }
            set { m_sheetHeight = value; }
        }

        /// <summary>
        /// Horizontal alignment of the sprite
        /// </summary>
        [XmlAttributeAttribute]
        public Align AlignX
        {
            get { return m_alignX; }
            set { m_alignX = value; }
        }

        /// <summary>
        /// Vertical alignment of the sprite
        /// </summary>
        [XmlAttributeAttribute]
        public Align AlignY
        {
            get { return m_alignY; }
            set { m_alignY = value; }
        }

        /// <summary>
        /// The animations of the sheet
        /// </summary>
        [XmlElementAttribute("SpriteAnimation")]
        public List<SpriteAnimation> SpriteAnimations
        {
            // Each animation is a direct child element named SpriteAnimation, with no wrapping
            // list element.
            get { return m_spriteAnimations; }
            set { m_spriteAnimations = value; }
        }

        /// <summary>
        /// Read a sprite sheet from file.
        /// </summary>
        public static SpriteSheet ReadSpriteSheet(string file)
        {
            XmlSerializer serializer;
            TextReader reader;

            serializer = new XmlSerializer(typeof(SpriteSheet));
            SpriteSheet result;
            // The using block closes the file even when Deserialize throws.
            using (reader = new StreamReader(file))
            {
                result = (SpriteSheet)serializer.Deserialize(reader);
            }

            return result;
        }
    }

    /// <summary>
    /// A run of consecutive sprites of a sheet, played one after the other
    /// </summary>
    public class SpriteAnimation
    {
        #region Variables
        protected string m_name;
        protected int m_firstFrame;
        protected int m_lastFrame;
        /// <summary>
        /// An omitted FrameLength attribute leaves 1, so the player's division by it stays valid.
        /// </summary>
        protected float m_frameLength = 1.0f;
        /// <summary>
        /// An omitted Loop attribute leaves false: the animation stops on its last sprite.
        /// </summary>
        protected bool m_loop;
        #endregion

        /// <summary>
        /// Name of the animation
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Index of the first sprite, counted row by row
        /// </summary>
        [XmlAttributeAttribute]
        public int FirstFrame
        {
            get { return m_firstFrame; }
            set { m_firstFrame = value; }
        }

        /// <summary>
        /// Index of the last sprite, counted row by row
        /// </summary>
        [XmlAttributeAttribute]
        public int LastFrame
        {
            get { return m_lastFrame; }
            set { m_lastFrame = value; }
        }

        /// <summary>
        /// How long each sprite shows, in game time units (tenths of a second)
        /// </summary>
        [XmlAttributeAttribute]
        public float FrameLength
        {
            get { return m_frameLength; }
            set { m_frameLength = value; }
        }

        /// <summary>
        /// If the animation starts again after its last sprite, else it stays on it
        /// </summary>
        [XmlAttributeAttribute]
        public bool Loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }
    }
}
