using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    /// <summary>
    /// The floor stays fixed: collision, gravity and physics are switched off, and Update resets
    /// Direction and Scale every frame.
    /// </summary>
    public class LevelFloor : RenderableEntity
    {
        public Vector2 GridScale
        {
            get { return m_gridScale; }
            set { m_gridScale = value; }
        }

        public Vector2 TexScale
        {
            get { return m_texScale; }
            set { m_texScale = value; }
        }

        protected Vector2 m_gridScale = Vector2.One;
        protected Vector2 m_texScale = Vector2.One;

        public LevelFloor(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            EnableCollision = false;
            EnableGravity = false;
            EnablePhysics = false;
        }

        public override void Update(float elapsedTime)
        {
            // the floor is always completely flat.
            // we have to use this random direction vector, because the renderer needs it
            // it cannot be Zero
            Direction = new Vector3(0.0001f, 0.9999f, 0);

            // scale the floor by the grid scale so it's flat
            Scale = Matrix.CreateScale(GridScale.Y, GridScale.X, 1);

            // Runs after Direction and Scale are set, so the base update sees this frame's values.
            base.Update(elapsedTime);
        }

        public override RenderEntry Render(float elapsedTime)
        {
            // TexCoordScale takes Y before X, matching the order Scale uses for GridScale.
            RenderEntry entry = base.Render(elapsedTime);

            // repeatedly tile texture by scale X & Z, keep Y scale for height
            entry.TexCoordScale = new Vector2(TexScale.Y, TexScale.X);

            // dampens specular lighting a bit
            entry.Glossiness = 0.0f;

            return entry;
        }
    }
}
