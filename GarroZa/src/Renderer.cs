/*
 * Collects render entries from registered renderables each frame, sorts them into per-effect
 * buckets, and draws them on an XNA graphics device in a fixed sequence of passes. The constructor
 * only configures the device manager; PreCacheResources must run once the graphics device exists,
 * because it loads every effect, caches technique and parameter handles, and builds the render
 * targets and quad buffers that Render and its helpers use. Render empties and refills the buckets
 * and light arrays, draws a shadow map and a toon normal-depth texture offscreen, then draws the
 * skybox, level, standard, line, toon, edge, sprite, particle, glow and UI passes. The effect
 * handles, textures and device states are fields shared between passes, and later passes read
 * values left by earlier steps, so the call order inside Render matters.
 */
using Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using BoundingBox = Common.BoundingBox;

namespace GarroZa
{
    public class Renderer
    {
        #region Constants
        /// <summary>
        /// Asset names passed to the resource manager's GetEffect in PreCacheResources; when
        /// GetEffect returns null for any of them, PreCacheResources throws
        /// InvalidOperationException and the later effects are not loaded.
        /// </summary>
        protected const string STANDARD_EFFECT_FILE = "Shaders/standard";
        protected const string TOON_EFFECT_FILE = "Shaders/toon";
        protected const string WORLD_EFFECT_FILE = "Shaders/world";
        protected const string SHADOW_EFFECT_FILE = "Shaders/shadow";
        protected const string PARTICLE_EFFECT_FILE = "Shaders/particle";
        protected const string POSTPROCESS_EFFECT_FILE = "Shaders/postprocess";
        protected const string UI_EFFECT_FILE = "Shaders/ui";
        protected const string LINE_EFFECT_FILE = "Shaders/line";
        protected const string SKYBOX_EFFECT_FILE = "Shaders/skybox";
        protected const string SPRITE_EFFECT_FILE = "Shaders/sprite";

        /// <summary>
        /// Ramp texture bound once to the toon effect's g_ToonTexture in PreCacheResources; it
        /// stays set on that effect for every later frame.
        /// </summary>
        protected const string TOON_SHADING_TEXTURE = "Textures/toonshading";

        protected const int MAX_DIR_LIGHTS = 2;
        protected const int MAX_POINT_LIGHTS = 2;
        /// <summary>
        /// Divisor applied to the glow targets, the shadow map targets, the fullscreen quad's
        /// offset and the texel offset. At 1 these keep the backbuffer size, e.g. 1280x720 stays
        /// 1280x720; at 2 the same screen would give 640x360 by integer division.
        /// </summary>
        protected const int DOWNSAMPLE_FACTOR = 1;

        /// <summary>
        /// Length of the shadow map target and texture arrays, and the number of times
        /// RenderShadowCasters repeats its draws when shadow detail is High.
        /// </summary>
        protected const int NUM_SHADOW_MAPS = 4;

        /// <summary>
        /// Lower bound for WorldUnit and the starting value of the shadow depth bias.
        /// </summary>
        protected const float SMALLEST_UNIT_SIZE = 0.0001f;
        #endregion

        #region Properties
        /// <summary>
        /// Source of the graphics device for every pass; replaced only through the
        /// GraphicsDeviceManager property.
        /// </summary>
        protected GraphicsDeviceManager m_deviceManager;
        protected SpriteBatch m_spriteBatch;
        /// <summary>
        /// Filled once in the constructor from the default adapter's supported modes.
        /// SetDisplayMode searches it in order, so when several modes share a size the earliest one
        /// is chosen.
        /// </summary>
        protected List<DisplayMode> m_displayModes = new List<DisplayMode>();
        /// <summary>
        /// Color used to clear the target that receives the visible scene, before the skybox is
        /// drawn.
        /// </summary>
        protected Color m_clearColor = Color.Black;

        /// <summary>
        /// Persistent list of objects asked for a RenderEntry on every Render call; changed only by
        /// AddRenderable, RemoveRenderable and ClearAll.
        /// </summary>
        protected List<IRenderable> renderList = new List<IRenderable>();
        /// <summary>
        /// Per-frame buckets emptied and refilled at the start of Render from each entry's effect
        /// names. One entry lands in every bucket whose name it lists, so the same object can be
        /// both drawn and cast a shadow.
        /// </summary>
        protected List<RenderEntry> shadowCasters = new List<RenderEntry>();
        protected List<RenderEntry> shadowCastersSkinned = new List<RenderEntry>();
        protected List<RenderEntry> shadowReceivers = new List<RenderEntry>();
        protected List<RenderEntry> toonEntities = new List<RenderEntry>();
        protected List<RenderEntry> toonSkinnedEntities = new List<RenderEntry>();
        protected List<RenderEntry> skyboxEntities = new List<RenderEntry>();
        protected List<RenderEntry> standardEntities = new List<RenderEntry>();
        protected List<RenderEntry> standardSkinnedEntities = new List<RenderEntry>();
        /// <summary>
        /// Holds every particle, aligned or not, so all are distance-sorted together;
        /// alignedParticles is only consulted to pick the constrained billboard for its members.
        /// </summary>
        protected List<RenderEntry> particles = new List<RenderEntry>();
        protected List<RenderEntry> alignedParticles = new List<RenderEntry>();
        protected List<RenderEntry> uiRenderElements = new List<RenderEntry>();
        protected List<RenderEntry> lineEntities = new List<RenderEntry>();
        protected List<RenderEntry> spriteEntities = new List<RenderEntry>();
        /// <summary>
        /// Text entries grouped by font handle so RenderUI can draw each font's captions inside one
        /// SpriteBatch Begin/End pair.
        /// </summary>
        protected Dictionary<Handle, List<RenderEntry>> textElements = new Dictionary<Handle, List<RenderEntry>>();

        /// <summary>
        /// Camera whose aspect ratio follows the display mode; the constructor also makes it the
        /// current camera.
        /// </summary>
        protected Camera m_mainCamera = new Camera();
        public Camera MainCamera { get { return m_mainCamera; } }

        protected Camera m_lightCamera = new Camera();

        /// <summary>
        /// Camera every pass renders from. RenderShadowCasters temporarily changes its near and far
        /// planes and restores them, so callers see the same planes before and after Render.
        /// </summary>
        protected Camera m_currentCamera;
        public Camera CurrentCamera { 
            get { return m_currentCamera; }
            set { m_currentCamera = value; }
        }

        protected Matrix m_lightMatrix;

        /// <summary>
        /// Rebuilt every frame from the enabled lights in m_allLights, keeping their order; the
        /// first directional light is the one that casts shadows.
        /// </summary>
        protected List<DirectionalLight> m_directionalLights = new List<DirectionalLight>();
        protected List<PointLight> m_pointLights = new List<PointLight>(); 
        
        /// <summary>
        /// Persistent light list edited through AddLight, RemoveLight, ClearAll and the Lights
        /// property; disabled lights stay here and are skipped each frame.
        /// </summary>
        protected List<Light> m_allLights = new List<Light>();

        protected float m_worldUnit = 1;
        protected float m_viewDistInUnits = 50;
        protected float m_shadowDistInUnits = 10;

        /// <summary>
        /// Fog settings pushed to the standard effect's fog parameters on every Render call;
        /// FogStart is kept within 0..1 by its property.
        /// </summary>
        protected bool m_fogEnabled = true;
        protected float m_fogStart = 0.7f;
        protected Vector4 m_fogColor = Vector4.One;

        /// <summary>
        /// Sent to the shadow effect only when shadow detail is above Low.
        /// </summary>
        protected float m_shadowDepthBias = SMALLEST_UNIT_SIZE;

        /// <summary>
        /// Staging lists cleared and refilled each Render, one element per enabled light of that
        /// kind, index-aligned across the lists, then copied to arrays for the effects' array
        /// parameters.
        /// </summary>
        protected List<Vector4> m_DirLightDirValues = new List<Vector4>();
        protected List<Vector4> m_DirLightDiffColorValues = new List<Vector4>();
        protected List<Vector4> m_DirLightSpecColorValues = new List<Vector4>();
        protected List<float> m_DirLightSpecPowerValues = new List<float>();
        protected List<Vector4> m_DirLightAmbColorValues = new List<Vector4>();
        protected List<Vector4> m_PointLightPosValues = new List<Vector4>();
        protected List<Vector4> m_PointLightDiffColorValues = new List<Vector4>();
        protected List<Vector4> m_PointLightSpecColorValues = new List<Vector4>();
        protected List<float> m_PointLightSpecPowerValues = new List<float>();
        protected List<Vector4> m_PointLightAmbColorValues = new List<Vector4>();
        protected List<Vector4> m_PointLightFalloffCoeffValues = new List<Vector4>();

        /// <summary>
        /// Effects loaded by PreCacheResources; they and the handles below stay null until it has
        /// run, so Render called earlier fails on the first parameter it sets.
        /// </summary>
        protected Effect m_standardEffect;
        protected Effect m_toonEffect;
        protected Effect m_worldEffect;
        protected Effect m_uiEffect;
        protected Effect m_particleEffect;
        protected Effect m_postprocessEffect;
        protected Effect m_lineEffect;
        protected Effect m_skyboxEffect;
        protected Effect m_shadowEffect;
        protected Effect m_spriteEffect;

        /// <summary>
        /// Techniques looked up by name when the effects load; the Render* methods pick among them
        /// each frame from Options.
        /// </summary>
        protected EffectTechnique m_standardPerVertexTech;
        protected EffectTechnique m_standardPerPixelTech;
        protected EffectTechnique m_standardSkinnedPerVertexTech;
        protected EffectTechnique m_standardSkinnedPerPixelTech;
        protected EffectTechnique m_toonTechRender;
        protected EffectTechnique m_toonTechRenderWithEdge;
        protected EffectTechnique m_toonTechNormalDepth;
        protected EffectTechnique m_toonTechRenderSkinned;
        protected EffectTechnique m_toonTechRenderWithEdgeSkinned;
        protected EffectTechnique m_toonTechNormalDepthSkinned;
        protected EffectTechnique m_worldTech;
        protected EffectTechnique m_uiTech;
        protected EffectTechnique m_particleTech;
        protected EffectTechnique m_particleNormalDepthTech;
        protected EffectTechnique m_downsampleTech;
        protected EffectTechnique m_blurTech;
        protected EffectTechnique m_glowTech;
        protected EffectTechnique m_edgeTech;
        protected EffectTechnique m_lineTech;
        protected EffectTechnique m_skyboxTech;
        protected EffectTechnique m_createShadowMapTech;
        protected EffectTechnique m_createShadowMapSkinnedTech;
        protected EffectTechnique m_spriteTech;

        /// <summary>
        /// Parameter handles fetched by name from the standard effect unless PreCacheResources
        /// takes them from another effect; the world matrices, bones, alpha and similar values are
        /// also set before toon and shadow draws.
        /// </summary>
        protected EffectParameter m_World;
        protected EffectParameter m_WorldInvTrans;
        protected EffectParameter m_WorldViewProj;
        protected EffectParameter m_WorldView;
        protected EffectParameter m_ViewProj;
        protected EffectParameter m_LightTransform;
        protected EffectParameter m_BaseTexture;
        /// <summary>
        /// Each of these effects has its own g_BaseTexture, so toon, particle and skybox textures
        /// get separate handles from the standard one.
        /// </summary>
        protected EffectParameter m_ToonBaseTexture;
        protected EffectParameter m_ParticleBaseTexture;
        protected EffectParameter m_SkyboxBaseTexture;
        protected EffectParameter m_NormalDepthTexture;
        protected EffectParameter m_DirLightDir;
        protected EffectParameter m_DirLightDiffColor;
        protected EffectParameter m_DirLightSpecColor;
        protected EffectParameter m_DirLightSpecPower;
        protected EffectParameter m_DirLightAmbColor;
        protected EffectParameter m_PointLightPos;
        protected EffectParameter m_PointLightDiffColor;
        protected EffectParameter m_PointLightSpecColor;
        protected EffectParameter m_PointLightSpecPower;
        protected EffectParameter m_PointLightAmbColor;
        protected EffectParameter m_PointLightFalloffCoeff;
        protected EffectParameter m_EyePos;
        protected EffectParameter m_ShadowLightPos;
        protected EffectParameter m_NumDirLights;
        protected EffectParameter m_NumPointLights;
        protected EffectParameter m_QuadOffsets;
        protected EffectParameter m_Alpha;
        protected EffectParameter m_RimLightFactor;
        protected EffectParameter m_Brightness;
        protected EffectParameter m_FarClip;
        protected EffectParameter m_LightFarClip;
        protected EffectParameter m_Bones;
        protected EffectParameter m_FogEnabled;
        protected EffectParameter m_FogStart;
        protected EffectParameter m_FogColor;
        protected EffectParameter m_Glossiness;
        protected EffectParameter m_ApplyShadowMap;
        protected EffectParameter m_ShadowMapTexture;
        protected EffectParameter m_TexCoordScale;
        protected EffectParameter m_ShadowDepthBiasParam;
        protected EffectParameter m_ToonTexture;
        protected EffectParameter m_WorldTexScale;
        protected EffectParameter m_WorldTexSize;
        protected EffectParameter m_WorldFrontWallTexture;
        protected EffectParameter m_WorldSideWallTexture;
        protected EffectParameter m_WorldFloorTexture;
        protected EffectParameter m_WorldCeilingTexture;
        protected EffectParameter m_DownsampleTexture;
        protected EffectParameter m_BlurTexture;
        protected EffectParameter m_SceneTexture;
        protected EffectParameter m_TexelOffset;
        protected EffectParameter m_UITexture;
        protected EffectParameter m_SpriteSizeScale;
        protected EffectParameter m_SpriteOffset;
        protected EffectParameter m_SpriteTexture;

