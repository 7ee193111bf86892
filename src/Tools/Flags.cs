/*
 * A 256-bit flag set stored as four 64-bit words, with flag1 least significant and flag4 most
 * significant. It supports bitwise operators, shifts across word boundaries, value comparison,
 * hexadecimal text conversion in both directions, and setting or clearing single bits by index. It
 * is a struct, so Set, Reset and Clear change only the variable they are called on.
 */
using System;

namespace Tools
{
    public struct Flags
    {
        /// <summary>
        /// Bits 0–63 are in flag1, 64–127 in flag2, 128–191 in flag3 and 192–255 in flag4.
        /// </summary>
        public ulong flag1;
        public ulong flag2;
        public ulong flag3;
        public ulong flag4;

        /// <param name="f1">Least significant long</param>
        /// <param name="f4">Most significant long</param>
        public Flags(ulong f1, ulong f2, ulong f3, ulong f4)
        {
            flag1 = f1;
            flag2 = f2;
            flag3 = f3;
            flag4 = f4;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            Flags fo = (Flags) obj;
            return flag1 == fo.flag1 && flag2 == fo.flag2 && flag3 == fo.flag3 && flag4 == fo.flag4;
        }

        public override string ToString()
        {
            // Prints 64 hex digits, most significant word first; this is the format TryParse
            // reads.
            return flag4.ToString("X16")+flag3.ToString("X16")+flag2.ToString("X16")+flag1.ToString("X16");
        }

        /// <summary>
        /// Index 0 is flag1 and index 3 is flag4. Any other index throws.
        /// </summary>
        public ulong this[int i]
        {
            get
            {
                switch (i) {
                case 0: return flag1;
                case 1: return flag2;
                case 2: return flag3;
                case 3: return flag4;
                default: throw new IndexOutOfRangeException("Out of range index");
                }
            }
            set
            {
                switch (i) {
                case 0: flag1 = value; break;
                case 1: flag2 = value; break;
                case 2: flag3 = value; break;
                case 3: flag4 = value; break;
                default: throw new IndexOutOfRangeException("Out of range index");
                }
            }
        }

        public static Flags operator &(Flags fx, Flags fy)
        {
            return new Flags(fx.flag1 & fy.flag1, fx.flag2 & fy.flag2, fx.flag3 & fy.flag3, fx.flag4 & fy.flag4);
        }

        public static Flags operator |(Flags fx, Flags fy)
        {
            return new Flags(fx.flag1 | fy.flag1, fx.flag2 | fy.flag2, fx.flag3 | fy.flag3, fx.flag4 | fy.flag4);
        }

        public static Flags operator ~(Flags fx)
        {
            return new Flags(~fx.flag1, ~fx.flag2, ~fx.flag3, ~fx.flag4);
        }

        public static Flags operator ^(Flags fx, Flags fy)
        {
            return new Flags(fx.flag1 ^ fy.flag1, fx.flag2 ^ fy.flag2, fx.flag3 ^ fy.flag3, fx.flag4 ^ fy.flag4);
        }

        public static Flags operator <<(Flags fx, int d)
        {
            // f1 is the shift within a word and f2 is 63 − f1. Shifting by f2 and then by 1 moves
            // bits 64 − f1 places. This is split in two because C# masks shift counts to six bits,
            // so a single shift by 64 would move nothing; when f1 is 0, the carry-in becomes 0 as
            // required.
            int f1 = d & 0x3F;
            int f2 = ~d & 0x3F;
            Flags ret;
            ret.flag4 = fx.flag4 << f1 | fx.flag3 >> f2 >> 1;
            ret.flag3 = fx.flag3 << f1 | fx.flag2 >> f2 >> 1;
            ret.flag2 = fx.flag2 << f1 | fx.flag1 >> f2 >> 1;
            ret.flag1 = fx.flag1 << f1;

            // Each loop pass moves whole words up by one, 0 to 3 times, taken from bits 6–7 of d.
            // Example: d = 70 shifts by 6 inside words and then moves one word, 70 bits in all.
            // Bits of d above the low eight are ignored, so d = 256 leaves the value unchanged.
            for (int i = 0; i < ((d & 0xFF) >> 6); i++)
            {
                ret.flag4 = ret.flag3;
                ret.flag3 = ret.flag2;
                ret.flag2 = ret.flag1;
                ret.flag1 = 0;
            }
            return ret;
        }

