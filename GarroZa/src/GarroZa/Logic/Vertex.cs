using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    /// <summary>
    /// A vertex with a position and a normal (24 bytes).
    /// </summary>
    public struct Vertex
    {
        /// <summary>
        /// Field order must match VertexElements: Position at offset 0, Normal at 12 (3 floats of 4
        /// bytes), 24 bytes in all.
        /// </summary>
        public Vector3 Position;
        public Vector3 Normal;

        /// <summary>
        /// The layout of the vertex: position at offset 0, normal at offset 12.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0)
        };
    }
}
