using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BoundingBox = Common.BoundingBox;

namespace GarroZa
{
    /// <summary>
    /// Everything the renderer needs to draw one renderable object
    /// </summary>
    public class RenderEntry
    {
        #region Variables
        /// <summary>
        /// Models, textures and transforms run in parallel: index i of Textures and Transforms
        /// belongs to Models[i].
        /// </summary>
        protected Model[] m_models;
        protected Texture[] m_textures;
        /// <summary>
        /// Never null when built with the parameterless constructor, which passes an empty array;
        /// the three-argument constructor keeps whatever it is given, null included.
        /// </summary>
        protected string[] m_effects;
        /// <summary>
        /// RenderableEntity.Render replaces this array each frame with one matrix per model, or
        /// with a single matrix when Models is null or empty.
        /// </summary>
        protected Matrix[] m_transforms;
        /// <summary>
        /// RenderableEntity.Render only replaces these while a clip plays unpaused, so a paused
        /// entity keeps drawing its last pose.
        /// </summary>
        protected Matrix[] m_skinningTransforms;
        /// <summary>
        /// Scale, rotation and orientation start as identity, so an entry that never sets them
        /// draws unscaled and unrotated. RenderableEntity combines them as Scale * Rotation *
        /// Orientation * translation, so with XNA's row vectors the scale is applied first.
        /// </summary>
        protected Matrix m_scale = Matrix.Identity;
        protected Matrix m_rotation = Matrix.Identity;
        protected Matrix m_orientation = Matrix.Identity;
        /// <summary>
        /// For entries of a RenderableEntity, both boxes and both spheres are copied in from the
        /// entity on every Render call; values set here directly last only until the next one.
        /// </summary>
        protected BoundingBox m_boundingBox;
        protected BoundingBox m_transformedBoundingBox;
        protected CollisionSphere m_boundingSphere;
        protected CollisionSphere m_transformedBoundingSphere;
        protected float m_alpha = 1.0f;
        protected float m_glossiness = 1.0f;
        protected float m_rimLightFactor;
        protected Vector3 m_brightness;
        /// <summary>
        /// One maps the texture once over the model; two would tile it twice in each direction.
        /// </summary>
        protected Vector2 m_texCoordScale = Vector2.One;
        protected bool m_applyShadowMap;
        protected float m_toonOutlineWeight = 1.0f;
        protected float m_quadPosX;
        protected float m_quadPosY;
        protected float m_quadPosZ;
        protected float m_quadWidth;
        protected float m_quadHeight;
        protected Align m_alignX;
        protected Align m_alignY;
        protected Align m_textAlignX;
        protected Align m_textAlignY;
        /// <summary>
        /// One means the whole sheet is a single sprite; on a sheet of four sprites across and two
        /// down it would be (0.25, 0.5).
        /// </summary>
        protected Vector2 m_spriteSizeScale = Vector2.One;
        protected Vector2 m_spriteOffset;
        protected Vector3 m_transformedPosition;
        protected Vector3 m_lineStart;
        protected Vector3 m_lineEnd;
        protected Handle m_font;
        protected string m_uiElementCaption;
        protected Vector2 m_textPosition;
        /// <summary>
        /// Defaults to (1, 1, 1, 1), opaque white.
        /// </summary>
        protected Vector4 m_textColor = Vector4.One;
        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        public RenderEntry()
            : this(null, null, new string[0])
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="models">The models to render</param>
        /// <param name="textures">The textures of the models</param>
        /// <param name="effects">The effect tags of the entry</param>
        public RenderEntry(Model[] models, Texture[] textures, string[] effects)
        {
            // The arrays are kept by reference, not copied, so a caller that changes them later
            // changes what this entry draws. RenderableEntity shares its Models array this way.
            m_models = models;
            m_textures = textures;
            m_effects = effects;
        }

        #region Properties
        /// <summary>
        /// The models to render (null for sprites and UI elements)
        /// </summary>
        public Model[] Models
        {
            // Getters return the stored arrays themselves, so edits through them change this
            // entry.
            get { return m_models; }
            set { m_models = value; }
        }

        /// <summary>
        /// The textures, one for each model
        /// </summary>
        public Texture[] Textures
        {
            get { return m_textures; }
            set { m_textures = value; }
        }

        /// <summary>
        /// The effect tags that sort this entry into the render passes
        /// </summary>
        public string[] Effects
        {
            get { return m_effects; }
            set { m_effects = value; }
        }

        /// <summary>
        /// The world transforms, one for each model
        /// </summary>
        public Matrix[] Transforms
        {
            get { return m_transforms; }
            set { m_transforms = value; }
        }

        /// <summary>
        /// The bone transforms of a skinned model
        /// </summary>
        public Matrix[] SkinningTransforms
        {
            get { return m_skinningTransforms; }
            set { m_skinningTransforms = value; }
        }

        /// <summary>
        /// The scale matrix
        /// </summary>
        public Matrix Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        /// <summary>
        /// The rotation matrix
        /// </summary>
        public Matrix Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        /// <summary>
        /// The orientation matrix
        /// </summary>
        public Matrix Orientation
        {
            get { return m_orientation; }
            set { m_orientation = value; }
        }

        /// <summary>
        /// The bounding box in model space
        /// </summary>
        public BoundingBox BoundingBox
        {
            get { return m_boundingBox; }
            set { m_boundingBox = value; }
        }

