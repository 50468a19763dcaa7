/*
 * Main play state: Enter loops the run animation. Each frame Update ticks the AI delay timer,
 * turns counterclockwise while IsTurning is true and clockwise otherwise, then moves the alien.
 */
using GarroZa;

namespace BRARATIA
{
    public class TrafficAlienGameplayState : State<TrafficAlien>
    {
        public override void Enter(TrafficAlien owner)
        {
            owner.SetAnimation(owner.RunAnimHandle.Name, true);
        }

        public override void Update(TrafficAlien owner, float elapsedTime)
        {
            owner.AIDelayTimer.Update(elapsedTime);

            if (owner.IsTurning())
            {
                owner.Clockwise = false;
            }
            else
            {
                owner.Clockwise = true;
            }
            owner.Move(elapsedTime);
        }
    }
}
