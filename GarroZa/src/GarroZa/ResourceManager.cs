/*
 * Loads game assets on first request and caches each type in its own dictionary keyed by Handle,
 * so later requests for the same name return the stored object. Each resource type has a string
 * overload that rejects null and converts the name with Handle.GetHandle. A Handle overload then
 * checks the cache, and on a miss it loads handle.Name through the ContentManager,
 * SpriteSheet.ReadSpriteSheet, LevelDesc.ReadLevel or XML deserialization. Loading a level also
 * builds its terrain, level model and UI, and UI loading turns descriptions into elements
 * registered with the UI manager and renderer. FreeResources empties all seven caches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    public class ResourceManager
    {
        protected ContentManager m_contentManager;

        /// <summary>
        /// An entry is added only after its load succeeds and stays until FreeResources.
        /// </summary>
        protected Dictionary<Handle, Texture> m_textures = new Dictionary<Handle, Texture>();
        protected Dictionary<Handle, Model> m_models = new Dictionary<Handle, Model>();
        protected Dictionary<Handle, Effect> m_effects = new Dictionary<Handle, Effect>();
        protected Dictionary<Handle, SpriteSheet> m_spriteSheets = new Dictionary<Handle, SpriteSheet>();
        protected Dictionary<Handle, SpriteFont> m_fonts = new Dictionary<Handle, SpriteFont>();
        protected Dictionary<Handle, LevelDesc> m_levels = new Dictionary<Handle, LevelDesc>();
        protected Dictionary<Handle, UICollection> m_uiCollections = new Dictionary<Handle, UICollection>();

        public ResourceManager(ContentManager content)
        {
            if (content == null)
            {
                // A null manager raises an ArgumentException rather than failing later on first
                // load.
                throw new ArgumentException("ContentManager cannot be null.");
            }
            m_contentManager = content;
            // Content manager asset names resolve under this folder. Level and UI files are
            // instead opened directly by path, so they do not use this root.
            m_contentManager.RootDirectory = "Content";
        }

        public Texture GetTexture(string textureName)
        {
            if (textureName == null)
            {
                throw new ArgumentException("Texture name cannot be null.");
            }

            return GetTexture(Handle.GetHandle(textureName));
        }

        public Texture GetTexture(Handle handle)
        {
            Texture result = null;
            try
            {
                // A miss shows up as KeyNotFoundException. If Load itself throws, the exception
                // propagates and nothing is cached, so the next call tries again.
                result = m_textures[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                result = m_contentManager.Load<Texture>(handle.Name);
                m_textures[handle] = result;
            }

            return result;
        }

        public Model GetModel(string modelName)
        {
            if (modelName == null)
            {
                throw new ArgumentException("Model name cannot be null.");
            }

            return GetModel(Handle.GetHandle(modelName));
        }

        public Model GetModel(Handle handle)
        {
            Model result = null;
            try
            {
                result = m_models[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                result = m_contentManager.Load<Model>(handle.Name);
                m_models[handle] = result;
            }

            return result;
        }

        public Effect GetEffect(string effectName)
        {
            if (effectName == null)
            {
                throw new ArgumentException("Effect name cannot be null.");
            }

            return GetEffect(Handle.GetHandle(effectName));
        }

        public Effect GetEffect(Handle handle)
        {
            Effect result = null;
            try
            {
                result = m_effects[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                result = m_contentManager.Load<Effect>(handle.Name);
                m_effects[handle] = result;
            }

            return result;
        }

        public SpriteSheet GetSpriteSheet(string spriteSheetName)
        {
            if (spriteSheetName == null)
            {
                throw new ArgumentException("Sprite sheet name cannot be null.");
            }

            return GetSpriteSheet(Handle.GetHandle(spriteSheetName));
        }

        public SpriteSheet GetSpriteSheet(Handle handle)
        {
            SpriteSheet result = null;
            try
            {
                result = m_spriteSheets[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                // Sprite sheets bypass the content manager and are read by their own loader from
                // handle.Name.
                result = SpriteSheet.ReadSpriteSheet(handle.Name);
                m_spriteSheets[handle] = result;
            }

            return result;
        }

        public SpriteFont GetFont(string fontName)
        {
            if (fontName == null)
            {
                throw new ArgumentException("Font name cannot be null.");
            }

            return GetFont(Handle.GetHandle(fontName));
        }

        public SpriteFont GetFont(Handle handle)
        {
            SpriteFont result = null;
            try
            {
                result = m_fonts[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                result = m_contentManager.Load<SpriteFont>(handle.Name);
                m_fonts[handle] = result;
            }

            return result;
        }

        public LevelDesc GetLevel(string levelName)
        {
            // Only this string overload checks that the file exists. The Handle overload goes
            // straight to LevelDesc.ReadLevel.
            if (levelName == null || !File.Exists(levelName))
            {
                throw new ArgumentException("LevelDesc file does not exist.");
            }

            return GetLevel(Handle.GetHandle(levelName));
        }

        public LevelDesc GetLevel(Handle handle)
        {
            LevelDesc result;
            try
            {
                result = m_levels[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                // Each optional part is loaded only when its file name is not empty. The level's
                // UICollection is built in place, apart from the m_uiCollections cache.
                result = LevelDesc.ReadLevel(handle.Name);
                if (result.TerrainFile != "")
                {
                    LoadTerrain(result);
                }
                if (result.TileFile != "")
                {
                    LoadTiles(result);
                }
                if (result.ModelFile != "")
                {
                    LoadLevelModel(result);
                }
                if (result.UICollection != null)
                {
                    LoadUICollection(result.UICollection);
                }
                // The level is cached only after all its parts have loaded, so a failure in any of
                // them leaves nothing cached.
                m_levels[handle] = result;
            }

            // This runs on every call, cache hits included, so each GetLevel hands the level's
            // entities to the executor again.
            if (result.LevelEntities != null)
            {
                foreach (LevelEntity entity in result.LevelEntities)
                {
                    Root.Instance.Executor.AddLevelEntity(entity);
                }
            }

            return result;
        }

        protected void LoadTerrain(LevelDesc level)
        {
            // Heights come only from the red channel of this texture.
            Texture2D heightMap = m_contentManager.Load<Texture2D>(level.TerrainFile);
            int terrainWidth = heightMap.Width;
            int terrainHeight = heightMap.Height;

            int numPixels = terrainWidth * terrainHeight;
            Color[] colorMap = new Color[numPixels];
            heightMap.GetData<Color>(colorMap);

            float[,] heightData = new float[terrainWidth, terrainHeight];
            for (int i = 0; i < colorMap.Length; i++)
            {
                // The pixels are row-major. With a width of 4, index 9 gives x = 1 and z = 2.
                int x = i % terrainWidth;
                int z = i / terrainWidth;
                // Red values 0..255 map linearly to 0..DepthScale. For example, R = 51 with a
                // DepthScale of 10 gives a height of 2.0.
                heightData[x, z] = (colorMap[i].R / 255.0f) * level.DepthScale;
            }

            level.Terrain = new Terrain(terrainWidth, terrainHeight, heightData);
            // Geometry is built only after the height data is in place.
            level.Terrain.CreateGeometry();
        }

        protected void LoadTiles(LevelDesc level)
        {
        }

        protected void LoadLevelModel(LevelDesc level)
        {
            // Going through GetModel stores the level model in the model cache, where other
            // requests for that name share it.
            Model levelModel = GetModel(level.ModelFile);
            if (levelModel != null)
                level.Level = new Level(levelModel);
        }

        public UICollection GetUICollection(string uiName)
        {
            // The same existence check applies as for levels; it is relative to the working
            // directory.
            if (uiName == null || !File.Exists(uiName))
            {
                throw new ArgumentException("UI file does not exist.");
            }

            return GetUICollection(Handle.GetHandle(uiName));
        }

        public UICollection GetUICollection(Handle handle)
        {
            UICollection result = null;
            try
            {
                result = m_uiCollections[handle];
            }
            catch (System.Collections.Generic.KeyNotFoundException e)
            {
                // The collection is deserialized straight from the file at handle.Name. Any parse
                // error propagates, and nothing is cached.
                XmlSerializer serializer = new XmlSerializer(typeof(UICollection));
                using (TextReader reader = new StreamReader(handle.Name))
                {
                    result = (UICollection)serializer.Deserialize(reader);
                }

                // Elements are built before caching, so a cached collection is always populated.
                LoadUICollection(result);

                m_uiCollections[handle] = result;
            }

            return result;
        }

        public void LoadUICollection(UICollection uiCollection)
        {
            // Elements are appended to set.UIElements. Running this twice on one collection would
            // add every element twice, and GetUICollection runs it once per cache entry.
            foreach (UISet set in uiCollection.UISets)
            {
                foreach (UIElementDesc element in set.UIElementDescs)
                {
                    UIElement uiElement = LoadUIElement(element);
                    if (uiElement != null)
                    {
                        // Null results, from a null description or an unknown type, are skipped.
                        set.UIElements.Add(uiElement);
                    }
                }
                // Every set starts hidden and is registered under its name's handle. When two sets
                // share a name, the later one replaces the earlier in UISetMap.
                set.Visible = false;
                Handle handle = Handle.GetHandle(set.Name);
                uiCollection.UISetMap[handle] = set;
            }
        }

        public UIElement LoadUIElement(UIElementDesc desc)
        {
            if (desc == null)
            {
                return null;
            }

            UIElement element = null;
            if (desc.Type == "Label")
            {
                element = new Label();
            }
            else if (desc.Type == "Button")
            {
                element = new Button();
            }
            else if (desc.Type == "Menu")
            {
                element = new Menu();
            }
            else if (desc.Type == "ChangerButton")
            {
                element = new ChangerButton();
            }
            else
            {
                // An unknown type returns before any registration, so the element's children are
                // never loaded either.
                return null;
            }
            element.Name = desc.Name;
            element.Position = new Vector2(desc.PositionX, desc.PositionY);
            element.OriginalPosition = element.Position;
            element.Size = new Vector2(desc.SizeX, desc.SizeY);
            element.TextureName = desc.Texture;
            element.Caption = desc.Caption;
            element.Effect = desc.Effect;
            element.ScrollSound = desc.ScrollSound;
            element.ConfirmSound = desc.ConfirmSound;

            // Any nonzero value means true.
            element.RelativePosition = desc.RelativePosition == 0 ? false : true;
            element.TextPosition = new Vector2(desc.TextPositionX, desc.TextPositionY);
            element.TextColor = new Vector4(desc.TextColorR, desc.TextColorG, desc.TextColorB, desc.TextColorA);
            // Only a font handle is stored here; the font itself is not loaded.
            element.Font = desc.Font == null ? null : Handle.GetHandle(desc.Font);
            // A missing or unrecognised string leaves Center. Both axes accept all five names,
            // including Left or Right for Y.
            Align[] xyAligns = new Align[] { Align.Center, Align.Center };
            Align[] textXYAligns = new Align[] { Align.Center, Align.Center };
            string[] xyAlignStrings = new string[] { desc.AlignX, desc.AlignY };
            string[] textXYAlignStrings = new string[] { desc.TextAlignX, desc.TextAlignY };

            for (int i = 0; i < 2; i++)
            {
                if (xyAlignStrings[i] == "Top")
                {
                    xyAligns[i] = Align.Top;
                }
                else if (xyAlignStrings[i] == "Bottom")
                {
                    xyAligns[i] = Align.Bottom;
                }
                else if (xyAlignStrings[i] == "Center")
                {
                    xyAligns[i] = Align.Center;
                }
                else if (xyAlignStrings[i] == "Left")
                {
                    xyAligns[i] = Align.Left;
                }
                else if (xyAlignStrings[i] == "Right")
                {
                    xyAligns[i] = Align.Right;
                }
            }
            element.AlignX = xyAligns[0];
            element.AlignY = xyAligns[1];

            for (int i = 0; i < 2; i++)
            {
                if (textXYAlignStrings[i] == "Top")
                {
                    textXYAligns[i] = Align.Top;
                }
                else if (textXYAlignStrings[i] == "Bottom")
                {
                    textXYAligns[i] = Align.Bottom;
                }
                else if (textXYAlignStrings[i] == "Center")
                {
                    textXYAligns[i] = Align.Center;
                }
                else if (textXYAlignStrings[i] == "Left")
                {
                    textXYAligns[i] = Align.Left;
                }
                else if (textXYAlignStrings[i] == "Right")
                {
                    textXYAligns[i] = Align.Right;
                }
            }
            element.TextAlignX = textXYAligns[0];
            element.TextAlignY = textXYAligns[1];

            // A handler is attached only when the named function exists in UIManager.Functions.
            // Otherwise the event stays unwired without any error.
            if (desc.OnClick != null && Root.Instance.UIManager.Functions.ContainsKey(Handle.GetHandle(desc.OnClick)))
            {
                element.Click += new UIElement.ClickEventHandler(Root.Instance.UIManager.Functions[Handle.GetHandle(desc.OnClick)].Invoke);
            }
            if (desc.OnRightClick != null && Root.Instance.UIManager.Functions.ContainsKey(Handle.GetHandle(desc.OnRightClick)))
            {
                element.RightClick += new UIElement.RightClickEventHandler(Root.Instance.UIManager.Functions[Handle.GetHandle(desc.OnRightClick)].Invoke);
            }
            if (desc.OnHover != null && Root.Instance.UIManager.Functions.ContainsKey(Handle.GetHandle(desc.OnHover)))
            {
                element.Hover += new UIElement.HoverEventHandler(Root.Instance.UIManager.Functions[Handle.GetHandle(desc.OnHover)].Invoke);
            }   

            // set children for this element (if any)

            if (desc.Children != null)
            {
                // Each recursive call registers its child with the UI manager and renderer, so
                // children are registered before their parent.
                foreach (UIElementDesc childDesc in desc.Children)
                {
                    UIElement child = LoadUIElement(childDesc);
                    if (child != null)
                    {
                        element.AddChild(child);
                    }
                }
            }

            // Besides being returned, the element is registered with the UI manager and renderer.
            Root.Instance.UIManager.AddUIElement(element);
            Root.Instance.Renderer.AddRenderable(element);
            return element;
        }

        public void FreeResources()
        {
            // Only the dictionaries are emptied, so the next request runs the loaders again. The
            // ContentManager is not unloaded here, and UI elements and level entities registered
            // elsewhere stay registered.
            m_textures.Clear();
            m_models.Clear();
            m_effects.Clear();
            m_fonts.Clear();
            m_levels.Clear();
            m_uiCollections.Clear();
            m_spriteSheets.Clear();
        }
    }
}
