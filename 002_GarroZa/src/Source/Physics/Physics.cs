namespace GarroZa.Physics
{
    /// <summary>
    /// The engine's physics namespace. Movement and gravity are integrated by Entity.Update,
    /// contacts are found and answered by Collision; nothing else lives here yet.
    /// </summary>
    internal static class PhysicsNamespace
    {
    }
}
