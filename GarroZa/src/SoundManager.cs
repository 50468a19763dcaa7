using Microsoft.Xna.Framework.Audio;

namespace GarroZa
{
    /// <summary>
    /// Plays the game's sounds through XACT: the audio engine, wave bank and sound bank named in the defaults.
    /// </summary>
    public class SoundManager
    {
        protected AudioEngine m_audioEngine;
        protected WaveBank m_waveBank;
        protected SoundBank m_soundBank;

        /// <summary>
        /// Loads the XACT audio engine and banks named in the defaults file.
        /// </summary>
        public SoundManager()
        {
            // The wave bank and sound bank are both bound to this engine, so it has to be created
            // before them.
            m_audioEngine = new AudioEngine(Defaults.Instance.AudioEngine);
            m_waveBank = new WaveBank(m_audioEngine, Defaults.Instance.WaveBank);
            m_soundBank = new SoundBank(m_audioEngine, Defaults.Instance.SoundBank);
        }

        /// <summary>
        /// Plays a cue once (fire and forget).
        /// </summary>
        /// <param name="cueName">The name of the cue in the sound bank</param>
        public void PlaySound(string cueName)
        {
            // No cue is handed back, so a sound started here cannot be stopped early.
            m_soundBank.PlayCue(cueName);
        }

        /// <summary>
        /// Plays a looping cue (the looping is authored in the sound bank) and returns it so it can be stopped.
        /// A fresh cue is taken every time: a stopped cue cannot be played again.
        /// </summary>
        /// <param name="cueName">The name of the cue in the sound bank</param>
        /// <returns>The playing cue</returns>
        public Cue PlayLoop(string cueName)
        {
            Cue cue = m_soundBank.GetCue(cueName);
            cue.Play();
            return cue;
        }

        /// <summary>
        /// Stops a cue returned by PlayLoop.
        /// </summary>
        /// <param name="cue">The cue to stop</param>
        public void StopLoop(Cue cue)
        {
            // Immediate cuts the sound at once instead of letting any authored release play out.
            cue.Stop(AudioStopOptions.Immediate);
        }

        /// <summary>
        /// Updates the audio engine; call once per frame.
        /// </summary>
        public void Update()
        {
            m_audioEngine.Update();
        }
    }
}
