using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace GarroZa
{
    /// <summary>
    /// Runs the level: spawns the level entities on their schedule and updates the entities.
    /// </summary>
    public class Executor
    {
        /// <summary>
        /// A level entity waiting to be spawned.
        /// </summary>
        protected class ScheduledEntity
        {
            /// <summary>
            /// The level file's description of the entity
            /// </summary>
            public LevelEntity Desc;
            /// <summary>
            /// Time left until the next spawn
            /// </summary>
            public float TimeLeft;
            /// <summary>
            /// True while a conditional spawn waits for its trigger
            /// </summary>
            public bool WaitingForTrigger;
        }

        #region Variables
        /// <summary>
        /// The level entities still to be spawned.
        /// </summary>
        protected List<ScheduledEntity> m_schedule = new List<ScheduledEntity>();
        /// <summary>
        /// Spawned entities that fire an event when they die.
        /// </summary>
        protected List<Entity> m_deathWatch = new List<Entity>();
        /// <summary>
        /// Events fired this update, to be handed to the waiting entries.
        /// </summary>
        protected List<Handle> m_firedEvents = new List<Handle>();
        #endregion

        #region Methods
        /// <summary>
        /// Schedules a level entity. Entities with a Trigger wait for an OnSpawn or OnDeath event of that name;
        /// the others spawn SpawnTime after being added. Each spawn then waits SpawnTime after its trigger.
        /// </summary>
        /// <param name="levelEntity">The level entity description</param>
        public void AddLevelEntity(LevelEntity levelEntity)
        {
            // TimeLeft starts at SpawnTime either way; for a triggered entry it is set to
            // SpawnTime again when its trigger fires.
            ScheduledEntity entry = new ScheduledEntity();
            entry.Desc = levelEntity;
            entry.TimeLeft = levelEntity.SpawnTime;
            // The entry waits only when Trigger maps to a non-null handle; otherwise its countdown
            // starts at once.
            entry.WaitingForTrigger = Handle.GetHandle(levelEntity.Trigger) != null;
            m_schedule.Add(entry);
        }

        /// <summary>
        /// Drops every scheduled level entity and unpauses.
        /// </summary>
        public void Clear()
        {
            // Paused is the entity manager's flag, so clearing also unpauses the entity manager.
            m_schedule.Clear();
            m_deathWatch.Clear();
            m_firedEvents.Clear();
            Paused = false;
        }

        /// <summary>
        /// Advances the spawn schedule, then updates the entities.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time since the last update</param>
        public void Update(float elapsedTime)
        {
            if (!Paused)
            {
                // Dead entities fire their OnDeath event
                for (int i = m_deathWatch.Count - 1; i >= 0; i--)
                {
                    // The loop runs backwards so RemoveAt doesn't shift an unvisited entry onto
                    // the current index. An inactive entity counts as dead and fires its event
                    // once.
                    if (!m_deathWatch[i].Active)
                    {
                        m_firedEvents.Add(m_deathWatch[i].OnDeathEvent);
                        m_deathWatch.RemoveAt(i);
                    }
                }
                // Arming before the countdown lets an entry armed by a death start counting in
                // this same update: its TimeLeft becomes SpawnTime and at once loses elapsedTime.
                ArmTriggeredEntities();

                // Spawn the entities whose time has come
                foreach (ScheduledEntity entry in m_schedule.ToArray())
                {
                    // The loop runs over a copy because Remove below would otherwise change the
                    // list during enumeration, which throws.
                    if (entry.WaitingForTrigger)
                    {
                        continue;
                    }

                    entry.TimeLeft -= elapsedTime;
                    if (entry.TimeLeft <= 0)
                    {
                        Spawn(entry.Desc);

                        // Adding keeps the overshoot: TimeLeft -0.3 with Frequency 3 gives 2.7.
                        // There is at most one spawn per update, so Frequency 0.1 with elapsedTime
                        // 0.5 spawns once each update. Frequency is ignored for triggered entries,
                        // and an untriggered entry with Frequency <= 0 is removed.
                        if (entry.Desc.Frequency > 0 && Handle.GetHandle(entry.Desc.Trigger) == null)
                        {
                            // Respawn every Frequency
                            entry.TimeLeft += entry.Desc.Frequency;
                        }
                        else if (Handle.GetHandle(entry.Desc.Trigger) != null)
                        {
                            // Conditional spawn: wait for the next trigger
                            entry.WaitingForTrigger = true;
                        }
                        else
                        {
                            m_schedule.Remove(entry);
                        }
                    }
                }
                // This arms the entries waiting for OnSpawn events fired in the loop above; they
                // start counting on the next update. Events that no entry waits for are dropped.
                ArmTriggeredEntities();
            }

            // This runs even while paused.
            Root.Instance.EntityManager.Update(elapsedTime);
        }

        /// <summary>
        /// Creates a level entity and places it as its description says.
        /// </summary>
        /// <param name="desc">The level entity description</param>
        protected void Spawn(LevelEntity desc)
        {
            Entity entity = Root.Instance.EntityManager.CreateEntity(desc.Name);

            if (desc.Translation != null)
            {
                entity.Position = new Vector3(desc.Translation.X, desc.Translation.Y, desc.Translation.Z);
                // OldPosition is set too, so the two agree on the entity's first update.
                entity.OldPosition = entity.Position;
            }
            // XNA multiplies row vectors, so the leftmost matrix applies first.
            if (desc.Rotation != null)
            {
                // Rotation in degrees about X, then Y, then Z
                entity.Rotation = Matrix.CreateRotationX(MathHelper.ToRadians(desc.Rotation.X))
                    * Matrix.CreateRotationY(MathHelper.ToRadians(desc.Rotation.Y))
                    * Matrix.CreateRotationZ(MathHelper.ToRadians(desc.Rotation.Z));
            }
            if (desc.Scale != null)
            {
                entity.Scale = Matrix.CreateScale(desc.Scale.X, desc.Scale.Y, desc.Scale.Z);
            }

            entity.OnDeathEvent = Handle.GetHandle(desc.OnDeath);
            if (entity.OnDeathEvent != null)
            {
                m_deathWatch.Add(entity);
            }

            Handle onSpawn = Handle.GetHandle(desc.OnSpawn);
            if (onSpawn != null)
            {
                m_firedEvents.Add(onSpawn);
            }
        }

        /// <summary>
        /// Starts the countdown of the entries waiting for an event fired this update.
        /// </summary>
        protected void ArmTriggeredEntities()
        {
            foreach (Handle fired in m_firedEvents)
            {
                foreach (ScheduledEntity entry in m_schedule)
                {
                    if (entry.WaitingForTrigger && Handle.GetHandle(entry.Desc.Trigger) == fired)
                    {
                        entry.WaitingForTrigger = false;
                        entry.TimeLeft = entry.Desc.SpawnTime;
                    }
                }
            }
            m_firedEvents.Clear();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Whether the game is paused: no spawns, and the entity manager skips pausable entities.
        /// </summary>
        public bool Paused
        {
            get { return Root.Instance.EntityManager.Paused; }
            set { Root.Instance.EntityManager.Paused = value; }
        }
        #endregion
    }
}
