/*
 * Describes UI layouts in a form XmlSerializer can read: a UICollection root holds named UISets,
 * each a list of UIElementDesc entries whose attributes give type, caption, texture, position,
 * text style, alignment, size, sounds and handler names. Element descriptions nest through
 * Children. Properties marked XmlIgnore carry runtime state instead: a set's built UIElements and
 * a name lookup map on the collection, both empty after loading until code fills them. A UISet
 * shows or hides all of its built elements together through Visible, and finds one by name with
 * GetElement.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Xml.Serialization;

namespace GarroZa
{
    [XmlRoot]
    public class UICollection
    {
        protected List<UISet> m_sets = new List<UISet>();
        protected Dictionary<Handle, UISet> m_setMap = new Dictionary<Handle, UISet>();

        /// <summary>
        /// Each UISet child element of the root is read into this list.
        /// </summary>
        [XmlElement("UISet")]
        public List<UISet> UISets
        {
            get { return m_sets; }
            set { m_sets = value; }
        }

        /// <summary>
        /// Not part of the XML, so after deserialization this map stays empty until code fills it.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Handle, UISet> UISetMap
        {
            get { return m_setMap; }
        }
    }

    public class UISet
    {
        [XmlAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        protected string m_name;

        [XmlElement("UIElementDesc")]
        public List<UIElementDesc> UIElementDescs
        {
            get { return m_uiElementDescs; }
            set { m_uiElementDescs = value; }
        }
        protected List<UIElementDesc> m_uiElementDescs;

        /// <summary>
        /// Runtime elements built from the descriptions; XmlSerializer neither reads nor writes
        /// them.
        /// </summary>
        [XmlIgnore]
        public List<UIElement> UIElements
        {
            get { return m_uiElements; }
            set { m_uiElements = value; }
        }
        protected List<UIElement> m_uiElements = new List<UIElement>();

        [XmlIgnore]
        public bool Visible
        {
            get { return m_visible; }
            set
            {
                // The stored flag is pushed to each current element; elements added later, or
                // changed one by one afterwards, can differ from it.
                m_visible = value;

                foreach (UIElement elem in UIElements)
                {
                    elem.Visible = value;
                }
            }
        }
        protected bool m_visible;

        /// <summary>
        /// Linear search that returns the first element with a matching name, or null when none
        /// matches.
        /// </summary>
        public virtual UIElement GetElement(string name)
        {
            UIElement element = null;
            foreach (UIElement elem in UIElements)
            {
                if (elem.Name == name)
                {
                    element = elem;
                    break;
                }
            }

            return element;
        }
    }

    /// <summary>
    /// Each public property is written as an XML attribute of the same name, except Children, which
    /// become nested UIElementDesc elements.
    /// </summary>
    public class UIElementDesc
    {
        [XmlAttribute]
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        protected string m_type;

        [XmlAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        protected string m_name;

        [XmlAttribute]
        public string Caption
        {
            get { return m_caption; }
            set { m_caption = value; }
        }
        protected string m_caption;

        [XmlAttribute]
        public string Texture
        {
            get { return m_texture; }
            set { m_texture = value; }
        }
        protected string m_texture;

        [XmlAttribute]
        public float PositionX
        {
            get { return m_posX; }
            set { m_posX = value; }
        }
        protected float m_posX;

        [XmlAttribute]
        public float PositionY
        {
            get { return m_posY; }
            set { m_posY = value; }
        }
        protected float m_posY;

        [XmlAttribute]
        public string Font
        {
            get { return m_font; }
            set { m_font = value; }
        }
        protected string m_font;

        [XmlAttribute]
        public float TextPositionX
        {
            get { return m_textPosX; }
            set { m_textPosX = value; }
        }
        protected float m_textPosX;

        [XmlAttribute]
        public float TextPositionY
        {
            get { return m_textPosY; }
            set { m_textPosY = value; }
        }
        protected float m_textPosY;

        [XmlAttribute]
        public float TextColorR
        {
            get { return m_textColorR; }
            set { m_textColorR = value; }
        }
        /// <summary>
        /// The text colour channels default to 1, so text is opaque white unless the XML sets them.
        /// </summary>
        protected float m_textColorR = 1.0f;

        [XmlAttribute]
        public float TextColorG
        {
            get { return m_textColorG; }
            set { m_textColorG = value; }
        }
        protected float m_textColorG = 1.0f;

        [XmlAttribute]
        public float TextColorB
        {
            get { return m_textColorB; }
            set { m_textColorB = value; }
        }
        protected float m_textColorB = 1.0f;

        [XmlAttribute]
        public float TextColorA
        {
            get { return m_textColorA; }
            set { m_textColorA = value; }
        }
        protected float m_textColorA = 1.0f;

        /// <summary>
        /// Alignment is kept as text here; turning it into the Align values that UIManager uses
        /// happens outside these classes.
        /// </summary>
        [XmlAttribute]
        public string AlignX
        {
            get { return m_alignX; }
            set { m_alignX = value; }
        }
        protected string m_alignX;

        [XmlAttribute]
        public string AlignY
        {
            get { return m_alignY; }
            set { m_alignY = value; }
        }
        protected string m_alignY;

        [XmlAttribute]
        public string TextAlignX
        {
            get { return m_textAlignX; }
            set { m_textAlignX = value; }
        }
        protected string m_textAlignX;

        [XmlAttribute]
        public string TextAlignY
        {
            get { return m_textAlignY; }
            set { m_textAlignY = value; }
        }
        protected string m_textAlignY;

        [XmlAttribute]
        public int SizeX
        {
            get { return m_sizeX; }
            set { m_sizeX = value; }
        }
        /// <summary>
        /// Both size values default to 1 when the attribute is absent.
        /// </summary>
        protected int m_sizeX = 1;

        [XmlAttribute]
        public int SizeY
        {
            get { return m_sizeY; }
            set { m_sizeY = value; }
        }
        protected int m_sizeY = 1;

        [XmlAttribute]
        public string Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }
        protected string m_effect;

        [XmlAttribute]
        public string ScrollSound
        {
            get { return m_scrollSound; }
            set { m_scrollSound = value; }
        }
        protected string m_scrollSound;

        [XmlAttribute]
        public string ConfirmSound
        {
            get { return m_confirmSound; }
            set { m_confirmSound = value; }
        }
        protected string m_confirmSound;

        [XmlAttribute]
        public string OnClick
        {
            get { return m_onClick; }
            set { m_onClick = value; }
        }
        protected string m_onClick;

        [XmlAttribute]
        public string OnRightClick
        {
            get { return m_onRightClick; }
            set { m_onRightClick = value; }
        }
        protected string m_onRightClick;

        [XmlAttribute]
        public string OnHover
        {
            get { return m_onHover; }
            set { m_onHover = value; }
        }
        protected string m_onHover;

        [XmlAttribute]
        public int RelativePosition
        {
            get { return m_relativePos; }
            set { m_relativePos = value; }
        }
        protected int m_relativePos;

        /// <summary>
        /// Uses the same element name as UISet's list, so descriptions can nest to any depth.
        /// </summary>
        [XmlElement("UIElementDesc")]
        public List<UIElementDesc> Children
        {
            get { return m_children; }
            set { m_children = value; }
        }
        protected List<UIElementDesc> m_children = new List<UIElementDesc>();
    }
}
