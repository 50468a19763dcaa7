/*
 * Detects and resolves collisions for registered entities against terrain, a list of level
 * triangles, and one another. Entities queued by AddEntity join the active list when Update
 * starts. Update then runs three phases in order: terrain (quad-tree sphere sweeps or heightmap
 * clamping), a multi-pass swept test against the level triangles with optional sliding, and a
 * once-per-pair sphere sweep between entities in matching collision groups. The geometric methods
 * share the CollisionResult convention of Time -1 for no hit, and they read a plane as the points
 * where dot(Normal, p) - D is zero. The level triangle phase relies on the per-triangle boxes
 * cached when LevelCollision is assigned.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using Common;
using BoundingBox = Common.BoundingBox;
namespace GarroZa
{
    public class Collision
    {
        /// <summary>
        /// Small back-off and threshold: resolved sphere positions stop this fraction of the step
        /// short of contact, slide targets leave this much of the step unused, and plane distances
        /// below it end a slide.
        /// </summary>
        protected const float EPSILON = 0.0001f;

        protected Terrain m_terrain;
        /// <summary>
        /// Assigning a terrain while the quad-tree mode is on rebuilds the tree at once. The value
        /// must then be non-null and already have CollisionTriangles, or CreateQuadTree throws.
        /// With the mode off, only the heightmap path in Update reads it.
        /// </summary>
        public Terrain Terrain
        {
            get { return m_terrain; }
            set
            {
                m_terrain = value;
                if (UseWorldQuadTree)
                {
                    CreateQuadTree();
                }
            }
        }

        protected List<Triangle> m_levelCollision;
        /// <summary>
        /// Assigning a non-null list rebuilds the per-triangle box cache, while null leaves the old
        /// cache in place. Replace the list through this setter rather than editing it, because
        /// Update looks up each triangle's cached box by key and a triangle added later would throw
        /// KeyNotFoundException.
        /// </summary>
        public List<Triangle> LevelCollision
        {
            get { return m_levelCollision; }
            set { m_levelCollision = value; CacheAABBForCollisionGeometry(); }
        }

        /// <summary>
        /// Axis-aligned box of each level triangle, keyed by the triangle itself; a triangle that
        /// appears twice in the list makes the cache build throw on the duplicate key. Null until
        /// LevelCollision is first set, so IntersectBoxTriangle needs the list assigned beforehand.
        /// </summary>
        protected Dictionary<Triangle, BoundingBox> m_levelCollisionAABBs;

        /// <summary>
        /// Entities tested each Update. Update enumerates this list in every phase, so removing an
        /// entity from inside an OnCollide callback would change it mid-enumeration and throw.
        /// </summary>
        protected List<Entity> m_entities = new List<Entity>();
        /// <summary>
        /// Entities added since the last Update; they move into m_entities at the start of the next
        /// Update, so an entity added during OnCollide is first tested on the following frame.
        /// </summary>
        protected List<Entity> m_newEntities = new List<Entity>();

        protected QuadTree m_quadTree;
        /// <summary>
        /// Read from the shared Defaults instance on every access rather than stored here.
        /// </summary>
        public int QuadTreeSize
        {
            get { return Defaults.Instance.QuadTreeSize; }
        }
        /// <summary>
        /// Passed to QuadTree.PreAllocate as the tree depth when the tree is built.
        /// </summary>
        public int QuadTreeDepth
        {
            get { return Defaults.Instance.QuadTreeDepth; }
        }

        /// <summary>
        /// Set only by the constructor and turned off by ClearAll; nothing here turns it back on,
        /// so after ClearAll a newly assigned terrain goes through the heightmap path.
        /// </summary>
        protected bool m_useWorldQuadTree;
        public bool UseWorldQuadTree
        {
            get
            {
                return m_useWorldQuadTree;
            }
        }

        /// <summary>
        /// Scratch list of broad-phase candidates, cleared and refilled for each pass of each
        /// entity instead of being allocated.
        /// </summary>
        protected List<Triangle> m_potentialColliders = new List<Triangle>();

        /// <summary>
        /// Scratch box spanning an entity's box at the start and at the end of one pass's movement.
        /// </summary>
        protected BoundingBox m_combinedBox = new BoundingBox();

        /// <summary>
        /// Passes per entity in the level triangle phase. The last pass, index Iterations - 1, is
        /// reserved for gravity and the others move by the entity's velocity. With the default 4,
        /// passes 0 to 2 handle velocity and sliding and pass 3 handles gravity; with 1 only the
        /// gravity pass exists, and with 0 or less no pass runs.
        /// </summary>
        public int Iterations
        {
            get { return m_iterations; }
            set { m_iterations = value; }
        }
        protected int m_iterations = 4;

        /// <summary>
        /// The quad-tree choice is fixed here because the Terrain setter reads it to decide whether
        /// to build a tree.
        /// </summary>
        public Collision(bool useWorldQuadTree)
        {
            m_useWorldQuadTree = useWorldQuadTree;
        }

        /// <summary>
        /// Queued only; the entity is not tested until the next Update moves it into the active
        /// list.
        /// </summary>
        public void AddEntity(Entity entity)
        {
            m_newEntities.Add(entity);
        }
        /// <summary>
        /// Removes from both lists, so an entity added and removed before the next Update is never
        /// tested.
        /// </summary>
        public void RemoveEntity(Entity entity)
        {
            m_entities.Remove(entity);
            m_newEntities.Remove(entity);
        }
        /// <summary>
        /// Drops entities, terrain, tree and the quad-tree mode, but keeps LevelCollision and its
        /// box cache, so level triangles stay in effect for entities added afterwards.
        /// </summary>
        public void ClearAll()
        {
            m_entities.Clear();
            m_newEntities.Clear();
            m_terrain = null;
            m_quadTree = null;
            m_useWorldQuadTree = false;
        }


        /// <summary>
        /// Fits one BoundingBox to each triangle's three vertex positions and stores it under that
        /// triangle. A null list skips the rebuild. The broad phase in Update and
        /// IntersectBoxTriangle both read this cache.
        /// </summary>
        protected void CacheAABBForCollisionGeometry()
        {
            if (m_levelCollision != null)
            {
                m_levelCollisionAABBs = new Dictionary<Triangle, BoundingBox>(m_levelCollision.Count);
                foreach (var tri in m_levelCollision)
                {
                    var points = new Vector3[3] { tri.V0.Position, tri.V1.Position, tri.V2.Position };
                    var box = new BoundingBox();
                    box.Set(points);
                    m_levelCollisionAABBs.Add(tri, box);
                }
            }
        }

        #region Tests
        /// <summary>
        /// Swept test of a sphere against an infinite plane. The center's signed distance changes
        /// linearly along the move, so the sphere touches the plane during the step exactly when
        /// the start and end distances have opposite signs or either one is within Radius. Example
        /// with plane y = 0 (Normal up, D 0), center y 5, radius 1 and velocity (0,-10,0): d1 is 5
        /// and d2 is -5, their product is negative, and it returns true.
        /// </summary>
        public bool TestSpherePlane(CollisionSphere sphere, Plane plane, Vector3 velocity)
        {
            float d1 = Vector3.Dot(sphere.Center, plane.Normal) - plane.D;
            float d2 = Vector3.Dot(sphere.Center + velocity, plane.Normal) - plane.D;

            return ((d1 * d2) < 0.0f) || (Math.Abs(d1) <= sphere.Radius || Math.Abs(d2) <= sphere.Radius);
        }
        /// <summary>
        /// Partial separating-axis test between a box and a triangle, done with the triangle moved
        /// into the box's frame. It projects the vertices onto the cross product of the X axis with
        /// edge V0 to V1, which is (0, -f0.Z, f0.Y). V0 and V1 share the projection p0, and p2 is
        /// V2's. If that axis does not separate the shapes, TestBoxPlane on the triangle's plane
        /// decides; no other axes are tried.
        /// </summary>
        public bool TestBoxTriangle(BoundingBox box, Triangle tri)
        {
            Vector3 center = (box.Min + box.Max) * 0.5f;

            float extentY = (box.Max.Y - box.Min.Y) * 0.5f;
            float extentZ = (box.Max.Z - box.Min.Z) * 0.5f;

            Vector3 v0 = tri.V0.Position - center;
            Vector3 v1 = tri.V1.Position - center;
            Vector3 v2 = tri.V2.Position - center;

            Vector3 f0 = v1 - v0;

            float p0 = v0.Z * v1.Y - v0.Y * v1.Z;
            float p2 = v2.Z * (v1.Y - v0.Y) - v2.Y * (v1.Z - v0.Z);

            // Box half size projected on that axis; the X extent drops out because the axis has no
            // X component.
            float r = extentY * Math.Abs(f0.Z) + extentZ * Math.Abs(f0.Y);

            // The vertex interval [min(p0,p2), max(p0,p2)] lies wholly outside [-r, r] exactly
            // when this value exceeds r.
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                return false;
            }

            return TestBoxPlane(box, tri.Plane);
        }
        /// <summary>
        /// Projects the box's half extents onto the plane normal to get its radius along the
        /// normal, then compares that radius with the center's signed distance. Scaling Normal and
        /// D together scales both sides, so the normal need not be unit length. Example: a box from
        /// (0,0,0) to (2,2,2) against the plane y = 3 gives r 1 and d -2, so the result is false.
        /// Touching counts as overlap.
        /// </summary>
        public bool TestBoxPlane(BoundingBox box, Plane plane)
        {
            Vector3 center = (box.Max + box.Min) * 0.5f;
            Vector3 extent = box.Max - center;

            float r = extent.X * Math.Abs(plane.Normal.X) +
                        extent.Y * Math.Abs(plane.Normal.Y) +
                        extent.Z * Math.Abs(plane.Normal.Z);

            float d = Vector3.Dot(plane.Normal, center) - plane.D;

            return Math.Abs(d) <= r;
        }
        #endregion

        #region Collision Detection
        /// <summary>
        /// Sweeps a sphere along velocity against a plane and returns Time as a fraction of
        /// velocity, not clamped to [0,1], so callers filter it. Position is the center just short
        /// of contact, and ContactPosition is the point Radius from it against the normal.
        /// </summary>
        public CollisionResult IntersectSpherePlane(CollisionSphere sphere, Plane plane, Vector3 velocity)
        {
            CollisionResult result = new CollisionResult();
            result.Time = -1;
            result.Position = sphere.Center;
            result.Embedded = false;


            // Signed distance of the center from the plane; positive on the side Normal points to.
            float sepDist = Vector3.Dot(plane.Normal, sphere.Center) - plane.D;

            float speed = Vector3.Dot(plane.Normal, velocity);

            // Any motion with a positive component along Normal is reported as no hit, even when
            // the sphere already overlaps, so only movement against the normal is swept.
            if (speed > 0 || (speed == 0 && Math.Abs(sepDist) > sphere.Radius))
            {
                //velocity doesn't point towards the plane, and a still sphere doesn't touch it
                return result;
            }

            if (Math.Abs(sepDist) <= sphere.Radius)
            {
                //sphere starts embedded in plane
                result.Time = 0.0f;
                result.ContactPosition = sphere.Center - plane.Normal * sphere.Radius;
                result.Embedded = true;
                return result;
            }

            //near sphere radius to intersect with plane along direction
            float sphereEdge = sepDist > 0 ? sphere.Radius : -sphere.Radius;

            // Time until the near surface reaches the plane. Example: center y 5, radius 1, plane
            // y = 0 and velocity (0,-8,0) give speed -8, sepDist 5 and Time (1 - 5) / -8 = 0.5. A
            // sphere behind the plane that moves further away gets a negative Time here, which
            // callers reject.
            result.Time = (sphereEdge - sepDist) / speed;

            // Backing off by EPSILON of the step keeps the sphere just outside the plane; in the
            // example the center ends at y 1.0008.
            result.Position = sphere.Center + (result.Time - EPSILON) * velocity;

            result.ContactPosition = result.Position - plane.Normal * sphere.Radius;

            return result;
        }
        /// <summary>
        /// Sweeps a sphere against one triangle in three steps. First it casts the sphere's point
        /// nearest the plane along velocity onto the triangle's plane. Then it snaps that hit to
        /// the triangle: the hit itself if inside, otherwise the nearest vertex. Last it casts from
        /// that triangle point back against the motion to find where it meets the sphere. Time is a
        /// fraction of velocity. Example: center (0,5,0), radius 1, triangle on y = 0 around the
        /// origin, velocity (0,-8,0): plane hit (0,0,0), back distance 4, Time 0.5, Position
        /// (0,1,0).
        /// </summary>
        public CollisionResult IntersectSphereTriangle(
                                                        CollisionSphere sphere,
                                                        Triangle tri,
                                                        Vector3 velocity,
                                                        ref Vector3 spherePoint,
                                                        ref Vector3 triPoint)
        {
            // Embedded is never set true here, so Update treats these hits as sweeps even for a
            // sphere already overlapping a triangle.
            CollisionResult result = new CollisionResult();
            result.Time = -1;
            result.Position = sphere.Center;
            result.Embedded = false;

            //get sphere point in the direction of the triangle
            spherePoint = sphere.Center - sphere.Radius * tri.FaceNormal;

            //check intersection with plane (a still sphere looks back out along the normal)
            CollisionResult planeResult = IntersectRayPlane(new Ray(spherePoint, velocity == Vector3.Zero ? tri.FaceNormal : velocity), tri.Plane);

            //no? say no -_-
            if (planeResult.Time < 0.0f)
            {
                // No forward plane hit. For a still sphere the ray runs along FaceNormal from the
                // sphere's back point, so it passes only when that point lies on or behind the
                // plane.
                return result;
            }

            float closestDistanceSq, distance;

            //otherwise
            //check if point is within triangle
            if (PointInTriangle(planeResult.Position, tri))
            {
                //yes? yay constant time!
                triPoint = planeResult.Position;
            }
            else
            {
                //no? ok, find closest point
                triPoint = tri.V0.Position;

                // When the hit falls outside the triangle, the nearest vertex by squared distance
                // stands in for the closest point; points along an edge are not considered.
                closestDistanceSq = Vector3.DistanceSquared(tri.V0.Position, planeResult.Position);

                distance = Vector3.DistanceSquared(tri.V1.Position, planeResult.Position);

                if (distance < closestDistanceSq)
                {
                    closestDistanceSq = distance;
                    triPoint = tri.V1.Position;
                }

                distance = Vector3.DistanceSquared(tri.V2.Position, planeResult.Position);

                if (distance < closestDistanceSq)
                {
                    closestDistanceSq = distance;
                    triPoint = tri.V2.Position;
                }
            }
            //make sphere move to the closest point to get accurate collision point
            //(the ray takes a unit direction, so its time is a distance)
            float speed = velocity.Length();
            // For a still sphere the direction is the zero vector. IntersectSphereRay then gives
            // Time 0 when triPoint is inside or on the sphere and no hit otherwise, and Time 0
            // passes the check below against a speed of 0.
            CollisionResult resultBackwards = IntersectSphereRay(sphere, new Ray(triPoint, speed > 0 ? -velocity / speed : velocity));

            //no? say no   :(
            if (resultBackwards.Time < 0 || resultBackwards.Time > speed)
            {
                return result;
            }

            // The point on the starting sphere that reaches triPoint after travelling the found
            // distance along the motion.
            spherePoint = resultBackwards.Position;

            // Converts the travelled distance back to a fraction of velocity: in the example 4 / 8
            // = 0.5.
            result.Time = speed > 0 ? resultBackwards.Time / speed : 0;
            result.Position = sphere.Center + result.Time * velocity;
            result.ContactPosition = spherePoint;

            return result;
        }

        /// <summary>
        /// Box sweep against a triangle in two stages. First it sweeps the box against the
        /// triangle's cached box, with the triangle held still. If that meets within the step, it
        /// returns IntersectBoxPlane's sweep of the box against the triangle's infinite plane. The
        /// box's own center is used throughout; position only seeds the no-hit Position.
        /// </summary>
        public CollisionResult IntersectBoxTriangle(
                                                    BoundingBox box,
                                                    Vector3 position,
                                                    Vector3 velocity,
                                                    Triangle tri)
        {
            CollisionResult result = new CollisionResult();
            result.Time = -1;
            result.Position = position;
            result.Embedded = false;

            // A triangle missing from the cache yields no hit.
            if (m_levelCollisionAABBs.ContainsKey(tri))
            {
                BoundingBox triBox = m_levelCollisionAABBs[tri];

                Vector3 trianglePosition = (triBox.Min + triBox.Max) * 0.5f;
                Vector3 boxPosition = (box.Min + box.Max) * 0.5f;

                //box to box collision first
                CollisionResult[] boxResults = IntersectBoxBox(box, boxPosition, velocity, triBox, trianglePosition, Vector3.Zero);

                // boxResults[0].Time is 0 for boxes already overlapping and otherwise the entry
                // fraction, so this accepts overlap now or during the step.
                if (boxResults[0].Time >= 0f && boxResults[0].Time <= 1f)
                {

                    //then check if triangle intersects plane inside area of box
                    result = IntersectBoxPlane(box, boxPosition, tri.Plane, velocity);
                }
            }

            return result;
        }

        /// <summary>
        /// Swept test of two boxes by the slab method, using box1's velocity relative to box0.
        /// Boxes that already overlap get Time 0 and Embedded. Otherwise each axis narrows the
        /// interval [tNear, tFar], which starts at [0, 1], and a surviving interval gives Time
        /// tNear. Example: in X, box0 spans 0 to 1 and box1 spans 3 to 4 moving at -4, with Y and Z
        /// overlapping. tNear is (1 - 3) / -4 = 0.5 and tFar is (0 - 4) / -4 = 1, so Time is 0.5.
        /// </summary>
        public CollisionResult[] IntersectBoxBox(BoundingBox box0, Vector3 position0, Vector3 velocity0,
                                                    BoundingBox box1, Vector3 position1, Vector3 velocity1)
        {
            CollisionResult[] results = new CollisionResult[2] { new CollisionResult(), new CollisionResult() };
            results[0].Position = position0;
            results[0].Time = -1;
            results[0].Embedded = false;
            results[1].Position = position1;
            results[1].Time = -1;
            results[1].Embedded = false;

            //look for intersection based on axis(axi?) aligned bounding box algorithm found here:
            //http://www.cs.uu.nl/docs/vakken/mdm/collision.pdf (page 13)

            //check boxes already colliding...if so none of the below matters!
            if (TestBoxBox(box0, box1))
            {
                // Touching counts as overlap because TestBoxBox is inclusive.
                results[0].Time = results[1].Time = 0f;
                results[0].Embedded = results[1].Embedded = true;
            }
            else
            {
                //get relative velocity vector
                Vector3 relative = velocity1 - velocity0;

                //define near and far collision times
                float tNear = 0f, tFar = 1f;

                //combine almost all aabb and velocity vector componenets together into an array of floats
                //makes it so you have to only dump one if/else for all components!
                float[] aabb0Mins = new float[3] { box0.Min.X, box0.Min.Y, box0.Min.Z };
                float[] aabb1Mins = new float[3] { box1.Min.X, box1.Min.Y, box1.Min.Z };

                float[] aabb0Maxs = new float[3] { box0.Max.X, box0.Max.Y, box0.Max.Z };
                float[] aabb1Maxs = new float[3] { box1.Max.X, box1.Max.Y, box1.Max.Z };

                float[] velocities = new float[3] { relative.X, relative.Y, relative.Z };

                //flag is used to determine if boxes are stationary and non-intersecting
                bool mayIntersect = relative != Vector3.Zero;

                // mayIntersect starts false for zero relative velocity, so stationary pairs skip
                // the body; it also stops further narrowing once any axis rules a hit out.
                for (int i = 0; i < 3; i++)
                {
                    //make sure the boxes are actually moving
                    if (mayIntersect)
                    {
                        //if the box is moving in a negative direction and if the end of
                        //aabb1 is less than that of aabb0
                        //then checks show no intersection
                        if (velocities[i] < 0)
                        {
                            // box1 is already past box0 on this axis and moving further away.
                            if (aabb1Maxs[i] < aabb0Mins[i])
                            {
                                mayIntersect = false;
                            }

                            //if start of aabb1 is less end of aabb0, update the value
                            //so the smaller gets intersected against to get interval
                            if (aabb0Maxs[i] < aabb1Mins[i])
                            {
                                // Entry time: when box1's min face reaches box0's max face.
                                tNear = Math.Max((aabb0Maxs[i] - aabb1Mins[i]) / velocities[i], tNear);
                            }

                            //same check as before but for the else
                            if (aabb1Maxs[i] > aabb0Mins[i])
                            {
                                //update the interval as before
                                tFar = Math.Min((aabb0Mins[i] - aabb1Maxs[i]) / velocities[i], tFar);
                            }
                        }

                        if (velocities[i] >= 0)
                        {
                            // box1 lies wholly beyond box0 and is moving away or still on this
                            // axis.
                            if (aabb1Mins[i] > aabb0Maxs[i])
                            {
                                mayIntersect = false;
                            }

                            if (aabb1Maxs[i] < aabb0Mins[i])
                            {
                                // box1 lies behind box0 and approaches; entry is when box1's max
                                // face reaches box0's min face.
                                tNear = Math.Max((aabb0Mins[i] - aabb1Maxs[i]) / velocities[i], tNear);
                            }

                            if (aabb0Maxs[i] > aabb1Mins[i])
                            {
                                // Exit time, when box1's min face passes box0's max face. A zero
                                // component with the boxes overlapping divides a positive gap by
                                // zero, giving positive infinity, which leaves tFar unchanged.
                                tFar = Math.Min((aabb0Maxs[i] - aabb1Mins[i]) / velocities[i], tFar);
                            }
                        }

                        // An entry later than the exit means the slabs never overlap at the same
                        // moment.
                        if (tNear > tFar)
                        {
                            mayIntersect = false;
                        }
                    }
                }

                if (mayIntersect)
                {
                    // Both boxes share the contact time, and each is advanced by its own velocity.
                    results[0].Time = results[1].Time = tNear;
                    results[0].Position = position0 + velocity0 * tNear;
                    results[1].Position = position1 + velocity1 * tNear;
                }
            }
            return results;
        }

        /// <summary>
        /// Reduces the box to a sphere at the box's center whose radius is the box's half size
        /// along the plane normal, then reuses the sphere sweep. Example: a 2 by 4 by 2 box against
        /// Normal (0,1,0) gives radius 4 * 0.5 = 2. IntersectSpherePlane measures only along the
        /// normal, where this sphere and the box agree.
        /// </summary>
        public CollisionResult IntersectBoxPlane(BoundingBox box, Vector3 position, Plane plane, Vector3 velocity)
        {
            Vector3 center = (box.Min + box.Max) * 0.5f;

            Vector3 extent = box.Max - box.Min;

            //find out axis/equivalent radius of box
            float radius = (extent.X * Math.Abs(plane.Normal.X) +
                        extent.Y * Math.Abs(plane.Normal.Y) +
                        extent.Z * Math.Abs(plane.Normal.Z)) * 0.5f;

            CollisionSphere sphere = new CollisionSphere(center, radius);

            return IntersectSpherePlane(sphere, plane, velocity);
        }

        /// <summary>
        /// Time is measured in lengths of ray.Direction: a distance for a unit direction, a
        /// fraction of the step when the direction is a velocity. A parallel ray gives Time -1, and
        /// a plane behind the start gives a negative Time; either way Position stays at the origin.
        /// A ray starting on the plane gets Time 0.
        /// </summary>
        public CollisionResult IntersectRayPlane(Ray ray, Plane plane)
        {
            CollisionResult result = new CollisionResult();
            result.Time = -1;
            result.Position = ray.Position;
            result.Embedded = false;

            //find the cosine of the angle between both vectors
            float vD = Vector3.Dot(plane.Normal, ray.Direction);

            //if 0, then the ray and plane are parallel
            //and they will never intersect!
            if (vD == 0)
            {
                return result;
            }

            // Signed distance of the ray origin from the plane.
            float vO = Vector3.Dot(plane.Normal, ray.Position) - plane.D;

            // Example: an origin 4 above the plane with direction (0,-8,0) gives vO 4, vD -8 and
            // Time 0.5.
            result.Time = -vO / vD;

            if (result.Time < 0)
            {
                //plane is behind ray, no intersection
                return result;
            }

            //find position of intersection
            result.Position = ray.Position + result.Time * ray.Direction;

            return result;
        }

        /// <summary>
        /// Sweeps two spheres by moving sphere0 relative to sphere1. It casts sphere0's center as a
        /// unit ray at a sphere whose radius is the sum of both, and divides the distance by the
        /// relative speed to get the shared Time. Example: radius 1 spheres at (0,0,0) and (10,0,0)
        /// with velocity0 (16,0,0) and velocity1 zero meet after 8 units, giving Time 0.5 and
        /// positions (8,0,0) and (10,0,0).
        /// </summary>
        public CollisionResult[] IntersectSphereSphere(
            CollisionSphere sphere0, Vector3 velocity0, CollisionSphere sphere1, Vector3 velocity1)
        {
            CollisionResult[] results = new CollisionResult[2] { new CollisionResult(), new CollisionResult() };

            results[0].Position = sphere0.Center;
            results[0].Time = -1;
            results[0].Embedded = false;
            results[1].Position = sphere1.Center;
            results[1].Time = -1;
            results[1].Embedded = false;

            // Equal velocities, including both still, leave no relative motion. Only a present
            // overlap counts then, at Time 0, and Embedded is not set.
            if (velocity0 != velocity1)
            {
                //move center of sphere0 to origin and find velocity relative to sphere1
                Vector3 rVelocity = velocity0 - velocity1;

                //get velocity length
                float vLength = rVelocity.Length();

                // Growing sphere1 by sphere0's radius turns the pair into a point against a
                // sphere.
                sphere1.Radius += sphere0.Radius;

                CollisionResult result = IntersectSphereRay(sphere1, new Ray(sphere0.Center, rVelocity / vLength));

                // The bound is strict, so contact exactly at the end of the step is not reported.
                // With velocity0 (8,0,0) in the example, the distance 8 equals vLength and there
                // is no hit.
                if (result.Time >= 0 && result.Time < vLength)
                {

                    results[0].Time = results[1].Time = result.Time / vLength;
                    results[0].Position = sphere0.Center + results[0].Time * velocity0;
                    results[1].Position = sphere1.Center + results[1].Time * velocity1;
                }
            }
            else if (Vector3.DistanceSquared(sphere0.Center, sphere1.Center) <= ((sphere0.Radius + sphere1.Radius) * (sphere0.Radius + sphere1.Radius)))
            {
                results[0].Time = results[1].Time = 0f;
            }



            return results;
        }

        /// <summary>
        /// Finds where a ray first meets a sphere by solving |origin + t * dir - center| = Radius,
        /// taking dir as unit length so that Time is a distance along the ray; callers normalize it
        /// or pass a zero vector. An origin inside the sphere gives Time 0, and -1 means no hit.
        /// </summary>
        public CollisionResult IntersectSphereRay(CollisionSphere sphere, Ray ray)
        {
            CollisionResult result = new CollisionResult();
            result.Position = sphere.Center;
            result.Time = -1;
            result.Embedded = false;

            Vector3 sphereToRay = ray.Position - sphere.Center;

            float scaledDotOfRayVelSphereToRay = Vector3.Dot(sphereToRay, ray.Direction);

            // Positive when the ray origin lies outside the sphere.
            float sphereToRayDotMinRadSqr = Vector3.Dot(sphereToRay, sphereToRay) - (sphere.Radius * sphere.Radius);

            // A positive dot product means the ray points away from the center, so an outside
            // origin can never reach the sphere.
            if (sphereToRayDotMinRadSqr > 0 && scaledDotOfRayVelSphereToRay > 0)
            {
                //if the ray is outside sphere and velocity vector is parallel with sphere, no intersection
                return result;
            }

            float scaledDotOfRayVelSphereToRaySqr = scaledDotOfRayVelSphereToRay * scaledDotOfRayVelSphereToRay;

            // Quarter discriminant of the quadratic; a negative value means the ray's line misses
            // the sphere.
            float dVal = scaledDotOfRayVelSphereToRaySqr - sphereToRayDotMinRadSqr;

            if (dVal < 0)
            {
                return result;
            }
            // The smaller root, i.e. the entry point. Example: an origin 5 below the center with
            // radius 1, aimed at the center, gives b -5, c 24, dVal 1 and Time 5 - 1 = 4.
            result.Time = -scaledDotOfRayVelSphereToRay - (float)Math.Sqrt(dVal);

            // A negative entry root means the origin is inside, so the hit is reported at the
            // origin.
            if (result.Time < 0)
            {
                result.Time = 0;
            }

            result.Position = ray.Position + result.Time * ray.Direction;

            return result;
        }

        /// <summary>
        /// Decides whether a point on the triangle's plane lies inside the triangle: the cross
        /// products of each pair of vertex-to-point vectors must all face the same way, and for an
        /// outside point one of them flips. A point on an edge or vertex gives a zero cross product
        /// and counts as inside. IntersectSphereTriangle passes a point already on the plane.
        /// </summary>
        public bool PointInTriangle(Vector3 point, Triangle tri)
        {
            //get vectors from the triangle's verts and the point
            Vector3 v0Point = tri.V0.Position - point;
            Vector3 v1Point = tri.V1.Position - point;
            Vector3 v2Point = tri.V2.Position - point;

            //do cross products between vectors
            Vector3 cross0 = Vector3.Cross(v1Point, v2Point);
            Vector3 cross1 = Vector3.Cross(v2Point, v0Point);

            //find out if the dot product between both cross products is < 0
            //if so, no collision will be found
            if (Vector3.Dot(cross0, cross1) < 0)
            {
                return false;
            }

            Vector3 cross2 = Vector3.Cross(v0Point, v1Point);

            if (Vector3.Dot(cross0, cross2) < 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        #region Currently Unused Collision Code
        public CollisionResult[] IntersectSphereBox(
            CollisionSphere sphere,
            Vector3 sphereVelocity,
            BoundingBox box,
            Vector3 boxVelocity)
        {
            return null;
        }
        public CollisionResult[] IntersectPointBox(
            Vector3 point,
            Vector3 pointVelocity,
            BoundingBox box,
            Vector3 boxVelocity)
        {
            return null;
        }
        public CollisionResult IntersectRayBox(Ray ray, BoundingBox box)
        {
            return new CollisionResult();
        }
        /// <summary>
        /// Inflates the box by Radius on every side and tests the center against it, so the sphere
        /// acts as its bounding cube. With box (0,0,0)-(1,1,1), a radius 1 sphere at (1.9,1.9,1.9)
        /// gives true although its center is about 1.56 from the nearest corner.
        /// </summary>
        public bool TestSphereBox(CollisionSphere sphere, BoundingBox box)
        {
            BoundingBox newBox = new BoundingBox();

            Vector3 min = box.Min - new Vector3(sphere.Radius);
            Vector3 max = box.Max + new Vector3(sphere.Radius);

            newBox.Set(min, max);

            return TestPointBox(sphere.Center, newBox);
        }
        /// <summary>
        /// Inclusive overlap on all three axes, so boxes that only share a face count as
        /// overlapping. Each pair of differences checks that rightBox starts no later than leftBox
        /// ends and ends no earlier than leftBox starts.
        /// </summary>
        public bool TestBoxBox(BoundingBox leftBox, BoundingBox rightBox)
        {
            float x1 = rightBox.Min.X - leftBox.Max.X;
            float x2 = rightBox.Max.X - leftBox.Min.X;
            float y1 = rightBox.Min.Y - leftBox.Max.Y;
            float y2 = rightBox.Max.Y - leftBox.Min.Y;
            float z1 = rightBox.Min.Z - leftBox.Max.Z;
            float z2 = rightBox.Max.Z - leftBox.Min.Z;

            return x1 <= 0 && x2 >= 0 &&
                    y1 <= 0 && y2 >= 0 &&
                    z1 <= 0 && z2 >= 0;

        }
        /// <summary>
        /// Inclusive on every face.
        /// </summary>
        public bool TestPointBox(Vector3 point, BoundingBox box)
        {
            return point.X >= box.Min.X &&
                    point.Y >= box.Min.Y &&
                    point.Z >= box.Min.Z &&
                    point.X <= box.Max.X &&
                    point.Y <= box.Max.Y &&
                    point.Z <= box.Max.Z;
        }
        #endregion
        #region Quad Tree Methods
        /// <summary>
        /// Builds the triangle tree for the terrain so that Update can query it by sphere.
        /// PreAllocate receives (Width/2, Width/2), Width/4 and QuadTreeDepth. Each collision
        /// triangle is then inserted with a sphere from BoundingSphere.CreateFromPoints over its
        /// three vertices. Throws when the terrain has no collision triangles.
        /// </summary>
        public void CreateQuadTree()
        {
            if (Terrain.CollisionTriangles == null)
            {
                throw new InvalidOperationException("No collision geometry set on map.");
            }
            m_quadTree = QuadTree.PreAllocate(
                                        new Vector2((Terrain.Width / 2), (Terrain.Width / 2)),
                                        Terrain.Width / 4, 
                                        QuadTreeDepth);

            foreach (var tri in Terrain.CollisionTriangles)
            {
                List<Vector3> list = new List<Vector3>();
                list.Add(tri.V0.Position);
                list.Add(tri.V1.Position);
                list.Add(tri.V2.Position);

                var bsphere = BoundingSphere.CreateFromPoints(list);
                var sphere = new CollisionSphere(bsphere.Center, bsphere.Radius);

                m_quadTree.InsertTriangle(tri, sphere);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Advances collision by one frame; elapsedTime only scales gravity. New entities join
        /// first, then the terrain, level triangle and entity-pair phases run in that order. The
        /// level phase can move entities and zero their velocity, and the pair phase measures
        /// motion from OldPosition to wherever the earlier phases left each entity.
        /// </summary>
        public void Update(float elapsedTime)
        {
            foreach (var entity in m_newEntities)
            {
                m_entities.Add(entity);
            }

            // Cleared after copying so the same entities are not added again next frame.
            m_newEntities.Clear();
            
            // Quad-tree path: the entity's sphere is swept by Velocity against the candidate
            // triangles the tree returns. Each hit within the step calls OnCollide(null) once per
            // triangle, and the entity is not moved here.
            if (Terrain != null && UseWorldQuadTree && Terrain.CollisionTriangles != null)
            {
                foreach (var entity in m_entities)
                {
                    if (entity.EnableCollision && entity.CollideWithWorld && entity.Active)
                    {
                        List<Triangle> possibleTris = new List<Triangle>();

                        // The bounding sphere's center is offset by Position here, while the other
                        // phases use TransformedBoundingSphere.
                        var sphere = new CollisionSphere(entity.BoundingSphere.Center + entity.Position, entity.BoundingSphere.Radius);
                        m_quadTree.GetTriangles(sphere, ref possibleTris);

                        foreach (var tri in possibleTris)
                        {
                            var p1 = Vector3.Zero;
                            var p2 = Vector3.Zero;
                            var result = IntersectSphereTriangle(sphere, tri, entity.Velocity, ref p1, ref p2);
                            if (result.Time >= 0 && result.Time <= 1)
                            {
                                entity.OnCollide(null);
                            }
                        }
                    }
                }
            }
            else if(Terrain != null)
            {
                // Heightmap path, taken when the quad-tree mode is off: the ground height under
                // the sphere's center is interpolated from the height grid, and the entity is
                // lifted so that its sphere rests on the ground.
                foreach (var entity in m_entities)
                {
                    if (entity.EnableCollision && entity.CollideWithWorld && entity.Active)
                    {
                        CollisionSphere sphere = new CollisionSphere(entity.TransformedBoundingSphere);

                        var bottom = sphere.Center.Y - sphere.Radius;
                        // A center outside the grid, including negative coordinates, indexes past
                        // the array; the exception is swallowed, so that entity simply gets no
                        // terrain response.
                        try
                        {
                            // Samples the cell corner at floor X and floor Z and its neighbours
                            // one step along X and along Z; these three points define a plane over
                            // the cell. When X or Z is a whole number, floor and ceiling match and
                            // that slope is 0.
                            float[] heights = {
                                              Terrain.Heights[(int)Math.Floor(sphere.Center.X), (int)Math.Floor(sphere.Center.Z)],
                                              Terrain.Heights[(int)Math.Ceiling(sphere.Center.X), (int)Math.Floor(sphere.Center.Z)],
                                              Terrain.Heights[(int)Math.Floor(sphere.Center.X), (int)Math.Ceiling(sphere.Center.Z)] };

                            var slope = new Vector2(heights[1] - heights[0], heights[2] - heights[0]);
                            var fraction = new Vector2(sphere.Center.X - (float)Math.Floor(sphere.Center.X), sphere.Center.Z - (float)Math.Floor(sphere.Center.Z));

                            // Example: center X 2.25 and Z 3.5 with corner heights 1, 3 and 2 give
                            // slope (2, 1), fraction (0.25, 0.5) and height 1 + 0.5 + 0.5 = 2.
                            float height = heights[0] + fraction.X * slope.X + fraction.Y * slope.Y;

                            if (bottom < height)
                            {
                                // Only Y changes, so that the sphere's bottom sits on the ground;
                                // X, Z and the velocity are kept.
                                entity.Position = new Vector3(entity.Position.X, height + sphere.Radius, entity.Position.Z);
                                entity.OnCollide(null);
                            }
                        }
                        catch (IndexOutOfRangeException) { }

                    }
                }

            }

            // Level triangle phase: for each entity, up to Iterations passes each sweep one
            // movement and pick the earliest triangle hit. The entity then stops, slides or moves
            // freely.
            if (LevelCollision != null)
            {
                int last = Iterations - 1;

                foreach (var entity in m_entities)
                {
                    if (entity.EnableCollision && entity.CollideWithWorld && entity.Active)
                    {
                        // Saved once per frame before any pass, so an embedded hit in any pass
                        // returns the entity to where it stood when this phase began.
                        entity.LastKnownGoodPosition = entity.Position;
                        for (int i = 0; i < Iterations; i++)
                        {
                            var velocity = entity.Velocity;
                            // The final pass sweeps gravity times elapsedTime instead of the
                            // velocity, and is skipped entirely when gravity is off.
                            if (i == last)
                            {
                                if (!entity.EnableGravity)
                                {
                                    continue;
                                }
                                velocity = entity.Gravity * elapsedTime;
                            }
                            // Rebuilt each pass from the entity's current transform, so they
                            // follow positions set by earlier passes.
                            CollisionSphere sphere = new CollisionSphere(entity.TransformedBoundingSphere);
                            BoundingBox box = new BoundingBox(entity.TransformedBoundingBox);
                            BoundingBox sweptBox = new BoundingBox();

                            Vector3 halfExtent = (box.Max - box.Min) * 0.5f;

                            sweptBox.Set(entity.Position + velocity - halfExtent, entity.Position + velocity + halfExtent);

                            Vector3 boxCenter = box.Min + halfExtent;

                            bool hitFound = false;
                            CollisionResult triResult = new CollisionResult();
                            // worldResult starts as the same no-hit object as triResult; hitFound,
                            // not its Time, decides whether the first real hit replaces it.
                            CollisionResult worldResult = triResult;
                            Triangle triangle = new Triangle();

                            m_potentialColliders.Clear();
                            // Broad-phase volume built from the current box's corners and the
                            // corners of the box moved by this pass's velocity.
                            m_combinedBox.Set(box.Min, box.Max, entity.Position + velocity - halfExtent, entity.Position + velocity + halfExtent);

                            foreach (var tri in LevelCollision)
                            {
                                // A triangle is a candidate only if both its cached box and its
                                // plane overlap that volume. The cache lookup throws for a
                                // triangle that was not present when LevelCollision was last
                                // assigned.
                                if (TestBoxBox(m_combinedBox, m_levelCollisionAABBs[tri]) && TestBoxPlane(m_combinedBox, tri.Plane))
                                {
                                    m_potentialColliders.Add(tri);
                                }
                            }

                            foreach (var tri in m_potentialColliders)
                            {
                                Vector3 spherePoint = Vector3.Zero;
                                Vector3 triPoint = Vector3.Zero;

                                // The _Static variants test with zero velocity, so they only find
                                // present overlap. Point and Point_Static run the same sphere test
                                // as Sphere and Sphere_Static.
                                switch (entity.CollisionTest)
                                {
                                    case CollisionTest.Box_Static:
                                        triResult =
                                            IntersectBoxTriangle(
                                                box,
                                                boxCenter,
                                                Vector3.Zero,
                                                tri);
                                        break;
                                    case CollisionTest.Sphere_Static:
                                        triResult =
                                            IntersectSphereTriangle(
                                                sphere,
                                                tri,
                                                Vector3.Zero,
                                                ref spherePoint,
                                                ref triPoint);
                                        break;
                                    case CollisionTest.Point_Static:
                                        triResult =
                                            IntersectSphereTriangle(
                                                sphere,
                                                tri,
                                                Vector3.Zero,
                                                ref spherePoint,
                                                ref triPoint);
                                        break;
                                    case CollisionTest.Box:
                                        triResult =
                                            IntersectBoxTriangle(
                                                box,
                                                boxCenter,
                                                velocity,
                                                tri);
                                        break;
                                    case CollisionTest.Sphere:
                                        triResult =
                                            IntersectSphereTriangle(
                                                sphere,
                                                tri,
                                                velocity,
                                                ref spherePoint,
                                                ref triPoint);
                                        break;
                                    case CollisionTest.Point:
                                        triResult =
                                            IntersectSphereTriangle(
                                                sphere,
                                                tri,
                                                velocity,
                                                ref spherePoint,
                                                ref triPoint);
                                        break;
                                }

                                // Accepts hits within this step. Because of <=, ties go to the
                                // later triangle.
                                if (triResult.Time >= 0 && triResult.Time <= 1)
                                {
                                    if (triResult.Time <= worldResult.Time || !hitFound)
                                    {
                                        worldResult = triResult;
                                        triangle = tri;
                                    }
                                    hitFound = true;

                                    // An embedded hit ends the scan of the remaining candidates,
                                    // since the entity will be put back whichever triangle it hit.
                                    if (triResult.Embedded)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (hitFound)
                            {
                                // Start point of the slide ray: the box center for Box, the sphere
                                // center for Sphere and Point, and Position for the static
                                // variants.
                                var correctResultPosition = entity.Position;
                                if (entity.CollisionTest == CollisionTest.Box)
                                {
                                    correctResultPosition = (box.Max + box.Min) * 0.5f;
                                }
                                else if (entity.CollisionTest == CollisionTest.Sphere || entity.CollisionTest == CollisionTest.Point)
                                {
                                    correctResultPosition = sphere.Center;
                                }

                                // An embedded hit returns the entity to its start-of-phase
                                // position. Otherwise the entity moves to the swept result, the
                                // box or sphere center just short of contact. Velocity is zeroed
                                // either way, and only sliding can give it a new one.
                                if (worldResult.Embedded)
                                {
                                    worldResult.Position = entity.LastKnownGoodPosition;
                                    correctResultPosition = entity.LastKnownGoodPosition;
                                    entity.Position = entity.LastKnownGoodPosition;
                                    entity.Velocity = Vector3.Zero;
                                }
                                else
                                {
                                    entity.Position = worldResult.Position;
                                    entity.Velocity = Vector3.Zero;
                                }

                                // Sliding on a velocity pass. The unused part of the step is taken
                                // from the contact point, and its end is projected onto the
                                // tangent plane through that point. The vector from the contact
                                // point to the projection becomes the velocity for the next pass.
                                if (entity.SlideOnCollision && i != last)
                                {
                                    var contactPosition = worldResult.ContactPosition;

                                    var ray = new Ray(correctResultPosition, velocity);
                                    var t = IntersectRayPlane(ray, triangle.Plane);
                                    
                                    // Remaining motion is 1 - Time - EPSILON of velocity, since
                                    // ray.Direction is the velocity itself. Example: Time 0.5 with
                                    // velocity (0,-8,4) leaves about (0,-4,2).
                                    var newPosition = contactPosition + (1 - worldResult.Time - EPSILON) * ray.Direction;

                                    // Normal points from the resolved center toward the contact
                                    // point, and D puts the plane through the contact point in the
                                    // dot(Normal, p) - D form the plane tests use.
                                    var contactPlane = new Plane(contactPosition - worldResult.Position, 0);
                                    contactPlane.Normal.Normalize();
                                    contactPlane.D = Vector3.Dot(contactPosition, contactPlane.Normal);

                                    // With a unit direction along the normal, Time is minus the
                                    // signed distance of newPosition from the plane, so adding
                                    // Normal * Time projects newPosition onto the plane.
                                    var planeHit = IntersectRayPlane(new Ray(newPosition, contactPlane.Normal), contactPlane);
                                    // If newPosition is already within EPSILON of the plane, the
                                    // velocity stays zero.
                                    if (Math.Abs(planeHit.Time) > EPSILON)
                                    {
                                        contactPlane.Normal = (Vector3.Normalize(contactPlane.Normal)) * planeHit.Time;

                                        // Example: contact at the origin with normal (0,-1,0) and
                                        // newPosition (0,-4,2) project to (0,0,2), so the next
                                        // pass slides by (0,0,2).
                                        var c = newPosition + contactPlane.Normal;
                                        entity.Velocity = c - contactPosition;
                                    }
                                } 
                                if (!entity.SlideOnCollision && i != last)
                                {
                                    // Without sliding, this jumps straight to the gravity pass,
                                    // because the loop's increment then makes i equal last.
                                    i = last - 1;
                                }

                                // Runs once for every pass that found a hit, so an entity can get
                                // several OnCollide(null) calls in one frame.
                                entity.OnCollide(null);
                                entity.FreeFalling = false;
                            }
                            else if (i == last && entity.EnableGravity)
                            {
                                // A clear gravity pass does not move the entity; it only adds
                                // gravity to the velocity used by the next frame's passes.
                                entity.Velocity += entity.Gravity * elapsedTime;

                            }
                            else
                            {
                                // A clear velocity pass moves the entity 0.9999 of the step and
                                // marks it free falling. It then skips the remaining velocity
                                // passes, so only the gravity pass follows.
                                entity.Position += velocity * 0.9999f;
                                entity.FreeFalling = true;
                                i = last - 1;
                            }
                        }
                    }
                }
            }

            // Maps each entity to those it has already been tested against, so each unordered pair
            // is tested once per frame.
            var testedCollisions = new Dictionary<Entity, List<Entity>>();
            foreach (var entity0 in m_entities)
            {
                if (entity0.EnableCollision && entity0.CollideWithOthers && entity0.Active)
                {
                    if (!testedCollisions.ContainsKey(entity0))
                    {
                        testedCollisions.Add(entity0, new List<Entity>());
                    }
                    // Built once per entity0, so a move applied to entity0 by an earlier pair is
                    // not seen by later pairs in this inner loop.
                    CollisionSphere sphere0 = new CollisionSphere(entity0.TransformedBoundingSphere);
                    // Velocity here is the displacement since OldPosition, not entity.Velocity,
                    // which the level phase may have zeroed.
                    Vector3 velocity0 = entity0.Position - entity0.OldPosition;
                    foreach (var entity1 in m_entities)
                    {
                        if (entity1.EnableCollision && entity1.CollideWithOthers && entity1.Active)
                        {
                            if (!testedCollisions.ContainsKey(entity1))
                            {
                                testedCollisions.Add(entity1, new List<Entity>());
                            }
                            // Each entity must list the other's group, and the pair must not
                            // already have been tested in the other order.
                            if (entity0 != entity1 && !testedCollisions[entity1].Contains(entity0)
                                && entity0.TestCollisionGroups.Contains(entity1.CollisionGroup)
                                && entity1.TestCollisionGroups.Contains(entity0.CollisionGroup))
                            {
                                Vector3 velocity1 = entity1.Position - entity1.OldPosition;
                                CollisionSphere sphere1 = new CollisionSphere(entity1.TransformedBoundingSphere);
                                CollisionResult[] results = IntersectSphereSphere(sphere0, velocity0, sphere1, velocity1);

                                // Time is -1 for no hit, 0 for a present overlap, and otherwise
                                // the fraction of the displacement.
                                if (results[0].Time >= 0)
                                {
                                    // Each side moves to its sphere center at contact only if the
                                    // other side moves others and this side accepts being moved.
                                    // Both sides still get OnCollide with the other entity.
                                    if (entity1.MoveOthersOnCollision && entity0.MoveOnCollision)
                                    {
                                        entity0.Position = results[0].Position;
                                    }
                                    if (entity0.MoveOthersOnCollision && entity1.MoveOnCollision)
                                    {
                                        entity1.Position = results[1].Position;
                                    }

                                    entity0.OnCollide(entity1);
                                    entity1.OnCollide(entity0);
                                }
                                // Recording both directions covers the later visit where entity1
                                // is the outer entity, and it is done whether or not the pair hit.
                                testedCollisions[entity1].Add(entity0);
                                testedCollisions[entity0].Add(entity1);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Outcome of one intersection query. As a class it is shared by reference, which is how
    /// worldResult and triResult in Update point to one object until a new query replaces
    /// triResult.
    /// </summary>
    public class CollisionResult
    {
        /// <summary>
        /// Fraction of the swept motion at first contact, or a distance for ray queries; a negative
        /// value means no hit.
        /// </summary>
        public float Time;
        /// <summary>
        /// Where the moving shape's center, or the ray point, is at Time.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Touch point on the shape's surface; it stays Vector3.Zero when a query does not set it,
        /// as in IntersectSphereSphere.
        /// </summary>
        public Vector3 ContactPosition;
        /// <summary>
        /// True when the shapes already overlap at the start; set by the sphere-plane and box-box
        /// queries.
        /// </summary>
        public bool Embedded;

        /// <summary>
        /// Defaults to a no-hit result.
        /// </summary>
        public CollisionResult()
        {
            Time = -1;
            Position = Vector3.Zero;
            ContactPosition = Position;
            Embedded = false;
        }
    }
}
