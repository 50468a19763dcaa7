using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    /// <summary>
    /// Base class of every UI element: a textured quad with an optional caption,
    /// children, and click/right click/hover events raised by the UIManager.
    /// </summary>
    public class UIElement : IRenderable
    {
        public delegate void ClickEventHandler(object sender, EventArgs e);
        public delegate void RightClickEventHandler(object sender, EventArgs e);
        public delegate void HoverEventHandler(object sender, EventArgs e);

        public event ClickEventHandler Click;
        public event RightClickEventHandler RightClick;
        public event HoverEventHandler Hover;

        /// <summary>
        /// Name of the highlight effect that fades the element in and out.
        /// </summary>
        protected const string PulseEffect = "Pulse";

        /// <summary>
        /// Length of one pulse, in the units of Update's elapsedTime.
        /// </summary>
        protected const float PulsePeriod = 10.0f;

        protected List<UIElement> m_children = new List<UIElement>();
        /// <summary>
        /// One entry is reused for every Render call and overwritten each time. A caller that keeps
        /// it sees the values from later calls.
        /// </summary>
        protected RenderEntry m_renderEntry = new RenderEntry();

        protected string m_name;
        protected string m_caption;
        protected Vector2 m_position;
        protected Vector2 m_originalPosition;
        protected Vector2 m_size;
        protected string m_textureName;
        protected string m_effect;
        protected float m_effectTime;
        protected string m_scrollSound;
        protected string m_confirmSound;
        protected bool m_relativePosition;
        protected Vector2 m_textPosition;
        protected Vector4 m_textColor = Vector4.One;
        protected Handle m_font;
        protected Align m_alignX = Align.Center;
        protected Align m_alignY = Align.Center;
        protected Align m_textAlignX = Align.Center;
        protected Align m_textAlignY = Align.Center;
        protected bool m_visible = true;
        protected bool m_enabled = true;
        protected float m_alpha = 1.0f;

        /// <summary>
        /// The children of this element (menu items, choices).
        /// </summary>
        public List<UIElement> Children
        {
            get { return m_children; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }

        /// <summary>
        /// Position in 0..1 of the back buffer. Moving an element moves its children
        /// that are placed relative to it.
        /// </summary>
        public Vector2 Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                foreach (UIElement child in m_children)
                {
                    if (child.RelativePosition)
                    {
                        // The setter recurses, so relative grandchildren follow too. For example,
                        // a parent at (0.5, 0.5) with a child offset of (0.1, 0) puts the child at
                        // (0.6, 0.5).
                        child.Position = m_position + child.OriginalPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Position as loaded; for an element placed relative to its parent, the offset from the parent.
        /// </summary>
        public Vector2 OriginalPosition
        {
            get { return m_originalPosition; }
            set { m_originalPosition = value; }
        }

        /// <summary>
        /// Size in pixels.
        /// </summary>
        public Vector2 Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public string TextureName
        {
            get { return m_textureName; }
            set { m_textureName = value; }
        }

        /// <summary>
        /// Highlight effect played while set (PulseEffect), or null.
        /// </summary>
        public string Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }

        public string ScrollSound
        {
            get { return m_scrollSound; }
            set { m_scrollSound = value; }
        }

        public string ConfirmSound
        {
            get { return m_confirmSound; }
            set { m_confirmSound = value; }
        }

        /// <summary>
        /// Whether OriginalPosition is an offset from the parent's position.
        /// </summary>
        public bool RelativePosition
        {
            get { return m_relativePosition; }
            set { m_relativePosition = value; }
        }

        /// <summary>
        /// Offset of the caption as a fraction of Size.
        /// </summary>
        public Vector2 TextPosition
        {
            get { return m_textPosition; }
            set { m_textPosition = value; }
        }

        public Vector4 TextColor
        {
            get { return m_textColor; }
            set { m_textColor = value; }
        }

        public Handle Font
        {
            get { return m_font; }
            set { m_font = value; }
        }

        public Align AlignX
        {
            get { return m_alignX; }
            set { m_alignX = value; }
        }

        public Align AlignY
        {
            get { return m_alignY; }
            set { m_alignY = value; }
        }

        public Align TextAlignX
        {
            get { return m_textAlignX; }
            set { m_textAlignX = value; }
        }

        public Align TextAlignY
        {
            get { return m_textAlignY; }
            set { m_textAlignY = value; }
        }

        /// <summary>
        /// Showing or hiding an element shows or hides its children too.
        /// </summary>
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                m_visible = value;
                foreach (UIElement child in m_children)
                {
                    // Recurses through all descendants, overriding any child's own Visible value.
                    child.Visible = value;
                }
            }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public float Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        public UIElement()
        {
        }

        public virtual void AddChild(UIElement child)
        {
            // The child is placed from the parent's position at the moment it is added. Later
            // moves reach it through the Position setter.
            if (child.RelativePosition)
            {
                child.Position = m_position + child.OriginalPosition;
            }
            // A null child throws on RelativePosition above. The same child can be added more than
            // once.
            m_children.Add(child);
        }

        /// <summary>
        /// Removes the children; they are hidden, as nothing shows them any more.
        /// </summary>
        public virtual void ClearChildren()
        {
            foreach (UIElement child in m_children)
            {
                // Children are hidden before the list is cleared, since they can no longer be
                // reached afterwards.
                child.Visible = false;
            }
            m_children.Clear();
        }

        /// <summary>
        /// Returns the child with the given name, or null.
        /// </summary>
        public UIElement GetChild(string name)
        {
            foreach (UIElement child in m_children)
            {
                // The first child with an equal name wins; string == is an ordinal, case-sensitive
                // comparison.
                if (child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }

        public virtual void OnClicked(EventArgs e)
        {
            // An event with no subscribers is null, so it is checked before raising.
            if (Click != null)
            {
                Click(this, e);
            }
        }

        public virtual void OnRightClicked(EventArgs e)
        {
            if (RightClick != null)
            {
                RightClick(this, e);
            }
        }

        public virtual void OnHover(EventArgs e)
        {
            if (Hover != null)
            {
                Hover(this, e);
            }
        }

        /// <summary>
        /// Polls the input; a plain element takes none.
        /// </summary>
        public virtual void ProcessInput(InputManager input)
        {
        }

        /// <summary>
        /// Plays the highlight effect.
        /// </summary>
        public virtual void Update(float elapsedTime)
        {
            if (m_effect == PulseEffect)
            {
                // Effect time wraps into 0..10, and alpha runs from 1.0 at t = 0 down to 0.5 at t
                // = 5, then back up. For example, at t = 2.5, cos(π/2) = 0 gives 0.75.
                m_effectTime = (m_effectTime + elapsedTime) % PulsePeriod;
                m_alpha = 0.75f + 0.25f * (float)Math.Cos(m_effectTime / PulsePeriod * 2.0 * Math.PI);
            }
            else
            {
                // Resetting the time makes the next pulse start at full alpha. Alpha itself is
                // left at its last pulsed value.
                m_effectTime = 0.0f;
            }
        }

        /// <summary>
        /// Returns the quad (if a texture is set) and the caption (if a caption and a font are set),
        /// or null when there is nothing to draw.
        /// </summary>
        public virtual RenderEntry Render(float elapsedTime)
        {
            // A hidden element returns null rather than an entry with zero alpha.
            if (!m_visible)
            {
                return null;
            }

            List<string> effects = new List<string>();
            // An empty texture name counts as no texture.
            if (m_textureName != null && m_textureName != "")
            {
                // The texture is looked up by name on every call.
                m_renderEntry.Textures = new Texture[] { Root.Instance.ResourceManager.GetTexture(m_textureName) };
                effects.Add(Defaults.Instance.UIElementEffect);
            }
            else
            {
                m_renderEntry.Textures = null;
            }
            // Only a null caption is skipped; an empty caption with a font still adds the text
            // effect.
            if (m_caption != null && m_font != null)
            {
                effects.Add(Defaults.Instance.TextEffect);
            }
            if (effects.Count == 0)
            {
                // With neither a texture nor a caption there is nothing to draw, and the shared
                // entry keeps its previous values.
                return null;
            }
            m_renderEntry.Effects = effects.ToArray();

            m_renderEntry.QuadPosX = m_position.X;
            m_renderEntry.QuadPosY = m_position.Y;
            m_renderEntry.QuadWidth = m_size.X;
            m_renderEntry.QuadHeight = m_size.Y;
            m_renderEntry.AlignX = m_alignX;
            m_renderEntry.AlignY = m_alignY;

            m_renderEntry.Font = m_font;
            m_renderEntry.UIElementCaption = m_caption;
            m_renderEntry.TextPosition = m_textPosition;
            m_renderEntry.TextAlignX = m_textAlignX;
            m_renderEntry.TextAlignY = m_textAlignY;
            m_renderEntry.TextColor = m_textColor;

            m_renderEntry.Alpha = m_alpha;
            m_renderEntry.Brightness = Vector3.Zero;
            m_renderEntry.TexCoordScale = Vector2.One;

            return m_renderEntry;
        }
    }
}
