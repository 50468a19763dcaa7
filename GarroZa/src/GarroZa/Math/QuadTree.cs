/*
 * Spatial index over the XY plane that buckets collision triangles by their bounding spheres.
 * PreAllocate builds a complete tree up front. InsertTriangle then pushes each triangle down
 * through the children on its side of every splitting line, keeping it higher when the sphere
 * crosses a node's split. GetTriangles gathers candidate triangles for a query sphere from every
 * node it can reach, while GetAllTriangles returns everything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Common;

namespace GarroZa
{
	public class QuadTree
	{
		protected Vector2 m_position;
		public Vector2 Position {
			get {
				return m_position;
			}
			set{
				m_position = value;
			}
		}
		
		protected float m_halfWidth;
		public float HalfWidth {
			get {
				return m_halfWidth;
			}
			set {
				m_halfWidth = value;
			}
		}
		
		protected QuadTree[] m_childTree;
		public QuadTree[] ChildTree {
			get {
				return m_childTree;
			}
			set{
				m_childTree = value;
			}
		}
		
		/// <summary>
		/// Depth counts node levels: depth 1 gives one node whose four ChildTree entries are null,
		/// and depth 0 or less returns null. For position (0,0) and halfWidth 8, the children sit
		/// at (±4,±4) with halfWidth 4. Their index order is low-X low-Y, high-X low-Y, low-X
		/// high-Y, high-X high-Y.
		/// </summary>
		public static QuadTree PreAllocate(Vector2 position, float halfWidth, int depth)
		{
			if(depth <= 0)
			{
				return null;
			}
				
			QuadTree tree = new QuadTree();
			tree.Position = position;
			tree.HalfWidth = halfWidth;
			tree.ChildTree = new QuadTree[4];
			
			float quarterWidth = halfWidth / 2;
			
			tree.ChildTree[0] = PreAllocate(new Vector2(position.X - quarterWidth, position.Y - quarterWidth), quarterWidth, depth - 1);
			tree.ChildTree[1] = PreAllocate(new Vector2(position.X + quarterWidth, position.Y - quarterWidth), quarterWidth, depth - 1);
			tree.ChildTree[2] = PreAllocate(new Vector2(position.X - quarterWidth, position.Y + quarterWidth), quarterWidth, depth - 1);
			tree.ChildTree[3] = PreAllocate(new Vector2(position.X + quarterWidth, position.Y + quarterWidth), quarterWidth, depth - 1);
			
			return tree;
		}
		
		/// <summary>
		/// Triangles held at this node: those whose sphere straddles a split line, or whose target
		/// child is null, as at every leaf.
		/// </summary>
		protected List<Triangle> m_triangles = new List<Triangle>();
		
		public void InsertTriangle(Triangle tri, CollisionSphere boundSphere)
		{
			//if the child is null, we just insert it into this tree
			if(ChildTree == null)
			{
				m_triangles.Add(tri);
			}
			else
			{
				 float[] spherePosition = {boundSphere.Center.X, boundSphere.Center.Y};
				float[] treePosition = {Position.X, Position.Y};
				float dif;
				// The sphere straddles when its center lies closer than its radius to the vertical
				// or horizontal line through Position. For example, center (3,-1) with radius 2 at
				// a node at (0,0) straddles on Y and stays here.
				bool straddle = false;
				for(int i=0; i< 2; i++)
				{
					dif = spherePosition[i] - treePosition[i];
					if(Math.Abs(dif) < boundSphere.Radius)
					{
						straddle = true;
						break;
					}
				}
				
				// Bit 0 marks the high-X side and bit 1 the high-Y side, matching PreAllocate's
				// child order. A center exactly on a line counts as the low side.
				int index = 0;
				if(boundSphere.Center.X > Position.X)
				{
					index += 1;
				}
				
				if(boundSphere.Center.Y > Position.Y)
				{
					index += 2;
				}
				
				//if it lies in one child quadrant and that one is not null, we send the triangle to it
				if(!straddle && ChildTree[index] != null)
				{
					ChildTree[index].InsertTriangle(tri, boundSphere);
				}
				else
				{
					m_triangles.Add(tri);
				}
			}
		}
		
		/// <summary>
		/// Appends to collisionTris without clearing it, so results accumulate across calls. They
		/// are candidates chosen by quadrant, not exact overlaps.
		/// </summary>
		public void GetTriangles(CollisionSphere boundSphere, ref List<Triangle> collisionTris)
		{
			//add my triangles to the collection
			collisionTris.AddRange(m_triangles);
			
			//if the child is null, we done dude.
			if(ChildTree != null)
			{
				 float[] spherePosition = {boundSphere.Center.X, boundSphere.Center.Y};
				float[] treePosition = {Position.X, Position.Y};
				float dif;
				bool[] straddle = new bool[2];
				for(int i=0; i< 2; i++)
				{
					dif = spherePosition[i] - treePosition[i];
					straddle[i] = Math.Abs(dif) < boundSphere.Radius;
				}
				int index = 0;
				if(boundSphere.Center.X > Position.X)
				{
					index += 1;
				}
				
				if(boundSphere.Center.Y > Position.Y)
				{
					index += 2;
				}
				
				//search each child quadrant the sphere reaches into
				for(int i=0; i<4; i++)
				{
					// On an axis the sphere straddles, both sides qualify; otherwise a child must
					// share the sphere's side bit. For example, straddling X only with index 2
					// searches children 2 and 3.
					if(ChildTree[i] != null && (straddle[0] || (i & 1) == (index & 1)) && (straddle[1] || (i & 2) == (index & 2)))
					{
						ChildTree[i].GetTriangles(boundSphere, ref collisionTris);
					}
				}
			}
		}
		
		/// <summary>
		/// Depth-first: a node's own triangles come before those of its children 0 to 3.
		/// </summary>
		public void GetAllTriangles(ref List<Triangle> collisionTris)
		{
 			//add my triangles to the collection
			collisionTris.AddRange(m_triangles);

			if(ChildTree != null)
			{
				for(int i=0; i<4; i++)
				{
					if(ChildTree[i] != null)
					{
						ChildTree[i].GetAllTriangles(ref collisionTris);
					}
				}
			}
		}
	}
}
