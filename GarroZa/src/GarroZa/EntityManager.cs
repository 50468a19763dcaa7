using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    /// <summary>
    /// Factory class for creating an entity. By default a RenderableEntity is created;
    /// games can subclass this factory to create their own custom entities.
    /// </summary>
    public class EntityFactory
    {
        /// <summary>
        /// Creates a bare entity, routing to actual classes here.
        /// </summary>
        /// <param name="entityName">The type of entity to create</param>
        public virtual Entity CreateEntity(string entityName, Model[] models, Texture[] textures, string[] effects,
            SpriteSheet spriteSheet)
        {
            // The base factory makes a RenderableEntity for every name; entityName and spriteSheet
            // are left for overriding factories.
            Entity entity = new RenderableEntity(models, textures, effects);

            if (entity == null)
            {
                throw new InvalidOperationException("Class for entity does not exist: " + entityName);
            }

            return entity;
        }
    }


    /// <summary>
    /// Manager is a glob of entities.
    /// </summary>
    public class EntityManager
    {
	    #region Variables
	    /// <summary>
	    /// The entity factory to use for the game. By default it is the basic EntityFactory class.
	    /// Superclasses can use the EntityFactory variable to make this a custom factory instead to
	    /// create their own custom entities.
	    /// </summary>
        protected EntityFactory m_factory = new EntityFactory();
	    /// <summary>
	    /// If true, entities whose Pausable flag is true will not be updated until this flag becomes false again.
	    /// </summary>
        protected bool m_paused;
        /// <summary>
        /// List of entities
        /// </summary>
        protected List<Entity> m_entities = new List<Entity>();
	    /// <summary>
	    /// The entities that were just added. The list is reset to empty every frame after all entities are updated.
	    /// </summary>
        protected List<Entity> m_newEntities = new List<Entity>();
	    #endregion

	    #region Methods
	    /// <summary>
	    /// Gets an entity given an ID
	    /// </summary>
	    /// <param name="id">The ID of the entity</param>
	    /// <returns>The entity with the given ID. If it doesn't exist, it will return null.</returns>
        public Entity GetEntityByID(int id)
        {
            // Linear scan returning the first match, or null. Entities still waiting in
            // NewEntities are not in this list, so they are not found until the next Update merges
            // them.
            Entity entity = null;
            foreach (Entity candidate in m_entities)
            {
                if (candidate.ID == id)
                {
                    entity = candidate;
                    break;
                }
            }
            return entity;
        }

	    /// <summary>
	    /// Creates an entity given the entity name in the catalog
	    /// </summary>
	    /// <param name="entityName">The name of a valid entity in the catalog</param>
	    /// <returns>The newly created entity</returns>
        public Entity CreateEntity(string entityName)
        {
            EntityCatalogEntry entry = EntityCatalog.Instance.Entities[entityName];
            if (entry == null)
            {
                throw new InvalidOperationException("Entity name in level file does not exist in entity catalog: " + entityName);
            }

            // Absent catalog sections become empty arrays, so the factory never receives null
            // arrays.
            List<Model> models = new List<Model>();
            List<Texture> textures = new List<Texture>();
            List<string> effectEntries = new List<string>();
            SpriteSheet spriteSheet = null;

            if (entry.Models != null)
            {
                foreach (EntityCatalogModel model in entry.Models)
                {
                    models.Add(Root.Instance.ResourceManager.GetModel(model.Name));
                }
            }
            if (entry.Textures != null)
            {
                foreach (EntityCatalogTexture texture in entry.Textures)
                {
                    textures.Add(Root.Instance.ResourceManager.GetTexture(texture.Name));
                }
            }
            if (entry.Effects != null)
            {
                foreach (EntityCatalogEffect effect in entry.Effects)
                {
                    // Effects are passed by name, while models, textures and the sprite sheet are
                    // resolved through the resource manager here.
                    effectEntries.Add(effect.Name);
                }
            }

            if (entry.SpriteSheet != null)
            {
                spriteSheet = Root.Instance.ResourceManager.GetSpriteSheet(entry.SpriteSheet);
            }

            Entity entity = null;
            // With a null factory nothing is created or registered and null is returned.
            if (EntityFactory != null)
            {
                // Create the entity using the EntityFactory.
                entity = EntityFactory.CreateEntity(entityName, models.ToArray(), textures.ToArray(), effectEntries.ToArray(), spriteSheet);

                if (entity is IRenderable)
                {
                    // Entity is an IRenderable so those entities must be sorted.
                    Root.Instance.Renderer.AddRenderable((IRenderable)entity);
                }

                // Queued on the root manager's pending list rather than added to Entities, so the
                // entity is not updated or found by ID until the next Update merges it. Collision
                // and rendering registration take effect immediately.
                Root.Instance.EntityManager.NewEntities.Add(entity);
                Root.Instance.Collision.AddEntity(entity);
            }

            return entity;
        }

	    /// <summary>
	    /// Updates the entity manager, including each entity
	    /// </summary>
	    /// <param name="elapsedTime">The elapsed time since last update</param>
        public void Update(float elapsedTime)
        {
            // Update entities
            foreach (Entity entity in m_entities)
            {
                // Check paused state to know whether or not to update
                if (!m_paused || !entity.Pausable)
                {
                    // Entities created during this loop go to m_newEntities, so the list being
                    // enumerated is not modified.
                    entity.Update(elapsedTime);
                }
            }

            // Add new entities onto entity list and reset new list
            m_entities.AddRange(m_newEntities);
            // Merging after the update loop means a new entity gets its first Update on the
            // following frame.
            m_newEntities.Clear();

            // Delete inactive entities
            List<Entity> inactiveEntities = new List<Entity>();
            // Runs after the merge, so an entity already inactive when added is removed in the
            // same frame without being updated. Collecting first avoids modifying m_entities while
            // enumerating it.
            foreach (Entity entity in m_entities)
            {
                if (!entity.Active)
                {
                    inactiveEntities.Add(entity);
                }
            }
            foreach (Entity entity in inactiveEntities)
            {
                // Unregisters from the same three places CreateEntity registered it: the list,
                // collision and the renderer.
                m_entities.Remove(entity);
                Root.Instance.Collision.RemoveEntity(entity);
                if (entity is IRenderable)
                {
                    Root.Instance.Renderer.RemoveRenderable((IRenderable)entity);
                }
            }
        }
	    #endregion

	    #region Properties
	    /// <summary>
	    /// Gets/Sets the factory to create entities with.
	    /// </summary>
        public EntityFactory EntityFactory
        {
            get { return m_factory; }
            set { m_factory = value; }
        }

	    /// <summary>
	    /// The list of all entities
	    /// </summary>
        public List<Entity> Entities
        {
            get { return m_entities; }
        }

	    /// <summary>
	    /// The list of new entities that have been added this frame
	    /// </summary>
        public List<Entity> NewEntities
        {
            get { return m_newEntities; }
        }

	    /// <summary>
	    /// Whether or not the engine is paused or not.
	    /// </summary>
        public bool Paused
        {
            get { return m_paused; }
            set { m_paused = value; }
        }
	    #endregion
    }
}
