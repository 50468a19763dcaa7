/*
 * Tracks the pointer in world space as a particle that neither collides nor fades. While
 * UpdatePosition is true, each Update unprojects the pointer through the camera's projection and
 * view at two depths. It stores the near result as the cursor position and builds PickRay from it.
 * Setting UpdatePosition to false freezes both.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Common;

namespace GarroZa
{
	public class Cursor : Particle
	{
		/// <summary>
		/// A PickPlane of 0 means the camera far plane is used as the second depth.
		/// </summary>
		protected float m_plane;
		protected Vector3 m_farVector = Vector3.Zero;
		protected Ray m_pickRay = new Ray();
		
		protected bool m_updatePos = true;
		public Ray PickRay
		{
			get { return m_pickRay;}
		}
		
		public float PickPlane
		{
			get{ return m_plane;}
			set{ m_plane = value;}
		}
		
		public bool UpdatePosition
		{
			get
			{
				return m_updatePos;
			}
			set
			{
				m_updatePos = value;
			}
		}
		
		public Cursor(SpriteSheet spriteSheet, string[] effects): base(spriteSheet, effects)
		{
			EnableCollision = false;
			Fade = false;
		}

		public override void Update (float elapsedTime)
		{
			
			if(UpdatePosition)
			{
				InputManager inputManager = Root.Instance.InputManager;
				
				float nearPlane = Root.Instance.Camera.NearPlane;
				float farPlane = PickPlane == 0? Root.Instance.Camera.FarPlane: PickPlane;
				
				m_position = Root.Instance.Renderer.GraphicsDeviceManager.GraphicsDevice.Viewport.Unproject(new Vector3(inputManager.PointerPosition, nearPlane), Root.Instance.Camera.ProjectionMatrix, Root.Instance.Camera.ViewMatrix, Matrix.Identity);
				m_farVector = Root.Instance.Renderer.GraphicsDeviceManager.GraphicsDevice.Viewport.Unproject(new Vector3(inputManager.PointerPosition, farPlane), Root.Instance.Camera.ProjectionMatrix, Root.Instance.Camera.ViewMatrix, Matrix.Identity);
				
				m_pickRay.Position = m_position;
				// Direction is the normalized vector from the far point to the near point.
				m_pickRay.Direction = Vector3.Normalize(m_position - m_farVector);
			}
		}
	}
}
