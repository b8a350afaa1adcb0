namespace Castle
{
	/// <summary>
	/// A velocity that dampens from its initial value down to zero over a duration (seconds),
	/// used for momentum scrolling.  Each valAtPlusInterval moves the curve on by dt and gives the velocity there.
	/// </summary>
	public class DampenCurve
	{
		private float initialVelocity;
		private float duration;
		private float time = 0f;

		public DampenCurve(float initialVelocity, float duration)
		{
			this.initialVelocity = initialVelocity;
			this.duration = duration;
		}

		public float valAtPlusInterval(float dt)
		{
			time += dt;
			if (isDone())
			{
				return 0f;
			}
			float remaining = 1f - time / duration;
			return initialVelocity * remaining * remaining;
		}

		public bool isDone()
		{
			return time >= duration;
		}
	}
}
