/*
 * Builds a playable level from a model whose Tag carries LevelData. All the work happens in the
 * constructor. It copies the collision geometry and the spawn and camera positions, and turns each
 * light description into a renderer light. It then creates the named entities at their positions
 * and hands collision and camera setup to the shared Root.Instance services. Those services must
 * therefore exist before a Level is constructed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Common;

namespace GarroZa
{
    public class Level
    {
        #region vars
        /// <summary>
        /// Set only after the Tag check in the constructor, so it is never null on a constructed
        /// Level.
        /// </summary>
        protected Model m_levelModel;
        public Model LevelModel
        {
            get
            {
                return m_levelModel;
            }
        }
        /// <summary>
        /// Same list instance as the LevelData's. After construction it is also the one given to
        /// the collision system, so edits made through this property are seen there too.
        /// </summary>
        protected List<Triangle> m_collisionGeometry;
        public List<Triangle> CollisionGeometry
        {
            get
            {
                return m_collisionGeometry;
            }
        }
        /// <summary>
        /// Each light added here is also registered with the renderer, so this list mirrors what
        /// the level added there.
        /// </summary>
        protected List<Light> m_lights = new List<Light>();
        public List<Light> Lights
        {
            get
            {
                return m_lights;
            }
        }
        protected Vector3 m_spawnPosition = Vector3.Zero;
        public Vector3 SpawnPosition
        {
            get
            {
                return m_spawnPosition;
            }
        }
        protected Vector3 m_cameraPosition = Vector3.Zero;
        public Vector3 CameraPosition
        {
            get
            {
                return m_cameraPosition;
            }
        }
        #endregion

        public Level(Model levelModel)
        {
            // Checked before anything is registered, so a null model or a wrong Tag leaves the
            // renderer and the entity manager untouched.
            if (levelModel == null || levelModel.Tag is LevelData == false)
                throw new InvalidOperationException("Invalid model, must be of type LevelData");
            else
                m_levelModel = levelModel;

            LevelData levelData = (LevelData)m_levelModel.Tag;
            m_collisionGeometry = levelData.CollisionGeometry;
            m_cameraPosition = levelData.CameraPosition;
            m_spawnPosition = levelData.SpawnPosition;

            foreach( LevelDataLight levelDataLight in levelData.Lights )
            {
                Light light = null;

                switch( levelDataLight.LightType )
                {
                    // A W of 0 marks the direction as a vector rather than a point, so a 4x4
                    // transform's translation does not shift it.
                    case LevelDataLightType.Directional:
                        light = new DirectionalLight();
                        ((DirectionalLight)light).LightDirection = new Vector4(levelDataLight.Direction, 0);
                        break;

                    case LevelDataLightType.Point:
                        light = new PointLight();
                        break;
                }
    
                // These settings apply to both light kinds, and the RGB colours from the data get
                // an alpha of 1.
                light.SpecularColor = new Vector4(levelDataLight.SpecularColor, 1);
                light.SpecularPower = levelDataLight.SpecularPower;
                light.DiffuseColor = new Vector4(levelDataLight.DiffuseColor, 1);
                light.AmbientColor = new Vector4(levelDataLight.AmbientColor, 1);
                light.Position = levelDataLight.Position;

                m_lights.Add(light);
                Root.Instance.Renderer.AddLight(light);
            }

            foreach (EntityDesc entity in levelData.Entities)
            {
                Entity newEntity = Root.Instance.EntityManager.CreateEntity(entity.Name);
                // Names the entity manager cannot create come back null and are skipped without
                // error.
                if (newEntity != null)
                    newEntity.Position = entity.Position;
            }

            // Passes the list itself, not a copy.
            Root.Instance.Collision.LevelCollision = m_collisionGeometry;
            Root.Instance.Camera.Position = levelData.CameraPosition;
            // Aims the renderer's current camera straight along the z axis at the z = 0 plane; for
            // example, a camera at (3, 5, 20) looks at (3, 5, 0).
            Root.Instance.Renderer.CurrentCamera.LookAt(new Vector3(Root.Instance.Renderer.CurrentCamera.Position.X, Root.Instance.Renderer.CurrentCamera.Position.Y, 0f));
        }
    }
}
