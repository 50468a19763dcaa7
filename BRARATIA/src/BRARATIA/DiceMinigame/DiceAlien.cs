/*
 * Represents one alien in the dice mini game. It owns the human it hits, a power sprite, and a
 * state machine whose current state drives its animations each frame. InitResources must run after
 * construction and after PlayerNumber is set, because it creates the human and the power sprite
 * that the states use. Update runs the state machine before the base entity update. IsSwinging is
 * the test the gameplay state polls to start a swing: it reads a tap for human players and an
 * expired delay timer for AI players, and both paths are gated by CanSwing.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

using GarroZa;

namespace BRARATIA 
{
    public class DiceAlien : Alien
    {
        protected const float BAR_LENGTH = 20.0f;
        /// <summary>
        /// Base length of the AI swing delay; IsSwinging sets the timer length around this value
        /// after each AI swing.
        /// </summary>
        protected const float AI_DELAY = 8.0f;
        protected const float AI_DELAY_VARIANCE = 5.0f;
        /// <summary>
        /// Full damage of one swing, scaled by DamageScale; a swing at half windup deals 10 * 0.5 =
        /// 5.
        /// </summary>
        protected const float SWING_DAMAGE = 10.0f;
        public const string SWING_SOUND = "swoosh_splat";

        protected Handle m_rightArmSwingAnimHandle = Handle.GetHandle("right_swing");
        protected Handle m_rightArmWindupAnimHandle = Handle.GetHandle("right_windup");
        protected Handle m_leftArmSwingAnimHandle = Handle.GetHandle("left_swing");
        protected Handle m_leftArmWindupAnimHandle = Handle.GetHandle("left_windup");
        protected Handle m_leftArmSwingIdleAnimHandle = Handle.GetHandle("left_swing_idle");
        protected Handle m_rightArmSwingIdleAnimHandle = Handle.GetHandle("right_swing_idle");
        protected Handle m_idleAnimHandle = Handle.GetHandle("idle");
        protected Handle m_victoryAnimHandle = Handle.GetHandle("dice_victory");
        protected Handle m_defeatAnimHandle = Handle.GetHandle("defeat");

        protected Timer m_barTimer;

        /// <summary>
        /// Repeating timer that paces AI swings; the gameplay state advances it each frame and
        /// IsSwinging restarts it after every AI swing.
        /// </summary>
        protected Timer m_AIDelayTimer;

        protected DiceHuman m_human;
        /// <summary>
        /// All states of this machine (idle, gameplay, victory, defeat) are set from the mini game
        /// and screen states through ChangeState.
        /// </summary>
        protected StateMachine<DiceAlien> m_FSM;

        /// <summary>
        /// Cleared when a swing starts and set again by the gameplay state once the action no
        /// longer reports a tap, so one tap yields one swing.
        /// </summary>
        protected bool m_canSwing = true;

        protected float m_damageScale;


        protected Particle m_powerSprite;

        public Timer BarTimer 
        {
            get 
            {
                return m_barTimer; 
            }
        }

        public Timer AIDelayTimer
        {
            get
            {
                return m_AIDelayTimer;
            }
        }

        public DiceHuman Human
        {
            get
            {
                return m_human; 
            }
        }

        public Handle RightArmSwingAnimHandle
        {
            get
            {
                return m_rightArmSwingAnimHandle; 
            }
        }

        public Handle RightArmWindupAnimHandle
        {
            get
            {
                return m_rightArmWindupAnimHandle; 
            }
        }

        public Handle LeftArmSwingAnimHandle
        {
            get
            {
                return m_leftArmSwingAnimHandle; 
            }
        }

        public Handle LeftArmWindupAnimHandle
        {
            get
            {
                return m_leftArmWindupAnimHandle; 
            }
        }

        public Handle LeftArmSwingIdleAnimHandle
        {
            get
            {
                return m_leftArmSwingIdleAnimHandle;
            }
        }

        public Handle RightArmSwingIdleAnimHandle
        {
            get
            {
                return m_rightArmSwingIdleAnimHandle;
            }
        }

        public Handle VictoryAnimHandle
        {
            get
            {
                return m_victoryAnimHandle; 
            }
        }

        public Handle DefeatAnimHandle
        {
            get
            {
                return m_defeatAnimHandle; 
            }
        }

        public Handle IdleAnimHandle
        {
            get
            {
                return m_idleAnimHandle; 
            }
        }

        public StateMachine<DiceAlien> FSM
        {
            get
            {
                return m_FSM;
            }
        }

        public bool CanSwing
        {
            get
            {
                return m_canSwing;
            }

            set
            {
                m_canSwing = value; 
            }
        }

        public float DamageScale
        {
            get
            {
                return m_damageScale;
            }

            set
            {
                m_damageScale = value; 
            }
        }

        public Particle PowerSprite
        {
            get
            {
                return m_powerSprite; 
            }
        }

        public DiceAlien(Model[] Models, Texture[] textures, string[] effects)
            : base(Models, textures, effects)
        {
            m_barTimer = new Timer(BAR_LENGTH);
            m_barTimer.Repeating = false;

            m_AIDelayTimer = new Timer(AI_DELAY);
            m_AIDelayTimer.Repeating = true;

            // All three state arguments are null; the alien gets its states later, when the mini
            // game states call ChangeState.
            m_FSM = new StateMachine<DiceAlien>(this, null, null, null); 

            EnableGravity = false; 
        }

        public override void InitResources()
        {
            // A null result from the factory stops setup with an exception naming PlayerNumber, so
            // the player number must be assigned first.
            m_human = (DiceHuman)Root.Instance.EntityManager.CreateEntity("dicehuman");

            if (m_human == null)
            {
                throw new InvalidOperationException("Problem creating human for alien " + PlayerNumber); 
            }

            // The sprite starts hidden and has Deactivate off, so the gameplay state can Reset it
            // and show it again for every windup.
            m_powerSprite = (Particle)Root.Instance.EntityManager.CreateEntity("powersprite");
            m_powerSprite.CurrentAnimation = "power";
            m_powerSprite.Visible = false;
            m_powerSprite.EnableGravity = false;
            m_powerSprite.LifeTime = 3.0f;
            m_powerSprite.Fade = true;
            m_powerSprite.Deactivate = false;
        }


        public override void Update(float elapsedTime)
        {
            // State logic runs before the base entity update, so any animation it sets this frame
            // is in place when the base update runs.
            m_FSM.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        /// <summary>
        /// Returns SWING_DAMAGE times DamageScale, e.g. 10 * 0.95 = 9.5 for a swing from the held
        /// pose.
        /// </summary>
        public float GetScaledDamage(float time)
        {
            return SWING_DAMAGE * DamageScale; 
        }

        /// <summary>
        /// For AI this also restarts the delay timer whenever it returns true, so it should be
        /// called once per frame.
        /// </summary>
        public bool IsSwinging()
        {
            bool isSwinging = false; 

            if (AI)
            {
                if (CanSwing && AIDelayTimer.TimerElapsed)
                {
                    isSwinging = true; 

                    // Next(0, 10) yields 0..9, so the offset is -5..4 and the next delay lies
                    // between 3 and 12; resetting ElapsedTime restarts the wait.
                    int rand = Root.Instance.Random.Next(0, 10) - 5;
                    AIDelayTimer.TimerLength = AI_DELAY + (float)rand;
                    AIDelayTimer.ElapsedTime = 0.0f; 
                }
            }
            else
            {
                InputManager manager = Root.Instance.InputManager;

                // A human player swings on a tap of their own action while CanSwing is set; with
                // no input manager the alien does not swing.
                if (manager != null && manager.GetActionState(ActionHandle) == InputManager.ActionState.Tap &&
                    CanSwing)

                {
                    isSwinging = true;
                }
            }

            return isSwinging; 
        }


    }
}
