/*
 * Entity drawn as one cell of a sprite sheet texture and played through a SpriteAnimationPlayer.
 * The constructor works out the cell size as a fraction of the sheet and the number of columns,
 * selects the "scale" animation, and builds one RenderEntry with the sheet texture and the given
 * effects. Update advances the animation before the base entity update, and Render fills that same
 * RenderEntry with the current transform, the frame's texture offset, the quad size and the alpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    public class SpriteEntity : Entity, IRenderable
    {
        protected RenderEntry m_renderEntry;
        public RenderEntry RenderEntry
        {
            get { return m_renderEntry; }
        }

        protected SpriteSheet m_spriteSheet = null;
        public SpriteSheet SpriteSheet
        {
            get { return m_spriteSheet; }
        }

        protected string[] m_effects;
        public string[] Effects
        {
            get { return m_effects; }
        }

        protected bool m_Visible = true;
        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }

        protected float m_spriteScale = 1.0f;
        public float SpriteScale
        {
            get { return m_spriteScale; }
            set { m_spriteScale = value; }
        }

        protected float m_alpha = 1.0f;
        public float Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        protected SpriteAnimation m_currentAnimation = null;
        public string CurrentAnimation
        {
            get
            {
                // Returns null when no animation is selected, including when the last requested
                // name was not found.
                string currentAnim = null;

                if (m_currentAnimation != null)
                {
                    currentAnim = m_currentAnimation.Name;
                }

                return currentAnim;
            }

            set
            {
                // Without a sprite sheet the assignment is ignored; with one, a name that matches
                // no animation clears the selection and the player gets null.
                if (m_spriteSheet != null)
                {
                    m_currentAnimation = null;

                    foreach (SpriteAnimation anim in m_spriteSheet.SpriteAnimations)
                    {
                        if (anim.Name == value)
                        {
                            m_currentAnimation = anim;
                            break;
                        }
                    }

                    m_animationPlayer.Animation = m_currentAnimation;
                }
            }
        }

        protected Vector2 m_spriteSize;
        public Vector2 SpriteSize
        {
            get { return m_spriteSize; }
        }

        protected int m_cellWidth;
        public int CellWidth
        {
            get { return m_cellWidth; }
        }

        protected int m_cellHeight;
        public int CellHeight
        {
            get { return m_cellHeight; }
        }

        protected SpriteAnimationPlayer m_animationPlayer;

        public SpriteEntity(SpriteSheet spriteSheet, string[] effects)
            : base()
        {
            if (spriteSheet == null || effects == null)
            {
                throw new InvalidOperationException("SpriteSheet or Effects cannot be null");
            }

            m_spriteSheet = spriteSheet;
            m_effects = effects;

            // Texture-space size of one cell; a 32-pixel sprite on a 256-pixel sheet gives 0.125.
            m_spriteSize = new Vector2((float)m_spriteSheet.SpriteWidth / (float)m_spriteSheet.SheetWidth, (float)m_spriteSheet.SpriteHeight / (float)m_spriteSheet.SheetHeight);
            // Number of columns on the sheet, using integer division, so 256 / 32 gives 8.
            m_cellWidth = m_spriteSheet.SheetWidth / m_spriteSheet.SpriteWidth;
            m_cellHeight = m_spriteSheet.SheetHeight / m_spriteSheet.SpriteHeight;

            m_animationPlayer = new SpriteAnimationPlayer();
            // Goes through the property setter, so the player receives the "scale" animation or
            // null if the sheet has none.
            CurrentAnimation = "scale";

            // The texture is resolved once here by the sheet's texture name and reused for every
            // Render.
            m_renderEntry = new RenderEntry(null, new Texture[] { Root.Instance.ResourceManager.GetTexture(Handle.GetHandle(m_spriteSheet.TextureName)) }, m_effects);

            // Set after the base constructor, which leaves gravity on by default.
            EnableGravity = false;
        }

        public override void Update(float elapsedTime)
        {
            // The animation advances first, so Render in the same frame uses the new frame.
            m_animationPlayer.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        public virtual RenderEntry Render(float elapsedTime)
        {
            if (!Visible)
            {
                // Returning null lets the caller skip invisible sprites.
                return null;
            }
            // The same RenderEntry object is filled again on every call, so callers see later
            // changes if they keep it.
            m_renderEntry.Transforms = new Matrix[] { Scale * Rotation * Orientation * Matrix.CreateTranslation(Position) };
            m_renderEntry.Scale = Scale;
            m_renderEntry.Rotation = Rotation;
            m_renderEntry.Orientation = Orientation;

            // Frame index to cell offset, column from modulo and row from integer division: frame
            // 10 on 8 columns is column 2, row 1, so with cell size 0.125 the offset is (0.25,
            // 0.125).
            m_renderEntry.SpriteOffset = new Vector2(m_animationPlayer.CurrentFrame % m_cellWidth * m_spriteSize.X, m_animationPlayer.CurrentFrame / m_cellWidth * m_spriteSize.Y);
            m_renderEntry.SpriteSizeScale = m_spriteSize;

            m_renderEntry.QuadPosX = Position.X;
            m_renderEntry.QuadPosY = Position.Y;
            m_renderEntry.QuadPosZ = Position.Z;

            // Quad size is the sprite's pixel size times SpriteScale, independent of the Scale
            // matrix.
            m_renderEntry.QuadWidth = m_spriteSheet.SpriteWidth * SpriteScale;
            m_renderEntry.QuadHeight = m_spriteSheet.SpriteHeight * SpriteScale;

            m_renderEntry.AlignX = m_spriteSheet.AlignX;
            m_renderEntry.AlignY = m_spriteSheet.AlignY;

            m_renderEntry.Alpha = Alpha;

            return m_renderEntry;
        }

        public override string GetName()
        {
            return "SpriteEntity";
        }
    }
}
