/*
 * Reports whether bit canIndex of misFlags is set; a zero mask allows every index.
 */
namespace PriviDor.Dao {
	public static class FormulaBookCanSizeValidator {
		public static bool IsCanSizeAllowed(int canIndex, short misFlags) {
			return misFlags == 0 || ((misFlags >> canIndex) & 1) == 1;
		}
	}
}
