using System;

namespace Oblarel.Triangle.Gameplay
{
	// A count (combo, bonus): each hit adds one and restarts the timer; when time runs out it breaks back to 0
	public class Streak
	{
		public int count;
		public float duration;
		public float remaining;

		public event Action onBegin;
		public event Action onBreak;

		public Streak(float _duration)
		{
			duration = _duration;
		}

		public float Ratio
		{
			get { return remaining / duration; }
		}

		public void Extend()
		{
			count++;
			remaining = duration;

			if (count == 1 && onBegin != null)
				onBegin();
		}

		public void Elapse(float _deltaTime)
		{
			if (count == 0)
				return;

			remaining -= _deltaTime;

			if (remaining <= 0.0f)
				Break();
		}

		public void Break()
		{
			if (count == 0)
				return;

			count = 0;
			remaining = 0.0f;

			if (onBreak != null)
				onBreak();
		}
	}
}