        /// <summary>
        /// Offscreen target and its resolved texture for the toon normal-depth pass; RenderToon and
        /// RenderEdge sample the texture.
        /// </summary>
        protected RenderTarget2D m_ScratchRenderTarget;
        protected Texture2D m_ScratchTexture;

        /// <summary>
        /// Downsample and blur targets feed the glow chain; the scene target receives the visible
        /// scene when glow or High toon detail is on, and RenderEdge and RenderGlow read it back.
        /// </summary>
        protected RenderTarget2D m_DownsampledRT;
        protected Texture2D m_DownsampledTex;

        protected RenderTarget2D m_BlurRT;
        protected Texture2D m_BlurTex;

        protected RenderTarget2D m_SceneRT;
        protected Texture2D m_SceneTex;

        /// <summary>
        /// Render draws into and resolves the first element of each array.
        /// </summary>
        protected RenderTarget2D[] m_ShadowMapRenderTarget = new RenderTarget2D[NUM_SHADOW_MAPS];
        protected Texture2D[] m_ShadowMapTex = new Texture2D[NUM_SHADOW_MAPS];

        /// <summary>
        /// Start as the desktop size in the constructor and are replaced by the real backbuffer
        /// size in PreCacheResources and SetDisplayMode; UI and sprite code divides by them to turn
        /// pixels into screen fractions.
        /// </summary>
        protected int m_BackBufferWidth;
        protected int m_BackBufferHeight;

        /// <summary>
        /// The standard quad spans -1..1 and is used by particles, sprites, UI and, temporarily
        /// rewritten, by lines; the fullscreen quad carries the small shift used by the postprocess
        /// passes.
        /// </summary>
        protected VertexBuffer m_quadVB;
        protected VertexBuffer m_fullscreenQuadVB;
        protected VertexDeclaration m_quadVertDecl;
        /// <summary>
        /// Declaration for the terrain's Vertex layout, paired in RenderLevel with a 24-byte
        /// stride.
        /// </summary>
        protected VertexDeclaration m_levelVertDecl;
        /// <summary>
        /// CPU copy of four vertices in strip order top-left, top-right, bottom-left, bottom-right,
        /// reused to fill both quad buffers and to feed line endpoints.
        /// </summary>
        protected VertexPosTex[] m_quadVerts = new VertexPosTex[4];

        /// <summary>
        /// Quality switches read by every pass; changing them takes effect on the next Render
        /// without reloading resources.
        /// </summary>
        public RendererOptions Options;
        #endregion

        #region Public Methods
        /// <summary>
        /// Constructs a new renderer to be used with the given GraphicsDeviceManager.
        /// </summary>
        public Renderer(GraphicsDeviceManager graphics)
        {
            // Rejected at once because every later call reads the device manager.
            if (graphics == null)
            {
                throw new ArgumentException("GraphicsDeviceManager cannot be null.");
            }

            // Default settings
            Options.ShadowDetail = DetailLevel.Medium;
            // Defaults: Medium shadows, no glow, Low lighting and toon detail, fullscreen at the
            // desktop's current mode.
            Options.Glow = false;
            Options.LightingDetail = DetailLevel.Low;
            Options.ToonDetail = DetailLevel.Low;
            Options.Fullscreen = true;
            Options.DisplayMode = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;

            m_deviceManager = graphics;
            // Only preferences are set here; the device is created or reset later by the device
            // manager itself or by ApplyChanges in SetDisplayMode.
            m_deviceManager.IsFullScreen = Options.Fullscreen;
            m_deviceManager.PreferredBackBufferWidth = Options.DisplayMode.Width;
            m_deviceManager.PreferredBackBufferHeight = Options.DisplayMode.Height;
            // Provisional size taken from the desktop mode; PreCacheResources replaces it with the
            // backbuffer size the device actually got.
            m_BackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            m_BackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;

            // The device must support at least shader model 2.0 for vertex and pixel shaders.
            m_deviceManager.MinimumVertexShaderProfile = ShaderProfile.VS_2_0;
            m_deviceManager.MinimumPixelShaderProfile = ShaderProfile.PS_2_0;

            // Aspect comes from the desktop mode to match the fullscreen default; SetDisplayMode
            // updates it when the mode changes.
            MainCamera.Aspect = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.AspectRatio;
            CurrentCamera = MainCamera;

            m_lightCamera.Aspect = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.AspectRatio;
            // Light camera planes span 0.001 to 100.
            m_lightCamera.NearPlane = 0.001f;
            m_lightCamera.FarPlane = 100f;

            // Enumerate display modes
            foreach (DisplayMode displayMode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                m_displayModes.Add(displayMode);
            }

            // Multisampling is only a preference; CreateRenderTarget checks each target's format
            // and drops to no multisampling when unsupported.
            m_deviceManager.PreferMultiSampling = true;
        }

        /// <summary>
        /// Sets the display mode based on the input parameters.
        /// </summary>
        /// <param name="width">The width, in pixels.</param>
        /// <param name="height">The height, in pixels.</param>
        /// <param name="fullscreen">True if fullscreen, false if windowed.</param>
        /// <param name="reset">True if the device should be reset even if the display mode is not different.</param>
        /// <returns>True if the given display mode was found and set, false otherwise.</returns>
        public bool SetDisplayMode(int width, int height, bool fullscreen, bool reset)
        {
            // True only when a listed mode matches the requested size, even when reset forces the
            // current mode to be reapplied.
            bool result = false;

            // Starts from the current mode so an unmatched size leaves the mode unchanged.
            DisplayMode newMode = Options.DisplayMode;
            foreach (DisplayMode mode in DisplayModes)
            {
                // Matches on width and height only, ignoring format and refresh rate; the first
                // match in DisplayModes wins.
                if (mode.Width == width
                    && mode.Height == height)
                {
                    newMode = mode;
                    result = true;
                    break;
                }
            }

            // Nothing is applied when the chosen mode equals the current one and reset is false,
            // so a call that only changes fullscreen with the same size needs reset set to true.
            if (newMode != Options.DisplayMode
                || reset)
            {
                Options.DisplayMode = newMode;
                Options.Fullscreen = fullscreen;

                m_deviceManager.IsFullScreen = Options.Fullscreen;
                m_deviceManager.PreferredBackBufferWidth = Options.DisplayMode.Width;
                m_deviceManager.PreferredBackBufferHeight = Options.DisplayMode.Height;
                // After ApplyChanges the backbuffer has the new size, so the size-dependent render
                // targets, quads and viewport are rebuilt by PreCacheResources below.
                m_deviceManager.ApplyChanges();
                m_BackBufferWidth = Options.DisplayMode.Width;
                m_BackBufferHeight = Options.DisplayMode.Height;

                // Both cameras are updated because CurrentCamera may be a different camera from
                // MainCamera; when they are the same object the second line repeats the first.
                MainCamera.Aspect = newMode.AspectRatio;
                CurrentCamera.Aspect = newMode.AspectRatio;

                // Precache resources if options have been changed
                PreCacheResources();
            }

            return result;
        }

