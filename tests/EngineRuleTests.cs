using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using GarroZa;
using Microsoft.Xna.Framework;
using Xunit;

namespace BRARATIA.Tests
{
    /// <summary>
    /// The engine rules the jobs rest on: state machines, timers, input edges, animation clips, collision and spawning.
    /// </summary>
    public class EngineRuleTests
    {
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
            StateMachine<List<string>> fsm = new StateMachine<List<string>>(log, a, null, new Recorder("global"));
            fsm.Update(1);
            fsm.ChangeState(new Recorder("b"));
            fsm.RevertToPreviousState();
            fsm.ChangeState(null);
            fsm.Update(1);
            Assert.Equal(new[] { "enter a", "update global", "update a", "exit a", "enter b", "exit b", "enter a", "exit a", "update global" }, log);

            log.Clear();
            StateMachine<List<string>> empty = new StateMachine<List<string>>(log, null, null, null);
            empty.Update(1);
            empty.RevertToPreviousState();
            Assert.Empty(log);
        }

        [Fact]
        public void Timer_ARepeatingTimerFiresOnceAWrapAndAOneShotStaysElapsed()
        {
            Timer repeating = new Timer(10);
            Assert.Equal(new[] { false, true, false, true }, new[] { 6f, 6f, 6f, 4f }.Select(t => repeating.Update(t)));

            Timer once = new Timer(10);
            once.Repeating = false;
            Assert.Equal(new[] { false, true, true }, new[] { 6f, 6f, 6f }.Select(t => once.Update(t)));
            Assert.Equal(1f, once.NormalizedTime);

            Timer paused = new Timer(10);
            paused.Paused = true;
            Assert.False(paused.Update(20));
            Assert.Equal(0f, paused.ElapsedTime);
        }

        [Fact]
        public void AnimationPlayer_AClipThatDoesntLoopStopsAtItsEndAndALoopWraps()
        {
            SkinningData data = new SkinningData();
            data.AnimationClips["swing"] = new AnimationClip();
            data.AnimationClips["swing"].Duration = TimeSpan.FromSeconds(0.5);
            AnimationPlayer player = new AnimationPlayer(data);

            player.StartClip(data.AnimationClips["swing"], false);
            player.Update(TimeSpan.FromSeconds(0.25), true, Matrix.Identity);
            Assert.Equal(0.5f, player.CurrentTimeNormalized, 3);
            player.Update(TimeSpan.FromSeconds(0.5), true, Matrix.Identity);
            Assert.Equal(1f, player.CurrentTimeNormalized);

            player.StartClip(data.AnimationClips["swing"], true);
            Assert.Equal(0f, player.CurrentTimeNormalized);
            player.Update(TimeSpan.FromSeconds(0.6), true, Matrix.Identity);
            Assert.Equal(0.2f, player.CurrentTimeNormalized, 3);
        }

        [Fact]
        public void Collision_ASphereMovingIntoALevelTriangleHitsItAndOneMovingAwayDoesNot()
        {
            Vertex v0 = new Vertex(), v1 = new Vertex(), v2 = new Vertex();
            v0.Position = new Vector3(-5, 0, -5);
            v1.Position = new Vector3(5, 0, -5);
            v2.Position = new Vector3(0, 0, 5);
            Triangle floor = Triangle.CreateTriangle(v0, v1, v2);
            Assert.Equal(Vector3.Up, floor.FaceNormal);
            Collision collision = new Collision(false);
            Vector3 spherePoint = Vector3.Zero, triPoint = Vector3.Zero;

            CollisionResult hit = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 1.5f, 0), 1), floor, new Vector3(0, -1, 0), ref spherePoint, ref triPoint);
            Assert.Equal(0.5f, hit.Time, 3);
            Assert.Equal(1f, hit.Position.Y, 3);
            Assert.Equal(0f, triPoint.Y, 3);

            CollisionResult away = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(0, 1.5f, 0), 1), floor, new Vector3(0, 1, 0), ref spherePoint, ref triPoint);
            Assert.True(away.Time < 0);
            CollisionResult beside = collision.IntersectSphereTriangle(new CollisionSphere(new Vector3(20, 1.5f, 0), 1), floor, new Vector3(0, -1, 0), ref spherePoint, ref triPoint);
            Assert.True(beside.Time < 0 || beside.Time > 1);
        }

        [Fact]
        public void Executor_SpawnsALevelEntityOnTimeRespawnsItAndWaitsWhilePaused()
        {
            using (GameSession s = new GameSession())
            {
                s.Step(1);
                s.App.ResetSubsystems();
                LevelEntity car = new LevelEntity();
                car.Name = "car";
                car.SpawnTime = 10;
                car.Frequency = 20;
                Root.Instance.Executor.AddLevelEntity(car);
                Func<int> cars = () => Root.Instance.EntityManager.Entities.Concat(Root.Instance.EntityManager.NewEntities).Count(e => e is TrafficVehicle);

                s.Seconds(0.9f);
                Assert.Equal(0, cars());
                s.Seconds(0.2f);
                Assert.Equal(1, cars());
                Root.Instance.Executor.Paused = true;
                s.Seconds(3);
                Assert.Equal(1, cars());
                Root.Instance.Executor.Paused = false;
                s.Seconds(2);
                Assert.Equal(2, cars());
            }
        }
    }
}
