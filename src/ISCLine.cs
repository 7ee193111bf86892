/*
 * Holds one stat line: a code, an optional stat name, func, set and val numbers, a param, and a
 * min–max range. Equality and hashing use the code only, while sorting uses the stat, then the
 * code, then func.
 */
using System;

namespace MedianRSU
{
	public class ISCLine : IEquatable<ISCLine>, IComparable<ISCLine>
	{
		public String code, stat;
		public int func, set, val;
		public String param;
		public int min, max;
		public ISCLine(String code, String stat, int func, int set, int val, String param, int min, int max) {
			this.code = code;
			this.stat = stat;
			this.func = func;
			this.set = set;
			this.val = val;
			this.param = param;
			this.min = min;
			this.max = max;
		}
		/// <summary>
		/// This overload leaves stat as "" so that CompareTo never sees a null stat.
		/// </summary>
		public ISCLine(String code, int func, int set, int val, String param, int min, int max) {
			this.code = code;
			this.stat = "";
			this.func = func;
			this.set = set;
			this.val = val;
			this.param = param;
			this.min = min;
			this.max = max;
		}
		public bool Equals(ISCLine other) {
			// Lines with different codes are never equal. When the code is not "", a matching code
			// is enough. When the code is "", func also has to match.
			if (!code.Equals(other.code))
				return false;
			if (code != "")
				return true;
			return func.Equals(other.func);
		}
		/// <summary>
		/// Equal lines share their code, so the code alone gives the hash.
		/// </summary>
		public override int GetHashCode() {
			return code.GetHashCode();
		}
		public int CompareTo(ISCLine comparee) {
			// Example: stats "a" and "a" with codes "x" and "y" order by code, so "x" comes first;
			// func decides only when both stat and code tie.
			int n = stat.CompareTo(comparee.stat);
			if (n == 0) {
				n = code.CompareTo(comparee.code);
				if (n == 0)
					n = func.CompareTo(comparee.func);
			}
			return n;
		}
	}
}