        /// <summary>
        /// Precaches required shader resources.
        /// </summary>
        public void PreCacheResources()
        {
            // Binds the backbuffer, clears it black and presents it so the screen shows black
            // while effects load.
            m_deviceManager.GraphicsDevice.SetRenderTarget(0, null);
            m_deviceManager.GraphicsDevice.Clear(Color.Black);
            m_deviceManager.GraphicsDevice.Present();

            // A new SpriteBatch for the current device on every call; RenderUI uses it for text.
            m_spriteBatch = new SpriteBatch(m_deviceManager.GraphicsDevice);

            #region Standard
            // Effect, technique and parameter names below must match the shader files; only a null
            // effect is checked here.
            m_standardEffect = Root.Instance.ResourceManager.GetEffect(STANDARD_EFFECT_FILE);
            if (m_standardEffect == null) { throw new InvalidOperationException("Could not retrieve standard effect"); }

            m_standardPerVertexTech = m_standardEffect.Techniques["StandardPerVertex"];
            m_standardPerPixelTech = m_standardEffect.Techniques["StandardPerPixel"];
            m_standardSkinnedPerVertexTech = m_standardEffect.Techniques["SkinnedStandardPerVertex"];
            m_standardSkinnedPerPixelTech = m_standardEffect.Techniques["SkinnedStandardPerPixel"];

            // These handles belong to the standard effect, but the passes also set them before
            // drawing with the toon and shadow effects.
            m_World = m_standardEffect.Parameters["g_World"];
            m_WorldInvTrans = m_standardEffect.Parameters["g_WorldInvTrans"];
            m_WorldViewProj = m_standardEffect.Parameters["g_WorldViewProj"];
            m_WorldView = m_standardEffect.Parameters["g_WorldView"];
            m_ViewProj = m_standardEffect.Parameters["g_ViewProj"];
            m_LightTransform = m_standardEffect.Parameters["g_LightTransform"];
            m_BaseTexture = m_standardEffect.Parameters["g_BaseTexture"];
            m_NormalDepthTexture = m_standardEffect.Parameters["g_NormalDepthTexture"];
            m_DirLightDir = m_standardEffect.Parameters["g_DirLightDir"];
            m_DirLightDiffColor = m_standardEffect.Parameters["g_DirLightDiffColor"];
            m_DirLightSpecColor = m_standardEffect.Parameters["g_DirLightSpecColor"];
            m_DirLightSpecPower = m_standardEffect.Parameters["g_DirLightSpecPower"];
            m_DirLightAmbColor = m_standardEffect.Parameters["g_DirLightAmbColor"];
            m_PointLightPos = m_standardEffect.Parameters["g_PointLightPos"];
            m_PointLightDiffColor = m_standardEffect.Parameters["g_PointLightDiffColor"];
            m_PointLightSpecColor = m_standardEffect.Parameters["g_PointLightSpecColor"];
            m_PointLightSpecPower = m_standardEffect.Parameters["g_PointLightSpecPower"];
            m_PointLightAmbColor = m_standardEffect.Parameters["g_PointLightAmbColor"];
            m_PointLightFalloffCoeff = m_standardEffect.Parameters["g_PointLightFalloffCoeff"];
            m_EyePos = m_standardEffect.Parameters["g_EyePos"];
            m_ShadowLightPos = m_standardEffect.Parameters["g_ShadowLightPos"];
            m_NumDirLights = m_standardEffect.Parameters["g_NumDirLights"];
            m_NumPointLights = m_standardEffect.Parameters["g_NumPointLights"];
            m_QuadOffsets = m_standardEffect.Parameters["g_QuadOffsets"];
            m_Alpha = m_standardEffect.Parameters["g_Alpha"];
            m_RimLightFactor = m_standardEffect.Parameters["g_RimLightFactor"];
            m_Brightness = m_standardEffect.Parameters["g_Brightness"];
            m_FarClip = m_standardEffect.Parameters["g_FarClip"];
            m_LightFarClip = m_standardEffect.Parameters["g_LightFarClip"];
            m_Bones = m_standardEffect.Parameters["g_Bones"];
            m_FogEnabled = m_standardEffect.Parameters["g_FogEnabled"];
            m_FogColor = m_standardEffect.Parameters["g_FogColor"];
            m_FogStart = m_standardEffect.Parameters["g_FogStart"];
            m_Glossiness = m_standardEffect.Parameters["g_Glossiness"];
            m_ApplyShadowMap = m_standardEffect.Parameters["g_ApplyShadowMap"];
            m_ShadowMapTexture = m_standardEffect.Parameters["g_ShadowMapTexture"];
            m_TexCoordScale = m_standardEffect.Parameters["g_TexCoordScale"];
            m_TexelOffset = m_standardEffect.Parameters["g_TexelOffset"];
            m_SpriteSizeScale = m_standardEffect.Parameters["g_SpriteSizeScale"];
            m_SpriteOffset = m_standardEffect.Parameters["g_SpriteOffset"];
            #endregion

            #region Toon
            m_toonEffect = Root.Instance.ResourceManager.GetEffect(TOON_EFFECT_FILE);
            if (m_toonEffect == null) { throw new InvalidOperationException("Could not retrieve toon effect"); }

            m_toonTechRender = m_toonEffect.Techniques["ToonRender"];
            m_toonTechRenderWithEdge = m_toonEffect.Techniques["ToonRenderWithEdge"];
            m_toonTechNormalDepth = m_toonEffect.Techniques["ToonNormalDepth"];
            m_toonTechRenderSkinned = m_toonEffect.Techniques["ToonRenderSkinned"];
            m_toonTechRenderWithEdgeSkinned = m_toonEffect.Techniques["ToonRenderWithEdgeSkinned"];
            m_toonTechNormalDepthSkinned = m_toonEffect.Techniques["ToonNormalDepthSkinned"];

            m_ToonTexture = m_toonEffect.Parameters["g_ToonTexture"];
            m_ToonBaseTexture = m_toonEffect.Parameters["g_BaseTexture"];
            // Set once here; the ramp texture stays bound on the toon effect across frames.
            m_ToonTexture.SetValue(Root.Instance.ResourceManager.GetTexture(TOON_SHADING_TEXTURE));
            #endregion

            #region World
            m_worldEffect = Root.Instance.ResourceManager.GetEffect(WORLD_EFFECT_FILE);
            if (m_worldEffect == null) { throw new InvalidOperationException("Could not retrieve world effect"); }

            // The world effect draws the terrain in RenderLevel with separate textures for front
            // walls, side walls, floor and ceiling.
            m_worldTech = m_worldEffect.Techniques["Map"];

            m_WorldTexScale = m_worldEffect.Parameters["g_TexScale"];
            m_WorldTexSize = m_worldEffect.Parameters["g_TexSize"];
            m_WorldFrontWallTexture = m_worldEffect.Parameters["g_FrontWallTexture"];
            m_WorldSideWallTexture = m_worldEffect.Parameters["g_SideWallTexture"];
            m_WorldFloorTexture = m_worldEffect.Parameters["g_FloorTexture"];
            m_WorldCeilingTexture = m_worldEffect.Parameters["g_CeilingTexture"];
            #endregion

            #region UI
            m_uiEffect = Root.Instance.ResourceManager.GetEffect(UI_EFFECT_FILE);
            if (m_uiEffect == null) { throw new InvalidOperationException("Could not retrieve UI effect"); }

            m_uiTech = m_uiEffect.Techniques["UIRender"];

            m_UITexture = m_uiEffect.Parameters["g_UITexture"];
            #endregion

            #region Particle
            m_particleEffect = Root.Instance.ResourceManager.GetEffect(PARTICLE_EFFECT_FILE);
            if (m_particleEffect == null) { throw new InvalidOperationException("Could not retrieve particle effect"); }

            m_particleTech = m_particleEffect.Techniques["ParticleRender"];

            m_ParticleBaseTexture = m_particleEffect.Parameters["g_BaseTexture"];
            // Particles have a second technique used when toon detail is High.
            m_particleNormalDepthTech = m_particleEffect.Techniques["ParticleNormalDepthRender"];
            #endregion

            #region PostProcess
            m_postprocessEffect = Root.Instance.ResourceManager.GetEffect(POSTPROCESS_EFFECT_FILE);
            if (m_postprocessEffect == null) { throw new InvalidOperationException("Could not retrieve postprocess effect"); }

            m_downsampleTech = m_postprocessEffect.Techniques["Downsample"];
            // The technique named BlurX is the single blur pass run by RenderGlow.
            m_blurTech = m_postprocessEffect.Techniques["BlurX"];
            m_glowTech = m_postprocessEffect.Techniques["Glow"];
            m_edgeTech = m_postprocessEffect.Techniques["Edge"];

            m_DownsampleTexture = m_postprocessEffect.Parameters["g_DownsampleTexture"];
            m_BlurTexture = m_postprocessEffect.Parameters["g_BlurTexture"];
            m_SceneTexture = m_postprocessEffect.Parameters["g_SceneTexture"];
            #endregion

            #region Lines
            m_lineEffect = Root.Instance.ResourceManager.GetEffect(LINE_EFFECT_FILE);
            if (m_lineEffect == null) { throw new InvalidOperationException("Could not retrieve line effect"); }

            m_lineTech = m_lineEffect.Techniques["LineRender"];
            #endregion

            #region Skybox
            m_skyboxEffect = Root.Instance.ResourceManager.GetEffect(SKYBOX_EFFECT_FILE);
            if (m_skyboxEffect == null) { throw new InvalidOperationException("Could not retrieve skybox effect"); }

            m_SkyboxBaseTexture = m_skyboxEffect.Parameters["g_BaseTexture"];
            m_skyboxTech = m_skyboxEffect.Techniques["SkyboxRender"];
            #endregion

            #region Shadows
            m_shadowEffect = Root.Instance.ResourceManager.GetEffect(SHADOW_EFFECT_FILE);
            if (m_shadowEffect == null) { throw new InvalidOperationException("Could not retrieve shadow effect"); }

            m_createShadowMapTech = m_shadowEffect.Techniques["CreateShadowMap"];
            m_createShadowMapSkinnedTech = m_shadowEffect.Techniques["CreateShadowMapSkinned"];

            // The bias belongs to the shadow effect, so it is set separately from the
            // standard-effect handles.
            m_ShadowDepthBiasParam = m_shadowEffect.Parameters["g_ShadowDepthBias"];
            #endregion

            #region Sprite
            m_spriteEffect = Root.Instance.ResourceManager.GetEffect(SPRITE_EFFECT_FILE);
            if (m_spriteEffect == null) { throw new InvalidOperationException("Could not retrieve sprite effect"); }

            m_spriteTech = m_spriteEffect.Techniques["SpriteRender"];
            m_SpriteTexture = m_spriteEffect.Parameters["g_SpriteTexture"];
            #endregion

            // Reads the size the device really has, replacing the desktop values from the
            // constructor or the mode values from SetDisplayMode.
            m_BackBufferWidth = m_deviceManager.GraphicsDevice.PresentationParameters.BackBufferWidth;
            m_BackBufferHeight = m_deviceManager.GraphicsDevice.PresentationParameters.BackBufferHeight;

            // Offscreen targets request the same multisample type and quality as the backbuffer;
            // CreateRenderTarget may lower them.
            MultiSampleType msType = m_deviceManager.GraphicsDevice.PresentationParameters.MultiSampleType;
            int msQuality = m_deviceManager.GraphicsDevice.PresentationParameters.MultiSampleQuality;

            // Create render targets for postprocessing
            m_ScratchRenderTarget = this.CreateRenderTarget(m_BackBufferWidth, m_BackBufferHeight, msType, msQuality);
            // Scratch and scene targets are backbuffer-sized; downsample and blur are divided by
            // DOWNSAMPLE_FACTOR, equal to the backbuffer at the current factor of 1.
            m_DownsampledRT = this.CreateRenderTarget(m_BackBufferWidth / DOWNSAMPLE_FACTOR, m_BackBufferHeight / DOWNSAMPLE_FACTOR, msType, msQuality);
            m_BlurRT = this.CreateRenderTarget(m_BackBufferWidth / DOWNSAMPLE_FACTOR, m_BackBufferHeight / DOWNSAMPLE_FACTOR, msType, msQuality);
            m_SceneRT = this.CreateRenderTarget(m_BackBufferWidth, m_BackBufferHeight, msType, msQuality);

            for (int i = 0; i < NUM_SHADOW_MAPS; i++)
            {
                // Shadow maps use the same divided screen size rather than a fixed square size;
                // Render clears the first one white before casters are drawn.
                m_ShadowMapRenderTarget[i] = this.CreateRenderTarget(m_BackBufferWidth / DOWNSAMPLE_FACTOR, m_BackBufferHeight / DOWNSAMPLE_FACTOR, msType, msQuality);
            }

            // Create fullscreen quad
            m_quadVB = new VertexBuffer(m_deviceManager.GraphicsDevice, VertexPosTex.SizeInBytes * 4, BufferUsage.WriteOnly);
            // Each quad holds four VertexPosTex vertices drawn as a two-triangle strip; WriteOnly
            // because the CPU only uploads data and never reads it back.
            m_fullscreenQuadVB = new VertexBuffer(m_deviceManager.GraphicsDevice, VertexPosTex.SizeInBytes * 4, BufferUsage.WriteOnly);
            m_quadVertDecl = new VertexDeclaration(m_deviceManager.GraphicsDevice, VertexPosTex.VertexElements);
            // Terrain vertex declaration; RenderLevel binds it with a 24-byte stride, which must
            // equal the Vertex size.
            m_levelVertDecl = new VertexDeclaration(m_deviceManager.GraphicsDevice, Vertex.VertexElements);

            // Initialize fullscreen quad
            Vector2 halfPixel = new Vector2(0.5f / (m_BackBufferWidth / DOWNSAMPLE_FACTOR), 0.5f / (m_BackBufferHeight / DOWNSAMPLE_FACTOR));

            // Shifts the whole quad left by 0.5/width and up by 0.5/height in clip units, with
            // width and height divided by DOWNSAMPLE_FACTOR first; at 1280x720 that is about
            // 0.00039 left and 0.00069 up.
            m_quadVerts[0].Position.X = -1.0f - halfPixel.X;
            m_quadVerts[0].Position.Y = 1.0f + halfPixel.Y;
            m_quadVerts[0].Position.Z = 0.0f;
            m_quadVerts[0].TexCoords.X = 0.0f;
            // Texture V grows downward while clip Y grows upward, so the top-left vertex gets
            // texture coordinates (0, 0) and the bottom-left (0, 1).
            m_quadVerts[0].TexCoords.Y = 0.0f;

            m_quadVerts[1].Position.X = 1.0f - halfPixel.X;
            m_quadVerts[1].Position.Y = 1.0f + halfPixel.Y;
            m_quadVerts[1].Position.Z = 0.0f;
            m_quadVerts[1].TexCoords.X = 1.0f;
            m_quadVerts[1].TexCoords.Y = 0.0f;

            m_quadVerts[2].Position.X = -1.0f - halfPixel.X;
            m_quadVerts[2].Position.Y = -1.0f + halfPixel.Y;
            m_quadVerts[2].Position.Z = 0.0f;
            m_quadVerts[2].TexCoords.X = 0.0f;
            m_quadVerts[2].TexCoords.Y = 1.0f;

            m_quadVerts[3].Position.X = 1.0f - halfPixel.X;
            m_quadVerts[3].Position.Y = -1.0f + halfPixel.Y;
            m_quadVerts[3].Position.Z = 0.0f;
            m_quadVerts[3].TexCoords.X = 1.0f;
            m_quadVerts[3].TexCoords.Y = 1.0f;

            // Uploaded before m_quadVerts is overwritten with the unshifted quad below.
            m_fullscreenQuadVB.SetData(m_quadVerts);

            m_deviceManager.GraphicsDevice.Present();

            // Initialize standard quad
            m_quadVerts[0].Position.X = -1.0f;
            // Same vertex order as the fullscreen quad but without the shift; RenderLines
            // overwrites these values and restores them afterwards.
            m_quadVerts[0].Position.Y = 1.0f;
            m_quadVerts[0].Position.Z = 0.0f;
            m_quadVerts[0].TexCoords.X = 0.0f;
            m_quadVerts[0].TexCoords.Y = 0.0f;

            m_quadVerts[1].Position.X = 1.0f;
            m_quadVerts[1].Position.Y = 1.0f;
            m_quadVerts[1].Position.Z = 0.0f;
            m_quadVerts[1].TexCoords.X = 1.0f;
            m_quadVerts[1].TexCoords.Y = 0.0f;

            m_quadVerts[2].Position.X = -1.0f;
            m_quadVerts[2].Position.Y = -1.0f;
            m_quadVerts[2].Position.Z = 0.0f;
            m_quadVerts[2].TexCoords.X = 0.0f;
            m_quadVerts[2].TexCoords.Y = 1.0f;

            m_quadVerts[3].Position.X = 1.0f;
            m_quadVerts[3].Position.Y = -1.0f;
            m_quadVerts[3].Position.Z = 0.0f;
            m_quadVerts[3].TexCoords.X = 1.0f;
            m_quadVerts[3].TexCoords.Y = 1.0f;

            m_quadVB.SetData(m_quadVerts);

            // Default culling that the skybox and particle passes switch off and then restore.
            m_deviceManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            // Viewport covering the whole backbuffer with depth range 0..1.
            Viewport vp = new Viewport();
            vp.Height = m_BackBufferHeight;
            vp.Width = m_BackBufferWidth;
            vp.X = 0;
            vp.Y = 0;
            vp.MinDepth = 0;
            vp.MaxDepth = 1;
            m_deviceManager.GraphicsDevice.Viewport = vp;

            m_deviceManager.GraphicsDevice.Present();
        }

