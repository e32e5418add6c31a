namespace Core
{
	/// <summary>
	/// A motion with its lottery weight w.
	/// </summary>
	public class cf<T1, T2>
	{
		public T1 motion;
		public T2 w;

		public cf(T1 motion, T2 w)
		{
			this.motion = motion;
			this.w = w;
		}
	}
}
