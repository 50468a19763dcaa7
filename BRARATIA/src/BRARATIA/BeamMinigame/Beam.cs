/*
 * Keeps a half-transparent ground marker under its BeamAlien and a separate beam sprite that is
 * shown just below the alien only while the alien holds a target. When the marker touches a
 * beamable BeamTarget while its alien may fire and has no target, it hands the target to the alien
 * and starts beaming it. Once the alien is inactive, the marker makes itself inactive too.
 */
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BRARATIA
{
    public class Beam : RenderableEntity
    {
        protected BeamAlien m_alien;
        public BeamAlien Alien
        {
            get { return m_alien; }
            set { m_alien = value; }
        }

        protected Particle m_beamSprite;
        public Particle BeamSprite
        {
            get { return m_beamSprite; }
        }

        public Beam(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            EnableGravity = false;

            Scale = Matrix.CreateScale(0.5f);

            // The sprite is created once per Beam with LifeTime -1 and starts hidden; Update
            // decides its visibility every frame.
            m_beamSprite = (Particle)Root.Instance.EntityManager.CreateEntity("beamsprite");
            m_beamSprite.Visible = false;
            m_beamSprite.Width = 4.0f;
            m_beamSprite.Height = 4.0f;
            m_beamSprite.LifeTime = -1.0f;
            m_beamSprite.EnableGravity = false;
            m_beamSprite.CurrentAnimation = "beam";
        }

        public override void Update(float elapsedTime)
        {
            if (Alien != null) 
            {
                if (Alien.Active)
                {
                    BoundingSphere = m_alien.BoundingSphere;
                    // Y is pinned to 0 so the marker stays on the ground while the alien flies
                    // above it. The alien's bounding sphere is copied so the marker collides over
                    // the same area.
                    Position = new Vector3(m_alien.Position.X, 0, m_alien.Position.Z);
                    if (Alien.Target != null)
                    {
                        BeamSprite.Position = Alien.Position + new Vector3(0, -1, 0);
                        BeamSprite.Visible = true;
                    }
                    else
                    {
                        BeamSprite.Visible = false;
                    }
                }
                else
                {
                    Active = false;
                }
            }
            base.Update(elapsedTime);
        }

        public override RenderEntry Render(float elapsedTime)
        {
            RenderEntry r = base.Render(elapsedTime);
            r.Alpha = 0.5f;
            return r;
        }

        public override void OnCollide(Entity collidedEnt)
        {
            // CanFire is cleared while the alien thrusts, so a moving ship never picks up a
            // target. The Target == null check keeps one target per alien, and Beamable is the
            // target's own test.
            if (m_alien != null && m_alien.CanFire && collidedEnt is BeamTarget)
            {
                BeamTarget target = collidedEnt as BeamTarget;
                if (m_alien.Target == null && target.Beamable)
                {
                    m_alien.Target = target;
                    m_alien.Target.Beam(m_alien);
                }
            }
        }
    }
}