        /// <summary>
        /// Creates a render target of the requested size and format.
        /// </summary>
        protected RenderTarget2D CreateRenderTarget(int width, int height, MultiSampleType msType, int msQuality)
        {
            // Prefers 32-bit Color targets and falls back to the display mode's format when the
            // hardware cannot render to Color.
            SurfaceFormat format = SurfaceFormat.Color;
            if (!GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(
                    DeviceType.Hardware,
                    GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format,
                    TextureUsage.None,
                    QueryUsages.None,
                    ResourceType.RenderTarget,
                    format))
            {
                format = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format;
            }

            // Checks the chosen format, not the backbuffer's, against the multisample type; when
            // unsupported the target is created with no multisampling and quality 0.
            if (!GraphicsAdapter.DefaultAdapter.CheckDeviceMultiSampleType(
                    DeviceType.Hardware,
                    format,
                    Options.Fullscreen,
                    msType))
            {
                msType = MultiSampleType.None;
                msQuality = 0;
            }

            // DiscardContents means a target's contents are not kept once another target is bound,
            // so Render resolves each target with GetTexture after switching away and clears
            // targets before drawing into them.
            return new RenderTarget2D(m_deviceManager.GraphicsDevice, width, height, 1, format, msType, msQuality, RenderTargetUsage.DiscardContents);
        }

        /// <summary>
        /// Renders the registered IRenderable objects using the current settings.
        /// </summary>
        public void Render(float elapsedTime)
        {
            #region Set render entries
            // Buckets and light lists hold only the current frame; nothing from the previous frame
            // is drawn.
            shadowCasters.Clear();
            shadowCastersSkinned.Clear();
            shadowReceivers.Clear();
            toonEntities.Clear();
            toonSkinnedEntities.Clear();
            standardEntities.Clear();
            standardSkinnedEntities.Clear();
            particles.Clear();
            alignedParticles.Clear();
            uiRenderElements.Clear();
            lineEntities.Clear();
            textElements.Clear();
            skyboxEntities.Clear();
            spriteEntities.Clear();

            m_DirLightDirValues.Clear();
            m_DirLightDiffColorValues.Clear();
            m_DirLightSpecColorValues.Clear();
            m_DirLightSpecPowerValues.Clear();
            m_DirLightAmbColorValues.Clear();
            m_PointLightPosValues.Clear();
            m_PointLightDiffColorValues.Clear();
            m_PointLightSpecColorValues.Clear();
            m_PointLightSpecPowerValues.Clear();
            m_PointLightAmbColorValues.Clear();
            m_PointLightFalloffCoeffValues.Clear(); 

            m_directionalLights.Clear();
            m_pointLights.Clear();

            // Update the camera to refresh its matrices
            CurrentCamera.Update();

            // Each renderable's Render is called once per frame with the elapsed time, in list
            // order; buckets keep that order.
            foreach (IRenderable renderable in renderList)
            {
                // A null entry means the object has nothing to draw this frame.
                RenderEntry entry = renderable.Render(elapsedTime);
                if (entry != null)
                {
                    // Effect names are compared with the Defaults names; an entry listing several
                    // names goes into several buckets, and an unknown name is ignored.
                    foreach (string effectName in entry.Effects)
                    {
                        if (effectName == Defaults.Instance.ToonEffect)
                        {
                            toonEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.ToonSkinnedEffect)
                        {
                            toonSkinnedEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.StandardEffect)
                        {
                            standardEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.StandardSkinnedEffect)
                        {
                            standardSkinnedEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.ShadowCasterEffect)
                        {
                            shadowCasters.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.ShadowCasterSkinnedEffect)
                        {
                            shadowCastersSkinned.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.ShadowReceiverEffect)
                        {
                            shadowReceivers.Add(entry);
                            // Marks the entry so the toon and standard passes sample the shadow
                            // map for it when shadow detail is above Low.
                            entry.ApplyShadowMap = true;
                        }
                        else if (effectName == Defaults.Instance.ParticleEffect)
                        {
                            particles.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.SpriteEffect)
                        {
                            spriteEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.ParticleAlignedEffect)
                        {
                            // Aligned particles also join particles so they are sorted and drawn
                            // with the rest; the separate list only selects the constrained
                            // billboard.
                            alignedParticles.Add(entry);
                            particles.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.UIElementEffect)
                        {
                            uiRenderElements.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.LineEffect)
                        {
                            lineEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.SkyboxEffect)
                        {
                            skyboxEntities.Add(entry);
                        }
                        else if (effectName == Defaults.Instance.TextEffect)
                        {
                            // A font's list is created when its first text entry appears; RenderUI
                            // draws the fonts in dictionary key order.
                            if (!textElements.ContainsKey(entry.Font))
                            {
                                textElements[entry.Font] = new List<RenderEntry>();
                            }
                            textElements[entry.Font].Add(entry);
                        }
                    }
                }
            }

            // Eye position with w = 1, a point, for the effects' view-dependent terms.
            m_EyePos.SetValue(new Vector4(CurrentCamera.Position, 1.0f));

            // Add all active lights to the list
            foreach (Light light in m_allLights)
            {
                // Disabled lights and lights that are neither directional nor point are skipped.
                if ((light is DirectionalLight)
                    && light.Enabled)
                {
                    m_directionalLights.Add(light as DirectionalLight);
                }
                else if ((light is PointLight)
                          && light.Enabled)
                {
                    m_pointLights.Add(light as PointLight);
                }
            }

            // With no enabled directional light the arrays keep their earlier values and only the
            // count, set to 0 below, changes.
            if (m_directionalLights.Count > 0)
            {
                #region Setup Directional Lights
                foreach (DirectionalLight light in m_directionalLights)
                {
                    m_DirLightDirValues.Add(light.LightDirection);
                    m_DirLightDiffColorValues.Add(light.DiffuseColor);
                    m_DirLightSpecColorValues.Add(light.SpecularColor);
                    m_DirLightSpecPowerValues.Add(light.SpecularPower);
                    m_DirLightAmbColorValues.Add(light.AmbientColor);
                }

                // Arrays are sized by the number of enabled lights.
                m_DirLightDir.SetValue(m_DirLightDirValues.ToArray());
                m_DirLightDiffColor.SetValue(m_DirLightDiffColorValues.ToArray());
                m_DirLightSpecColor.SetValue(m_DirLightSpecColorValues.ToArray());
                m_DirLightSpecPower.SetValue(m_DirLightSpecPowerValues.ToArray());
                m_DirLightAmbColor.SetValue(m_DirLightAmbColorValues.ToArray());
                #endregion
            }

            // Set every frame, including 0, so a shader that loops to this count ignores stale
            // array contents.
            m_NumDirLights.SetValue(m_directionalLights.Count);

            if (m_pointLights.Count > 0)
            {
                #region Setup Point Lights
                foreach (PointLight light in m_pointLights)
                {
                    // Position gets w = 1 so it is treated as a point.
                    m_PointLightPosValues.Add(new Vector4(light.Position, 1.0f));
                    m_PointLightDiffColorValues.Add(light.DiffuseColor);
                    m_PointLightSpecColorValues.Add(light.SpecularColor);
                    m_PointLightSpecPowerValues.Add(light.SpecularPower);
                    m_PointLightAmbColorValues.Add(light.AmbientColor);
                    // Falloff packed as (constant, linear, quadratic, 1) in one Vector4 per light.
                    m_PointLightFalloffCoeffValues.Add(new Vector4(light.ConstFalloff, light.LinearFalloff, light.QuadraticFalloff, 1.0f));
                }

                m_PointLightPos.SetValue(m_PointLightPosValues.ToArray());
                m_PointLightDiffColor.SetValue(m_PointLightDiffColorValues.ToArray());
                m_PointLightSpecColor.SetValue(m_PointLightSpecColorValues.ToArray());
                m_PointLightSpecPower.SetValue(m_PointLightSpecPowerValues.ToArray());
                m_PointLightAmbColor.SetValue(m_PointLightAmbColorValues.ToArray());
                m_PointLightFalloffCoeff.SetValue(m_PointLightFalloffCoeffValues.ToArray());
                #endregion
            }

            m_NumPointLights.SetValue(m_pointLights.Count);

            // Row-vector order: View * Projection applies the view first.
            m_ViewProj.SetValue(CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);

            m_FogEnabled.SetValue(FogEnabled);
            m_FogColor.SetValue(FogColor);
            m_FogStart.SetValue(FogStart);

            // Holds (1/width, 1/height, width, height) of the divided size; at 1280x720 that is
            // about (0.00078, 0.00139, 1280, 720). RenderToon and RenderEdge overwrite it later in
            // the frame.
            m_TexelOffset.SetValue(new Vector4(1.0f / (m_BackBufferWidth / DOWNSAMPLE_FACTOR), 1.0f / (m_BackBufferHeight / DOWNSAMPLE_FACTOR), m_BackBufferWidth / DOWNSAMPLE_FACTOR, m_BackBufferHeight / DOWNSAMPLE_FACTOR));
            #endregion

            // Shadow and normal-depth passes are drawn without blending.
            m_deviceManager.GraphicsDevice.RenderState.AlphaBlendEnable = false;

            #region Shadow Render
            // The first shadow map is cleared white so texels that no caster covers keep the clear
            // value.
            m_deviceManager.GraphicsDevice.SetRenderTarget(0, m_ShadowMapRenderTarget[0]);
            m_deviceManager.GraphicsDevice.Clear(Color.White);

            // Render the depth of shadow casting objects from the light's perspective
            RenderShadowCasters();
            #endregion

            #region Scene Render
            // Binding the scratch target unbinds the shadow map, which must happen before its
            // GetTexture call below.
            m_deviceManager.GraphicsDevice.SetRenderTarget(0, m_ScratchRenderTarget);

            // Since we're using the shadow maps later, let's resolve their texture
            m_ShadowMapTex[0] = m_ShadowMapRenderTarget[0].GetTexture();
            m_ShadowMapTexture.SetValue(m_ShadowMapTex[0]);

            // Far plane passed to the shaders for the normal-depth pass drawn into the scratch
            // target.
            m_FarClip.SetValue(CurrentCamera.FarPlane);

            // Clear first
            m_deviceManager.GraphicsDevice.Clear(Color.White);

            // Render toon normal texture
            RenderToonNormalTexture();

            // Standard alpha blending for the visible scene passes; RenderGlow changes it and
            // restores these values.
            m_deviceManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            m_deviceManager.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            m_deviceManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            // If we're using glow, set the scene to a RenderTarget
            if (Options.Glow || Options.ToonDetail == DetailLevel.High)
            {
                // Glow and High toon detail both need the scene as a texture, since RenderEdge and
                // RenderGlow read m_SceneRT back; otherwise drawing goes straight to the
                // backbuffer.
                m_deviceManager.GraphicsDevice.SetRenderTarget(0, m_SceneRT);
            }
            else
            {
                m_deviceManager.GraphicsDevice.SetRenderTarget(0, null);
            }

            // Get the scratch texture too
            m_ScratchTexture = m_ScratchRenderTarget.GetTexture();

            // Clear first
            m_deviceManager.GraphicsDevice.Clear(this.ClearColor);

            // Order matters: the skybox goes first without depth writes so everything covers it,
            // RenderEdge follows toon drawing, particles follow opaque geometry sorted back to
            // front, and UI is drawn last on top.
            RenderSkybox();
            RenderLevel();
            RenderStandard();
            RenderLines();
            RenderToon();
            RenderEdge();
            RenderSprites();
            RenderParticles();
            RenderGlow();
            RenderUI();
            #endregion
        }

