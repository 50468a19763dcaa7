/*
 * First state of every target: a one-shot timer of 10 time units runs while the timer's normalized
 * time drives the target's alpha, so it fades in as it walks. It can't be beamed until it switches
 * to wandering.
 */
using GarroZa;

namespace BRARATIA
{
    public class BeamTargetSpawnState : State<BeamTarget>
    {
        protected const float SPAWN_TIME = 10f;

        protected Timer m_spawnTimer;

        public override void Enter(BeamTarget owner)
        {
            m_spawnTimer = new Timer(SPAWN_TIME);
            m_spawnTimer.Repeating = false;
            owner.SetAnimation(owner.WalkAnimation.Name, true);
            owner.Beamable = false;
        }


        public override void Update(BeamTarget owner, float elapsedTime)
        {
            m_spawnTimer.Update(elapsedTime);
            owner.Alpha = m_spawnTimer.NormalizedTime;

            if (m_spawnTimer.TimerElapsed)
            {
                owner.FSM.ChangeState(new BeamTargetWanderState());
            }
        }
    }
}
