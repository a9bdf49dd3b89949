namespace SoldaTix.Utility
{
	/// <summary>
	/// Sleep interface which is platform independent.  Needed this
	/// because we need to test our shell access and the core of
	/// test shouldn't know anything about the system.
	/// </summary>
	public interface ISleep
	{
		/// <summary>
		/// Sleeps the MS.
		/// </summary>
		/// <param name="timeMS">The time MS.</param>
		void SleepMS(int timeMS);
	}
}
