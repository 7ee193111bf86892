/*
 * Loads a tab-separated set table into a dictionary of SetItem records keyed by the index column.
 * CreateTable maps header names to column positions and rejects the file unless all expected
 * columns are present. It then turns each data line with a non-empty name into a SetItem. Each
 * item gets a name resolved through tbl, eight full-set entries of code, parameter, min and max,
 * and two groups, a and b, of four partial entries numbered 2 to 5 in the file. Both constructors
 * run CreateTable immediately, and repeated calls add to or overwrite entries in the same
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BrightIdeasSoftware;

namespace MedianRSU
{
  class SetTable
  {
    /// <summary>
    /// Each member is a slot in colHeaders. Length is not a column; it sizes the header array, so it
    /// must stay last.
    /// </summary>
    enum ColNames
    {
      index,
      name,
      fcode1,
      fcode2,
      fcode3,
      fcode4,
      fcode5,
      fcode6,
      fcode7,
      fcode8,
      fparam1,
      fparam2,
      fparam3,
      fparam4,
      fparam5,
      fparam6,
      fparam7,
      fparam8,
      fmin1,
      fmin2,
      fmin3,
      fmin4,
      fmin5,
      fmin6,
      fmin7,
      fmin8,
      fmax1,
      fmax2,
      fmax3,
      fmax4,
      fmax5,
      fmax6,
      fmax7,
      fmax8,
      /// <summary>
      /// The partial columns are numbered 2 to 5 in the file but fill array slots 0 to 3, so
      /// pcode2a lands in ppropa[0] and pmax5b in pargb[3, 1].
      /// </summary>
      pcode2a,
      pcode3a,
      pcode4a,
      pcode5a,
      pparam2a,
      pparam3a,
      pparam4a,
      pparam5a,
      pmin2a,
      pmin3a,
      pmin4a,
      pmin5a,
      pmax2a,
      pmax3a,
      pmax4a,
      pmax5a,
      pcode2b,
      pcode3b,
      pcode4b,
      pcode5b,
      pparam2b,
      pparam3b,
      pparam4b,
      pparam5b,
      pmin2b,
      pmin3b,
      pmin4b,
      pmin5b,
      pmax2b,
      pmax3b,
      pmax4b,
      pmax5b,
      Length
    }

    /// <summary>
    /// Keyed by the raw index field as written in the file; the same string is also stored in each
    /// item's index field.
    /// </summary>
    public Dictionary<string, SetItem> table = new Dictionary<string, SetItem>();

    /// <summary>
    /// Looks for sets.txt in the current working directory, not necessarily beside the executable.
    /// </summary>
    public SetTable(Tbl tbl)
    {
        CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "sets.txt"), tbl);
    }

    /// <summary>
    /// Loads from the given path instead; a relative path is resolved by FileInfo against the
    /// current directory.
    /// </summary>
    public SetTable(string setTXT, Tbl tbl)
    {
      CreateTable(setTXT, tbl);
    }

    /// <summary>
    /// Throws FileNotFoundException when the path is missing and ApplicationException when any
    /// required header is absent; the reader is closed in finally whether loading succeeds or
    /// throws partway.
    /// </summary>
    public void CreateTable(string setTXT, Tbl tbl)
    {
      FileInfo fi = new FileInfo(setTXT);
      if (fi.Exists)
      {
        // The reader is created before the try, so a failure while opening the file propagates
        // before any reading starts.
        StreamReader sr = new StreamReader(fi.OpenRead());
        try
        {
          // Starts every header slot at -1 so that an absent column is caught by the check after
          // the header loop.
          int[] colHeaders = new int[(int)ColNames.Length];
          for (int i = 0; i < colHeaders.Length; i++) colHeaders[i] = -1;
          int maxcol = 0;

          string textBuffer;
          // The first line is read as the header and split on each tab, giving every header name
          // its position.
          string[] values = sr.ReadLine().Split(new char[] { '\t' });
          for (int i = 0; i < values.Length; i++)
          {
            // Names are lowercased and trimmed before matching, so 'FCode1 ' maps to fcode1;
            // unrecognised columns are skipped, and a header that appears twice keeps its later
            // position.
            switch (values[i].ToLower().Trim())
            {
              case "index": colHeaders[(int)ColNames.index] = i; break;
              case "name": colHeaders[(int)ColNames.name] = i; break;

              case "fcode1": colHeaders[(int)ColNames.fcode1] = i; break;
              case "fcode2": colHeaders[(int)ColNames.fcode2] = i; break;
              case "fcode3": colHeaders[(int)ColNames.fcode3] = i; break;
              case "fcode4": colHeaders[(int)ColNames.fcode4] = i; break;
              case "fcode5": colHeaders[(int)ColNames.fcode5] = i; break;
              case "fcode6": colHeaders[(int)ColNames.fcode6] = i; break;
              case "fcode7": colHeaders[(int)ColNames.fcode7] = i; break;
              case "fcode8": colHeaders[(int)ColNames.fcode8] = i; break;

              case "fparam1": colHeaders[(int)ColNames.fparam1] = i; break;
              case "fparam2": colHeaders[(int)ColNames.fparam2] = i; break;
              case "fparam3": colHeaders[(int)ColNames.fparam3] = i; break;
              case "fparam4": colHeaders[(int)ColNames.fparam4] = i; break;
              case "fparam5": colHeaders[(int)ColNames.fparam5] = i; break;
              case "fparam6": colHeaders[(int)ColNames.fparam6] = i; break;
              case "fparam7": colHeaders[(int)ColNames.fparam7] = i; break;
              case "fparam8": colHeaders[(int)ColNames.fparam8] = i; break;

              case "fmin1": colHeaders[(int)ColNames.fmin1] = i; break;
              case "fmin2": colHeaders[(int)ColNames.fmin2] = i; break;
              case "fmin3": colHeaders[(int)ColNames.fmin3] = i; break;
              case "fmin4": colHeaders[(int)ColNames.fmin4] = i; break;
              case "fmin5": colHeaders[(int)ColNames.fmin5] = i; break;
              case "fmin6": colHeaders[(int)ColNames.fmin6] = i; break;
              case "fmin7": colHeaders[(int)ColNames.fmin7] = i; break;
              case "fmin8": colHeaders[(int)ColNames.fmin8] = i; break;

              case "fmax1": colHeaders[(int)ColNames.fmax1] = i; break;
              case "fmax2": colHeaders[(int)ColNames.fmax2] = i; break;
              case "fmax3": colHeaders[(int)ColNames.fmax3] = i; break;
              case "fmax4": colHeaders[(int)ColNames.fmax4] = i; break;
              case "fmax5": colHeaders[(int)ColNames.fmax5] = i; break;
              case "fmax6": colHeaders[(int)ColNames.fmax6] = i; break;
              case "fmax7": colHeaders[(int)ColNames.fmax7] = i; break;
              case "fmax8": colHeaders[(int)ColNames.fmax8] = i; break;

              case "pcode2a": colHeaders[(int)ColNames.pcode2a] = i; break;
              case "pcode3a": colHeaders[(int)ColNames.pcode3a] = i; break;
              case "pcode4a": colHeaders[(int)ColNames.pcode4a] = i; break;
              case "pcode5a": colHeaders[(int)ColNames.pcode5a] = i; break;

              case "pparam2a": colHeaders[(int)ColNames.pparam2a] = i; break;
              case "pparam3a": colHeaders[(int)ColNames.pparam3a] = i; break;
              case "pparam4a": colHeaders[(int)ColNames.pparam4a] = i; break;
              case "pparam5a": colHeaders[(int)ColNames.pparam5a] = i; break;

              case "pmin2a": colHeaders[(int)ColNames.pmin2a] = i; break;
              case "pmin3a": colHeaders[(int)ColNames.pmin3a] = i; break;
              case "pmin4a": colHeaders[(int)ColNames.pmin4a] = i; break;
              case "pmin5a": colHeaders[(int)ColNames.pmin5a] = i; break;

              case "pmax2a": colHeaders[(int)ColNames.pmax2a] = i; break;
              case "pmax3a": colHeaders[(int)ColNames.pmax3a] = i; break;
              case "pmax4a": colHeaders[(int)ColNames.pmax4a] = i; break;
              case "pmax5a": colHeaders[(int)ColNames.pmax5a] = i; break;

              case "pcode2b": colHeaders[(int)ColNames.pcode2b] = i; break;
              case "pcode3b": colHeaders[(int)ColNames.pcode3b] = i; break;
              case "pcode4b": colHeaders[(int)ColNames.pcode4b] = i; break;
              case "pcode5b": colHeaders[(int)ColNames.pcode5b] = i; break;

              case "pparam2b": colHeaders[(int)ColNames.pparam2b] = i; break;
              case "pparam3b": colHeaders[(int)ColNames.pparam3b] = i; break;
              case "pparam4b": colHeaders[(int)ColNames.pparam4b] = i; break;
              case "pparam5b": colHeaders[(int)ColNames.pparam5b] = i; break;

              case "pmin2b": colHeaders[(int)ColNames.pmin2b] = i; break;
              case "pmin3b": colHeaders[(int)ColNames.pmin3b] = i; break;
              case "pmin4b": colHeaders[(int)ColNames.pmin4b] = i; break;
              case "pmin5b": colHeaders[(int)ColNames.pmin5b] = i; break;

              case "pmax2b": colHeaders[(int)ColNames.pmax2b] = i; break;
              case "pmax3b": colHeaders[(int)ColNames.pmax3b] = i; break;
              case "pmax4b": colHeaders[(int)ColNames.pmax4b] = i; break;
              case "pmax5b": colHeaders[(int)ColNames.pmax5b] = i; break;
            }
          }
          // Fails on the first unfilled slot; otherwise maxcol becomes the largest required column
          // index, which sets both the split limit and the minimum line length below.
          for (int i = 0; i < colHeaders.Length; i++)
          {
            if (colHeaders[i] < 0) { throw new ApplicationException("Header of sets.txt not found or invalid"); }
            maxcol = Math.Max(maxcol, colHeaders[i]);
          }

          // Reads until ReadLine returns null at end of file; a blank line splits into a single
          // empty field and fails the length test.
          while ((textBuffer = sr.ReadLine()) != null)
          {
            // Limiting the split to maxcol + 2 pieces leaves fields 0 to maxcol separate and
            // gathers any further text, tabs included, into one last piece; with maxcol 65 at most
            // 67 entries come back.
            values = textBuffer.Split(new char[] { '\t' }, maxcol + 2);
            // A line with fewer than maxcol + 1 fields is skipped, which keeps every mapped index
            // in range, and so is a line whose name field is empty. There is no completeness or
            // server filter here.
            if ((values.Length > maxcol) && (values[colHeaders[(int)ColNames.name]] != ""))
            {
              int tempInt;
              // The index field is taken verbatim and untrimmed, so keys that differ only in
              // spaces or case are distinct entries.
              string index = values[colHeaders[(int)ColNames.index]];
              // A fresh SetItem replaces any earlier entry with the same index, so when two lines
              // share an index the later line wins completely.
              this.table[index] = new SetItem();
              this.table[index].index = index;
              // Name resolution tries the index as a key in tbl.table first, then the raw name,
              // and otherwise keeps the raw name. For example, if the index is absent from
              // tbl.table but the name text is a key, the text mapped from the name is used.
              this.table[index].name = tbl.table.ContainsKey(index) ? tbl.table[index] : tbl.table.ContainsKey(values[colHeaders[(int)ColNames.name]]) ? tbl.table[values[colHeaders[(int)ColNames.name]]] : values[colHeaders[(int)ColNames.name]];

              // The eight full-set code strings are copied as they are, empty fields included.
              this.table[index].fprop[0] = values[colHeaders[(int)ColNames.fcode1]];
              this.table[index].fprop[1] = values[colHeaders[(int)ColNames.fcode2]];
              this.table[index].fprop[2] = values[colHeaders[(int)ColNames.fcode3]];
              this.table[index].fprop[3] = values[colHeaders[(int)ColNames.fcode4]];
              this.table[index].fprop[4] = values[colHeaders[(int)ColNames.fcode5]];
              this.table[index].fprop[5] = values[colHeaders[(int)ColNames.fcode6]];
              this.table[index].fprop[6] = values[colHeaders[(int)ColNames.fcode7]];
              this.table[index].fprop[7] = values[colHeaders[(int)ColNames.fcode8]];

              // Parameters stay strings; only the min and max columns are parsed.
              this.table[index].fpar[0] = values[colHeaders[(int)ColNames.fparam1]];
              this.table[index].fpar[1] = values[colHeaders[(int)ColNames.fparam2]];
              this.table[index].fpar[2] = values[colHeaders[(int)ColNames.fparam3]];
              this.table[index].fpar[3] = values[colHeaders[(int)ColNames.fparam4]];
              this.table[index].fpar[4] = values[colHeaders[(int)ColNames.fparam5]];
              this.table[index].fpar[5] = values[colHeaders[(int)ColNames.fparam6]];
              this.table[index].fpar[6] = values[colHeaders[(int)ColNames.fparam7]];
              this.table[index].fpar[7] = values[colHeaders[(int)ColNames.fparam8]];

              // Each farg row pairs one full-set entry's min (column 0) with its max (column 1); a
              // blank or non-numeric field is stored as 0.
              this.table[index].farg[0, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin1]], out tempInt) ? tempInt : 0;
              this.table[index].farg[1, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin2]], out tempInt) ? tempInt : 0;
              this.table[index].farg[2, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin3]], out tempInt) ? tempInt : 0;
              this.table[index].farg[3, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin4]], out tempInt) ? tempInt : 0;
              this.table[index].farg[4, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin5]], out tempInt) ? tempInt : 0;
              this.table[index].farg[5, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin6]], out tempInt) ? tempInt : 0;
              this.table[index].farg[6, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin7]], out tempInt) ? tempInt : 0;
              this.table[index].farg[7, 0] = int.TryParse(values[colHeaders[(int)ColNames.fmin8]], out tempInt) ? tempInt : 0;

              this.table[index].farg[0, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax1]], out tempInt) ? tempInt : 0;
              this.table[index].farg[1, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax2]], out tempInt) ? tempInt : 0;
              this.table[index].farg[2, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax3]], out tempInt) ? tempInt : 0;
              this.table[index].farg[3, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax4]], out tempInt) ? tempInt : 0;
              this.table[index].farg[4, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax5]], out tempInt) ? tempInt : 0;
              this.table[index].farg[5, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax6]], out tempInt) ? tempInt : 0;
              this.table[index].farg[6, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax7]], out tempInt) ? tempInt : 0;
              this.table[index].farg[7, 1] = int.TryParse(values[colHeaders[(int)ColNames.fmax8]], out tempInt) ? tempInt : 0;

              // Group a: codes pcode2a to pcode5a fill ppropa[0] to ppropa[3] in order, and ppara
              // holds the matching parameters.
              this.table[index].ppropa[0] = values[colHeaders[(int)ColNames.pcode2a]];
              this.table[index].ppropa[1] = values[colHeaders[(int)ColNames.pcode3a]];
              this.table[index].ppropa[2] = values[colHeaders[(int)ColNames.pcode4a]];
              this.table[index].ppropa[3] = values[colHeaders[(int)ColNames.pcode5a]];

              this.table[index].ppara[0] = values[colHeaders[(int)ColNames.pparam2a]];
              this.table[index].ppara[1] = values[colHeaders[(int)ColNames.pparam3a]];
              this.table[index].ppara[2] = values[colHeaders[(int)ColNames.pparam4a]];
              this.table[index].ppara[3] = values[colHeaders[(int)ColNames.pparam5a]];

              // parga follows the same layout as farg, min in column 0 and max in column 1, for
              // the four group a entries, and defaults to 0 on any parse failure.
              this.table[index].parga[0, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin2a]], out tempInt) ? tempInt : 0;
              this.table[index].parga[1, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin3a]], out tempInt) ? tempInt : 0;
              this.table[index].parga[2, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin4a]], out tempInt) ? tempInt : 0;
              this.table[index].parga[3, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin5a]], out tempInt) ? tempInt : 0;

              this.table[index].parga[0, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax2a]], out tempInt) ? tempInt : 0;
              this.table[index].parga[1, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax3a]], out tempInt) ? tempInt : 0;
              this.table[index].parga[2, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax4a]], out tempInt) ? tempInt : 0;
              this.table[index].parga[3, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax5a]], out tempInt) ? tempInt : 0;

              // Group b repeats the group a layout in ppropb, pparb and pargb, read from the
              // columns ending in b.
              this.table[index].ppropb[0] = values[colHeaders[(int)ColNames.pcode2b]];
              this.table[index].ppropb[1] = values[colHeaders[(int)ColNames.pcode3b]];
              this.table[index].ppropb[2] = values[colHeaders[(int)ColNames.pcode4b]];
              this.table[index].ppropb[3] = values[colHeaders[(int)ColNames.pcode5b]];

              this.table[index].pparb[0] = values[colHeaders[(int)ColNames.pparam2b]];
              this.table[index].pparb[1] = values[colHeaders[(int)ColNames.pparam3b]];
              this.table[index].pparb[2] = values[colHeaders[(int)ColNames.pparam4b]];
              this.table[index].pparb[3] = values[colHeaders[(int)ColNames.pparam5b]];

              // As with every min and max field here, int.TryParse accepts an optional sign and
              // surrounding whitespace, so ' -3' parses to -3 while '3.5' becomes 0.
              this.table[index].pargb[0, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin2b]], out tempInt) ? tempInt : 0;
              this.table[index].pargb[1, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin3b]], out tempInt) ? tempInt : 0;
              this.table[index].pargb[2, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin4b]], out tempInt) ? tempInt : 0;
              this.table[index].pargb[3, 0] = int.TryParse(values[colHeaders[(int)ColNames.pmin5b]], out tempInt) ? tempInt : 0;

              this.table[index].pargb[0, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax2b]], out tempInt) ? tempInt : 0;
              this.table[index].pargb[1, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax3b]], out tempInt) ? tempInt : 0;
              this.table[index].pargb[2, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax4b]], out tempInt) ? tempInt : 0;
              this.table[index].pargb[3, 1] = int.TryParse(values[colHeaders[(int)ColNames.pmax5b]], out tempInt) ? tempInt : 0;
            }
          }
        }
        finally { sr.Close(); }
      }
      else { throw new FileNotFoundException("Missing file: sets.txt"); }
    }



  }
}
