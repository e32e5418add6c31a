namespace Core
{
	/// <summary>
	/// A value with its lottery weight w.
	/// </summary>
	public class Pair<T1, T2>
	{
		public T1 emotion;
		public T2 w;

		public Pair(T1 emotion, T2 w)
		{
			this.emotion = emotion;
			this.w = w;
		}
	}

	/// <summary>
	/// A motion for a direction, with its lottery weight w.
	/// </summary>
	public class Pair<T1, T2, T3>
	{
		public T1 motion;
		public T2 dir;
		public T3 w;

		public Pair(T1 motion, T2 dir, T3 w)
		{
			this.motion = motion;
			this.dir = dir;
			this.w = w;
		}
	}
}