        /// <summary>
        /// The bounding box in world space
        /// </summary>
        public BoundingBox TransformedBoundingBox
        {
            get { return m_transformedBoundingBox; }
            set { m_transformedBoundingBox = value; }
        }

        /// <summary>
        /// The bounding sphere in model space
        /// </summary>
        public CollisionSphere BoundingSphere
        {
            get { return m_boundingSphere; }
            set { m_boundingSphere = value; }
        }

        /// <summary>
        /// The bounding sphere in world space
        /// </summary>
        public CollisionSphere TransformedBoundingSphere
        {
            get { return m_transformedBoundingSphere; }
            set { m_transformedBoundingSphere = value; }
        }

        /// <summary>
        /// The opacity, 1 being opaque
        /// </summary>
        public float Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        /// <summary>
        /// The strength of the specular lighting
        /// </summary>
        public float Glossiness
        {
            get { return m_glossiness; }
            set { m_glossiness = value; }
        }

        /// <summary>
        /// The strength of the rim lighting
        /// </summary>
        public float RimLightFactor
        {
            get { return m_rimLightFactor; }
            set { m_rimLightFactor = value; }
        }

        /// <summary>
        /// The colour added to the entry
        /// </summary>
        public Vector3 Brightness
        {
            get { return m_brightness; }
            set { m_brightness = value; }
        }

        /// <summary>
        /// The scale of the texture coordinates (tiling)
        /// </summary>
        public Vector2 TexCoordScale
        {
            get { return m_texCoordScale; }
            set { m_texCoordScale = value; }
        }

        /// <summary>
        /// If the shadow map is applied to this entry
        /// </summary>
        public bool ApplyShadowMap
        {
            get { return m_applyShadowMap; }
            set { m_applyShadowMap = value; }
        }

        /// <summary>
        /// The width of the toon outline in pixels
        /// </summary>
        public float ToonOutlineWeight
        {
            get { return m_toonOutlineWeight; }
            set { m_toonOutlineWeight = value; }
        }

        /// <summary>
        /// The X position of the quad of a sprite, particle or UI element
        /// </summary>
        public float QuadPosX
        {
            get { return m_quadPosX; }
            set { m_quadPosX = value; }
        }

        /// <summary>
        /// The Y position of the quad of a sprite, particle or UI element
        /// </summary>
        public float QuadPosY
        {
            get { return m_quadPosY; }
            set { m_quadPosY = value; }
        }

        /// <summary>
        /// The Z position of the quad of a sprite, particle or UI element
        /// </summary>
        public float QuadPosZ
        {
            get { return m_quadPosZ; }
            set { m_quadPosZ = value; }
        }

        /// <summary>
        /// The width of the quad
        /// </summary>
        public float QuadWidth
        {
            get { return m_quadWidth; }
            set { m_quadWidth = value; }
        }

        /// <summary>
        /// The height of the quad
        /// </summary>
        public float QuadHeight
        {
            get { return m_quadHeight; }
            set { m_quadHeight = value; }
        }

        /// <summary>
        /// The horizontal alignment of the quad
        /// </summary>
        public Align AlignX
        {
            get { return m_alignX; }
            set { m_alignX = value; }
        }

        /// <summary>
        /// The vertical alignment of the quad
        /// </summary>
        public Align AlignY
        {
            get { return m_alignY; }
            set { m_alignY = value; }
        }

        /// <summary>
        /// The horizontal alignment of the text
        /// </summary>
        public Align TextAlignX
        {
            get { return m_textAlignX; }
            set { m_textAlignX = value; }
        }

        /// <summary>
        /// The vertical alignment of the text
        /// </summary>
        public Align TextAlignY
        {
            get { return m_textAlignY; }
            set { m_textAlignY = value; }
        }

        /// <summary>
        /// The size of one sprite relative to its sheet
        /// </summary>
        public Vector2 SpriteSizeScale
        {
            get { return m_spriteSizeScale; }
            set { m_spriteSizeScale = value; }
        }

        /// <summary>
        /// The offset of the current sprite in its sheet
        /// </summary>
        public Vector2 SpriteOffset
        {
            get { return m_spriteOffset; }
            set { m_spriteOffset = value; }
        }

        /// <summary>
        /// The position used to sort particles by depth
        /// </summary>
        public Vector3 TransformedPosition
        {
            get { return m_transformedPosition; }
            set { m_transformedPosition = value; }
        }

        /// <summary>
        /// The start point of a line
        /// </summary>
        public Vector3 LineStart
        {
            get { return m_lineStart; }
            set { m_lineStart = value; }
        }

        /// <summary>
        /// The end point of a line
        /// </summary>
        public Vector3 LineEnd
        {
            get { return m_lineEnd; }
            set { m_lineEnd = value; }
        }

        /// <summary>
        /// The font of the text
        /// </summary>
        public Handle Font
        {
            get { return m_font; }
            set { m_font = value; }
        }

        /// <summary>
        /// The text of a UI element
        /// </summary>
        public string UIElementCaption
        {
            get { return m_uiElementCaption; }
            set { m_uiElementCaption = value; }
        }

        /// <summary>
        /// The position of the text relative to the quad
        /// </summary>
        public Vector2 TextPosition
        {
            get { return m_textPosition; }
            set { m_textPosition = value; }
        }

        /// <summary>
        /// The colour of the text
        /// </summary>
        public Vector4 TextColor
        {
            get { return m_textColor; }
            set { m_textColor = value; }
        }
        #endregion
    }
}
