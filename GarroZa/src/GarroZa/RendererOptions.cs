/*
 * Holds the renderer's settings: detail levels for shadows, lighting and toon shading, a glow
 * toggle, a fullscreen flag and the display mode.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GarroZa
{
    public struct RendererOptions
    {
        public DetailLevel ShadowDetail;
        public bool Glow;
        public DetailLevel LightingDetail;
        public DetailLevel ToonDetail;
        public bool Fullscreen;
        public DisplayMode DisplayMode;
    }

    /// <summary>
    /// Off is the value 0, so every detail option in a default RendererOptions is Off.
    /// </summary>
    public enum DetailLevel
    {
        Off,
        Low,
        Medium,
        High
    }
}
