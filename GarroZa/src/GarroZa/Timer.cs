using System;

namespace GarroZa
{
    /// <summary>
    /// Timer class for game events. Should probably be removed later in favor of gametimes
    /// </summary>
    public class Timer
    {

	    #region Variables
	    /// <summary>
	    /// Elapsed time of timer
	    /// </summary>
	    protected float m_elapsedTime;
	    /// <summary>
	    /// Length of timer
	    /// </summary>
	    protected float m_timerLength;
	    /// <summary>
	    /// If the timer is repeating
	    /// </summary>
	    protected bool m_repeating = true;
	    /// <summary>
	    /// If the timer is paused
	    /// </summary>
	    protected bool m_paused;
	    /// <summary>
	    /// If the timer has reached the end
	    /// </summary>
	    protected bool m_timerElapsed;
	    #endregion

	    #region Methods
	    /// <summary>
	    /// Default ctor
	    /// </summary>
	    public Timer()
	    {

	    }

	    /// <summary>
	    /// Ctor with length
	    /// </summary>
	    /// <param name="timerLength">Length of timer</param>
	    public Timer(float timerLength)
	    {
		    // Only the length is set; a new timer repeats unless Repeating is cleared.
		    m_timerLength = timerLength;
	    }

	    /// <summary>
	    /// Update the timer
	    /// </summary>
	    /// <param name="elapsedTime">The elapsed time since the last update</param>
	    /// <returns>If the timer is elapsed</returns>
	    public bool Update(float elapsedTime)
	    {
		    if (!Paused)
		    {
			    // Min keeps the elapsed time at most the length, and any overshoot is lost: length
			    // 1, elapsed 0.9 and a step of 0.3 give 1.0, then 0 when repeating, not 0.2.
			    m_elapsedTime = Math.Min(m_elapsedTime + elapsedTime, m_timerLength);
			    // A zero length counts as elapsed on every update.
			    m_timerElapsed = m_elapsedTime >= m_timerLength;
			    if (TimerElapsed && Repeating)
			    {
				    // A repeating timer reports true only on the update it wraps; a non-repeating
				    // one stays at its length and keeps reporting true.
				    m_elapsedTime = 0;
			    }
		    }
		    else if (Repeating)
		    {
			    // A paused repeating timer doesn't wrap
			    m_timerElapsed = false;
		    }
		    // A paused non-repeating timer returns its last state unchanged.
		    return m_timerElapsed;
	    }
    	#endregion

	    #region Properties
	    /// <summary>
	    /// Elapsed time of timer
	    /// </summary>
	    public float ElapsedTime
	    {
		    get { return m_elapsedTime; }
		    set { m_elapsedTime = value; }
	    }

	    /// <summary>
	    /// Length of timer
	    /// </summary>
	    public float TimerLength
	    {
		    get { return m_timerLength; }
		    set { m_timerLength = value; }
	    }

	    /// <summary>
	    /// If the timer is repeating
	    /// </summary>
	    public bool Repeating
	    {
		    get { return m_repeating; }
		    set { m_repeating = value; }
	    }

	    /// <summary>
	    /// If the timer is paused
	    /// </summary>
	    public bool Paused
	    {
		    get { return m_paused; }
		    set { m_paused = value; }
	    }

	    /// <summary>
	    /// If the timer is elapsed
	    /// </summary>
	    public bool TimerElapsed
	    {
		    get { return m_timerElapsed; }
	    }

	    /// <summary>
	    /// The elapsed time normalized from 0.0-1.0
	    /// </summary>
	    public float NormalizedTime
	    {
		    get
		    {
			    if (m_timerLength > 0)
			    {
				    return m_elapsedTime / m_timerLength;
			    }
			    // A zero or negative length counts as finished.
			    return 1;
		    }
	    }

	    #endregion
    }
}
