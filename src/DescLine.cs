/*
 * Holds a description with a number and a render flag, which the constructor sets to true. Lines
 * are equal when their numbers match.
 */
using System;

namespace MedianRSU
{
    public class DescLine : IEquatable<DescLine>, IComparable<DescLine>
    {
        public String desc;
        public int n;
        public bool render;

        public DescLine(String desc, int n) {
           this.desc = desc;
           this.n = n;
           this.render = true;
        }
        public bool Equals(DescLine other) {
                return n.Equals(other.n);
        }
        public int CompareTo(DescLine comparee) {
			// The negated comparison puts larger n first, and ties fall back to ascending desc;
			// for example, 5 sorts before 3.
			int n = -this.n.CompareTo(comparee.n);
			if (n == 0) {
				return desc.CompareTo(comparee.desc);
			}
			return n;
		}
    }
}
