// Stands in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics), in its 3.1 shapes (RenderState, Vertices[i].SetSource,
// SetRenderTarget(int, ...), RenderTarget2D.GetTexture(), Effect/EffectPass Begin/End, SpriteBatch.Begin(SpriteBlendMode, ...)).
// Does: a device that draws nothing and never throws on the render path, with plausible sizes (an 800x600 display mode and
//   back buffer; 640x480, 800x600, 1024x768 supported); effects give a usable technique/parameter for any name.
//   The screen: SpriteBatch.DrawString keeps each string drawn, and GraphicsDevice.Present() prints the strings kept since
//   the last Present as ONE line on stdout, joined with " | ", when that line is not empty and differs from the last one printed.
// Doesn't: rasterize, keep shader values or vertex data, or define Graphics.DirectionalLight (the engine's own light takes that name).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend { One = 2, SourceAlpha = 5, InverseSourceAlpha = 6 }
    public enum BufferUsage { None = 0, WriteOnly = 8 }
    public enum CullMode { None = 1, CullCounterClockwiseFace = 3 }
    public enum IndexElementSize { ThirtyTwoBits = 1 }
    public enum PrimitiveType { LineList = 2, TriangleList = 4, TriangleStrip = 5 }
    public enum RenderTargetUsage { DiscardContents = 0 }
    public enum SurfaceFormat { Color = 1 }
    public enum SpriteSortMode { Deferred = 0 }
    public enum SpriteBlendMode { AlphaBlend = 1 }
    public enum SaveStateMode { None = 0 }
    public enum MultiSampleType { None = 0 }
    public enum ShaderProfile { PS_2_0 = 3, VS_2_0 = 12 }
    public enum DeviceType { Hardware = 1 }
    public enum TextureUsage { None = 0 }
    public enum QueryUsages { None = 0 }
    public enum ResourceType { RenderTarget = 0x50000 }
    public enum VertexElementFormat { Vector2 = 1, Vector3 = 2 }
    public enum VertexElementMethod { Default = 0 }
    public enum VertexElementUsage { Position = 0, Normal = 3, TextureCoordinate = 5 }

    /// <summary>
    /// A display mode (a struct in 3.1).
    /// </summary>
    public struct DisplayMode
    {
        private int m_width;
        private int m_height;
        private SurfaceFormat m_format;

        internal DisplayMode(int width, int height, SurfaceFormat format) { m_width = width; m_height = height; m_format = format; }

        public int Width { get { return m_width; } }
        public int Height { get { return m_height; } }
        public SurfaceFormat Format { get { return m_format; } }
        public float AspectRatio { get { return m_height == 0 ? 0f : (float)m_width / m_height; } }

        public static bool operator ==(DisplayMode a, DisplayMode b) { return a.m_width == b.m_width && a.m_height == b.m_height && a.m_format == b.m_format; }
        public static bool operator !=(DisplayMode a, DisplayMode b) { return !(a == b); }
    }

    /// <summary>
    /// The display modes an adapter supports.
    /// </summary>
    public struct DisplayModeCollection : IEnumerable<DisplayMode>
    {
        private DisplayMode[] m_modes;

        internal DisplayModeCollection(DisplayMode[] modes) { m_modes = modes; }

        public IEnumerator<DisplayMode> GetEnumerator() { return ((IEnumerable<DisplayMode>)(m_modes ?? new DisplayMode[0])).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// The one adapter: an 800x600 desktop.
    /// </summary>
    public class GraphicsAdapter
    {
        private static readonly GraphicsAdapter s_defaultAdapter = new GraphicsAdapter();

        private GraphicsAdapter() { }

        public static GraphicsAdapter DefaultAdapter { get { return s_defaultAdapter; } }

        public DisplayMode CurrentDisplayMode { get { return new DisplayMode(800, 600, SurfaceFormat.Color); } }

        public DisplayModeCollection SupportedDisplayModes
        {
            get
            {
                return new DisplayModeCollection(new DisplayMode[]
                {
                    new DisplayMode(640, 480, SurfaceFormat.Color),
                    new DisplayMode(800, 600, SurfaceFormat.Color),
                    new DisplayMode(1024, 768, SurfaceFormat.Color),
                });
            }
        }

        /// <summary>Every format asked for is supported.</summary>
        public bool CheckDeviceFormat(DeviceType deviceType, SurfaceFormat adapterFormat, TextureUsage usage, QueryUsages queryUsages, ResourceType resourceType, SurfaceFormat checkFormat)
        {
            return true;
        }

        /// <summary>Only MultiSampleType.None is supported.</summary>
        public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen, MultiSampleType sampleType)
        {
            return sampleType == MultiSampleType.None;
        }
    }

    /// <summary>
    /// Back-buffer settings of the device.
    /// </summary>
    public class PresentationParameters
    {
        internal int m_backBufferWidth = 800;
        internal int m_backBufferHeight = 600;

        public int BackBufferWidth { get { return m_backBufferWidth; } }
        public int BackBufferHeight { get { return m_backBufferHeight; } }
        public MultiSampleType MultiSampleType { get { return MultiSampleType.None; } }
        public int MultiSampleQuality { get { return 0; } }
    }

    /// <summary>
    /// 3.1 render states: accepted, not kept, except the one the engine reads back.
    /// </summary>
    public class RenderState
    {
        private bool m_depthBufferWriteEnable = true;

        public bool AlphaBlendEnable { set { } }
        public Blend SourceBlend { set { } }
        public Blend DestinationBlend { set { } }
        public CullMode CullMode { set { } }
        public bool DepthBufferEnable { set { } }
        public bool DepthBufferWriteEnable { get { return m_depthBufferWriteEnable; } set { m_depthBufferWriteEnable = value; } }
    }

    /// <summary>
    /// A vertex stream (3.1).
    /// </summary>
    public class VertexStream
    {
        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { }
    }

    /// <summary>
    /// The device's vertex streams (3.1).
    /// </summary>
    public class VertexStreamCollection
    {
        private VertexStream[] m_streams = { new VertexStream(), new VertexStream(), new VertexStream(), new VertexStream() };

        public VertexStream this[int index] { get { return m_streams[index]; } }
    }

    /// <summary>
    /// A viewport (a struct with properties in 3.1).
    /// </summary>
    public struct Viewport
    {
        private int m_x, m_y, m_width, m_height;
        private float m_minDepth, m_maxDepth;

        public int X { set { m_x = value; } }
        public int Y { set { m_y = value; } }
        public int Width { set { m_width = value; } }
        public int Height { set { m_height = value; } }
        public float MinDepth { set { m_minDepth = value; } }
        public float MaxDepth { set { m_maxDepth = value; } }

        /// <summary>On Windows the whole viewport is title safe.</summary>
        public Rectangle TitleSafeArea { get { return new Rectangle(m_x, m_y, m_width, m_height); } }

        /// <summary>
        /// Screen point (pixels, depth in MinDepth..MaxDepth) back to object space.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix projection, Matrix view, Matrix world)
        {
            Matrix inverse = Matrix.Invert(world * view * projection);
            Vector3 clip = new Vector3(
                (source.X - m_x) / m_width * 2f - 1f,
                -((source.Y - m_y) / m_height * 2f - 1f),
                (source.Z - m_minDepth) / (m_maxDepth - m_minDepth));
            Vector3 result = Vector3.Transform(clip, inverse);
            float w = clip.X * inverse.M14 + clip.Y * inverse.M24 + clip.Z * inverse.M34 + inverse.M44;
            return Math.Abs(w - 1f) < float.Epsilon ? result : result / w;
        }
    }

    /// <summary>
    /// The graphics device: draws nothing; Present() prints the frame's strings (the screen line).
    /// </summary>
    public class GraphicsDevice
    {
        private PresentationParameters m_presentationParameters = new PresentationParameters();
        private RenderState m_renderState = new RenderState();
        private VertexStreamCollection m_vertices = new VertexStreamCollection();
        private Viewport m_viewport;
        private List<string> m_frameStrings = new List<string>();
        private string m_lastPrinted;

        internal GraphicsDevice() { SetBackBuffer(800, 600); }

        public PresentationParameters PresentationParameters { get { return m_presentationParameters; } }
        public RenderState RenderState { get { return m_renderState; } }
        public VertexStreamCollection Vertices { get { return m_vertices; } }
        /// <summary>Nothing is drawn: the vertex format and indices are accepted, not kept.</summary>
        public VertexDeclaration VertexDeclaration { set { } }
        public IndexBuffer Indices { set { } }
        public Viewport Viewport { get { return m_viewport; } set { m_viewport = value; } }

        /// <summary>Sizes the back buffer and the full viewport.</summary>
        internal void SetBackBuffer(int width, int height)
        {
            m_presentationParameters.m_backBufferWidth = width;
            m_presentationParameters.m_backBufferHeight = height;
            m_viewport.X = 0;
            m_viewport.Y = 0;
            m_viewport.Width = width;
            m_viewport.Height = height;
            m_viewport.MinDepth = 0f;
            m_viewport.MaxDepth = 1f;
        }

        /// <summary>Called by SpriteBatch.DrawString.</summary>
        internal void KeepString(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                m_frameStrings.Add(text);
            }
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget) { }
        public void Clear(Color color) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }

        /// <summary>
        /// Prints the strings drawn since the last Present as one line, joined with " | ",
        /// if the line is not empty and differs from the last printed line.
        /// </summary>
        public void Present()
        {
            string line = string.Join(" | ", m_frameStrings);
            m_frameStrings.Clear();
            if (line.Length > 0 && line != m_lastPrinted)
            {
                m_lastPrinted = line;
                Console.Out.WriteLine(line);
            }
        }
    }

    /// <summary>
    /// Base of the textures; blank here.
    /// </summary>
    public abstract class Texture
    {
    }

    /// <summary>
    /// A blank 2D texture.
    /// </summary>
    public class Texture2D : Texture
    {
        private int m_width;
        private int m_height;

        internal Texture2D(int width, int height) { m_width = width; m_height = height; }

        public int Width { get { return m_width; } }
        public int Height { get { return m_height; } }

        /// <summary>Blank texture: every element reads as its default (for Color, transparent black).</summary>
        public void GetData<T>(T[] data) where T : struct
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            Array.Clear(data, 0, data.Length);
        }
    }

    /// <summary>
    /// A 2D render target; its texture is blank.
    /// </summary>
    public class RenderTarget2D
    {
        private Texture2D m_texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
                              MultiSampleType multiSampleType, int multiSampleQuality, RenderTargetUsage usage)
        {
            m_texture = new Texture2D(width, height);
        }

        public Texture2D GetTexture() { return m_texture; }
    }

    /// <summary>
    /// A vertex buffer; the data is not kept.
    /// </summary>
    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) { }

        public void SetData<T>(T[] data) where T : struct { }
    }

    /// <summary>
    /// An index buffer; the data is not kept.
    /// </summary>
    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize) { }

        public void SetData<T>(T[] data) where T : struct { }
    }

    /// <summary>
    /// One element of a vertex format (3.1 constructor).
    /// </summary>
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
                             VertexElementUsage elementUsage, byte usageIndex)
        {
        }
    }

    /// <summary>
    /// A vertex format (3.1 constructor).
    /// </summary>
    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    /// <summary>
    /// An effect: any technique or parameter name gives a usable object (the same one for the same name).
    /// </summary>
    public class Effect
    {
        private EffectTechniqueCollection m_techniques = new EffectTechniqueCollection();
        private EffectParameterCollection m_parameters = new EffectParameterCollection();
        private EffectTechnique m_currentTechnique = new EffectTechnique();

        internal Effect() { }

        public EffectTechniqueCollection Techniques { get { return m_techniques; } }
        public EffectParameterCollection Parameters { get { return m_parameters; } }
        public EffectTechnique CurrentTechnique { get { return m_currentTechnique; } set { m_currentTechnique = value; } }

        public void Begin() { }
        public void End() { }
        public void CommitChanges() { }
    }

    public class EffectTechniqueCollection
    {
        private Dictionary<string, EffectTechnique> m_techniques = new Dictionary<string, EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!m_techniques.TryGetValue(name, out technique))
                {
                    technique = new EffectTechnique();
                    m_techniques[name] = technique;
                }
                return technique;
            }
        }
    }

    public class EffectTechnique
    {
        private EffectPassCollection m_passes = new EffectPassCollection();

        internal EffectTechnique() { }

        public EffectPassCollection Passes { get { return m_passes; } }
    }

    /// <summary>
    /// A technique's passes: any index gives the one pass.
    /// </summary>
    public class EffectPassCollection
    {
        private EffectPass m_pass = new EffectPass();

        public EffectPass this[int index] { get { return m_pass; } }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectParameterCollection
    {
        private Dictionary<string, EffectParameter> m_parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!m_parameters.TryGetValue(name, out parameter))
                {
                    parameter = new EffectParameter();
                    m_parameters[name] = parameter;
                }
                return parameter;
            }
        }
    }

    /// <summary>
    /// A shader parameter: values are accepted and not kept.
    /// </summary>
    public class EffectParameter
    {
        public void SetValue(bool value) { }
        public void SetValue(int value) { }
        public void SetValue(float value) { }
        public void SetValue(float[] value) { }
        public void SetValue(Vector2 value) { }
        public void SetValue(Vector3 value) { }
        public void SetValue(Vector4 value) { }
        public void SetValue(Vector4[] value) { }
        public void SetValue(Matrix value) { }
        public void SetValue(Matrix[] value) { }
        public void SetValue(Texture value) { }
    }

    /// <summary>
    /// A model: no meshes (blank art); Tag from its content file.
    /// </summary>
    public class Model
    {
        private ModelMeshCollection m_meshes = new ModelMeshCollection(new List<ModelMesh>());
        private object m_tag;

        internal Model(object tag) { m_tag = tag; }

        public ModelMeshCollection Meshes { get { return m_meshes; } }
        public object Tag { get { return m_tag; } }
    }

    public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> meshes) : base(meshes) { }
    }

    public sealed class ModelMesh
    {
        private string m_name;
        private ModelMeshPartCollection m_meshParts = new ModelMeshPartCollection(new List<ModelMeshPart>());

        private ModelMesh() { }

        public string Name { get { return m_name; } }
        public ModelMeshPartCollection MeshParts { get { return m_meshParts; } }

        public void Draw() { }
    }

    public sealed class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> parts) : base(parts) { }
    }

    public sealed class ModelMeshPart
    {
        private Effect m_effect;
        private object m_tag;

        private ModelMeshPart() { }

        public Effect Effect { get { return m_effect; } set { m_effect = value; } }
        public object Tag { get { return m_tag; } set { m_tag = value; } }
    }

    /// <summary>
    /// A font: text is measured at a fixed 10x20 pixels per character.
    /// </summary>
    public class SpriteFont
    {
        private const float CharWidth = 10f;
        private const float LineHeight = 20f;

        internal SpriteFont() { }

        public Vector2 MeasureString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.TrimEnd('\r').Length);
            }
            return new Vector2(longest * CharWidth, lines.Length * LineHeight);
        }
    }

    /// <summary>
    /// Draws nothing; the strings drawn are kept by the device for its screen line.
    /// </summary>
    public class SpriteBatch
    {
        private GraphicsDevice m_device;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }
            m_device = graphicsDevice;
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            m_device.KeepString(text);
        }

        public void End() { }
    }
}
