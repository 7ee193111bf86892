/*
 * Loads a tab-separated rune table into a list of RunesItem records. CreateTable reads the first
 * line as a header and maps each recognised column name to its position, and it refuses the file
 * unless every expected column is present. Each later line is split into fields and kept only when
 * it is long enough and flagged complete but not server. A kept line is copied into a RunesItem
 * whose name may be replaced through the lookup in tbl. Both constructors call CreateTable at
 * once, so a RunesTable is filled as soon as it exists, and list only grows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrightIdeasSoftware;

namespace MedianRSU
{
  /// <summary>
  /// Plain record for one kept row; the array sizes match the numbered column groups, so itype has
  /// six slots, etype three, rune six and each t1 group seven.
  /// </summary>
  class RunesItem
  {
    public string name = "";
    public string[] itype = new string[6];
    public string[] etype = new string[3];
    public string[] rune = new string[6];
    public string[] t1code = new string[7];
    public string[] t1para = new string[7];
    /// <summary>
    /// Row i holds the pair for t1 slot i: column 0 is the t1min value and column 1 the t1max
    /// value, each 0 when the field does not parse as an integer.
    /// </summary>
    public int[,] t1arg = new int[7, 2];
    public int complete;
    public int server;
  }
  class RunesTable
  {
    /// <summary>
    /// Each member is a slot in colHeaders. Length stays last because it sizes the header array.
    /// </summary>
    enum ColNames
    {
      name,
      complete,
      server,
      itype1,
      itype2,
      itype3,
      itype4,
      itype5,
      itype6,
      etype1,
      etype2,
      etype3,
      rune1,
      rune2,
      rune3,
      rune4,
      rune5,
      rune6,
      t1code1,
      t1code2,
      t1code3,
      t1code4,
      t1code5,
      t1code6,
      t1code7,
      t1param1,
      t1param2,
      t1param3,
      t1param4,
      t1param5,
      t1param6,
      t1param7,
      t1min1,
      t1min2,
      t1min3,
      t1min4,
      t1min5,
      t1min6,
      t1min7,
      t1max1,
      t1max2,
      t1max3,
      t1max4,
      t1max5,
      t1max6,
      t1max7,
      Length
    }

    /// <summary>
    /// Rows stay in file order; calling CreateTable again appends to this list rather than
    /// replacing it.
    /// </summary>
    public List<RunesItem> list = new List<RunesItem>();

    /// <summary>
    /// Resolves runes.txt against the process's current working directory, which may differ from
    /// the folder holding the executable.
    /// </summary>
    public RunesTable(Tbl tbl)
    {
        CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "runes.txt"), tbl);
    }

    public RunesTable(string runesTXT, Tbl tbl)
    {
      CreateTable(runesTXT, tbl);
    }

    /// <summary>
    /// Throws FileNotFoundException when the path does not exist and ApplicationException when a
    /// required header is absent; once the file is opened, the finally block closes the reader on
    /// every path.
    /// </summary>
    public void CreateTable(string runesTXT, Tbl tbl)
    {
      FileInfo fi = new FileInfo(runesTXT);
      if (fi.Exists)
      {
        StreamReader sr = new StreamReader(fi.OpenRead());
        try
        {
          // One slot per ColNames member, each set to -1 so that a column never seen in the header
          // can be detected below.
          int[] colHeaders = new int[(int)ColNames.Length];
          for (int i = 0; i < colHeaders.Length; i++) colHeaders[i] = -1;
          int maxcol = 0;

          string textBuffer;
          // The first line must be the header; it is split on every tab so each header name gets
          // its own position.
          string[] values = sr.ReadLine().Split(new char[] { '\t' });
          for (int i = 0; i < values.Length; i++)
          {
            // Matching ignores case and surrounding spaces, so ' Name' and 'NAME' both map to the
            // name slot; unknown headers are ignored, and a repeated header keeps its last
            // position.
            switch (values[i].ToLower().Trim())
            {
              case "name": colHeaders[(int)ColNames.name] = i; break;
              case "complete": colHeaders[(int)ColNames.complete] = i; break;
              case "server": colHeaders[(int)ColNames.server] = i; break;

              case "itype1": colHeaders[(int)ColNames.itype1] = i; break;
              case "itype2": colHeaders[(int)ColNames.itype2] = i; break;
              case "itype3": colHeaders[(int)ColNames.itype3] = i; break;
              case "itype4": colHeaders[(int)ColNames.itype4] = i; break;
              case "itype5": colHeaders[(int)ColNames.itype5] = i; break;
              case "itype6": colHeaders[(int)ColNames.itype6] = i; break;

              case "etype1": colHeaders[(int)ColNames.etype1] = i; break;
              case "etype2": colHeaders[(int)ColNames.etype2] = i; break;
              case "etype3": colHeaders[(int)ColNames.etype3] = i; break;

              case "rune1": colHeaders[(int)ColNames.rune1] = i; break;
              case "rune2": colHeaders[(int)ColNames.rune2] = i; break;
              case "rune3": colHeaders[(int)ColNames.rune3] = i; break;
              case "rune4": colHeaders[(int)ColNames.rune4] = i; break;
              case "rune5": colHeaders[(int)ColNames.rune5] = i; break;
              case "rune6": colHeaders[(int)ColNames.rune6] = i; break;

              case "t1code1": colHeaders[(int)ColNames.t1code1] = i; break;
              case "t1code2": colHeaders[(int)ColNames.t1code2] = i; break;
              case "t1code3": colHeaders[(int)ColNames.t1code3] = i; break;
              case "t1code4": colHeaders[(int)ColNames.t1code4] = i; break;
              case "t1code5": colHeaders[(int)ColNames.t1code5] = i; break;
              case "t1code6": colHeaders[(int)ColNames.t1code6] = i; break;
              case "t1code7": colHeaders[(int)ColNames.t1code7] = i; break;

              case "t1param1": colHeaders[(int)ColNames.t1param1] = i; break;
              case "t1param2": colHeaders[(int)ColNames.t1param2] = i; break;
              case "t1param3": colHeaders[(int)ColNames.t1param3] = i; break;
              case "t1param4": colHeaders[(int)ColNames.t1param4] = i; break;
              case "t1param5": colHeaders[(int)ColNames.t1param5] = i; break;
              case "t1param6": colHeaders[(int)ColNames.t1param6] = i; break;
              case "t1param7": colHeaders[(int)ColNames.t1param7] = i; break;

              case "t1min1": colHeaders[(int)ColNames.t1min1] = i; break;
              case "t1min2": colHeaders[(int)ColNames.t1min2] = i; break;
              case "t1min3": colHeaders[(int)ColNames.t1min3] = i; break;
              case "t1min4": colHeaders[(int)ColNames.t1min4] = i; break;
              case "t1min5": colHeaders[(int)ColNames.t1min5] = i; break;
              case "t1min6": colHeaders[(int)ColNames.t1min6] = i; break;
              case "t1min7": colHeaders[(int)ColNames.t1min7] = i; break;

              case "t1max1": colHeaders[(int)ColNames.t1max1] = i; break;
              case "t1max2": colHeaders[(int)ColNames.t1max2] = i; break;
              case "t1max3": colHeaders[(int)ColNames.t1max3] = i; break;
              case "t1max4": colHeaders[(int)ColNames.t1max4] = i; break;
              case "t1max5": colHeaders[(int)ColNames.t1max5] = i; break;
              case "t1max6": colHeaders[(int)ColNames.t1max6] = i; break;
              case "t1max7": colHeaders[(int)ColNames.t1max7] = i; break;
            }
          }
          // Every slot must have been filled; maxcol ends as the highest column index that any
          // required field uses, for example 45 when the last required column is the 46th in the
          // header.
          for (int i = 0; i < colHeaders.Length; i++)
          {
            if (colHeaders[i] < 0) { throw new ApplicationException("Header of runes.txt not found or invalid"); }
            maxcol = Math.Max(maxcol, colHeaders[i]);
          }

          while ((textBuffer = sr.ReadLine()) != null)
          {
            // Splitting into at most maxcol + 2 pieces keeps indexes 0 to maxcol as separate
            // fields and leaves anything after them joined in one trailing piece; with maxcol 45 a
            // line yields at most 47 entries.
            values = textBuffer.Split(new char[] { '\t' }, maxcol + 2);
            int tempInt;
            // values.Length > maxcol guarantees that every mapped index exists, so shorter lines
            // are skipped instead of throwing. The row is then kept only if complete parses as 1
            // and server does not: complete '1' with server '' or '0' is kept, server '1' is
            // dropped, and a blank or '0' complete is dropped.
            if ((values.Length > maxcol) && int.TryParse(values[colHeaders[(int)ColNames.complete]], out tempInt) && tempInt == 1 && (!(int.TryParse(values[colHeaders[(int)ColNames.server]], out tempInt) && tempInt == 1)))
            {
              RunesItem item = new RunesItem();

              // The raw name field is used as a key into tbl.table; when the key is present its
              // value becomes the name, otherwise the raw text is kept unchanged.
              item.name = tbl.table.ContainsKey(values[colHeaders[(int)ColNames.name]]) ? tbl.table[values[colHeaders[(int)ColNames.name]]] : values[colHeaders[(int)ColNames.name]];
              item.itype[0] = values[colHeaders[(int)ColNames.itype1]];
              item.itype[1] = values[colHeaders[(int)ColNames.itype2]];
              item.itype[2] = values[colHeaders[(int)ColNames.itype3]];
              item.itype[3] = values[colHeaders[(int)ColNames.itype4]];
              item.itype[4] = values[colHeaders[(int)ColNames.itype5]];
              item.itype[5] = values[colHeaders[(int)ColNames.itype6]];
              item.etype[0] = values[colHeaders[(int)ColNames.etype1]];
              item.etype[1] = values[colHeaders[(int)ColNames.etype2]];
              item.etype[2] = values[colHeaders[(int)ColNames.etype3]];
              item.rune[0] = values[colHeaders[(int)ColNames.rune1]];
              item.rune[1] = values[colHeaders[(int)ColNames.rune2]];
              item.rune[2] = values[colHeaders[(int)ColNames.rune3]];
              item.rune[3] = values[colHeaders[(int)ColNames.rune4]];
              item.rune[4] = values[colHeaders[(int)ColNames.rune5]];
              item.rune[5] = values[colHeaders[(int)ColNames.rune6]];

              // Code and parameter fields are stored as raw strings, empty ones included, with no
              // parsing.
              item.t1code[0] = values[colHeaders[(int)ColNames.t1code1]];
              item.t1code[1] = values[colHeaders[(int)ColNames.t1code2]];
              item.t1code[2] = values[colHeaders[(int)ColNames.t1code3]];
              item.t1code[3] = values[colHeaders[(int)ColNames.t1code4]];
              item.t1code[4] = values[colHeaders[(int)ColNames.t1code5]];
              item.t1code[5] = values[colHeaders[(int)ColNames.t1code6]];
              item.t1code[6] = values[colHeaders[(int)ColNames.t1code7]];

              item.t1para[0] = values[colHeaders[(int)ColNames.t1param1]];
              item.t1para[1] = values[colHeaders[(int)ColNames.t1param2]];
              item.t1para[2] = values[colHeaders[(int)ColNames.t1param3]];
              item.t1para[3] = values[colHeaders[(int)ColNames.t1param4]];
              item.t1para[4] = values[colHeaders[(int)ColNames.t1param5]];
              item.t1para[5] = values[colHeaders[(int)ColNames.t1param6]];
              item.t1para[6] = values[colHeaders[(int)ColNames.t1param7]];

              // Any min or max field that is empty or not an integer becomes 0, so a missing value
              // cannot be told apart from an explicit 0.
              item.t1arg[0, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min1]], out tempInt) ? tempInt : 0;
              item.t1arg[1, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min2]], out tempInt) ? tempInt : 0;
              item.t1arg[2, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min3]], out tempInt) ? tempInt : 0;
              item.t1arg[3, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min4]], out tempInt) ? tempInt : 0;
              item.t1arg[4, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min5]], out tempInt) ? tempInt : 0;
              item.t1arg[5, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min6]], out tempInt) ? tempInt : 0;
              item.t1arg[6, 0] = int.TryParse(values[colHeaders[(int)ColNames.t1min7]], out tempInt) ? tempInt : 0;

              item.t1arg[0, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max1]], out tempInt) ? tempInt : 0;
              item.t1arg[1, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max2]], out tempInt) ? tempInt : 0;
              item.t1arg[2, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max3]], out tempInt) ? tempInt : 0;
              item.t1arg[3, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max4]], out tempInt) ? tempInt : 0;
              item.t1arg[4, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max5]], out tempInt) ? tempInt : 0;
              item.t1arg[5, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max6]], out tempInt) ? tempInt : 0;
              item.t1arg[6, 1] = int.TryParse(values[colHeaders[(int)ColNames.t1max7]], out tempInt) ? tempInt : 0;

              this.list.Add(item);
            }
          }
        }
        finally { sr.Close(); }
      }
      else { throw new FileNotFoundException("Missing file: runes.txt"); }
    }


  }
}