        public static Flags operator >>(Flags fx, int d)
        {
            int f1 = d & 0x3F;
            int f2 = ~d & 0x3F;
            Flags ret;

            // This mirrors the left shift: each word takes the low bits of the word above it as
            // its new high bits.
            ret.flag1 = fx.flag2 << f2 << 1 | fx.flag1 >> f1;
            ret.flag2 = fx.flag3 << f2 << 1 | fx.flag2 >> f1;
            ret.flag3 = fx.flag4 << f2 << 1 | fx.flag3 >> f1;
            ret.flag4 = fx.flag4 >> f1;

            for (int i = 0; i < ((d & 0xFF) >> 6); i++)
            {
                ret.flag1 = ret.flag2;
                ret.flag2 = ret.flag3;
                ret.flag3 = ret.flag4;
                ret.flag4 = 0;
            }
            return ret;
        }

        public static bool operator ==(Flags fx, Flags fy)
        {
            return fx.flag1 == fy.flag1 && fx.flag2 == fy.flag2 && fx.flag3 == fy.flag3 && fx.flag4 == fy.flag4;
        }

        public static bool operator ==(Flags fx, int i) {
            // Compares with a single number held in the lowest word; all higher words must be
            // zero.
            return fx.flag1 == (ulong)i && fx.flag2 == 0 && fx.flag3 == 0 && fx.flag4 == 0;
        }
        public static bool operator ==(int i, Flags fx) {
            return fx == i;
        }

        public static bool operator !=(Flags fx, Flags fy)
        {
            return !(fx == fy);
        }

        public static bool operator !=(Flags fx, int i) {
            return !(fx == i);
        }
        public static bool operator !=(int i, Flags fx) {
            return fx != i;
        }

        public static bool TryParse(string s, out Flags fx)
        {
            fx = new Flags();
            // Accepts 1 to 64 hex digits. Shorter text is padded with leading zeros, so "1F" sets
            // flag1 to 0x1F and the other words to 0.
            if (s == null || s.Length == 0 || s.Length > 64)
                return false;
            string s2 = s.PadLeft(64, '0');
            ulong ul1, ul2, ul3, ul4;
            // The last 16 characters become flag1 and the first 16 become flag4. If any part fails
            // to parse, false is returned and fx stays all zero.
            if (ulong.TryParse(s2.Substring(48, 16),
                               System.Globalization.NumberStyles.HexNumber,
                               null,
                               out ul1) &&
                ulong.TryParse(s2.Substring(32, 16),
                               System.Globalization.NumberStyles.HexNumber,
                               null,
                               out ul2) &&
                ulong.TryParse(s2.Substring(16, 16),
                               System.Globalization.NumberStyles.HexNumber,
                               null,
                               out ul3) &&
                ulong.TryParse(s2.Substring(0, 16),
                               System.Globalization.NumberStyles.HexNumber,
                               null,
                               out ul4)
               )
            {
                fx.flag1 = ul1;
                fx.flag2 = ul2;
                fx.flag3 = ul3;
                fx.flag4 = ul4;
                return true;
            }
            return false;
        }

        public void Set(int i)
        {
            Flags f = new Flags(1, 0, 0, 0);
            // Bit i is taken modulo 256 by the mask, so Set(0) sets the lowest bit of flag1 and
            // Set(64) sets the lowest bit of flag2.
            this = this | (f << (i & 0xFF));
        }

        public void Reset(int i)
        {
            Flags f = new Flags(1, 0, 0,0);
            // Clears bit i by combining the value with the inverse of that bit's mask. The index
            // is masked modulo 256, as in Set.
            this = this & ~(f << (i & 0xFF));
        }

        public void Clear()
        {
            flag1 = 0;
            flag2 = 0;
            flag3 = 0;
            flag4 = 0;
        }
    }
}