        /// <summary>
        /// Renders the shadow casting objects from the light's point of view.
        /// </summary>
        public void RenderShadowCasters()
        {
            // With no enabled directional light or shadows Off, nothing is drawn and the shadow
            // map keeps its white clear.
            if (m_directionalLights.Count == 0 || Options.ShadowDetail == DetailLevel.Off)
            {
                return;
            }

            Matrix lightView = Matrix.Identity;
            Matrix lightProj = Matrix.Identity;

            // Build list of transformed points for the light's bounding box
            List<Vector3> totalPoints = new List<Vector3>();
            // Corners of each caster's and receiver's world box, transformed by the current
            // camera's view-projection; only the Z range of all these points is used below.
            foreach (RenderEntry shadowCaster in shadowCasters)
            {
                BoundingBox boundingBox = BoundingBox.Transform(shadowCaster.TransformedBoundingBox, CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                totalPoints.AddRange(boundingBox.Points);
            }

            foreach (RenderEntry shadowCaster in shadowCastersSkinned)
            {
                BoundingBox boundingBox = BoundingBox.Transform(shadowCaster.TransformedBoundingBox, CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                totalPoints.AddRange(boundingBox.Points);
            }

            foreach (RenderEntry shadowReceiver in shadowReceivers)
            {
                BoundingBox boundingBox = BoundingBox.Transform(shadowReceiver.TransformedBoundingBox, CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                totalPoints.AddRange(boundingBox.Points);
            }

            // No casters or receivers: nothing to fit the light to, so the pass is skipped.
            if (totalPoints.Count == 0)
            {
                return;
            }

            // Setup the light's view and projection matrices
            BoundingBox lightBoundBox = new BoundingBox();
            // Box around all gathered corners; its Min.Z and Max.Z become the camera's temporary
            // near and far planes.
            lightBoundBox.Set(totalPoints.ToArray());
            // At Low the view and projection stay identity and the light transform, position and
            // bias keep earlier values; casters are still drawn below with the identity matrices.
            if (Options.ShadowDetail != DetailLevel.Low)
            {
                // View matrix
                Vector3 lightDirection = new Vector3(m_directionalLights[0].LightDirection.X, m_directionalLights[0].LightDirection.Y, m_directionalLights[0].LightDirection.Z);
                // Uses only the first enabled directional light; lightDirection must not be
                // parallel to Vector3.Up, since CreateLookAt cannot build a basis from parallel
                // vectors.
                lightView = Matrix.CreateLookAt(Vector3.Zero, -lightDirection, Vector3.Up);

                // Saves the camera planes and narrows them to the gathered Z range, only when
                // Min.Z < Max.Z, so the frustum below covers that depth span.
                float tempClip = CurrentCamera.FarPlane;
                float tempNear = CurrentCamera.NearPlane;
                if (lightBoundBox.Min.Z < lightBoundBox.Max.Z)
                {
                    CurrentCamera.NearPlane = lightBoundBox.Min.Z;
                    CurrentCamera.FarPlane = lightBoundBox.Max.Z;
                }
                CurrentCamera.Update();

                // The bounding frustum is used to constrain the AABB to only deal with visible area
                BoundingFrustum viewFrustum = new BoundingFrustum(CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                
                // Restores the original planes and matrices so the later passes see the camera
                // unchanged.
                CurrentCamera.FarPlane = tempClip;
                CurrentCamera.NearPlane = tempNear;
                CurrentCamera.Update();

                // Frustum corners moved into light view space; the box around them sizes the
                // orthographic projection.
                Vector3[] viewVerts = viewFrustum.GetCorners();
                for (int i = 0; i < viewVerts.Length; i++)
                {
                    viewVerts[i] = Vector3.Transform(viewVerts[i], lightView);
                }

                BoundingBox bb = new BoundingBox();
                bb.Set(viewVerts);

                Vector3 lightSize = bb.Max - bb.Min;
                // Width and height from the box extents, far plane from the depth extent; e.g. Min
                // (-10,-5,-30) and Max (10,5,-2) give 20 by 10 with far plane 28, near plane from
                // the camera.
                lightProj = Matrix.CreateOrthographic(lightSize.X, lightSize.Y, CurrentCamera.NearPlane, Math.Abs(lightSize.Z));

                // Use properties of bb to compute view and proj
                Matrix centerTrans = Matrix.CreateTranslation(bb.Min.X + lightSize.X / 2, bb.Min.Y + lightSize.Y / 2, bb.Min.Z);
                // The box centre in X and Y at its Min.Z face is mapped back to world space
                // through the inverse light view; the light is placed there and looks along
                // +lightDirection.
                Vector3 lightPos = Vector3.Transform(centerTrans.Translation, Matrix.Invert(lightView));
                lightView = Matrix.CreateLookAt(lightPos, lightPos + lightDirection, Vector3.Up);

                // Light depth range handed to the shaders.
                m_LightFarClip.SetValue(Math.Abs(lightSize.Z));

                // Maps from the current camera's clip space back to world space (inverse
                // projection, then inverse view) and on into the light's clip space, so shaders
                // can look up the shadow map from camera clip coordinates.
                m_LightTransform.SetValue(Matrix.Invert(CurrentCamera.ProjectionMatrix) * Matrix.Invert(CurrentCamera.ViewMatrix) * lightView * lightProj);
                m_ShadowLightPos.SetValue(new Vector4(lightPos, 1.0f));

                m_ShadowDepthBiasParam.SetValue(m_shadowDepthBias);
            }

            // High runs the draw loop NUM_SHADOW_MAPS (4) times; each run draws into the target
            // Render bound, the first shadow map.
            int numShadowIterations = 1;
            if (Options.ShadowDetail == DetailLevel.High)
            {
                numShadowIterations = NUM_SHADOW_MAPS;
            }

            for (int i = 0; i < numShadowIterations; i++)
            {
                // Non-skinned and skinned casters need different techniques, so the technique is
                // switched between the two loops.
                m_shadowEffect.CurrentTechnique = m_createShadowMapTech;

                // Render non-skinned shadow casting objects
                foreach (RenderEntry entry in shadowCasters)
                {
                    for (int j = 0; j < entry.Models.Length; j++)
                    {
                        Matrix localM;
                        localM = entry.Transforms[j];
                        // Copy of the world matrix with translation and projective terms cleared
                        // and M44 = 1; its inverse-transpose transforms normals independent of
                        // position. E.g. uniform scale 2 with translation (5,0,2) gives a normal
                        // matrix of scale 0.5.
                        localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                        localM.M44 = 1.0f;

                        // Matrices are set through the standard-effect handles before drawing with
                        // the shadow effect.
                        m_World.SetValue(entry.Transforms[j]);
                        m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                        m_WorldView.SetValue(entry.Transforms[j] * lightView);
                        m_WorldViewProj.SetValue(entry.Transforms[j] * lightView * lightProj);

                        foreach (ModelMesh mesh in entry.Models[j].Meshes)
                        {
                            // Meshes whose name contains "transform" are skipped in every pass.
                            if (!mesh.Name.Contains("transform"))
                            {
                                for (int k = 0; k < mesh.MeshParts.Count; k++)
                                {
                                    // A mesh part keeps the last effect assigned to it, so each
                                    // pass assigns its own effect before Draw.
                                    if (mesh.MeshParts[k].Effect != m_shadowEffect)
                                    {
                                        mesh.MeshParts[k].Effect = m_shadowEffect;
                                    }
                                }

                                mesh.Draw();
                            }
                        }
                    }
                }

                // Level geometry casts shadows only at High; its parts' own effects are parked in
                // Tag and put back after drawing so RenderLevel still draws them with those
                // effects.
                if (Options.ShadowDetail == DetailLevel.High
                    && m_level != null
                    && m_level.Level != null)
                {
                    // Level geometry is already in world space, so the world matrix is identity.
                    m_World.SetValue(Matrix.Identity);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Identity));
                    m_WorldView.SetValue(lightView);
                    m_WorldViewProj.SetValue(lightView * lightProj);

                    foreach (ModelMesh mesh in m_level.Level.LevelModel.Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            foreach (ModelMeshPart meshPart in mesh.MeshParts)
                            {
                                // Overwrites whatever the part's Tag held before.
                                meshPart.Tag = meshPart.Effect;
                                meshPart.Effect = m_shadowEffect;
                            }

                            mesh.Draw();

                            foreach (ModelMeshPart meshPart in mesh.MeshParts)
                            {
                                meshPart.Effect = (Effect)meshPart.Tag;
                            }
                        }
                    }
                }

                m_shadowEffect.CurrentTechnique = m_createShadowMapSkinnedTech;

                // Render skinned shadow casting objects
                foreach (RenderEntry entry in shadowCastersSkinned)
                {
                    for (int j = 0; j < entry.Models.Length; j++)
                    {
                        Matrix localM;
                        localM = entry.Transforms[j];
                        localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                        localM.M44 = 1.0f;

                        m_World.SetValue(entry.Transforms[j]);
                        m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                        m_WorldView.SetValue(entry.Transforms[j] * lightView);
                        m_WorldViewProj.SetValue(entry.Transforms[j] * lightView * lightProj);
                        // Skinning palette for the shadow effect's skinned technique.
                        m_Bones.SetValue(entry.SkinningTransforms);

                        foreach (ModelMesh mesh in entry.Models[j].Meshes)
                        {
                            if (!mesh.Name.Contains("transform"))
                            {
                                for (int k = 0; k < mesh.MeshParts.Count; k++)
                                {
                                    if (mesh.MeshParts[k].Effect != m_shadowEffect)
                                    {
                                        mesh.MeshParts[k].Effect = m_shadowEffect;
                                    }
                                }

                                mesh.Draw();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders the skybox entities.
        /// </summary>
        public void RenderSkybox()
        {
            // Set the culling appropriately
            m_deviceManager.GraphicsDevice.RenderState.CullMode = CullMode.None;
            // No culling and no depth writes, so the box is visible from inside and never hides
            // later geometry.
            m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            // Zero out translation
            Matrix view = CurrentCamera.ViewMatrix;
            // Removing the view translation keeps the skybox centred on the camera wherever it
            // moves.
            view.Translation = Vector3.Zero;

            m_skyboxEffect.CurrentTechnique = m_skyboxTech;

            foreach (RenderEntry entry in skyboxEntities)
            {
                for (int i = 0; i < entry.Models.Length; i++)
                {
                    m_WorldView.SetValue(entry.Transforms[i] * view);
                    m_WorldViewProj.SetValue(entry.Transforms[i] * view * CurrentCamera.ProjectionMatrix);
                    // One texture per model; a model beyond the end of Textures is drawn with
                    // null.
                    m_SkyboxBaseTexture.SetValue(i < entry.Textures.Length ? entry.Textures[i] : null);

                    foreach (ModelMesh mesh in entry.Models[i].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int j = 0; j < mesh.MeshParts.Count; j++)
                            {
                                // Assigned unconditionally, unlike the other passes.
                                mesh.MeshParts[j].Effect = m_skyboxEffect;
                            }

                            mesh.Draw();
                        }
                    }
                }
            }

            // Reset some states
            m_deviceManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            // Restores the defaults the other passes assume.
            m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// Renders the toon normal texture for use in edge detection.
        /// </summary>
        public void RenderToonNormalTexture()
        {
            // Draws toon models' normals and depth into the scratch target bound by Render;
            // RenderToon and RenderEdge read the result as m_ScratchTexture.
            m_toonEffect.CurrentTechnique = m_toonTechNormalDepth;

            // Far plane is needed here as well as in Render because this method can be called on
            // its own.
            m_FarClip.SetValue(CurrentCamera.FarPlane);
            foreach (RenderEntry entry in toonEntities)
            {
                for (int j = 0; j < entry.Models.Length; j++)
                {
                    Matrix localM;
                    localM = entry.Transforms[j];
                    localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                    localM.M44 = 1.0f;

                    m_World.SetValue(entry.Transforms[j]);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                    m_WorldView.SetValue(entry.Transforms[j] * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Transforms[j] * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);

                    foreach (ModelMesh mesh in entry.Models[j].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int k = 0; k < mesh.MeshParts.Count; k++)
                            {
                                if (mesh.MeshParts[k].Effect != m_toonEffect)
                                {
                                    mesh.MeshParts[k].Effect = m_toonEffect;
                                }
                            }

                            mesh.Draw();
                        }
                    }
                }
            }

            // Skinned toon models use the skinned variant and also set the bone palette.
            m_toonEffect.CurrentTechnique = m_toonTechNormalDepthSkinned;
            foreach (RenderEntry entry in toonSkinnedEntities)
            {
                for (int j = 0; j < entry.Models.Length; j++)
                {
                    Matrix localM;
                    localM = entry.Transforms[j];
                    localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                    localM.M44 = 1.0f;

                    m_World.SetValue(entry.Transforms[j]);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                    m_WorldView.SetValue(entry.Transforms[j] * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Transforms[j] * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                    m_Bones.SetValue(entry.SkinningTransforms);

                    foreach (ModelMesh mesh in entry.Models[j].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int k = 0; k < mesh.MeshParts.Count; k++)
                            {
                                if (mesh.MeshParts[k].Effect != m_toonEffect)
                                {
                                    mesh.MeshParts[k].Effect = m_toonEffect;
                                }
                            }

                            mesh.Draw();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders the toon entities.
        /// </summary>
        public void RenderToon()
        {
            // Medium selects the technique that reads the normal-depth texture; Low, High and Off
            // use the plain one, and High gets its outlines from RenderEdge instead.
            if (Options.ToonDetail == DetailLevel.Medium)
            {
                m_toonEffect.CurrentTechnique = m_toonTechRenderWithEdge;
            }
            else
            {
                m_toonEffect.CurrentTechnique = m_toonTechRender;
            }

            // Last texture bound to the toon effect, shared by both loops so an unchanged texture
            // is not set again. Textures needs at least as many items as Models here, since it is
            // indexed without a length check.
            Texture lastTexture = null;

            // Normal-depth texture resolved in Render before this pass.
            m_NormalDepthTexture.SetValue(m_ScratchTexture);

            foreach (RenderEntry entry in toonEntities)
            {
                for (int i = 0; i < entry.Models.Length; i++)
                {
                    Matrix localM;
                    localM = entry.Transforms[i];
                    localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                    localM.M44 = 1.0f;

                    m_World.SetValue(entry.Transforms[i]);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                    m_WorldView.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);

                    if (lastTexture != entry.Textures[i])
                    {
                        m_ToonBaseTexture.SetValue(entry.Textures[i]);
                        lastTexture = entry.Textures[i];
                    }

                    m_Alpha.SetValue(entry.Alpha);
                    m_RimLightFactor.SetValue(entry.RimLightFactor);
                    m_Glossiness.SetValue(entry.Glossiness);
                    // Shadows only for receivers and only when shadow detail is above Low.
                    m_ApplyShadowMap.SetValue(entry.ApplyShadowMap && Options.ShadowDetail != DetailLevel.Low);
                    m_TexCoordScale.SetValue(entry.TexCoordScale);
                    // Per-entry outline width: the outline weight divided by backbuffer width and
                    // height, replacing the per-frame texel offset.
                    m_TexelOffset.SetValue(new Vector4(entry.ToonOutlineWeight / m_BackBufferWidth, entry.ToonOutlineWeight / m_BackBufferHeight, 1, 1));

                    foreach (ModelMesh mesh in entry.Models[i].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int j = 0; j < mesh.MeshParts.Count; j++)
                            {
                                if (mesh.MeshParts[j].Effect != m_toonEffect)
                                {
                                    mesh.MeshParts[j].Effect = m_toonEffect;
                                }
                            }

                            mesh.Draw();
                        }
                    }
                }
            }

            // Skinned toon models pick the technique the same way as the non-skinned ones above.
            if (Options.ToonDetail == DetailLevel.Medium)
            {
                m_toonEffect.CurrentTechnique = m_toonTechRenderWithEdgeSkinned;
            }
            else
            {
                m_toonEffect.CurrentTechnique = m_toonTechRenderSkinned;
            }

            foreach (RenderEntry entry in toonSkinnedEntities)
            {
                for (int i = 0; i < entry.Models.Length; i++)
                {
                    Matrix localM;
                    localM = entry.Transforms[i];
                    localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                    localM.M44 = 1.0f;

                    m_World.SetValue(entry.Transforms[i]);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                    m_WorldView.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                    m_Bones.SetValue(entry.SkinningTransforms);

                    if (lastTexture != entry.Textures[i])
                    {
                        m_ToonBaseTexture.SetValue(entry.Textures[i]);
                        lastTexture = entry.Textures[i];
                    }

                    m_Alpha.SetValue(entry.Alpha);
                    m_RimLightFactor.SetValue(entry.RimLightFactor);
                    m_Glossiness.SetValue(entry.Glossiness);
                    m_ApplyShadowMap.SetValue(entry.ApplyShadowMap && Options.ShadowDetail != DetailLevel.Low);
                    m_TexCoordScale.SetValue(entry.TexCoordScale);
                    m_TexelOffset.SetValue(new Vector4(entry.ToonOutlineWeight / m_BackBufferWidth, entry.ToonOutlineWeight / m_BackBufferHeight, 1, 1));

                    foreach (ModelMesh mesh in entry.Models[i].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int j = 0; j < mesh.MeshParts.Count; j++)
                            {
                                if (mesh.MeshParts[j].Effect != m_toonEffect)
                                {
                                    mesh.MeshParts[j].Effect = m_toonEffect;
                                }
                            }

                            mesh.Draw();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders the level.
        /// </summary>
        public void RenderLevel()
        {
            // Terrain is drawn with the world effect only when a level with terrain is set.
            if (m_level != null && m_level.Terrain != null)
            {
                m_World.SetValue(Matrix.Identity);
                m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Identity));
                m_WorldView.SetValue(CurrentCamera.ViewMatrix);
                m_WorldViewProj.SetValue(CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);

                m_worldEffect.CurrentTechnique = m_worldTech;
                // Fixed texture scale of 15 on every axis.
                m_WorldTexScale.SetValue(new Vector3(15, 15, 15));
                m_WorldTexSize.SetValue(new Vector2(m_level.Terrain.Width, m_level.Terrain.Height));
                m_WorldFrontWallTexture.SetValue(Root.Instance.ResourceManager.GetTexture(m_level.FrontWallTexture));
                m_WorldSideWallTexture.SetValue(Root.Instance.ResourceManager.GetTexture(m_level.SideWallTexture));
                m_WorldFloorTexture.SetValue(Root.Instance.ResourceManager.GetTexture(m_level.FloorTexture));
                m_WorldCeilingTexture.SetValue(Root.Instance.ResourceManager.GetTexture(m_level.CeilingTexture));

                // The terrain is drawn with raw buffers, so the effect and its first pass are
                // begun and ended by hand.
                m_worldEffect.Begin();
                m_worldEffect.CurrentTechnique.Passes[0].Begin();

                // A grid of W by H vertices has (W-1)(H-1) cells of two triangles each; e.g. 64 by
                // 64 gives 7938 triangles and 23814 indices.
                int numTriangles = 2 * (m_level.Terrain.Width - 1) * (m_level.Terrain.Height - 1);

                // Stride 24 must equal the size of the terrain's Vertex layout.
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_level.Terrain.VertexBuffer, 0, 24);
                m_deviceManager.GraphicsDevice.VertexDeclaration = m_levelVertDecl;
                m_deviceManager.GraphicsDevice.Indices = m_level.Terrain.IndexBuffer;
                // Draws from index 0 and reports numTriangles * 3 as the vertex range, starting at
                // vertex 0.
                m_deviceManager.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numTriangles * 3, 0, numTriangles);

                m_worldEffect.CurrentTechnique.Passes[0].End();
                m_worldEffect.End();
            }

            // The level model keeps the effects stored in its own mesh parts; only each part's
            // current technique is set from the standard effect's choice.
            if (m_level != null && m_level.Level != null)
            {
                if (Options.LightingDetail == DetailLevel.Off)
                {
                    m_standardEffect.CurrentTechnique = m_standardPerVertexTech;
                }
                else
                {
                    m_standardEffect.CurrentTechnique = m_standardPerPixelTech;
                }

                m_World.SetValue(Matrix.Identity);
                m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Identity));
                m_WorldView.SetValue(CurrentCamera.ViewMatrix);
                m_WorldViewProj.SetValue(CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                // Fixed level material: no rim light, opaque, zero brightness and gloss, texture
                // coordinates unscaled.
                m_RimLightFactor.SetValue(0.0f);
                m_Alpha.SetValue(1.0f);
                m_Brightness.SetValue(0.0f);
                m_Glossiness.SetValue(0.0f);
                m_ApplyShadowMap.SetValue(Options.ShadowDetail != DetailLevel.Low);
                m_TexCoordScale.SetValue(new Vector2(1.0f));

                foreach (ModelMesh mesh in m_level.Level.LevelModel.Meshes)
                {
                    if (!mesh.Name.Contains("transform"))
                    {
                        foreach (ModelMeshPart meshPart in mesh.MeshParts)
                        {
                            meshPart.Effect.CurrentTechnique = m_standardEffect.CurrentTechnique;
                        }

                        mesh.Draw();
                    }
                }
            }
        }

        /// <summary>
        /// Renders the standard entities.
        /// </summary>
        public void RenderStandard()
        {
            // Per-vertex lighting only when lighting detail is Off; Low, Medium and High all use
            // per-pixel.
            if (Options.LightingDetail == DetailLevel.Off)
            {
                m_standardEffect.CurrentTechnique = m_standardPerVertexTech;
            }
            else
            {
                m_standardEffect.CurrentTechnique = m_standardPerPixelTech;
            }

            foreach (RenderEntry entry in standardEntities)
            {
                for (int i = 0; i < entry.Models.Length; i++)
                {
                    Matrix localM;
                    localM = entry.Transforms[i];
                    localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                    localM.M44 = 1.0f;

                    m_World.SetValue(entry.Transforms[i]);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                    m_WorldView.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                    // One texture per model; a model beyond the end of Textures is drawn with
                    // null.
                    m_BaseTexture.SetValue(i < entry.Textures.Length ? entry.Textures[i] : null);
                    m_Alpha.SetValue(entry.Alpha);
                    m_RimLightFactor.SetValue(entry.RimLightFactor);
                    m_Brightness.SetValue(entry.Brightness);
                    m_Glossiness.SetValue(entry.Glossiness);
                    m_ApplyShadowMap.SetValue(entry.ApplyShadowMap && Options.ShadowDetail != DetailLevel.Low);
                    m_TexCoordScale.SetValue(entry.TexCoordScale);

                    foreach (ModelMesh mesh in entry.Models[i].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int j = 0; j < mesh.MeshParts.Count; j++)
                            {
                                if (mesh.MeshParts[j].Effect != m_standardEffect)
                                {
                                    mesh.MeshParts[j].Effect = m_standardEffect;
                                }
                            }

                            mesh.Draw();
                        }
                    }
                }
            }

            // Skinned entities pick the technique the same way and also set the bone palette.
            if (Options.LightingDetail == DetailLevel.Off)
            {
                m_standardEffect.CurrentTechnique = m_standardSkinnedPerVertexTech;
            }
            else
            {
                m_standardEffect.CurrentTechnique = m_standardSkinnedPerPixelTech;
            }

            foreach (RenderEntry entry in standardSkinnedEntities)
            {
                for (int i = 0; i < entry.Models.Length; i++)
                {
                    Matrix localM;
                    localM = entry.Transforms[i];
                    localM.M14 = localM.M24 = localM.M34 = localM.M41 = localM.M42 = localM.M43 = 0.0f;
                    localM.M44 = 1.0f;

                    m_World.SetValue(entry.Transforms[i]);
                    m_WorldInvTrans.SetValue(Matrix.Transpose(Matrix.Invert(localM)));
                    m_WorldView.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Transforms[i] * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);
                    m_BaseTexture.SetValue(i < entry.Textures.Length ? entry.Textures[i] : null);
                    m_Alpha.SetValue(entry.Alpha);
                    m_RimLightFactor.SetValue(entry.RimLightFactor);
                    m_Brightness.SetValue(entry.Brightness);
                    m_Bones.SetValue(entry.SkinningTransforms);
                    m_Glossiness.SetValue(entry.Glossiness);
                    m_ApplyShadowMap.SetValue(entry.ApplyShadowMap && Options.ShadowDetail != DetailLevel.Low);
                    m_TexCoordScale.SetValue(entry.TexCoordScale);

                    foreach (ModelMesh mesh in entry.Models[i].Meshes)
                    {
                        if (!mesh.Name.Contains("transform"))
                        {
                            for (int j = 0; j < mesh.MeshParts.Count; j++)
                            {
                                if (mesh.MeshParts[j].Effect != m_standardEffect)
                                {
                                    mesh.MeshParts[j].Effect = m_standardEffect;
                                }
                            }

                            mesh.Draw();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders the line entities.
        /// </summary>
        public void RenderLines()
        {
            // Lines are drawn with the line effect's first pass, begun once around all lines.
            m_lineEffect.CurrentTechnique = m_lineTech;

            m_lineEffect.Begin();
            m_lineTech.Passes[0].Begin();

            // The lines go through the quad's buffer: keep the quad to put it back
            VertexPosTex[] quadVerts = (VertexPosTex[])m_quadVerts.Clone();

            // Each line writes its endpoints into the first two quad vertices and uploads all
            // four; only those two are drawn.
            foreach (RenderEntry entry in lineEntities)
            {
                m_quadVerts[0].Position = entry.LineStart;
                m_quadVerts[0].TexCoords.X = 0.0f;
                m_quadVerts[0].TexCoords.Y = 0.0f;
                m_quadVerts[1].Position = entry.LineEnd;
                m_quadVerts[1].TexCoords.X = 1.0f;
                m_quadVerts[1].TexCoords.Y = 0.0f;

                m_quadVB.SetData(m_quadVerts);
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_quadVB, 0, VertexPosTex.SizeInBytes);
                m_deviceManager.GraphicsDevice.VertexDeclaration = m_quadVertDecl;
                // Commits parameter changes made inside the active pass.
                m_lineEffect.CommitChanges();

                // One line primitive from the first two vertices.
                m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.LineList, 0, 1);
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(null, 0, 0);
            }

            m_lineTech.Passes[0].End();
            m_lineEffect.End();

            // The saved copy is put back only when lines overwrote the buffer, so particles,
            // sprites and UI draw the quad again.
            if (lineEntities.Count > 0)
            {
                m_quadVerts = quadVerts;
                m_quadVB.SetData(m_quadVerts);
            }
        }

        /// <summary>
        /// Renders the particle entities.
        /// </summary>
        public void RenderParticles()
        {
            // High toon detail switches particles to the technique that also fills normal-depth
            // data.
            bool useNormalDepth = (Options.ToonDetail == DetailLevel.High);

            // Sort particles by distance from the camera
            List<RenderEntry> tempList = new List<RenderEntry>();
            List<RenderEntry> particleSortedList = particles;
            if (useNormalDepth)
            {
                m_particleEffect.CurrentTechnique = m_particleNormalDepthTech;
            }
            else
            {
                m_particleEffect.CurrentTechnique = m_particleTech;
            }

            foreach (RenderEntry entry in particles)
            {
                // Squared distance from the camera stored in all three components of
                // TransformedPosition; only Z is read, and squaring keeps the order without a
                // square root.
                entry.TransformedPosition = new Vector3(Vector3.DistanceSquared(entry.Transforms[0].Translation, CurrentCamera.Position));
                
                // Add ourselves to the list sorting by distance
                int i;
                // Insertion into a list sorted by descending distance, farthest first, so blended
                // particles draw back to front. E.g. distances 9, 4, 16 give [16, 9, 4]; a later 9
                // goes before the existing 9.
                for (i = 0; i < tempList.Count; i++)
                {
                    if (entry.TransformedPosition.Z >= tempList[i].TransformedPosition.Z)
                    {
                        break;
                    }
                }

                tempList.Insert(i, entry);
            }

            particleSortedList = tempList;

            // Every particle is the standard quad drawn as a two-triangle strip, sized in the
            // shader from QuadOffsets.
            m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_quadVB, 0, VertexPosTex.SizeInBytes);
            m_deviceManager.GraphicsDevice.VertexDeclaration = m_quadVertDecl;
            // Culling is off so a billboard is drawn whichever way it winds.
            m_deviceManager.GraphicsDevice.RenderState.CullMode = CullMode.None;
            m_deviceManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            Matrix localMatrix;

            {
                Texture lastTexture = null;

                m_particleEffect.Begin();
                m_particleEffect.CurrentTechnique.Passes[0].Begin();

                foreach (RenderEntry entry in particleSortedList)
                {
                    // Create billboard matrix
                    if (alignedParticles.Contains(entry))
                    {
                        // Aligned particles rotate only about their own forward axis; the others
                        // face the camera fully.
                        localMatrix = Matrix.CreateConstrainedBillboard(entry.Transforms[0].Translation, CurrentCamera.Position, entry.Orientation.Forward, CurrentCamera.Direction, entry.Orientation.Forward);
                    }
                    else
                    {
                    localMatrix = Matrix.CreateBillboard(entry.Transforms[0].Translation, CurrentCamera.Position, CurrentCamera.Up, CurrentCamera.Direction);
                    }

                    // Applied in order: scale, rotation, billboard placement, then view and
                    // projection.
                    m_WorldView.SetValue(entry.Scale * entry.Rotation * localMatrix * CurrentCamera.ViewMatrix);
                    m_WorldViewProj.SetValue(entry.Scale * entry.Rotation * localMatrix * CurrentCamera.ViewMatrix * CurrentCamera.ProjectionMatrix);

                    // Texture only set when it changes; the list is ordered by distance, not
                    // texture.
                    if (entry.Textures[0] != lastTexture)
                    {
                        m_ParticleBaseTexture.SetValue(entry.Textures[0]);
                        lastTexture = entry.Textures[0];
                    }
                    // Packed as (half width, half height, width, height).
                    m_QuadOffsets.SetValue(new Vector4(entry.QuadWidth / 2.0f, entry.QuadHeight / 2.0f, entry.QuadWidth, entry.QuadHeight));
                    m_Brightness.SetValue(entry.Brightness);
                    m_Alpha.SetValue(entry.Alpha);
                    m_TexCoordScale.SetValue(entry.TexCoordScale);
                    m_SpriteSizeScale.SetValue(entry.SpriteSizeScale);
                    m_SpriteOffset.SetValue(entry.SpriteOffset);
                    // Needed because parameters change inside an active pass.
                    m_particleEffect.CommitChanges();

                    m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                }

                m_particleEffect.CurrentTechnique.Passes[0].End();
                m_particleEffect.End();

                // Restores the blend and cull states and unbinds the quad for later passes.
                m_deviceManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(null, 0, 0);

                m_deviceManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            }
        }

        /// <summary>
        /// Renders the edges for toon shaded objects.
        /// </summary>
        public void RenderEdge()
        {
            // Only at High: composites m_SceneRT with edges found in the normal-depth texture onto
            // the backbuffer.
            if (Options.ToonDetail == DetailLevel.High)
            {
                // Full-resolution texel size for the edge filter, e.g. (1/1280, 1/720, 1280, 720).
                m_TexelOffset.SetValue(new Vector4(1.0f / m_BackBufferWidth, 1.0f / m_BackBufferHeight, m_BackBufferWidth, m_BackBufferHeight));
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_fullscreenQuadVB, 0, VertexPosTex.SizeInBytes);
                m_deviceManager.GraphicsDevice.VertexDeclaration = m_quadVertDecl;

                // Fullscreen quad must not write depth.
                m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                // Binding the backbuffer unbinds m_SceneRT so GetTexture below can resolve it.
                m_deviceManager.GraphicsDevice.SetRenderTarget(0, null);
                m_deviceManager.GraphicsDevice.Clear(Color.Black);

                m_SceneTex = m_SceneRT.GetTexture();
                m_SceneTexture.SetValue(m_SceneTex);
                m_NormalDepthTexture.SetValue(m_ScratchTexture);

                m_postprocessEffect.CurrentTechnique = m_edgeTech;
                m_postprocessEffect.Begin();
                m_edgeTech.Passes[0].Begin();
                m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                m_edgeTech.Passes[0].End();
                m_postprocessEffect.End();

                // Unbinds the fullscreen quad.
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(null, 0, VertexPosTex.SizeInBytes);

                m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            }
        }

        /// <summary>
        /// Renders any glow on the scene.
        /// </summary>
        public void RenderGlow()
        {
            // Runs only with glow enabled, leaving the scene in m_SceneRT otherwise untouched by
            // this method.
            if (Options.Glow)
            {
                // Depth writes are saved and switched off for the fullscreen quads, then restored
                // at the end.
                bool originalDepth = m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable;
                m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

                #region Downsample and Color Only
                // Downsample to get rid of minor features
                m_deviceManager.GraphicsDevice.SetRenderTarget(0, m_DownsampledRT);
                // Binding the downsample target unbinds m_SceneRT, so its texture can be resolved
                // next.
                m_deviceManager.GraphicsDevice.Clear(Color.Black);

                m_SceneTex = m_SceneRT.GetTexture();
                m_SceneTexture.SetValue(m_SceneTex);

                // Render fullscreen quad
                m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_fullscreenQuadVB, 0, VertexPosTex.SizeInBytes);
                // All three glow steps draw the shifted fullscreen quad.
                m_deviceManager.GraphicsDevice.VertexDeclaration = m_quadVertDecl;

                m_postprocessEffect.CurrentTechnique = m_downsampleTech;
                m_postprocessEffect.Begin();
                m_downsampleTech.Passes[0].Begin();
                m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                m_downsampleTech.Passes[0].End();
                m_postprocessEffect.End();
                #endregion

                #region Blur
                // Blur initial downsampled scene
                m_deviceManager.GraphicsDevice.SetRenderTarget(0, m_BlurRT);
                m_deviceManager.GraphicsDevice.Clear(Color.Black);

                // Make the blur pass add
                m_deviceManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                // Blur output is added onto the cleared target: source weighted by its alpha,
                // destination kept at full weight.
                m_deviceManager.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                m_deviceManager.GraphicsDevice.RenderState.DestinationBlend = Blend.One;

                // Downsample result resolved after its target was switched away from.
                m_DownsampledTex = m_DownsampledRT.GetTexture();
                m_DownsampleTexture.SetValue(m_DownsampledTex);

                m_postprocessEffect.CurrentTechnique = m_blurTech;
                m_postprocessEffect.Begin();
                m_blurTech.Passes[0].Begin();
                m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                m_blurTech.Passes[0].End();
                m_postprocessEffect.End();
                #endregion

                #region Additively blend with scene
                // Add the blurred image to the fullscreen scene
                m_deviceManager.GraphicsDevice.SetRenderTarget(0, null);
                // Final glow pass goes to the backbuffer after clearing it black.
                m_deviceManager.GraphicsDevice.Clear(Color.Black);

                m_BlurTex = m_BlurRT.GetTexture();
                m_BlurTexture.SetValue(m_BlurTex);

                m_postprocessEffect.CurrentTechnique = m_glowTech;
                m_postprocessEffect.Begin();
                m_glowTech.Passes[0].Begin();
                m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
                m_glowTech.Passes[0].End();
                m_postprocessEffect.End();
                #endregion

                // Restores the blend state Render set for the scene passes and the saved depth
                // write flag.
                m_deviceManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                m_deviceManager.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                m_deviceManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                m_deviceManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = originalDepth;
            }
        }

