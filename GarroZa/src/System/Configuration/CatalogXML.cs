using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace GarroZa
{
    /// <summary>
    /// Catalog which specifies the assets available to each entity, as well as key-value pairs for attributes.
    /// </summary>
    [XmlRootAttribute]
    public class EntityCatalog
    {
        /// <summary>
        /// This is a relative path, so it is resolved against the process's current directory.
        /// </summary>
        protected const string ENTITY_CATALOG_FILE = "Content/Config/entitycatalog.xml";
        
        /// <summary>
        /// List of entity entries. Allows the catalog entry to contain multiple entries & avoid name collisions.
        /// Will also allow versioning of XML schema in the future.
        /// </summary>
        protected List<EntityCatalogEntry> m_entityEntries;
        
        /// <summary>
        /// Static instance of the catalog.
        /// </summary>
        private static EntityCatalog m_instance;

        /// <summary>
        /// List of entity entries. Allows the catalog entry to contain multiple entries & avoid name collisions.
        /// Will also allow versioning of XML schema in the future.
        /// </summary>
        [XmlElementAttribute("Entity")]
        public List<EntityCatalogEntry> EntityList
        {
            // With XmlElement the entries are repeated Entity elements directly under the root,
            // with no wrapping list element.
            get { return m_entityEntries; }
            set { m_entityEntries = value; }
        }

        /// <summary>
        /// Map of entity name-entry pairs to allow referencing by string name.
        /// </summary>
        [XmlIgnoreAttribute]
        public Dictionary<string, EntityCatalogEntry> Entities
        {
            // This map is filled once by the static constructor, so entries added to EntityList
            // later are not in it. An unknown name makes the indexer throw KeyNotFoundException.
            get { return m_entityMap; }
        }
        
        /// <summary>
        /// Static reference to the catalog singleton.
        /// </summary>
        [XmlIgnoreAttribute]
        public static EntityCatalog Instance
        {
            // Reading this runs the static constructor first, so it holds the loaded catalog or
            // the read throws.
            get { return m_instance; }
        }

        /// <summary>
        /// Static constructor reads in static instance from hardcoded file.
        /// Populates name-entry dictionary for string name lookups.
        /// </summary>
        static EntityCatalog()
        {
            // Make sure the config file exists before attempting to read it
            if (!File.Exists(ENTITY_CATALOG_FILE))
                throw new ArgumentException("Entity catalog file does not exist.");

            // Initalize the instance of the entity catalog from the xml config file
            XmlSerializer serializer;
            TextReader reader;
            // An exception anywhere in this constructor surfaces as TypeInitializationException.
            // After that the type stays unusable for the rest of the process.
            serializer = new XmlSerializer(typeof(EntityCatalog));
            // The using block closes the file even if Deserialize throws.
            using (reader = new StreamReader(ENTITY_CATALOG_FILE))
            {
                // Deserializing builds a new EntityCatalog whose field initializer gives it an
                // empty map, filled below. Entries are keyed by Name through the indexer, so a
                // duplicate name keeps the last entry. An entry with no Name attribute gives a
                // null key, which makes the indexer throw.
                m_instance = (EntityCatalog)serializer.Deserialize(reader);
            }

            // Register all entities in the name-entry map
            foreach (EntityCatalogEntry entry in m_instance.EntityList)
                m_instance.m_entityMap[entry.Name] = entry;
        }

        /// <summary>
        /// Map of entity name-entry pairs for string name lookups.
        /// </summary>
        protected Dictionary<string, EntityCatalogEntry> m_entityMap =
            new Dictionary<string, EntityCatalogEntry>();
    }

    /// <summary>
    /// A catalog entry containing the name, models and key-value pair attributes for an entity.
    /// </summary>
    public class EntityCatalogEntry
    {
        protected string m_name;
        protected List<EntityCatalogModel> m_models;
        protected List<EntityCatalogTexture> m_textures;
        protected List<EntityCatalogEffect> m_effects;
        protected string m_spriteSheet;

        /// <summary>
        /// String name of the instance.
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            // This comes from the Name attribute of the Entity element and is the key in the
            // catalog's name map.
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// List of models in the catalog entry.
        /// </summary>
        [XmlElementAttribute("Model")]
        public List<EntityCatalogModel> Models
        {
            // Each Model child of the Entity element adds one item, with no wrapping element.
            get { return m_models; }
            set { m_models = value; }
        }

        /// <summary>
        /// Textures.
        /// </summary>
        [XmlElementAttribute("Texture")]
        public List<EntityCatalogTexture> Textures
        {
            get { return m_textures; }
            set { m_textures = value; }
        }

        /// <summary>
        /// Effects.
        /// </summary>
        [XmlElementAttribute("Effect")]
        public List<EntityCatalogEffect> Effects
        {
            get { return m_effects; }
            set { m_effects = value; }
        }

        /// <summary>
        /// Sprite sheet filename.
        /// </summary>
        [XmlAttributeAttribute]
        public string SpriteSheet
        {
            // This is an attribute of the Entity element, not a child element like the models.
            get { return m_spriteSheet; }
            set { m_spriteSheet = value; }
        }
    }

    /// <summary>
    /// Catalog entry object for a model.
    /// </summary>
    public class EntityCatalogModel
    {
        protected string m_name;

        /// <summary>
        /// Name of the model.
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }

    /// <summary>
    /// Catalog entry for a texture.
    /// </summary>
    public class EntityCatalogTexture
    {
        protected string m_name;

        /// <summary>
        /// Name of the texture.
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }

    /// <summary>
    /// Catalog entry for an effect.
    /// </summary>
    public class EntityCatalogEffect
    {
        protected string m_name;

        /// <summary>
        /// Name of the effect.
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }
}
