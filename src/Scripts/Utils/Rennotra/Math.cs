/*
 * Number helpers: GetNumberWithSuffix shortens counts to K, M or B, and IsEven and IsOdd test
 * parity.
 */
namespace Rennotra.Math {

	public static class Math {

		static readonly string[] suffixes = { "", "K", "M", "B" };

		/// <summary> 1500 -> "1.5K" (with 1 decimal), 2000000 -> "2M". </summary>
		public static string GetNumberWithSuffix (int number, int decimals = 0) {
			double value = number;
			int suffix = 0;
			// Stops at B, so values of a thousand billion or more would stay in B. An int stays
			// below 2.2B anyway.
			while (System.Math.Abs (value) >= 1000 && suffix < suffixes.Length - 1) {
				value /= 1000;
				suffix++;
			}
			double factor = System.Math.Pow (10, decimals);
			// Truncates instead of rounding. With 1 decimal, 1999 becomes 1.999, then 1.9, giving
			// "1.9K". Negative values truncate toward zero.
			value = System.Math.Truncate (value * factor) / factor;
			return value.ToString (decimals > 0 ? "0." + new string ('#', decimals) : "0", System.Globalization.CultureInfo.InvariantCulture) + suffixes [suffix];
		}

		public static bool IsEven (int number) {
			return number % 2 == 0;
		}

		public static bool IsOdd (int number) {
			// Uses != 0 because negative odd numbers leave a remainder of -1.
			return number % 2 != 0;
		}
	}
}
