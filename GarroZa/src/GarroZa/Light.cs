using Microsoft.Xna.Framework;

namespace GarroZa
{
    /// <summary>
    /// A light of the scene
    /// </summary>
    public class Light
    {
        #region Variables
        protected string m_name;
        /// <summary>
        /// New lights light the scene until Enabled is set false.
        /// </summary>
        protected bool m_enabled = true;
        /// <summary>
        /// Colours are RGBA; Level fills them from RGB level data with alpha 1.
        /// </summary>
        protected Vector4 m_diffuseColor;
        protected Vector4 m_specularColor;
        protected Vector4 m_ambientColor;
        protected float m_specularPower;
        /// <summary>
        /// Level sets this for every light, directional ones included.
        /// </summary>
        protected Vector3 m_position;
        #endregion

        /// <summary>
        /// The name of the light
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// If the light lights the scene
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// The diffuse colour
        /// </summary>
        public Vector4 DiffuseColor
        {
            get { return m_diffuseColor; }
            set { m_diffuseColor = value; }
        }

        /// <summary>
        /// The specular colour
        /// </summary>
        public Vector4 SpecularColor
        {
            get { return m_specularColor; }
            set { m_specularColor = value; }
        }

        /// <summary>
        /// The ambient colour
        /// </summary>
        public Vector4 AmbientColor
        {
            get { return m_ambientColor; }
            set { m_ambientColor = value; }
        }

        /// <summary>
        /// The specular power
        /// </summary>
        public float SpecularPower
        {
            get { return m_specularPower; }
            set { m_specularPower = value; }
        }

        /// <summary>
        /// The position of the light
        /// </summary>
        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
    }

    /// <summary>
    /// A light shining in one direction from infinitely far away
    /// </summary>
    public class DirectionalLight : Light
    {
        /// <summary>
        /// Only xyz is the direction; Level stores w = 0, so a 4x4 transform rotates it but never
        /// translates it.
        /// </summary>
        protected Vector4 m_lightDirection;

        /// <summary>
        /// The direction of the light (xyz)
        /// </summary>
        public Vector4 LightDirection
        {
            get { return m_lightDirection; }
            set { m_lightDirection = value; }
        }
    }

    /// <summary>
    /// A light shining in every direction from its position
    /// </summary>
    public class PointLight : Light
    {
        /// <summary>
        /// Level never sets the three falloff values, so point lights built from level data keep
        /// these defaults: constant 1, linear 0, quadratic 0.
        /// </summary>
        protected float m_constFalloff = 1.0f;
        protected float m_linearFalloff = 0.0f;
        protected float m_quadraticFalloff = 0.0f;

        /// <summary>
        /// The constant falloff coefficient
        /// </summary>
        public float ConstFalloff
        {
            get { return m_constFalloff; }
            set { m_constFalloff = value; }
        }

        /// <summary>
        /// The linear falloff coefficient
        /// </summary>
        public float LinearFalloff
        {
            get { return m_linearFalloff; }
            set { m_linearFalloff = value; }
        }

        /// <summary>
        /// The quadratic falloff coefficient
        /// </summary>
        public float QuadraticFalloff
        {
            get { return m_quadraticFalloff; }
            set { m_quadraticFalloff = value; }
        }
    }
}
