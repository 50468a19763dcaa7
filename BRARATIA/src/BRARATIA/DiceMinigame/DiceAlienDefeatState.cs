/*
 * Puts the alien into its looping defeat animation on entry; Update changes nothing.
 */
using GarroZa;

namespace BRARATIA
{
    public class DiceAlienDefeatState : State<DiceAlien>
    {
        public override void Enter(DiceAlien owner)
        {
            owner.SetAnimation(owner.DefeatAnimHandle.Name, true);
        }

        public override void Update(DiceAlien owner, float elapsedTime)
        {
        }
    }
}
