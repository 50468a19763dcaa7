/*
 * Holds the current level description and the score pair. Setting Score raises HighScore whenever
 * the new score exceeds it.
 */
namespace GarroZa
{
	using GarroZa;
	public class GameState
	{
		protected LevelDesc m_level;
		protected int m_score;
		protected int m_hiScore;

		public LevelDesc LevelDesc
		{
			get
			{
				return m_level;
			}
			set
			{
				m_level = value;
			}
		}

		public int Score
		{
			get
			{
				return m_score;
			}
			set
			{
				m_score = value;
				// The comparison is strictly greater-than, so a lower score never reduces
				// HighScore. For example, 50 then 30 leaves HighScore at 50.
				if(m_score > HighScore)
				{
					HighScore = m_score;
				}
			}
		}

		public int HighScore
		{
			get
			{
				return m_hiScore;
			}
			set
			{
				m_hiScore = value;
			}
		}
	}
}
