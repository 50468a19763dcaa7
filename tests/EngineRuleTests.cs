/*
 * Checks engine pieces one at a time: a generic StateMachine through a Recorder state that logs
 * its callbacks, Timer wrapping and pausing, AnimationPlayer clip time, Collision sweep tests,
 * QuadTree lookup, Camera movement and splits, and Entity orientation. These tests build their
 * objects directly. The Executor, DispatchManager and RenderableEntity tests need Root.Instance,
 * so they open a GameSession and step one frame before touching it. Expected values are worked
 * from the inputs, such as gaps divided by step lengths for collision times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using GarroZa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BRARATIA.Tests
{
    /// <summary>
    /// The engine rules the game rests on: state machines, timers, animation clips, collision, spawning and messages.
    /// </summary>
    public class EngineRuleTests
    {
        /// <summary>
        /// Each callback appends its state's name to the owner list, so a single log records the
        /// order of Enter, Exit and Update calls across all states.
        /// </summary>
        private class Recorder : State<List<string>>
        {
            private readonly string m_name;
            public Recorder(string name) { m_name = name; }
            public override void Enter(List<string> log) { log.Add("enter " + m_name); }
            public override void Exit(List<string> log) { log.Add("exit " + m_name); }
            public override void Update(List<string> log, float elapsedTime) { log.Add("update " + m_name); }
        }

        [Fact]
        public void StateMachine_EntersFirstUpdatesGlobalThenCurrentAndExitsBeforeEntering()
        {
            List<string> log = new List<string>();
            Recorder a = new Recorder("a");
            // The expected log reads as follows. Construction enters a. Update runs the global
            // state before the current one. ChangeState exits a and then enters b, and the revert
            // exits b and enters a again. ChangeState(null) exits a and enters nothing, so the
            // last Update reaches only the global state.
            StateMachine<List<string>> fsm = new StateMachine<List<string>>(log, a, null, new Recorder("global"));
            fsm.Update(1);
            fsm.ChangeState(new Recorder("b"));
            fsm.RevertToPreviousState();
            fsm.ChangeState(null);
            fsm.Update(1);
            Assert.Equal(new[] { "enter a", "update global", "update a", "exit a", "enter b", "exit b", "enter a", "exit a", "update global" }, log);

            log.Clear();
            // With no states at all, Update and RevertToPreviousState must do nothing, not even
            // throw.
            StateMachine<List<string>> empty = new StateMachine<List<string>>(log, null, null, null);
            empty.Update(1);
            empty.RevertToPreviousState();
            Assert.Empty(log);
        }

        [Fact]
        public void Timer_ARepeatingTimerFiresOnceAWrapAndAOneShotStaysElapsed()
        {
            // A 10-unit timer fed 6, 6, 6, 4 fires on the updates where its elapsed time reaches
            // 10: at 12 and again on the fourth update, but not in between.
            Timer repeating = new Timer(10);
            Assert.Equal(new[] { false, true, false, true }, new[] { 6f, 6f, 6f, 4f }.Select(t => repeating.Update(t)));

            // A one-shot timer reports true on every update after it first reaches its period, and
            // its NormalizedTime stays clamped at 1 instead of passing it.
            Timer once = new Timer(10);
            once.Repeating = false;
            Assert.Equal(new[] { false, true, true }, new[] { 6f, 6f, 6f }.Select(t => once.Update(t)));
            Assert.Equal(1f, once.NormalizedTime);

            Timer paused = new Timer(10);
            // A paused timer neither fires nor adds time, even when fed twice its period in a
            // single update.
            paused.Paused = true;
            Assert.False(paused.Update(20));
            Assert.Equal(0f, paused.ElapsedTime);

            // paused on the frame after a wrap: no more wraps while paused
            Assert.True(repeating.Update(10));
            repeating.Paused = true;
            Assert.Equal(new[] { false, false }, new[] { 6f, 6f }.Select(t => repeating.Update(t)));
        }

        [Fact]
        public void AnimationPlayer_AClipThatDoesntLoopStopsAtItsEndAndALoopWraps()
        {
            // The clip is 0.5 s long and has no keyframes, so only the player's time handling is
            // exercised.
            SkinningData data = new SkinningData();
            data.AnimationClips["swing"] = new AnimationClip();
            data.AnimationClips["swing"].Duration = TimeSpan.FromSeconds(0.5);
            AnimationPlayer player = new AnimationPlayer(data);

            player.StartClip(data.AnimationClips["swing"], false);
            // 0.25 s into a 0.5 s clip gives 0.5 normalized. A further 0.5 s would pass the end,
            // but a non-looping clip holds at exactly 1.
            player.Update(TimeSpan.FromSeconds(0.25), true, Matrix.Identity);
            Assert.Equal(0.5f, player.CurrentTimeNormalized, 3);
            player.Update(TimeSpan.FromSeconds(0.5), true, Matrix.Identity);
            Assert.Equal(1f, player.CurrentTimeNormalized);

            // Restarting a clip resets its time to 0. Looping, 0.6 s wraps to 0.1 s into the 0.5 s
            // clip, which is 0.2 normalized.
            player.StartClip(data.AnimationClips["swing"], true);
            Assert.Equal(0f, player.CurrentTimeNormalized);
            player.Update(TimeSpan.FromSeconds(0.6), true, Matrix.Identity);
            Assert.Equal(0.2f, player.CurrentTimeNormalized, 3);
        }

        /// <summary>A level triangle lying flat at y = 0 around the origin.</summary>
        private static Triangle Floor()
        {
            // This vertex order gives the triangle the face normal Vector3.Up that the collision
            // test asserts.
            Vertex v0 = new Vertex(), v1 = new Vertex(), v2 = new Vertex();
            v0.Position = new Vector3(-5, 0, -5);
            v1.Position = new Vector3(5, 0, -5);
            v2.Position = new Vector3(0, 0, 5);
            return Triangle.CreateTriangle(v0, v1, v2);
        }

        [Fact]
        public void Collision_ASphereMovingIntoALevelTriangleHitsItAndOneMovingAwayDoesNot()
        {
            Triangle floor = Floor();
            Assert.Equal(Vector3.Up, floor.FaceNormal);
            Collision collision = new Collision(false);
            Vector3 spherePoint = Vector3.Zero, triPoint = Vector3.Zero;

            // Center y 1.5 with radius 1 puts the sphere's bottom 0.5 above the floor. Moving 1
            // down per step, it touches at time 0.5 with its center at y 1, and the contact point
            // on the triangle lies at y 0.
            CollisionResult hit = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 1.5f, 0), 1), floor, new Vector3(0, -1, 0), ref spherePoint, ref triPoint);
            Assert.Equal(0.5f, hit.Time, 3);
            Assert.Equal(1f, hit.Position.Y, 3);
            Assert.Equal(0f, triPoint.Y, 3);

            // Moving up, the sphere never meets the floor, so the result carries a negative time.
            // At x = 20 the sphere is beyond the triangle's edges, so any time it reports must
            // fall outside the 0 to 1 step.
            CollisionResult away = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 1.5f, 0), 1), floor, new Vector3(0, 1, 0), ref spherePoint, ref triPoint);
            Assert.True(away.Time < 0);
            CollisionResult beside = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(20, 1.5f, 0), 1), floor, new Vector3(0, -1, 0), ref spherePoint, ref triPoint);
            Assert.True(beside.Time < 0 || beside.Time > 1);

            // twice as fast: half the time, the same contact
            CollisionResult fast = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 1.5f, 0), 1), floor, new Vector3(0, -2, 0), ref spherePoint, ref triPoint);
            Assert.Equal(0.25f, fast.Time, 3);
            Assert.Equal(1f, fast.Position.Y, 3);

            // a still sphere (the static tests pass no velocity) touches the floor it sits in, and not one below it
            CollisionResult still = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 0.5f, 0), 1), floor, Vector3.Zero, ref spherePoint, ref triPoint);
            Assert.Equal(0f, still.Time);
            CollisionResult above = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 1.5f, 0), 1), floor, Vector3.Zero, ref spherePoint, ref triPoint);
            Assert.True(above.Time < 0);
        }

        [Fact]
        public void Collision_BoxesAndSpheresMeetWhenOneMovesIntoAnotherOrSitsInALevelTriangle()
        {
            Triangle floor = Floor();
            Collision collision = new Collision(false);
            collision.LevelCollision = new List<Triangle> { floor };

            // the static box test: a box sitting in the floor is embedded
            Common.BoundingBox box = new Common.BoundingBox();
            // The box spans y from -0.3 to 0.7 around the center y 0.2 passed below, so the floor
            // plane at y 0 cuts through it.
            box.Set(new Vector3(-0.5f, -0.3f, -0.5f), new Vector3(0.5f, 0.7f, 0.5f));
            CollisionResult sitting = collision.IntersectBoxTriangle(box, new Vector3(0, 0.2f, 0), Vector3.Zero, floor);
            Assert.Equal(0f, sitting.Time);
            Assert.True(sitting.Embedded);

            // a box moving along +X into a still one meets it halfway through the step
            Common.BoundingBox still = new Common.BoundingBox(), moving = new Common.BoundingBox();
            still.Set(new Vector3(0, 0, 0), new Vector3(1, 1, 1));
            moving.Set(new Vector3(-3, 0, 0), new Vector3(-2, 1, 1));
            // The moving box's +X face starts at -2, 2 units short of the still box's face at 0.
            // Moving 4 units in the step, it meets the still box at 2 / 4 = 0.5.
            CollisionResult[] boxes = collision.IntersectBoxBox(still, new Vector3(0.5f), Vector3.Zero, moving, new Vector3(-2.5f, 0.5f, 0.5f), new Vector3(4, 0, 0));
            Assert.Equal(0.5f, boxes[0].Time, 3);

            // a sphere moving toward a still one: they touch after three of its four units
            CollisionResult[] spheres = collision.IntersectSphereSphere(new CollisionSphere(Vector3.Zero, 1), new Vector3(4, 0, 0), new CollisionSphere(new Vector3(5, 0, 0), 1), Vector3.Zero);
            // The result array holds one result per sphere: the moving sphere ends at x 3,
            // touching the still one, which stays at x 5.
            Assert.Equal(0.75f, spheres[0].Time, 3);
            Assert.Equal(3f, spheres[0].Position.X, 3);
            Assert.Equal(5f, spheres[1].Position.X, 3);
        }

        [Fact]
        public void QuadTree_FindsTrianglesInEveryQuadrantAQuerySphereReaches()
        {
            Vertex v = new Vertex();
            // Every vertex is the same point, so where each triangle goes in the tree depends only
            // on the bounding sphere it is inserted with.
            Triangle inCorner = Triangle.CreateTriangle(v, v, v);
            Triangle onEdge = Triangle.CreateTriangle(v, v, v);
            QuadTree tree = QuadTree.PreAllocate(Vector2.Zero, 8, 3);
            tree.InsertTriangle(inCorner, new CollisionSphere(new Vector3(1, 1, 0), 0.5f));
            tree.InsertTriangle(onEdge, new CollisionSphere(new Vector3(0.1f, 5, 0), 1));

            // centered in another quadrant, reaching over both axes
            List<Triangle> found = new List<Triangle>();
            // The query sphere at (-0.2, -0.2) with radius 2 reaches the sphere at (1, 1) with
            // radius 0.5, although its own center lies in another quadrant.
            tree.GetTriangles(new CollisionSphere(new Vector3(-0.2f, -0.2f, 0), 2), ref found);
            Assert.Contains(inCorner, found);

            // a triangle over the X axis is found from the other side of it
            found.Clear();
            // The onEdge sphere spans x from -0.9 to 1.1, so it crosses x = 0, and the query at x
            // -0.5 finds it. The inCorner sphere at y 1 is far from y 5 and must not be returned.
            tree.GetTriangles(new CollisionSphere(new Vector3(-0.5f, 5, 0), 0.3f), ref found);
            Assert.Contains(onEdge, found);
            Assert.DoesNotContain(inCorner, found);
        }

        [Fact]
        public void Camera_MovesAtItsSpeedWhenPitchedAndSplitsItsViewBeyondTheNearPlane()
        {
            Camera camera = new Camera();
            camera.LookAt(new Vector3(0, 10, -10));
            // The test expects the camera to end up exactly MoveSpeed from where it started after
            // a single unit step. The same must hold after a move with input on two axes.
            camera.Move(1, 0, 0, 1);
            Assert.Equal(camera.MoveSpeed, camera.Position.Length(), 3);
            camera.Move(-1, 1, 0, 1);
            Assert.Equal(camera.MoveSpeed, camera.Position.Length(), 3);

            camera.NearPlane = 1;
            camera.FarPlane = 100;
            // With a near plane of 1 and a far plane of 100, and a light looking straight down
            // from y 50, the first split depth must lie beyond the near plane.
            camera.CalculateSplitsAndCropMatrices(Matrix.CreateLookAt(new Vector3(0, 50, 0), Vector3.Zero, Vector3.Forward));
            Assert.True(camera.SplitDepths[0] > camera.NearPlane);
        }

        [Fact]
        public void Entity_FacingStraightDownKeepsAnOrientation()
        {
            Entity entity = new Entity();
            entity.CalculateOrientation = true;
            // Straight down is parallel to the world up axis. The orientation must still take Down
            // as its forward and must contain no NaN.
            entity.Direction = Vector3.Down;
            entity.Update(1);
            Assert.Equal(Vector3.Down, entity.Orientation.Forward);
            Assert.False(float.IsNaN(entity.Orientation.M11));
        }

        [Fact]
        public void Executor_SpawnsALevelEntityOnTimeRespawnsItAndWaitsWhilePausedAndATriggeredOneWaitsForItsEvent()
        {
            using (GameSession s = new GameSession())
            {
                s.Step(1);
                // ResetSubsystems clears what the session has set up, so the only level entities
                // are the two added here.
                s.App.ResetSubsystems();
                LevelEntity car = new LevelEntity();
                car.Name = "car";
                car.SpawnTime = 10;
                car.Frequency = 20;
                car.OnSpawn = "carArrived";
                Root.Instance.Executor.AddLevelEntity(car);
                // the grass comes half a second after each car, and only then
                LevelEntity grass = new LevelEntity();
                grass.Name = "grass";
                grass.SpawnTime = 5;
                grass.Frequency = 10;
                grass.Trigger = "carArrived";
                Root.Instance.Executor.AddLevelEntity(grass);
                // Both counts take Entities and NewEntities together, so a spawned entity is
                // counted whether or not it has moved out of NewEntities yet.
                Func<int> cars = () => Root.Instance.EntityManager.Entities.Concat(Root.Instance.EntityManager.NewEntities).Count(e => e is TrafficVehicle);
                Func<int> floors = () => Root.Instance.EntityManager.Entities.Concat(Root.Instance.EntityManager.NewEntities).Count(e => e is LevelFloor);

                // The test's timing puts a SpawnTime of 10 between 0.9 s and 1.1 s, so the first
                // car arrives at about 1 s.
                s.Seconds(0.9f);
                Assert.Equal(0, cars());
                s.Seconds(0.2f);
                Assert.Equal(1, cars());
                // During the 3 paused seconds, neither the grass due at 1.5 s nor another car may
                // appear.
                Root.Instance.Executor.Paused = true;
                s.Seconds(3);
                Assert.Equal(new[] { 1, 0 }, new[] { cars(), floors() });
                Root.Instance.Executor.Paused = false;
                // Running time is now 1.1 + 2 = 3.1 s. That covers the second car at 1 + 2 = 3 s
                // and the single grass at 1.5 s, since the grass from the second car is not yet
                // due.
                s.Seconds(2);
                Assert.Equal(new[] { 2, 1 }, new[] { cars(), floors() });
            }
        }

        private class Relay : Entity
        {
            /// <summary>
            /// The handler sends its follow-up message through this manager, which is the one the
            /// test updates.
            /// </summary>
            public DispatchManager Dispatch;
            public int Received;

            public override void OnMessage(Message message)
            {
                if (++Received == 1)
                {
                    // Only the first message is relayed: it is sent to this entity itself under
                    // the same message ID, with a delay of 1.
                    Dispatch.DispatchMessage(ID, ID, message.MessageID, 1, null);
                }
            }
        }

        [Fact]
        public void DispatchManager_AHandlerMayDispatchADelayedMessageWhileTheDueOnesAreDelivered()
        {
            using (GameSession s = new GameSession())
            {
                s.Step(1);
                Relay relay = new Relay();
                relay.Dispatch = new DispatchManager();
                // The relay is added to the entity list so that messages addressed to its ID can
                // reach it.
                Root.Instance.EntityManager.Entities.Add(relay);
                relay.Dispatch.DispatchMessage(relay.ID, relay.ID, Handle.GetHandle("ping"), 1, null);
                // The sleep lets the delay of 1 pass before each Update, as the test relies on.
                // The first Update delivers ping, whose handler queues a new message in the middle
                // of delivery, and the second Update delivers that one.
                System.Threading.Thread.Sleep(1);
                relay.Dispatch.Update();
                System.Threading.Thread.Sleep(1);
                relay.Dispatch.Update();
                Assert.Equal(2, relay.Received);
            }
        }

        [Fact]
        public void RenderableEntity_ACompoundEntityIsBoundedByAllItsModels()
        {
            using (GameSession s = new GameSession())
            {
                s.Step(1);
                Model car = Root.Instance.ResourceManager.GetModel("Models/car");
                Model cow = Root.Instance.ResourceManager.GetModel("Models/cow");
                RenderableEntity carOnly = new RenderableEntity(new[] { car }, new Texture[1], new[] { "Toon" });
                RenderableEntity cowOnly = new RenderableEntity(new[] { cow }, new Texture[1], new[] { "Toon" });
                RenderableEntity both = new RenderableEntity(new[] { car, cow }, new Texture[2], new[] { "Toon", "Toon" });

                Common.BoundingBox union = new Common.BoundingBox();
                // The four-argument Set builds the box spanning both min/max pairs, which is what
                // the compound entity's box must equal.
                union.Set(carOnly.BoundingBox.Min, carOnly.BoundingBox.Max, cowOnly.BoundingBox.Min, cowOnly.BoundingBox.Max);
                Assert.Equal(union.Min, both.BoundingBox.Min);
                Assert.Equal(union.Max, both.BoundingBox.Max);
                foreach (RenderableEntity part in new[] { carOnly, cowOnly })
                {
                    // Each part's sphere must fit inside the compound sphere: center distance plus
                    // part radius may not exceed the compound radius, within a 0.001 tolerance for
                    // rounding.
                    float reach = Vector3.Distance(both.BoundingSphere.Center, part.BoundingSphere.Center) + part.BoundingSphere.Radius;
                    Assert.True(reach <= both.BoundingSphere.Radius + 0.001f);
                }
            }
        }
    }
}
