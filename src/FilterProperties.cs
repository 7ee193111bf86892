/*
 * Bit flags for text filtering: one bit turns on regex matching, four bits choose fields, and the
 * combined members OR those bits together.
 */
using System;

namespace MedianRSU
{
  [Flags]
  public enum FilterProperties
  {
    None = 0x00,
    Regex = 0x01,
    DescOnly = 0x02,
    NameOnly = 0x04,
    ItemOnly = 0x08,
    SetOnly = 0x10,

    AllText = DescOnly | NameOnly | ItemOnly | SetOnly,
    AllRegexText = Regex | AllText,
    AllDesc = DescOnly | SetOnly,
    AllRegexDesc = Regex | AllDesc
  }
}
