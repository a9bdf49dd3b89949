namespace SoldaTix.Utility
{
	/// <summary>
	/// Interface that when called increments the progress
	/// of an operation.
	/// </summary>
	public interface IProgressReporter
	{
        /// <summary>
        /// Each call moves progress forward by one step, so the caller must know the total number
        /// of steps beforehand.
        /// </summary>
        void IncrementProgress();
	}
}
