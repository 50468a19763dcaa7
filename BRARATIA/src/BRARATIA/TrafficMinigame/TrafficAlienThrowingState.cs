/*
 * Entered from OnCollide when a vehicle is hit. The throw animation plays once with the alien
 * stopped and CanThrow off, so it starts no second throw. When the animation ends it returns to
 * gameplay, and Exit turns CanThrow back on.
 */
using Microsoft.Xna.Framework;
using GarroZa;

namespace BRARATIA
{
    public class TrafficAlienThrowingState : State<TrafficAlien>
    {
        public override void Enter(TrafficAlien owner)
        {
            owner.SetAnimation(owner.ThrowAnimHandle.Name, false);
            owner.Velocity = Vector3.Zero;
            owner.CanThrow = false;
        }

        public override void Update(TrafficAlien owner, float elapsedTime)
        {
            if (owner.GetCurrentAnimationTimeNormalized() >= 1f)
            {
                owner.FSM.ChangeState(new TrafficAlienGameplayState());
            }
        }

        public override void Exit(TrafficAlien owner)
        {
            owner.CanThrow = true;
        }
    }
}
