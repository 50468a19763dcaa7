/*
 * Shared enums for alignment and for choosing collision test shapes, each shape with a static
 * variant.
 */
using Microsoft.Xna.Framework;

namespace GarroZa
{
    public enum Align
    {
        Top,
        Center,
        Bottom,
        Left,
        Right
    }
    public enum CollisionTest
    {
        Sphere,
        Box,
        Point,
        Sphere_Static,
        Box_Static,
        Point_Static
    }
}
