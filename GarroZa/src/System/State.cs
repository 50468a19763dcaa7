/*
 * Base for states that act on an owner: subclasses must implement Update, while Enter and Exit do
 * nothing and OnMessage returns false unless overridden.
 */
namespace GarroZa
{
    public abstract class State<OwnerType>
    {
        public abstract void Update(OwnerType owner, float elapsedTime);

        public virtual void Enter(OwnerType owner)
        {
        }

        public virtual void Exit(OwnerType owner)
        {
        }

        public virtual bool OnMessage(OwnerType owner, Message msg)
        {
            return false;
        }
    }
}
