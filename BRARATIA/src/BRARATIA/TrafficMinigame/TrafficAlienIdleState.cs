/*
 * Starting state from the TrafficAlien constructor; it loops the idle animation and does no work
 * per frame.
 */
using GarroZa;

namespace BRARATIA
{
    public class TrafficAlienIdleState : State<TrafficAlien>
    {
        public override void Enter(TrafficAlien owner)
        {
            owner.SetAnimation(owner.IdleAnimHandle.Name, true);
        }

        public override void Update(TrafficAlien owner, float elapsedTime)
        {

        }
    }
}
