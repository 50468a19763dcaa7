using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Common;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace GarroZa
{
    #region LevelDesc

	/// <summary>
	/// Contains all of the information necessary to build a level.
	/// </summary>
	[XmlRootAttribute]
	public class LevelDesc
    {
        #region Attributes

        protected Terrain m_terrain;
        protected Level m_level;
		protected UICollection m_uiCollection;
		protected string m_tileFile;
		protected string m_terrainFile;
		protected string m_modelFile;
		protected string[] m_extraFiles;
		protected string m_name;
		protected string m_description;
		protected int m_delay;
        protected float m_depthScale;

        protected string m_frontWallTexture;
        protected string m_sideWallTexture;
        protected string m_floorTexture;
        protected string m_ceilingTexture;
		/// <summary>
		/// The list starts empty so AddLevelEntity works on a new instance. Assigning null through
		/// the setter makes Add and Remove throw.
		/// </summary>
		protected List<LevelEntity> m_levelEntities = new List<LevelEntity>();

        /// <summary>
        /// Runtime objects are excluded from the XML. A level returned by ReadLevel has Terrain and
        /// Level null until assigned.
        /// </summary>
        [XmlIgnoreAttribute]
        public Terrain Terrain
        {
            get { return m_terrain; }
            set { m_terrain = value; }
        }

        [XmlIgnoreAttribute]
        public Level Level
        {
            get { return m_level; }
            set { m_level = value; }
        }

		/// <summary>
		/// Friendly name for the level.
		/// </summary>
		[XmlAttributeAttribute]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// Description.
		/// </summary>
		[XmlAttributeAttribute]
		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}
		
		/// <summary>
		/// Filename of cross-section tile set.
		/// </summary>
		[XmlAttributeAttribute]
		public string TileFile
		{
			get { return m_tileFile; }
			set { m_tileFile = value; }
		}
		
		/// <summary>
		/// Filename of terrain heights file.
		/// </summary>
		[XmlAttributeAttribute]
		public string TerrainFile
		{
			get { return m_terrainFile; }
			set { m_terrainFile = value; }
		}
		
		/// <summary>
		/// Filename of terrain props model file.
		/// </summary>
		[XmlAttributeAttribute]
		public string ModelFile
		{
			get { return m_modelFile; }
			set { m_modelFile = value; }
		}
		
		/// <summary>
		/// Extra files that need to be cached.
		/// </summary>
		[XmlElementAttribute("ExtraFile")]
		public string[] ExtraFiles
		{
			// Each entry is written as a repeated <ExtraFile> element without a wrapper. The array
			// stays null when a file has none.
			get { return m_extraFiles; }
			set { m_extraFiles = value; }
		}

		/// <summary>
		/// Level load delay.
		/// </summary>
		[XmlAttributeAttribute]
		public int Delay
		{
			get { return m_delay; }
			set { m_delay = value; }
		}

        /// <summary>
        /// Depth scale.
        /// </summary>
        [XmlAttributeAttribute]
        public float DepthScale
        {
            get { return m_depthScale; }
            set { m_depthScale = value; }
        }

        /// <summary>
        /// Front wall texture.
        /// </summary>
        [XmlAttributeAttribute]
        public string FrontWallTexture
        {
            get { return m_frontWallTexture; }
            set { m_frontWallTexture = value; }
        }

        /// <summary>
        /// Side wall texture.
        /// </summary>
        [XmlAttributeAttribute]
        public string SideWallTexture
        {
            get { return m_sideWallTexture; }
            set { m_sideWallTexture = value; }
        }

        /// <summary>
        /// Floor texture.
        /// </summary>
        [XmlAttributeAttribute]
        public string FloorTexture
        {
            get { return m_floorTexture; }
            set { m_floorTexture = value; }
        }

        /// <summary>
        /// Ceiling texture.
        /// </summary>
        [XmlAttributeAttribute]
        public string CeilingTexture
        {
            get { return m_ceilingTexture; }
            set { m_ceilingTexture = value; }
        }

        /// <summary>
        /// UI tied to the level.
        /// </summary>
        [XmlElementAttribute]
        public UICollection UICollection
        {
            get { return m_uiCollection; }
            set { m_uiCollection = value; }
        }

		/// <summary>
		/// Actors in the level.
		/// </summary>
		[XmlElementAttribute("LevelEntity")]
		public List<LevelEntity> LevelEntities
		{
			// Entities are written as repeated <LevelEntity> elements directly under the root.
			get { return m_levelEntities; }
			set { m_levelEntities = value; }
		}

        #endregion 

        /// <summary>
        /// Adds a level entity to the level file.
        /// </summary>
        /// <param name="levelEntity"> the level entity description to add.</param>
        public void AddLevelEntity(LevelEntity levelEntity)
        {
            m_levelEntities.Add(levelEntity);
        }

        /// <summary>
        /// Removes a level entity from the level file.
        /// </summary>
        /// <param name="levelEntity"> The level entity to remove.</param>
        public void RemoveLevelEntity(LevelEntity levelEntity)
        {
            // LevelEntity does not override Equals, so this removes the first entry that is the
            // same instance. Nothing happens if it is not in the list.
            m_levelEntities.Remove(levelEntity);
        }

		/// <summary>
		/// Read level from given file.
		/// </summary>
		public static LevelDesc ReadLevel(string filename)
		{
			XmlSerializer serializer;
			TextReader reader;
			
			serializer = new XmlSerializer(typeof(LevelDesc));
			LevelDesc result;
			// The using block disposes the reader even when Deserialize throws on malformed XML.
			using (reader = new StreamReader(filename))
			{
				result = (LevelDesc)serializer.Deserialize(reader);
			}
			
			return result;
		}
		
		/// <summary>
		/// Write level to file.
		/// </summary>
		public static void WriteLevel(LevelDesc level, string filename)
		{
			XmlSerializer serializer;
			TextWriter writer;
			
			serializer = new XmlSerializer(typeof(LevelDesc));
			// StreamWriter creates the file or overwrites an existing one.
			writer = new StreamWriter(filename);
			serializer.Serialize(writer, level);
			writer.Close();
		}
	}

    #endregion

    #region LevelEntity

    /// <summary>
    /// A level actor (dynamic models, etc.) description.
    /// </summary>
    public class LevelEntity
    {
        #region Members

        protected string m_name;
        protected int m_spawnTime;
        protected int m_frequency;
        protected string m_onSpawn;
        protected string m_onDeath;
        protected string m_trigger;
        /// <summary>
        /// These stay null when the matching element is absent from the XML.
        /// </summary>
        protected Translation m_translation;
        protected Rotation m_rotation;
        protected Scale m_scale;

        #endregion

        #region Properties

        /// <summary>
        /// Name of the actor.
        /// </summary>
        [XmlAttributeAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Time to spawn the actor.  
        /// </summary>
        [XmlAttributeAttribute]
        public int SpawnTime
        {
            get { return m_spawnTime; }
            set { m_spawnTime = value; }
        }
        
        /// <summary>
        /// Time to continue to respawn the actor (if no OnSpawn attribute).  If zero, don't spawn again.
        /// </summary>
        [XmlAttributeAttribute]
        public int Frequency
        {
            get { return m_frequency; }
            set { m_frequency = value; }
        }
        
        /// <summary>
        /// Triggered to fire off other actors.
        /// </summary>
        [XmlAttributeAttribute]
        public string OnSpawn
        {
            get { return m_onSpawn; }
            set { m_onSpawn = value; }
        }

        /// <summary>
        /// Triggered to fire off other actors.
        /// </summary>
        [XmlAttributeAttribute]
        public string OnDeath
        {
            get { return m_onDeath; }
            set { m_onDeath = value; }
        }
        
        /// <summary>
        /// Conditional spawn.  
        /// </summary>
        [XmlAttributeAttribute]
        public string Trigger
        {
            get { return m_trigger; }
            set { m_trigger = value; }
        }

        /// <summary>
        /// Translation relative to terrain.
        /// </summary>
        [XmlElementAttribute]
        public Translation Translation
        {
            get { return m_translation; }
            set { m_translation = value; }
        }

        /// <summary>
        /// Rotation relative to terrain.
        /// </summary>
        [XmlElementAttribute]
        public Rotation Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        /// <summary>
        /// Scale transformation.
        /// </summary>
        [XmlElementAttribute]
        public Scale Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }
        #endregion
    }

    #endregion

    #region Transformation

    /// <summary>
    /// Represents a 3-component transformation.
    /// </summary>
    public class Transformation
    {
        #region Attributes

        protected float m_x;
        protected float m_y;
        protected float m_z;

        /// <summary>
        /// An omitted attribute reads as 0. For a Scale this means zero on that axis, not 1.
        /// </summary>
        [XmlAttributeAttribute]
        public float X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        [XmlAttributeAttribute]
        public float Y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        [XmlAttributeAttribute]
        public float Z
        {
            get { return m_z; }
            set { m_z = value; }
        }

        #endregion
    }

    /// <summary>
    /// Represents a translation.
    /// </summary>
    public class Translation : Transformation 
    { }

    /// <summary>
    /// Represents a rotation.
    /// </summary>
    public class Rotation : Transformation 
    { }

    /// <summary>
    /// Represents a scaling.
    /// </summary>
    public class Scale : Transformation 
    { }

    #endregion

    /// <summary>
    /// Represents a terrain heightmap.
    /// </summary>
    public class Terrain
    {
        #region Members

        protected int m_width;
        protected int m_height;
        protected float[,] m_heights;

        //Represents amount of detail in terrain
        protected int m_patchRes;

        //Lists to store heightmap geometry data
        protected List<Vertex> m_vertices = new List<Vertex>();
        protected List<Triangle> m_triangles = new List<Triangle>();
        protected List<int> m_indices = new List<int>();
        
        protected VertexBuffer m_vertexBuffer;
        protected IndexBuffer m_indexBuffer;
        
        //Lists to store geometry data for 
        //terrain collision surfaces 
        protected List<Triangle> m_collisionTris = new List<Triangle>();
        protected List<Vertex> m_collisionVertices = new List<Vertex>();
        protected VertexBuffer m_collisionVB;

        #endregion

        /// <summary>
        /// Creates heightmap of specified dimensions & values.
        /// </summary>
        /// <param name="width"> Number of vertices per row of map.</param>
        /// <param name="height"> Number of vertices per column of map.</param>
        /// <param name="heights"> Two dimensional array of Single heights.
        /// heights.Length must equal width * height. </param>
        public Terrain(int width, int height, float[,] heights)
        {
            m_width = width;
            m_height = height;
            // The values are copied into a new array, so later edits to the caller's array do not
            // reach the terrain.
            m_heights = new float[width,height];
            m_patchRes = Defaults.Instance.TerrainPatchResolution;
            
            if (heights == null)
            { 
                throw new ArgumentException("Terrain heights array cannot be null.");
            }
            // Length is the total element count of the 2D array, for example 12 for [4,3]. heights
            // is read as [x, y] with x below width.
            if (heights.Length != width * height)
            {
                throw new ArgumentException("Heights array must be the same size as the terrain.");
            }

            for (int ii = 0; ii < width; ii++)
            {
                for (int jj = 0; jj < height; jj++)
                {
                    m_heights[ii, jj] = heights[ii, jj];
                }
            }   
        }

        #region Properties

        /// <summary>
        /// Width of heightmap.
        /// </summary>
        public int Width
        {
            get { return m_width; }
        }

        /// <summary>
        /// Height of heightmap.
        /// </summary>
        public int Height
        {
            get { return m_height; }
        }

        /// <summary>
        /// Terrain height values.
        /// </summary>
        public float[,] Heights
        {
            get { return m_heights; }
        }

        /// <summary>
        /// Patch resolution of terrain geometry.
        /// Determines how many triangles in heightmap.
        /// </summary>
        public int PatchResolution
        {
            get { return m_patchRes; }
        }

        #region Geometry

        /// <summary>
        /// List of vertices in terrain geometry.
        /// </summary>
        public List<Vertex> Vertices
        {
            get { return m_vertices; }
            set { m_vertices = value; }
        }

        /// <summary>
        /// List of triangles in terrain geometry.
        /// </summary>
        public List<Triangle> Triangles
        {
            get { return m_triangles; }
            set { m_triangles = value; }
        }

        /// <summary>
        /// List of vertex indices used to construct the terrain geometry.
        /// Vertices are indexed by these integers to create more triangles than vertices.
        /// Triangle indices can refer to the same vertex as many times as they want.
        /// </summary>
        public List<int> Indices
        {
            get { return m_indices; }
            set { m_indices = value; }
        }

        /// <summary>
        /// XNA VertexBuffer containing vertex information for terrain geometry.
        /// </summary>
        public VertexBuffer VertexBuffer
        {
            get { return m_vertexBuffer; }
            set { m_vertexBuffer = value; }
        }

        /// <summary>
        /// XNA IndexBuffer containing rules for constructing terrain geometry.
        /// </summary>
        public IndexBuffer IndexBuffer
        {
            get { return m_indexBuffer; }
            set { m_indexBuffer = value; }
        }
    
        #endregion

        #region Collision

        /// <summary>
        /// List of triangles in collision geometry.
        /// </summary>
        public List<Triangle> CollisionTriangles
        {
            get { return m_collisionTris; }
            set { m_collisionTris = value; }
        }

        /// <summary>
        /// List of vertices in collision geometry.
        /// </summary>
        public List<Vertex> CollisionVertices
        {
            get { return m_collisionVertices; }
            set { m_collisionVertices = value; }
        }

        /// <summary>
        /// XNA VertexBuffer containing vertex information for collision geometry.
        /// </summary>
        public VertexBuffer CollisionVertexBuffer
        {
            get { return m_collisionVB; }
            set { m_collisionVB = value; }
        }

        #endregion

        #endregion

        #region Operations

        /// <summary>
        /// Gets the height at (x,y). Obeys bounds checking,
        /// so clamps values to [0, arraySizeMinusOne].
        /// </summary>
        public float GetHeight(int x, int y)
        {
            // Clamping means out-of-range coordinates never throw. With Width 4, x = -3 reads
            // column 0 and x = 9 reads column 3.
            int xx = Math.Max(0, Math.Min(x, Width - 1));
            int yy = Math.Max(0, Math.Min(y, Height - 1));

            return Heights[xx, yy];
        }

        #endregion

        #region Geometry

        /// <summary>
        /// Creates triangles from vertex grid.
        /// </summary>
        public void CreateGeometry()
        {
            //Initialize local variables
            int triangleCount = 2 * (Width - 1) * (Height - 1);

            //Create all vertices
            for (int y = 0; y < Height; ++y)
            {
                // Vertices are added row by row with x varying fastest, so grid point (x, y) is at
                // index y * Width + x. The index and neighbour arithmetic below depends on this
                // order.
                for (int x = 0; x < Width; ++x)
                {
                    Vertex v;
                    // Grid x maps to world X, grid y to world Z, and the height goes in Y. UnitY
                    // is only a starting normal; the passes below overwrite it.
                    v.Position = new Vector3(x, Heights[x, y], y);
                    v.Normal = Vector3.UnitY;
                    m_vertices.Add(v);
                }
            }

            //Create vertex buffer and index buffer
            m_vertexBuffer = new VertexBuffer(
                Root.Instance.Renderer.GraphicsDeviceManager.GraphicsDevice,
                24 * m_vertices.Count, BufferUsage.None);

            // The buffer holds one 32-bit index per triangle corner. Width = Height = 3 gives 8
            // triangles, 24 indices and 96 bytes. The vertex buffer above reserves 24 bytes per
            // vertex, which is room for the two Vector3 values set in the first loop.
            m_indexBuffer = new IndexBuffer(
                Root.Instance.Renderer.GraphicsDeviceManager.GraphicsDevice,
                sizeof(int) * triangleCount * 3,
                BufferUsage.None, IndexElementSize.ThirtyTwoBits);

            //Create indices which map vertices to triangles
            int[] indices = new int[triangleCount * 3];
            // Each cell writes 6 indices, so index finishes at triangleCount * 3, the length of
            // the array.
            int index = 0;

            for (int y = 0; y < Height - 1; ++y)
            {
                for (int x = 0; x < Width - 1; ++x)
                {
                    // This is the cell's lower-left corner in the row-major vertex list. For
                    // example, Width 4 and cell (2,1) give 6; +1, +Width and +Width+1 are its
                    // other three corners.
                    int leftBottom = (y * Width + x);

                    // The split diagonal alternates like a checkerboard. With Width 4, cell (0,0)
                    // gives triangles (0,1,4) and (1,5,4), while cell (1,0) gives (1,6,5) and
                    // (2,6,1).
                    if ((x % 2 == 0 && y % 2 == 0) || (x % 2 == 1 && y % 2 == 1))
                    {
                        indices[index] = leftBottom;
                        indices[index + 1] = leftBottom + 1;
                        indices[index + 2] = leftBottom + Width;
                        indices[index + 3] = leftBottom + 1;
                        indices[index + 4] = leftBottom + Width + 1;
                        indices[index + 5] = leftBottom + Width;
                    }
                    else
                    {
                        indices[index] = leftBottom;
                        indices[index + 1] = leftBottom + Width + 1;
                        indices[index + 2] = leftBottom + Width;
                        indices[index + 3] = leftBottom + 1;
                        indices[index + 4] = leftBottom + Width + 1;
                        indices[index + 5] = leftBottom;
                    }

                    //Create two rendering triangles
                    Triangle t1 = Triangle.CreateTriangle(m_vertices[indices[index]],
                        m_vertices[indices[index + 1]], m_vertices[indices[index + 2]]);
                    // Every cell adds exactly two triangles in row-major cell order. The pair for
                    // cell (x, y) therefore sits at y * (Width - 1) * 2 + x * 2, which the normal
                    // loop below relies on.
                    Triangle t2 = Triangle.CreateTriangle(m_vertices[indices[index + 3]],
                        m_vertices[indices[index + 4]], m_vertices[indices[index + 5]]);
                    m_triangles.Add(t1);
                    m_triangles.Add(t2);

                    //Create collision triangle if face normal isn't steep
                    if (Math.Abs(Vector3.Dot(t1.FaceNormal, Vector3.UnitY)) > 0.7f)
                    {
                        // The absolute dot product counts downward-facing faces too. Above 0.7
                        // means within about 45.6 degrees of horizontal; steeper faces are left
                        // out of collision. Each kept triangle adds three unshared vertices, so
                        // CollisionVertices.Count stays at 3 * CollisionTriangles.Count.
                        m_collisionTris.Add(t1);
                        m_collisionVertices.Add(t1.V0);
                        m_collisionVertices.Add(t1.V1);
                        m_collisionVertices.Add(t1.V2);
                    }

                    if (Math.Abs(Vector3.Dot(t2.FaceNormal, Vector3.UnitY)) > 0.7f)
                    {
                        m_collisionTris.Add(t2);
                        m_collisionVertices.Add(t2.V0);
                        m_collisionVertices.Add(t2.V1);
                        m_collisionVertices.Add(t2.V2);
                    }

                    index += 6;
                }
            }

            //Initialize collision vertex buffer
            CollisionVertexBuffer = new VertexBuffer(
                Root.Instance.Renderer.GraphicsDeviceManager.GraphicsDevice,
                24 * m_collisionTris.Count * 3, BufferUsage.None);
            // The collision buffer is sized from CollisionTriangles.Count * 3 vertices, which
            // matches this list because of the three-per-triangle rule above.
            CollisionVertexBuffer.SetData(m_collisionVertices.ToArray());

            //Calculate face normals for each triangle in grid
            for (int y = 0; y < Height - 1; ++y)
            {
                for (int x = 0; x < Width - 1; ++x)
                {
                    // This loop only covers vertices with x < Width - 1 and y < Height - 1. The
                    // last column and the top row keep UnitY until the smoothing passes.
                    int lbind = (y * Width + x);
                    // This is the position of the cell's first triangle. For example, Width 4 and
                    // cell (1,2) give lbind 9 and triangleIndex 14.
                    int triangleIndex = (y * (Width - 1) * 2 + x * 2);

                    Vector3 v = Vector3.Zero;
                    // n starts at 2 for the cell's own two triangles, which are added after the
                    // neighbour checks.
                    int n = 2;

                    //Left-side neibors exist
                    if (x - 1 >= 0)
                    {
                        // The two entries just before this cell's pair belong to the cell on its
                        // left in the same row.
                        v += m_triangles[triangleIndex - 1].FaceNormal;
                        v += m_triangles[triangleIndex - 2].FaceNormal;
                        n += 2;
                    }

                    //Bottom neighbors exist
                    if (y - 1 >= 0)
                    {
                        // Going back one full row of triangles, (Width - 1) * 2, lands on the pair
                        // of the cell below.
                        v += m_triangles[triangleIndex - (Width-1)*2].FaceNormal;
                        v += m_triangles[triangleIndex - (Width-1)*2 + 1].FaceNormal;
                        n += 2;
                    }

                    //Top neighbors exist
                    if (y + 2 < Height)
                    {
                        // Cell rows only go up to Height - 2, so y + 2 < Height means a cell row
                        // exists above.
                        v += m_triangles[triangleIndex + (Width - 1) * 2].FaceNormal;
                        v += m_triangles[triangleIndex + (Width - 1) * 2 + 1].FaceNormal;
                        n += 2;
                    }

                    v += m_triangles[triangleIndex].FaceNormal;
                    v += m_triangles[triangleIndex + 1].FaceNormal;

                    Vertex currentVertex = m_vertices[lbind];
                    currentVertex.Normal = Vector3.Normalize(v / n);
                    m_vertices[lbind] = currentVertex;
                }
            }

            //Make each vertex normal equal to the average
            //of all normals from surrounding faces
            for (int t = 0; t < 8; ++t)
            {
                // Each pass writes into a new list and reads only the previous pass's normals, so
                // the row order does not bias the result. The eight passes spread the smoothing
                // further across the grid.
                List<Vertex> tempVs = new List<Vertex>();
                for (int y = 0; y < Height; ++y)
                {
                    for (int x = 0; x < Width; ++x)
                    {
                        int lbind = (y * Width + x);
                        Vector3 v = Vector3.Zero;

                        // n counts the vertex itself plus each neighbour present: 9 inside the
                        // grid, 6 on an edge and 4 at a corner.
                        int n = 1;
                        v += m_vertices[lbind].Normal;
                        //Left side neighbors exist
                        if (x - 1 >= 0)
                        {
                            if (y - 1 >= 0)
                            {
                                // lbind - Width - 1 is (x-1, y-1) and lbind + Width - 1 is (x-1,
                                // y+1).
                                v += m_vertices[lbind - Width - 1].Normal;
                                n += 1;
                            }
                            if (y + 1 < Height)
                            {
                                v += m_vertices[lbind + Width - 1].Normal;
                                n += 1;
                            }
                            v += m_vertices[lbind - 1].Normal;
                            n += 1;
                        }

                        //Right-side neighbors exist
                        if (x + 1 < Width)
                        {
                            if (y - 1 >= 0)
                            {
                                v += m_vertices[lbind - Width + 1].Normal;
                                n += 1;
                            }
                            if (y + 1 < Height)
                            {
                                v += m_vertices[lbind + Width + 1].Normal;
                                n += 1;
                            }
                            v += m_vertices[lbind + 1].Normal;
                            n += 1;
                        }

                        //Bottom neighbors exist
                        if (y - 1 >= 0)
                        {
                            v += m_vertices[lbind - Width].Normal;
                            n += 1;
                        }

                        //Top neighbors exist
                        if (y + 1 < Height)
                        {
                            v += m_vertices[lbind + Width].Normal;
                            n += 1;
                        }

                        Vertex currentVertex = m_vertices[lbind];
                        currentVertex.Normal = Vector3.Normalize(v / n);
                        tempVs.Add(currentVertex);
                    }
                }
                // The field now points to a new list. A list obtained earlier from Vertices does
                // not see the smoothed normals.
                m_vertices = tempVs;
            }

            //Push all vertex information to the GPU & set render control information.
            VertexBuffer.SetData(m_vertices.ToArray());
            // Both uploads happen after smoothing because the GPU copy does not follow later
            // changes to the lists.
            IndexBuffer.SetData(indices);
        }

        #endregion
    }
}
