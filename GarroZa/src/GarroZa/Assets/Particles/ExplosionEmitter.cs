/*
 * Emits non-looping bursts of fading explosion particles scattered around the emitter position,
 * and defines the particle that grows as it ages. Each EmitNext builds an ExplosionParticle and
 * registers it with the renderer and the entity manager's new-entity list. It then sizes the
 * particle from MinSize and MaxSize. Plume and SmokeTrail reuse this method and overwrite parts of
 * its result.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class ExplosionEmitter : ParticleEmitter
	{
		/// <summary>
		/// Scales the random scatter, so each axis offset is at most half of Radius: 0.75 units at
		/// the default 1.5.
		/// </summary>
		protected float m_radius = 1.5f;
		public float Radius
		{
			get
			{
				return m_radius;
			}
			set
			{
				m_radius = value;
			}
		}
		
		/// <summary>
		/// MinSize and MaxSize are in tenths of a unit, so the defaults 4 and 9 give widths from
		/// 0.4 up to about 0.9.
		/// </summary>
		protected int m_minSize = 4;
		public int MinSize
		{
			get
			{
				return m_minSize;
			}
			set
			{
				m_minSize = value;
			}
		}
		
		protected int m_maxSize = 9;
		public int MaxSize
		{
			get
			{
				return m_maxSize;
			}
			set
			{
				m_maxSize = value;
			}
		}
		
		public ExplosionEmitter (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
			Loop = false;
			Interval = .01f;
			DeactivateWhenEmpty = true;
		}
		
		public override Particle EmitNext ()
		{
			ExplosionParticle particle = new ExplosionParticle(this.SpriteSheet, m_renderEntry.Effects);
			particle.Position = Position + new Vector3(m_rand.Next(-5, 5), m_rand.Next(-5, 5), m_rand.Next(-5, 5)) / 10 * Radius;
			particle.Velocity = Vector3.Zero;
			
			//Add the particle to the render & Entity loop so that it will update and draw next cycle
			Root.Instance.Renderer.AddRenderable(particle);
			Root.Instance.EntityManager.NewEntities.Add(particle);
			
			float size = m_rand.Next(MinSize, MaxSize)/10.0f;
			particle.Height = size;
			particle.Width = size;
			particle.Fade = true;
			particle.LifeTime = 15.0f;
			return particle;
		}
	}
	
	/// <summary>
	/// Explosion particle.
	/// </summary>
	public class ExplosionParticle : Particle
	{
		
		protected float m_rotationDir = -1;
		public ExplosionParticle(SpriteSheet spriteSheet, string[] effects): base(spriteSheet, effects)
		{
		}
		
		public override void Update (float elapsedTime)
		{
			// Scale grows linearly with the timer ratio: 1 when m_lifeTimer is 0 and 4 when it
			// reaches m_lifetime. It is set before base.Update runs.
			this.Scale = Matrix.CreateScale(1 + (m_lifeTimer/m_lifetime) * 3);
			base.Update(elapsedTime);
		}
	}
}
