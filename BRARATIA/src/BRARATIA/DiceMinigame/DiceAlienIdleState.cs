/*
 * Puts the alien into its looping idle animation on entry; Update changes nothing.
 */
using GarroZa;

namespace BRARATIA
{
    public class DiceAlienIdleState : State<DiceAlien>
    {
        public override void Enter(DiceAlien owner)
        {
            owner.SetAnimation(owner.IdleAnimHandle.Name, true);
        }

        public override void Update(DiceAlien owner, float elapsedTime)
        {
        }
    }
}
