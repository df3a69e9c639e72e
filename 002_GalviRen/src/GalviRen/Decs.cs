using System;

namespace GalviRen {
public static class Decs {
	
	public static decimal MoveToInterval(decimal value, decimal loLimit, decimal hiLimit) {
		return Ints.MoveToInterval(value, loLimit, hiLimit);
	}
	
	public static Boolean IsInInterval(decimal value, decimal loLimit, decimal hiLimit) {
		return Ints.IsInInterval(value, loLimit, hiLimit);
	}
	
	/// <summary>
	/// Get sum of decimals. T2.
	/// </summary>
	/// <param name="values">Decimals to sum.</param>
	/// <returns>The sum.</returns>
	[HasTest("T2")]
	public static decimal Sum(params decimal?[] values) {
		// Null entries count as zero; an empty call returns 0.
		decimal ret = 0;
		foreach (decimal? s in values) {
			ret += s ?? decimal.Zero;
		}
		return ret;
	}
	
	/// <summary>
	/// Get sum of nullable decimals. For null values method returns null itself. T3.
	/// </summary>
	/// <param name="values"></param>
	/// <returns></returns>
	[HasTest("T3")]
	public static decimal? SumN(params decimal?[] values) {
		// Null only when every entry is null, which includes an empty call; otherwise nulls count
		// as zero.
		decimal ret = 0;
		bool vsechnyNull = true;
		foreach (decimal? s in values) {
			if (s.HasValue) {
				vsechnyNull = false;
			}
			ret += s ?? decimal.Zero;
		}
		return vsechnyNull ? null : (decimal?) ret;
	}
	
	public static bool IsDecimal(string ret) {
		return Strings.IsDec(ret);
	}
	
	public static bool IsDecimalOrEmpty(string ret) {
		return Strings.IsDecOrEmpty(ret);
	}
	
	/// <summary>
	/// Round a Set of Decimals such that their sum is equal to the passed value, and modifies
	/// each number to its desired roundedness. T1.
	/// </summary>
	/// <param name="sum">Amount that must be satisfied.</param>
	/// <param name="values">Set of values to round up, their sum must be equal to the first parameter.</param>
	/// <returns>Rounded array.</returns>
	[HasTest("T1")]
	public static decimal[] RoundSet(decimal sum, decimal[] values) {
		// Math.Round rounds halves to even, so 2.5 becomes 2. The gap between Math.Round(sum) and
		// the rounded total is then closed one unit at a time. Example: sum 3, values 1.4, 1.4,
		// 0.2 round to 1, 1, 0; the first most rounded-down item gets +1, giving 2, 1, 0.
		if (values == null) {
			throw new ArgumentNullException("values");
		}
		if (values.Length == 0) {
			throw new ArgumentException("Array must have one item at least.",  "values");
		}
		decimal[] ret = new decimal[values.Length];
		decimal[] dot = new decimal[values.Length];
		decimal totalRet = 0;
		for (Int32 i=0; i<values.Length; i++) {
			ret[i] = Math.Round(values[i]);
			// Rounded minus original: negative means the item was rounded down.
			dot[i] = ret[i] - values[i];
			totalRet += ret[i];
		}
		decimal corrNumber = Math.Round(sum) - totalRet;
		// corrNumber is a whole number, so steps of 1 reach zero; ties pick the lowest index.
		while (corrNumber != 0) {
			if (corrNumber>0) {
				Int32 mi = 0;
				for (int i=1; i<dot.Length; i++) {
					if (dot[i] < dot[mi]) {
						mi = i;
					}
				}
				ret[mi] = ret[mi]+1;
				dot[mi] = dot[mi]+1;
				corrNumber = corrNumber - 1m;
			} else {
				Int32 mi = 0;
				for (int i=1; i<dot.Length; i++) {
					if (dot[i] > dot[mi]) {
						mi = i;
					}
				}
				ret[mi] = ret[mi]-1;
				dot[mi] = dot[mi]-1;
				corrNumber = corrNumber + 1m;
			}
		}
		return ret;
	}
}
}
