/*
 * Plays a looping victory animation and the alien sound on entry. Update replays the sound every
 * time the repeating 25-unit timer reports.
 */
using GarroZa;

namespace BRARATIA
{
    public class DiceAlienVictoryState : State<DiceAlien>
    {
        protected const string ALIEN_SOUND = "alien";
        protected const float ALIEN_SOUND_TIME = 25.0f;
        protected Timer m_soundTimer;

        public override void Enter(DiceAlien owner)
        {
            // The timer is created anew on each Enter, so re-entering restarts the sound interval.
            m_soundTimer = new Timer(ALIEN_SOUND_TIME);
            m_soundTimer.Repeating = true; 

            owner.SetAnimation(owner.VictoryAnimHandle.Name, true);
            Root.Instance.SoundManager.PlaySound(ALIEN_SOUND); 
        }

        public override void Update(DiceAlien owner, float elapsedTime)
        {
            if (m_soundTimer.Update(elapsedTime))
            {
                Root.Instance.SoundManager.PlaySound(ALIEN_SOUND);
            }
        }
    }
}
