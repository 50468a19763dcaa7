/*
 * Drops a released target back to the ground: gravity is switched on, and once its height reaches
 * TARGET_HEIGHT it is snapped there, stopped and sent to wandering.
 */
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
            if (owner.Position.Y <= BeamMiniGame.TARGET_HEIGHT)
            {
                // Clamping removes any overshoot below the ground left by the last gravity step.
                owner.Position = new Vector3(owner.Position.X, BeamMiniGame.TARGET_HEIGHT, owner.Position.Z);
                owner.Velocity = Vector3.Zero;
                owner.Acceleration = Vector3.Zero;
                owner.FSM.ChangeState(new BeamTargetWanderState());
            }
            owner.Direction = Vector3.Right;
        }

        public override void Exit(BeamTarget owner)
        {
            // Targets otherwise run without gravity, so Exit switches it back off and makes the
            // target beamable again.
            owner.EnableGravity = false;
            owner.Beamable = true;
        }
    }
}
