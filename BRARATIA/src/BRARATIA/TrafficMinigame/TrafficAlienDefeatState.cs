/*
 * Loops the alien's defeat animation when entered; Update does no work.
 */
using GarroZa;

namespace BRARATIA
{
    public class TrafficAlienDefeatState : State<TrafficAlien>
    {
        public override void Enter(TrafficAlien owner)
        {
            owner.SetAnimation(owner.DefeatAnimHandle.Name, true);
        }

        public override void Update(TrafficAlien owner, float elapsedTime)
        {

        }
    }
}
