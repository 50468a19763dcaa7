using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    /// <summary>
    /// A vertex with a position and a texture coordinate (quads and lines)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPosTex
    {
        /// <summary>
        /// The position
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// The texture coordinate
        /// </summary>
        public Vector2 TexCoords;

        /// <summary>
        /// The size of one vertex in bytes
        /// </summary>
        public static int SizeInBytes = sizeof(float) * 5;

        /// <summary>
        /// The vertex declaration: position at 0, texture coordinate at 12
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }
}
