/*
 * ParticleEmitter spawns short-lived Particle sprites and tracks them in a list. Each Particle
 * ages itself, switches itself off when its lifetime runs out, and can fade its alpha while
 * rendering. The emitter creates each particle at its own position with a random direction,
 * registers it with the renderer at once, and queues it for the entity manager. On each Update the
 * emitter passes its own Active and Visible state down to the particles, drops inactive ones from
 * its list, and adds at most one new particle per Interval while looping.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GarroZa
{
    public class ParticleEmitter : SpriteEntity
    {
        public List<Particle> Particles
        {
            get { return m_particles; }
            set { m_particles = value; }
        }

        public int MaxParticles
        {
            get { return m_maxParticles; }
            // Negative values clamp to 0, and with 0 neither Initialize nor looping ever emits.
            set { m_maxParticles = Math.Max(0, value); }
        }

        public bool Loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public bool DeactivateWhenEmpty
        {
            get { return m_deactivateWhenEmpty; }
            set { m_deactivateWhenEmpty = value; }
        }

        public float Interval
        {
            get { return m_interval; }
            set { m_interval = value; }
        }

        protected int m_maxParticles;

        protected bool m_loop;
        protected bool m_deactivateWhenEmpty = true;

        protected float m_interval;
        /// <summary>
        /// Holds the time since the last reset. It is set to 0 once it reaches Interval.
        /// </summary>
        protected float m_intervalTimer;

        protected List<Particle> m_particles = new List<Particle>();

        protected Random m_rand = new Random();

        public ParticleEmitter(SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
        {
            // particles themselves deal with collision
            EnableCollision = false;

            // particles have no acceleration
            // this does NOT affect the parent, just the particles they emit
            Acceleration = Vector3.Zero;

            // do not render the origin itself
            Visible = false;
        }

        public virtual void Initialize()
        {
            // Existing entries are dropped from the list without being deactivated, and
            // MaxParticles new ones are emitted at once. The timer is then set to Interval, so the
            // first Update already passes the emission check.
            if (Particles != null)
            {
                Particles.Clear();
                for (int i = 0; i < MaxParticles; i++)
                {
                    Particles.Add(EmitNext());
                }
            }

            // set timer to start a new particle next frame:
            m_intervalTimer = Interval;
        }

        public virtual Particle EmitNext()
        {
            // create a new particle:
            Particle result = new Particle(SpriteSheet, m_renderEntry.Effects);
            result.Position = Position;
            // Random.Next excludes its upper bound, so each component is in -10..9, and all three
            // can be 0.
            Vector3 direction = new Vector3(m_rand.Next(-10, 10), m_rand.Next(-10, 10), m_rand.Next(-10, 10));
            // A zero vector is kept as it is, because Vector3.Normalize would divide by its zero
            // length and yield NaN. Next(1, 5) gives 1..4, so the divisor is 8, 16, 24 or 32. For
            // example, (3, 0, 4) normalises to (0.6, 0, 0.8), and with a divisor of 16 this
            // becomes (0.0375, 0, 0.05).
            result.Velocity = (direction == Vector3.Zero ? direction : Vector3.Normalize(direction)) / (m_rand.Next(1, 5) * 8);
            // The renderer gets the particle at once, but the entity manager only takes it in on
            // its next frame through NewEntities.
            Root.Instance.Renderer.AddRenderable(result);

            // tell entity manager to add the particle next frame:
            Root.Instance.EntityManager.NewEntities.Add(result);

            return result;
        }

        public override void Update(float elapsedTime)
        {
            // The timer grows before any check, so a timer armed by Initialize fires on the first
            // Update.
            m_intervalTimer += elapsedTime;

            // update all particles, generate new ones
            if (Particles != null)
            {
                // Removal is deferred, because changing a List inside foreach over it throws
                // InvalidOperationException.
                List<Particle> remove = new List<Particle>();

                foreach (Particle particle in Particles)
                {
                    // An inactive emitter deactivates every particle, so all of them are removed
                    // in this same Update.
                    if (!this.Active)
                    {
                        particle.Active = false;
                    }
                    particle.Visible = this.Visible;
                    // we must prepare to remove inactive particles in this loop:
                    if (!particle.Active)
                    {
                        remove.Add(particle);
                    }
                }

                // now remove the particles selected
                foreach (Particle particle in remove)
                {
                    Particles.Remove(particle);
                }

                // regenerate particles if we're in Loop mode
                // else, deactivate ourselves if empty
                if (Particles.Count < MaxParticles && Loop && m_intervalTimer >= Interval && Visible)
                {
                    // This needs Visible to be true, which the constructor sets to false. Looping
                    // emission therefore starts only after a caller makes the emitter visible.
                    Particles.Add(EmitNext());
                }
                else if (Particles.Count == 0 && !Loop && DeactivateWhenEmpty)
                {
                    // A looping emitter is never deactivated here, even when its list is empty.
                    Active = false;
                }

                // reset the timer if necessary:
                if (m_intervalTimer >= Interval)
                {
                    // Any overshoot is dropped. With an Interval of 0.5 and frames of 0.2, the
                    // timer goes 0.2, 0.4, 0.6, then back to 0, not 0.1. It also resets when
                    // nothing was emitted, for example when the list is full.
                    m_intervalTimer = 0f;
                }
            }

            base.Update(elapsedTime);
        }

        /// <summary>
        /// The emitter gives the renderer nothing of its own; only its particles are drawn.
        /// </summary>
        public override RenderEntry Render(float elapsedTime)
        {
            // don't render self
            return null;
        }
    }

    public class Particle : SpriteEntity
    {
        public float TrailFactor
        {
            get { return m_trailFactor; }
            set { m_trailFactor = Math.Max(0f, value); }
        }

        public bool Fade
        {
            get { return m_fade; }
            set { m_fade = value; }
        }

        public bool Lit
        {
            get { return m_lit; }
            set { m_lit = value; }
        }

        public float LifeTime
        {
            get { return m_lifetime; }
            set { m_lifetime = value; }
        }

        public float Width
        {
            get { return m_width; }
            set { m_width = Math.Max(0f, value); }
        }

        public float Height
        {
            get { return m_height; }
            set { m_height = Math.Max(0f, value); }
        }

        public bool Deactivate
        {
            get { return m_deactivate; }
            set { m_deactivate = value; }
        }

        protected float m_trailFactor;

        protected bool m_fade;
        protected bool m_lit;

        /// <summary>
        /// Defaults to 10. A negative LifeTime turns off ageing and expiry completely.
        /// </summary>
        protected float m_lifetime = 10.0f;
        protected float m_lifeTimer;

        protected float m_width = 1.0f;
        protected float m_height = 1.0f;

        protected bool m_deactivate = true;

        public Particle(SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
        {
            EnableCollision = false;
        }

        public override void Update(float elapsedTime)
        {
            // manage particle lifetimes
            if (LifeTime >= 0)
            {
                // Once the timer passes LifeTime it stops advancing, so it overshoots by at most
                // one frame. With Deactivate false, the particle stays active and keeps its
                // end-of-life alpha.
                if (m_lifeTimer > LifeTime)
                {
                    // particle shut off
                    if (Deactivate)
                    {
                        Active = false;
                    }
                }
                else
                {
                    m_lifeTimer += elapsedTime;
                }
            }

            base.Update(elapsedTime);
        }

        // resets lifetime timer
        public void Reset()
        {
            // This restarts ageing only; it does not make an expired particle Active again.
            m_lifeTimer = 0;
        }

        public override RenderEntry Render(float elapsedTime)
        {
            RenderEntry result = base.Render(elapsedTime);
            // When the base sprite produces no entry, the particle does not add quad size, alpha
            // or transforms.
            if (result == null)
            {
                return result;
            }

            result.QuadHeight = Height;
            result.QuadWidth = Width;

            if (Fade)
            {
                // The alpha falls quadratically. With LifeTime 10, a particle at 5 gets 1 - 0.25 =
                // 0.75, and at 10 it gets 0. The one-frame overshoot can push the alpha slightly
                // below 0.
                float frac = m_lifeTimer / LifeTime;
                result.Alpha = 1 - frac * frac;
            }
            else
            {
                result.Alpha = 1.0f;
            }

            // There is one matrix per model, or a single one when there are no models, so a plain
            // sprite quad still gets a world transform.
            Matrix[] transforms = new Matrix[this.RenderEntry.Models == null || this.RenderEntry.Models.Length == 0 ? 1 : this.RenderEntry.Models.Length];
            for (int i = 0; i < transforms.Length; i++)
            {
                // XNA multiplies row vectors, so scale, rotation and orientation act first, and
                // the translation to Position comes last.
                transforms[i] = Scale * Rotation * Orientation * Matrix.CreateTranslation(Position);
            }
            result.Transforms = transforms;
            result.Scale = Scale;
            result.Rotation = Rotation;
            result.Orientation = Orientation;
            result.BoundingBox = BoundingBox;
            result.TransformedBoundingBox = TransformedBoundingBox;
            result.BoundingSphere = BoundingSphere;
            result.TransformedBoundingSphere = TransformedBoundingSphere;

            return result;
        }
    }
}
