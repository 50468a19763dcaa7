// Stands in for XNA Framework 3.1 (Microsoft.Xna.Framework.Content): the content manager.
// Does: Load<T>(name) needs the file "<RootDirectory>/<name>.xnb" (relative to the working directory; a missing one throws
//   FileNotFoundException, as XNA throws on a missing asset) and returns a blank asset of T, the same object again for the same name:
//   Texture/Texture2D (1x1), Effect (any technique/parameter name usable), SpriteFont, Model (no meshes).
//   A Model's Tag is null for an empty file; otherwise the file is, in one plain form:
//     line 1: the assembly-qualified type name of the Tag, e.g. "GarroZa.SkinningData, GarroZa"
//     rest:   JSON for that type, read by System.Text.Json with public fields included and enums written as names;
//             vectors are objects of their fields ({"X":0,"Y":1,"Z":0}), TimeSpan is "00:00:01.5".
// Doesn't: read real compiled .xnb content (art here is blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads (blank) assets from the content folder.
    /// </summary>
    public class ContentManager
    {
        private string m_rootDirectory = "";
        private Dictionary<string, object> m_loaded = new Dictionary<string, object>();

        internal ContentManager() { }

        public string RootDirectory { get { return m_rootDirectory; } set { m_rootDirectory = value; } }

        public T Load<T>(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new ArgumentNullException("assetName");
            }
            object asset;
            if (m_loaded.TryGetValue(assetName, out asset) && asset is T)
            {
                return (T)asset;
            }

            string path = Path.Combine(m_rootDirectory, assetName.Replace('\\', '/') + ".xnb");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Error loading \"" + assetName + "\". File not found.", path);
            }

            Type type = typeof(T);
            if (type == typeof(Model))
            {
                asset = new Model(ReadTag(assetName, path));
            }
            else if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                asset = new Texture2D(1, 1);
            }
            else if (type == typeof(Effect))
            {
                asset = new Effect();
            }
            else if (type == typeof(SpriteFont))
            {
                asset = new SpriteFont();
            }
            else
            {
                throw new NotSupportedException("Error loading \"" + assetName + "\". Can't load assets of type " + type.FullName + ".");
            }
            m_loaded[assetName] = asset;
            return (T)asset;
        }

        /// <summary>
        /// Reads a Model's Tag from its placeholder file (see the top of this file).
        /// </summary>
        private static object ReadTag(string assetName, string path)
        {
            string text = File.ReadAllText(path).Trim();
            if (text.Length == 0)
            {
                return null;
            }
            int lineEnd = text.IndexOf('\n');
            string typeName = (lineEnd < 0 ? text : text.Substring(0, lineEnd)).Trim();
            string json = lineEnd < 0 ? "" : text.Substring(lineEnd + 1);
            try
            {
                Type tagType = Type.GetType(typeName, true);
                JsonSerializerOptions options = new JsonSerializerOptions();
                options.IncludeFields = true;
                options.Converters.Add(new JsonStringEnumConverter());
                return JsonSerializer.Deserialize(json, tagType, options);
            }
            catch (Exception e)
            {
                throw new InvalidDataException("Error loading \"" + assetName + "\". Invalid model tag in " + path + ": " + e.Message, e);
            }
        }
    }
}
