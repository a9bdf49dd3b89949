/*
 * Two-value enumeration that marks a path as either absolute or relative.
 */
namespace SoldaTix.Utility.FileDirectoryPath
{
	public enum PathMode
	{
		Absolute,
		Relative,
	};
}
