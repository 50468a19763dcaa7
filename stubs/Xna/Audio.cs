// Stands in for XNA Framework 3.1 (Microsoft.Xna.Framework.Audio): XACT's AudioEngine, WaveBank, SoundBank and Cue.
// Does: the engine and banks need their files to exist (path relative to the working directory); any cue name gives a
//   Cue, which tracks only whether it plays (Play starts it, Stop stops it; it never ends by itself).
// Doesn't: make any sound.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        Immediate = 1,
    }

    /// <summary>
    /// The XACT engine, from its settings file (.xgs).
    /// </summary>
    public class AudioEngine
    {
        public AudioEngine(string settingsFile)
        {
            XactFile.Check(settingsFile);
        }

        /// <summary>Per-frame work of XACT: nothing to do without sound.</summary>
        public void Update() { }

    }

    /// <summary>
    /// A wave bank (.xwb).
    /// </summary>
    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            if (audioEngine == null)
            {
                throw new ArgumentNullException("audioEngine");
            }
            XactFile.Check(nonStreamingWaveBankFilename);
        }

    }

    /// <summary>
    /// A sound bank (.xsb): gives a Cue for any name.
    /// </summary>
    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            if (audioEngine == null)
            {
                throw new ArgumentNullException("audioEngine");
            }
            XactFile.Check(filename);
        }

        /// <summary>A new, stopped cue of that name.</summary>
        public Cue GetCue(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            return new Cue();
        }

        /// <summary>Plays a new cue of that name (fire and forget).</summary>
        public void PlayCue(string name)
        {
            GetCue(name).Play();
        }

    }

    /// <summary>
    /// A cue: only whether it plays.
    /// </summary>
    public class Cue
    {
        private bool m_isPlaying;

        internal Cue() { }

        public bool IsPlaying { get { return m_isPlaying; } }

        public void Play() { m_isPlaying = true; }
        public void Stop(AudioStopOptions options) { m_isPlaying = false; }

    }

    internal static class XactFile
    {
        /// <summary>Throws as XNA does when an XACT file is missing.</summary>
        internal static void Check(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("XACT file not found: " + path, path);
            }
        }
    }
}
