using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using GarroZa;

namespace BRARATIA
{
    ////////////////////////////////////////
    //  BeamTarget
    //  Target that can be beamed up by the alien
    ////////////////////////////////////////
    public abstract class BeamTarget : BRARATIAEntity
    {
        /// <summary>
        /// Subclasses overwrite these 1f defaults in their constructors.
        /// </summary>
        protected float m_beamSpeed = 1f;
        public float BeamSpeed
        {
            get { return m_beamSpeed; }
        }

        //Alpha value for the model
        protected float m_alpha;
        public float Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        //Flag that when true, indicates the target can be beamed by an alien
        protected bool m_beamable;

        public bool Beamable
        {
            get { return m_beamable; }
            set { m_beamable = value; }
        }
        
        //Move speed for walking
        protected float m_walkingSpeed = 1f;
        public float WalkingSpeed
        {
            get { return m_walkingSpeed; }
            set { m_walkingSpeed = value; }
        }
        
        //Amount of points when beamed up
        protected int m_points = 1;
        public int Points
        {
            get { return m_points; }
        }

        //AI State machine for this guy
        protected StateMachine<BeamTarget> m_FSM;
        public StateMachine<BeamTarget> FSM
        {
            get { return m_FSM; }
        }

        /// <summary>
        /// Gravity is off so the beam can pull the target straight up toward the alien. Without it
        /// the pull would be fighting a constant downward force.
        /// </summary>
        public BeamTarget(Model[] Models, Texture[] textures, string[] effects) : base(Models, textures, effects)
        {
            //We mess with gravity
            EnableGravity = false;

            //Lots of friction
            Friction = 0.98f;


            // Every target starts in the spawn state: it is invisible and not beamable until the
            // fade-in finishes.
            m_FSM = new StateMachine<BeamTarget>(this, new BeamTargetSpawnState(), null, null);
        }

        //I move when I want, bitch
        public override void Update(float elapsedTime)
        {
            // The state machine runs before the base update, so the velocity or acceleration a
            // state sets is used in the same frame.
            m_FSM.Update(elapsedTime);
            base.Update(elapsedTime);
        }

        //Don't forget to let shit know about my Alpha, biotch
        public override RenderEntry Render(float elapsedTime)
        {
            RenderEntry ret = base.Render(elapsedTime);
            // Spawn fades the target in through this alpha, so it has to be copied onto every
            // render entry.
            ret.Alpha = Alpha;
            return ret;
        }

        //Animations performed in sub-classes
        public abstract Handle WalkAnimation { get; }
        public abstract Handle BeamedAnimation { get; }

        //When the alien says beam, I beam, biotch!
        public void Beam(BeamAlien alien)
        {
            // Alien must be set before the state change. The beamed state's Update steers toward
            // it and does nothing while it is null.
            BeamTargetBeamedState bt = new BeamTargetBeamedState();
            bt.Alien = alien;
            FSM.ChangeState(bt);
        }

        //When the alien says fall, I fall, bitch!
        public void Drop()
        {
            FSM.ChangeState(new BeamTargetFallingState());
        }
    }
}
