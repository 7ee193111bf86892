/*
 * Loads monster rows from tab-separated monstats.txt into a list, locating the id, hcidx, namestr
 * and montype columns by header name and replacing namestr with its string-table text when the
 * table holds that key. A missing file or any missing header column ends with an exception, and
 * the reader is closed in the finally block either way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace MedianRSU
{
   /// <summary>
   /// Equality and ordering use hcidx alone, so two rows with the same hcidx compare as equal,
   /// including every row whose hcidx did not parse and was stored as -1.
   /// </summary>
   class MonStatsItem : IEquatable<MonStatsItem>, IComparable<MonStatsItem>
   {
      public string id;
      public int hcidx;
      public string namestr;
      public string montype;

      public bool Equals(MonStatsItem other)
      {
         return hcidx.Equals(other.hcidx);
      }
      public int CompareTo(MonStatsItem comparee)
      {
         return hcidx.CompareTo(comparee.hcidx);
      }
   }
   class MonStatsTable
   {
      /// <summary>
      /// Each member indexes colNrs, and Length is their count, so it sizes that array.
      /// </summary>
      private enum ColNames
      {
         id = 0,
         hcidx,
         namestr, montype,       // general
         Length,        // general
      }
      /// <summary>
      /// Static input for IdIs, shared by all callers; set it before each search that uses the
      /// predicate.
      /// </summary>
      public static string id2search = "";
      public static bool IdIs(MonStatsItem i) {return i.id.Equals(id2search);}
      public List<MonStatsItem> list = new List<MonStatsItem>();
      public MonStatsTable(Tbl tbl)
      {
         string dir = Directory.GetCurrentDirectory();
         CreateTable(Path.Combine(dir,"monstats.txt"),tbl);
      }
      public MonStatsTable(string monstatsTXT, Tbl tbl)
      {
         CreateTable(monstatsTXT, tbl);
      }
      public void CreateTable(string monstatsTXT, Tbl tbl)
      {
         FileInfo fi = new FileInfo(monstatsTXT);
         if (fi.Exists)
         {
            StreamReader sr = new StreamReader(fi.OpenRead());
            try
            {
               int[] colNrs = new int[(int)ColNames.Length];
               for (int i = 0; i < colNrs.Length; i++)
                  colNrs[i] = -1;
               int maxend = 0;
               string s;
               char[] sep = {'\t'};
               string[] split;

               // monstats.txt header
               split = sr.ReadLine().Split(sep);
               // Header names are matched lower-cased and trimmed; if a name repeats, the later
               // column wins.
               for (int i = 0; i < split.Length; i++)
                  switch (split[i].ToLower().Trim())
                  {
                     case "id": colNrs[(int)ColNames.id] = i; break;
                     case "hcidx": colNrs[(int)ColNames.hcidx] = i; break;
                     case "namestr": colNrs[(int)ColNames.namestr] = i; break;
                     case "montype": colNrs[(int)ColNames.montype] = i; break;
                  }
               foreach (int i in colNrs)
                  if (i<0)
                     throw new ApplicationException("Header of monstats.txt not found or invalid");

               // Largest of the four needed column indexes; columns 0, 1, 5 and 7 give 7.
               maxend = Math.Max(Math.Max(colNrs[(int)ColNames.id],colNrs[(int)ColNames.montype]),Math.Max(colNrs[(int)ColNames.hcidx],colNrs[(int)ColNames.namestr]));

               // insert monstats
               while ((s = sr.ReadLine()) != null)
               {
                  // Splitting into at most maxend+2 parts keeps tabs past the last needed column
                  // inside the final part; rows with fewer than maxend+1 fields or an empty hcidx
                  // are skipped.
                  split = s.Split(sep, maxend+2);
                  if (split.Length > maxend && split[colNrs[(int)ColNames.hcidx]]!="")
                  {
                     int id;
                     MonStatsItem item = new MonStatsItem();
                     // A non-numeric hcidx is stored as -1.
                     item.hcidx = Int32.TryParse(split[colNrs[(int)ColNames.hcidx]], out id) ? id : -1;
                     item.id = split[colNrs[(int)ColNames.id]];
                     item.montype = split[colNrs[(int)ColNames.montype]];
                     item.namestr = tbl.table.ContainsKey(split[colNrs[(int)ColNames.namestr]])
                             ? tbl.table[split[colNrs[(int)ColNames.namestr]]]
                             : split[colNrs[(int)ColNames.namestr]];
                     list.Add(item);
                  }
               }
               
            }
            finally
            {
               // Also runs when the header check throws.
               sr.Close();
            }
         }
         else
            throw new FileNotFoundException("Missing file: monstats.txt");
      }
   }
}
