using Microsoft.Xna.Framework;

using GarroZa;

namespace BRARATIA
{
    public class BeamTargetFallingState : State<BeamTarget>
    {
        public override void Enter(BeamTarget owner)
        {
            owner.Beamable = false;
            owner.EnableGravity = true;
            owner.SetAnimation(owner.BeamedAnimation.Name, true);
        }

        public override void Update(BeamTarget owner, float elapsedTime)
        {
            if (owner.Position.Y <= -0.8f)
            {
                owner.Position = new Vector3(owner.Position.X, -0.8f, owner.Position.Z);
                owner.Velocity = Vector3.Zero;
                owner.Acceleration = Vector3.Zero;
                owner.FSM.ChangeState(new BeamTargetWanderState());
            }
            owner.Direction = Vector3.Right;
        }

        public override void Exit(BeamTarget owner)
        {
            owner.EnableGravity = false;
            owner.Beamable = true;
        }
    }
}
