/*
 * Plain data containers for a level: collision triangles, lights, camera and spawn positions, and
 * entity placements. Nothing here validates or computes anything. Every list starts empty and
 * every vector starts at zero, so a freshly built instance can be read without null checks until a
 * setter replaces a value. The setters store the given reference itself, so later changes to a
 * list passed in show up here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Common;

namespace GarroZa
{
    #region LevelData
    /// <summary>
    /// The data of a level model (its Tag): collision triangles, lights, camera and spawn positions, entities.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Each Triangle works out its face normal and plane lazily from its vertices. The getter
        /// hands out this same list, so adding to what it returns changes this level's geometry.
        /// </summary>
        protected List<Triangle> m_collisionGeometry = new List<Triangle>();
        public List<Triangle> CollisionGeometry
        {
            get { return m_collisionGeometry; }
            set { m_collisionGeometry = value; }
        }

        /// <summary>
        /// Stays at the origin when the level data does not set it.
        /// </summary>
        protected Vector3 m_cameraPosition = Vector3.Zero;
        public Vector3 CameraPosition
        {
            get { return m_cameraPosition; }
            set { m_cameraPosition = value; }
        }

        protected Vector3 m_spawnPosition = Vector3.Zero;
        public Vector3 SpawnPosition
        {
            get { return m_spawnPosition; }
            set { m_spawnPosition = value; }
        }

        /// <summary>
        /// Lights in the order they were added; the list may stay empty.
        /// </summary>
        protected List<LevelDataLight> m_lights = new List<LevelDataLight>();
        public List<LevelDataLight> Lights
        {
            get { return m_lights; }
            set { m_lights = value; }
        }

        protected List<EntityDesc> m_entities = new List<EntityDesc>();
        public List<EntityDesc> Entities
        {
            get { return m_entities; }
            set { m_entities = value; }
        }
    }
    #endregion

    #region LevelDataLight
    /// <summary>
    /// The kind of a level light.
    /// </summary>
    public enum LevelDataLightType
    {
        /// <summary>
        /// Directional is the first member, and new LevelDataLight instances also start with it.
        /// </summary>
        Directional,
        Point
    }

    /// <summary>
    /// A light of a level.
    /// </summary>
    public class LevelDataLight
    {
        /// <summary>
        /// A light whose type is never set stays Directional.
        /// </summary>
        protected LevelDataLightType m_lightType = LevelDataLightType.Directional;
        public LevelDataLightType LightType
        {
            get { return m_lightType; }
            set { m_lightType = value; }
        }

        /// <summary>
        /// Stays the zero vector until set, so an unset light has no direction.
        /// </summary>
        protected Vector3 m_direction = Vector3.Zero;
        public Vector3 Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        protected Vector3 m_diffuseColor = Vector3.Zero;
        public Vector3 DiffuseColor
        {
            get { return m_diffuseColor; }
            set { m_diffuseColor = value; }
        }

        protected Vector3 m_specularColor = Vector3.Zero;
        public Vector3 SpecularColor
        {
            get { return m_specularColor; }
            set { m_specularColor = value; }
        }

        protected Vector3 m_ambientColor = Vector3.Zero;
        public Vector3 AmbientColor
        {
            get { return m_ambientColor; }
            set { m_ambientColor = value; }
        }

        /// <summary>
        /// Starts at 0 unless set.
        /// </summary>
        protected float m_specularPower = 0.0f;
        public float SpecularPower
        {
            get { return m_specularPower; }
            set { m_specularPower = value; }
        }

        protected Vector3 m_position = Vector3.Zero;
        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
    }
    #endregion

    #region EntityDesc
    /// <summary>
    /// An entity placed in a level: the catalog name and where it starts.
    /// </summary>
    public class EntityDesc
    {
        /// <summary>
        /// Has no default, so it is null until assigned.
        /// </summary>
        protected string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Starts at the origin when no position is given.
        /// </summary>
        protected Vector3 m_position = Vector3.Zero;
        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
    }
    #endregion
}