        /// <summary>
        /// Draws screen-space sprites with depth testing off, each as the standard quad placed by
        /// QuadOffsets.
        /// </summary>
        public void RenderSprites()
        {
            m_spriteEffect.CurrentTechnique = m_spriteTech;
            m_deviceManager.GraphicsDevice.RenderState.DepthBufferEnable = false;

            m_spriteEffect.Begin();
            m_spriteTech.Passes[0].Begin();

            foreach (RenderEntry entry in spriteEntities)
            {
                // Entries without textures are skipped; Textures[0] is read, so an empty array is
                // not allowed.
                if (entry.Textures != null && entry.Textures[0] != null)
                {
                    m_SpriteTexture.SetValue(entry.Textures[0]);
                    m_Alpha.SetValue(entry.Alpha);
                    m_Brightness.SetValue(entry.Brightness);
                    m_SpriteSizeScale.SetValue(entry.SpriteSizeScale);
                    m_SpriteOffset.SetValue(entry.SpriteOffset);

                    // QuadPosX and QuadPosY are screen fractions; the quad's size as a fraction of
                    // the backbuffer shifts them by half for Center and in full for Right or
                    // Bottom, while Left and Top keep the position.
                    float x = entry.QuadPosX;
                    if (entry.AlignX == Align.Center)
                    {
                        x -= entry.QuadWidth / m_BackBufferWidth / 2.0f;
                    }
                    else if (entry.AlignX == Align.Right)
                    {
                        x -= entry.QuadWidth / m_BackBufferWidth;
                    }
                    float y = entry.QuadPosY;
                    if (entry.AlignY == Align.Center)
                    {
                        y -= entry.QuadHeight / m_BackBufferHeight / 2.0f;
                    }
                    else if (entry.AlignY == Align.Bottom)
                    {
                        y -= entry.QuadHeight / m_BackBufferHeight;
                    }
                    // Packed as (x, y, width fraction, height fraction).
                    m_QuadOffsets.SetValue(new Vector4(x, y, entry.QuadWidth / m_BackBufferWidth, entry.QuadHeight / m_BackBufferHeight));
                    m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_quadVB, 0, VertexPosTex.SizeInBytes);
                    m_deviceManager.GraphicsDevice.VertexDeclaration = m_quadVertDecl;
                    // Needed because parameters change inside an active pass.
                    m_spriteEffect.CommitChanges();

                    m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);

                    m_deviceManager.GraphicsDevice.Vertices[0].SetSource(null, 0, VertexPosTex.SizeInBytes);
                }
            }

