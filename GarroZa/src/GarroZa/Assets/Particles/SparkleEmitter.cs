/*
 * Emits looping, fading sparkle particles around the emitter every 2 interval units. Each falls
 * under a small downward acceleration and spins in the opposite direction to the one before it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class SparkleEmitter : ParticleEmitter
	{
		protected float m_lastDir = -1;
		
		public SparkleEmitter (SpriteSheet spriteSheet, string[] effects) : base(spriteSheet, effects)
		{
			Loop = true;
			Interval = 2.0f;
			DeactivateWhenEmpty = false;
		}
		
		public override Particle EmitNext ()
		{
			SparkleParticle particle = new SparkleParticle(this.SpriteSheet, m_renderEntry.Effects);
			particle.Position = Position;
			particle.Velocity = Vector3.Normalize(new Vector3(m_rand.Next(-10, 10), m_rand.Next(-10, 10), m_rand.Next(-10, 10)))/ (m_rand.Next(1, 5) * 8);
			
			//Add the particle to the render & Entity loop so that it will update and draw next cycle
			Root.Instance.Renderer.AddRenderable(particle);
			Root.Instance.EntityManager.NewEntities.Add(particle);
			
			// An integer draw of 1 gives 0.5 units and a draw of 2 gives 1.0.
			float size = m_rand.Next(1, 3)/2.0f;
			particle.Height = size;
			particle.Width = size;
			particle.Fade = true;
			particle.LifeTime = 5.0f;
			particle.Velocity = Vector3.Zero;
			particle.Acceleration = new Vector3(0, -.1f, 0);
			// Spreads sparkles up to 2 units on X and Y and lifts them 1 unit on Z relative to the
			// emitter.
			particle.Position += new Vector3(m_rand.Next(-20, 20)/10.0f, m_rand.Next(-20, 20)/10.0f, 1);
			
			// m_lastDir starts at -1 and flips after each particle, so the first particle keeps
			// its default spin, the second is reversed, and so on.
			if(m_lastDir > 0)
			{
				particle.ChangeDirection();
			}
			m_lastDir *= -1;
			
			return particle;
		}
	}
}
