/*
 * A particle that rotates about Z as it ages; ChangeDirection flips the sign of its spin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
	public class SparkleParticle : Particle
	{	
		protected float m_rotationDir = -1;
		public SparkleParticle(SpriteSheet spriteSheet, string[] effects): base(spriteSheet, effects)
		{
		}
		
		public void ChangeDirection()
		{
			m_rotationDir *= -1;
		}
		
		public override void Update (float elapsedTime)
		{
			// The angle in radians is the lifetime fraction times the sign, reaching 1 or -1 when
			// m_lifeTimer equals m_lifetime.
			this.Rotation = Matrix.CreateRotationZ(m_rotationDir * (m_lifeTimer/m_lifetime));
			base.Update(elapsedTime);
		}

		public override RenderEntry Render (float elapsedTime)
		{
			return base.Render(elapsedTime);
		}
	}
}
