/*
 * Sets up a non-looping emitter with a 0.01 interval that stays active when empty and emits plain
 * Particle instances. Each has zero velocity and fades over a lifetime of 15. Basis, Radius and
 * Angle are settable values with constructor defaults of identity, 1 and 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class FlameShieldEmitter : ParticleEmitter
	{
		protected Matrix m_basis;
		public Matrix Basis
		{
			get 
			{
				return m_basis;
			}
			set
			{
				m_basis = value;
			}
		}
		
		protected float m_radius;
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
		
		protected float m_angle;
		public float Angle
		{
			get
			{
				return m_angle;
			}
			set
			{
				m_angle = value;
			}
		}
		
		public FlameShieldEmitter (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
			Loop = false;
			Interval = .01f;
			DeactivateWhenEmpty = false;
			
			Radius = 1.0f;
			Basis = Matrix.Identity;
			Angle = 0;
		}
		
		/// <summary>
		/// Unlike ExplosionEmitter, no position offset or size is assigned to the particle here.
		/// </summary>
		public override Particle EmitNext ()
		{
			Particle particle = new Particle(this.SpriteSheet, m_renderEntry.Effects);
			particle.Velocity = Vector3.Zero;
			
			//Add the particle to the render & Entity loop so that it will update and draw next cycle
			Root.Instance.Renderer.AddRenderable(particle);
			Root.Instance.EntityManager.NewEntities.Add(particle);
			
			particle.Fade = true;
			particle.LifeTime = 15.0f;
			return particle;
		}
	}
}