            m_spriteTech.Passes[0].End();
            m_spriteEffect.End();

            // Restores depth testing for later passes.
            m_deviceManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
        }

        /// <summary>
        /// Renders the UI elements.
        /// </summary>
        public void RenderUI()
        {
            // Quad alignment uses the title-safe area's size, while QuadOffsets below still
            // divides sizes by the full backbuffer.
            int w = m_deviceManager.GraphicsDevice.Viewport.TitleSafeArea.Width;
            int h = m_deviceManager.GraphicsDevice.Viewport.TitleSafeArea.Height;
            // Title-safe origin as a screen fraction, e.g. X = 64 on a 1280-wide backbuffer gives
            // 0.05.
            float titleSafeX = (float)m_deviceManager.GraphicsDevice.Viewport.TitleSafeArea.X / (float)m_BackBufferWidth;
            float titleSafeY = (float)m_deviceManager.GraphicsDevice.Viewport.TitleSafeArea.Y / (float)m_BackBufferHeight;

            m_uiEffect.CurrentTechnique = m_uiTech;

            m_deviceManager.GraphicsDevice.RenderState.DepthBufferEnable = false;

            m_uiEffect.Begin();
            m_uiTech.Passes[0].Begin();

            // Render UI Elements
            foreach (RenderEntry entry in uiRenderElements)
            {
                if (entry.Textures != null && entry.Textures[0] != null)
                {
                    m_UITexture.SetValue(entry.Textures[0]);
                    m_Alpha.SetValue(entry.Alpha);
                    m_Brightness.SetValue(entry.Brightness);
                    m_TexCoordScale.SetValue(entry.TexCoordScale);

                    float x = entry.QuadPosX;
                    if (entry.AlignX == Align.Center)
                    {
                        // Center shifts left by half the quad width over the safe width and right
                        // by half the safe origin; Left and Top add no title-safe shift.
                        x -= entry.QuadWidth / w / 2.0f;
                        x += titleSafeX / 2.0f;
                    }
                    else if (entry.AlignX == Align.Right)
                    {
                        // Right alignment shifts by the full quad width and the full safe origin.
                        x -= entry.QuadWidth / w;
                        x += titleSafeX;
                    }
                    float y = entry.QuadPosY;
                    if (entry.AlignY == Align.Center)
                    {
                        // Vertical alignment follows the same rule as horizontal.
                        y -= entry.QuadHeight / h / 2.0f;
                        y += titleSafeY / 2.0f;
                    }
                    else if (entry.AlignY == Align.Bottom)
                    {
                        y -= entry.QuadHeight / h;
                        y += titleSafeY;
                    }
                    // Packed as (x, y, width fraction, height fraction).
                    m_QuadOffsets.SetValue(new Vector4(x, y, entry.QuadWidth / m_BackBufferWidth, entry.QuadHeight / m_BackBufferHeight));
                    m_deviceManager.GraphicsDevice.Vertices[0].SetSource(m_quadVB, 0, VertexPosTex.SizeInBytes);
                    m_deviceManager.GraphicsDevice.VertexDeclaration = m_quadVertDecl;
                    m_uiEffect.CommitChanges();

                    m_deviceManager.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);

                    m_deviceManager.GraphicsDevice.Vertices[0].SetSource(null, 0, 0);
                }
            }

            m_uiTech.Passes[0].End();
            m_uiEffect.End();

            // One SpriteBatch batch per font; fonts the resource manager cannot find are skipped
            // with all their captions.
            foreach (Handle font in textElements.Keys)
            {
                SpriteFont spriteFont = Root.Instance.ResourceManager.GetFont(font);
                if (spriteFont != null)
                {
                    // Deferred keeps draw order; with SaveStateMode.None the batch's changes to
                    // render states are not undone, and only depth testing is restored below.
                    m_spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                    foreach (RenderEntry entry in textElements[font])
                    {
                        // Same alignment as the UI quads but without the title-safe shift, which
                        // is added in pixels further down.
                        float x = entry.QuadPosX;
                        if (entry.AlignX == Align.Center)
                        {
                            x -= entry.QuadWidth / w / 2.0f;
                        }
                        else if (entry.AlignX == Align.Right)
                        {
                            x -= entry.QuadWidth / w;
                        }
                        float y = entry.QuadPosY;
                        if (entry.AlignY == Align.Center)
                        {
                            y -= entry.QuadHeight / h / 2.0f;
                        }
                        else if (entry.AlignY == Align.Bottom)
                        {
                            y -= entry.QuadHeight / h;
                        }

                        // Get the text position relative to the UI element
                        Vector2 localPos = new Vector2(entry.QuadWidth, entry.QuadHeight) * entry.TextPosition;

                        // Now the global position
                        Vector2 globalPos = new Vector2(x * w, y * h);

                        // Get the text size
                        Vector2 textSize = spriteFont.MeasureString(entry.UIElementCaption);

                        // Now add all of these up to get final position, starting with global pos
                        Vector2 finalPos = globalPos + localPos;

                        // Horizontal text alignment
                        if (entry.TextAlignX == Align.Center)
                        {
                            // Centres the text in the quad, e.g. quad width 200 and text width 80
                            // add 60; Right alignment would add 120.
                            finalPos.X += entry.QuadWidth / 2.0f - textSize.X / 2.0f;
                        }
                        else if (entry.TextAlignX == Align.Right)
                        {
                            finalPos.X += entry.QuadWidth - textSize.X;
                        }

                        // Vertical text alignment
                        if (entry.TextAlignY == Align.Center)
                        {
                            // Vertical text alignment within the quad follows the same rule.
                            finalPos.Y += entry.QuadHeight / 2.0f - textSize.Y / 2.0f;
                        }
                        else if (entry.TextAlignY == Align.Bottom)
                        {
                            finalPos.Y += entry.QuadHeight - textSize.Y;
                        }

                        // Title safe
                        finalPos.X = (int)(finalPos.X + titleSafeX * m_BackBufferWidth);
                        // Adds the title-safe origin in pixels and truncates to whole pixels, e.g.
                        // 100.7 becomes 100.
                        finalPos.Y = (int)(finalPos.Y + titleSafeY * m_BackBufferHeight);

                        // Brightness is added to the RGB of TextColor and leaves its alpha alone.
                        Color color = new Color(entry.TextColor + new Vector4(entry.Brightness, 0.0f));
                        // Alpha converted to a byte, e.g. 0.5 gives 127 after truncating 127.5.
                        color.A = (byte)(255 * entry.Alpha);

                        m_spriteBatch.DrawString(spriteFont, entry.UIElementCaption, finalPos, color);
                    }

                    m_spriteBatch.End();
                }
            }

            // Restores depth testing turned off for the UI.
            m_deviceManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
        }
        #endregion

        #region RenderList methods
        /// <summary>
        /// Adds an IRenderable to the list. All IRenderables in the list are rendered.
        /// </summary>
        /// <param name="renderable">The IRenderable to add.</param>
        public void AddRenderable(IRenderable renderable)
        {
            // Rejected so Render never calls through a null entry; the same renderable can be
            // added twice and is then asked to render twice per frame.
            if (renderable == null)
            {
                throw new ArgumentException("Cannot pass null renderable to Add.");
            }

            renderList.Add(renderable);
        }

        /// <summary>
        /// Removes an IRenderable to the list.
        /// </summary>
        /// <param name="renderable">The IRenderable to remove.</param>
        public void RemoveRenderable(IRenderable renderable)
        {
            // Removes the first occurrence only; removing an absent renderable does nothing.
            renderList.Remove(renderable);
        } 
        #endregion

        #region Light Methods
        public void AddLight(Light light)
        {
            // No duplicate check: a light added twice counts as two lights while enabled.
            m_allLights.Add(light);
        }

        public void RemoveLight(Light light)
        {
            if (light != null)
            {
                // Removes the first occurrence only.
                m_allLights.Remove(light);
            }
        }

        public void RemoveLight(string name)
        {
            Light light = null;

            // Only the first light with that name is removed; others with the same name stay.
            foreach (Light l in m_allLights)
            {
                if (l.Name == name)
                {
                    light = l;
                    break;
                }
            }

            if (light != null)
            {
                m_allLights.Remove(light);
            }
        }
        #endregion

        /// <summary>
        /// Removes all renderables and lights.
        /// </summary>
        public void ClearAll()
        {
            // Clears renderables and lights; the level, camera and options are kept.
            renderList.Clear();
            m_allLights.Clear();
        }

        #region Accessors
        /// <summary>
        /// Null skips the terrain, the level model and level shadows in every pass.
        /// </summary>
        public LevelDesc CurrentLevel
        {
            get { return m_level; }
            set { m_level = value; }
        }
        protected LevelDesc m_level;

        /// <summary>
        /// Reflects the last SetDisplayMode or PreCacheResources call.
        /// </summary>
        public int BackbufferWidth
        {
            get { return m_BackBufferWidth; }
        }

        public int BackbufferHeight
        {
            get { return m_BackBufferHeight; }
        }

        public Color ClearColor
        {
            get { return m_clearColor; }
            set { m_clearColor = value; }
        }

        /// <summary>
        /// Setting a new manager does not reload effects or targets; PreCacheResources must run
        /// again for the new device.
        /// </summary>
        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return m_deviceManager; }
            set { m_deviceManager = value; }
        }

        /// <summary>
        /// Returns the live list, so changes made by a caller affect SetDisplayMode's search.
        /// </summary>
        public List<DisplayMode> DisplayModes
        {
            get { return m_displayModes; }
        }

        public float WorldUnit
        {
            get { return m_worldUnit; }
            // Clamped to at least SMALLEST_UNIT_SIZE, e.g. 0 becomes 0.0001.
            set { m_worldUnit = Math.Max(SMALLEST_UNIT_SIZE, value); }
        }

        public float ViewDistanceInUnits
        {
            get { return m_viewDistInUnits; }
            // Negative values become 0.
            set { m_viewDistInUnits = Math.Max(0, value); }
        }

        public float ShadowDistanceInUnits
        {
            get { return m_shadowDistInUnits; }
            // Negative values become 0.
            set { m_shadowDistInUnits = Math.Max(0, value); }
        }

        public bool FogEnabled
        {
            get { return m_fogEnabled; }
            set { m_fogEnabled = value; }
        }

        public float FogStart
        {
            get { return m_fogStart; }
            // Clamped to 0..1, e.g. 1.5 becomes 1.
            set { m_fogStart = MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        public Vector4 FogColor
        {
            get { return m_fogColor; }
            set { m_fogColor = value; }
        }

        public List<Light> Lights
        {
            get { return m_allLights; }
            // Replaces the list itself; later AddLight calls add to the new list, and a null list
            // makes Render throw when it enumerates lights.
            set { m_allLights = value; }
        }

        public float ShadowDepthBias
        {
            get { return m_shadowDepthBias; }
            // Not clamped; sent to the shadow effect only when shadow detail is above Low.
            set { m_shadowDepthBias = value; }
        }
        #endregion
    }
}
