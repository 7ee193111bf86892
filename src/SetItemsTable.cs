/*
 * Reads setitems.txt, a tab-separated table, into SetItemsItem records, one for each row whose
 * item column is not empty. Each of the 81 needed columns is located by header name before any row
 * is read, so the file's column order is free, but every named column must be present. Text fields
 * are kept as read, except index, which becomes its string-table entry when one exists; numeric
 * fields fall back to 0 when they do not parse. The reader is closed even when the header check
 * throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace MedianRSU
{
   /// <summary>
   /// One row: nine property slots plus two groups of five slots, a and b, each slot holding a
   /// property code, a parameter string and an argument pair with the min in column 0 and the max
   /// in column 1.
   /// </summary>
   class SetItemsItem
   {
      /// <summary>
      /// Holds the string-table text for the row's index cell when the table has that key,
      /// otherwise the raw cell.
      /// </summary>
      public string index;
      public string set;
      public string item; // item.name
      /// <summary>
      /// levelreq and addfunc come from the "lvl req" and "add func" columns and are 0 when blank
      /// or non-numeric.
      /// </summary>
      public int levelreq;
      public int addfunc;
      /// <summary>
      /// Slot k of prop, par and arg comes from the columns numbered k+1: prop[0] from prop1,
      /// arg[0,0] from min1, arg[0,1] from max1.
      /// </summary>
      public string[] prop = new string[9];
      public string[] par = new string[9];
      public int[,] arg = new int[9,2];

      /// <summary>
      /// The a group: apropa[k], apara[k] and aarga[k,0..1] come from aprop(k+1)a, apar(k+1)a,
      /// amin(k+1)a and amax(k+1)a.
      /// </summary>
      public string[] apropa = new string[5];
      public string[] apara = new string[5];
      public int[,] aarga = new int[5,2];

      /// <summary>
      /// The b group has the same layout, taken from the b-suffixed columns.
      /// </summary>
      public string[] apropb = new string[5];
      public string[] aparb = new string[5];
      public int[,] aargb = new int[5,2];
      /// <summary>
      /// The field initializers create the arrays, so every instance starts with its own arrays of
      /// null strings and zero arguments until CreateTable fills them.
      /// </summary>
      public SetItemsItem()
      {
      }
   }
   class SetItemsTable
   {

      /// <summary>
      /// Each member indexes colNrs, and Length counts them: 5 general, 36 for prop, par, min and
      /// max 1 to 9, and 40 for the a and b groups, 81 in all. Member order need not follow the
      /// file's column order.
      /// </summary>
      private enum ColNames
      {
         index, set, item, 
         levelreq, addfunc,
         prop1, prop2, prop3, prop4, prop5, prop6, prop7, prop8, prop9, 
         par1, par2, par3, par4, par5, par6, par7, par8, par9, 
         min1, min2, min3, min4, min5, min6, min7, min8, min9, 
         max1, max2, max3, max4, max5, max6, max7, max8, max9, 
         aprop1a, aprop2a, aprop3a, aprop4a, aprop5a, 
         apar1a, apar2a, apar3a, apar4a, apar5a, 
         amin1a, amin2a, amin3a, amin4a, amin5a, 
         amax1a, amax2a, amax3a, amax4a, amax5a, 
         aprop1b, aprop2b, aprop3b, aprop4b, aprop5b, 
         apar1b, apar2b, apar3b, apar4b, apar5b, 
         amin1b, amin2b, amin3b, amin4b, amin5b, 
         amax1b, amax2b, amax3b, amax4b, amax5b, 
         Length
      }

      /// <summary>
      /// Rows in file order, unsorted.
      /// </summary>
      public List<SetItemsItem> list = new List<SetItemsItem>();
      public SetItemsTable(Tbl tbl)
      {
         // The file name is resolved against the working directory current at construction time.
         string dir = Directory.GetCurrentDirectory();
         CreateTable(Path.Combine(dir,"setitems.txt"),tbl);
      }
      public SetItemsTable(string setTXT, Tbl tbl)
      {
         CreateTable(setTXT, tbl);
      }
      public void CreateTable(string setTXT, Tbl tbl)
      {
         FileInfo fi = new FileInfo(setTXT);
         if (fi.Exists)
         {
            StreamReader sr = new StreamReader(fi.OpenRead());
            try
            {
               // colNrs[c] holds the file column of ColNames member c, or -1 until its header is
               // seen.
               int[] colNrs = new int[(int)ColNames.Length];
               for (int i = 0; i < colNrs.Length; i++)
                  colNrs[i] = -1;
               int maxend = 0;
               string s;
               char[] sep = {'\t'};
               string[] split;

               // setitems.txt header
               split = sr.ReadLine().Split(sep);
               // Only the first line is read as the header; names are lower-cased and trimmed
               // before matching, so "Lvl Req " matches "lvl req". Unknown columns are ignored,
               // and a repeated name keeps its last position.
               for (int i = 0; i < split.Length; i++)
                  switch (split[i].ToLower().Trim())
                  {
                     case "index": colNrs[(int)ColNames.index] = i; break;
                     case "set": colNrs[(int)ColNames.set] = i; break;
                     case "item": colNrs[(int)ColNames.item] = i; break;
                     // These two header names contain spaces and map onto levelreq and addfunc.
                     case "lvl req": colNrs[(int)ColNames.levelreq] = i; break;
                     case "add func": colNrs[(int)ColNames.addfunc] = i; break;
                     case "prop1": colNrs[(int)ColNames.prop1] = i; break;
                     case "prop2": colNrs[(int)ColNames.prop2] = i; break;
                     case "prop3": colNrs[(int)ColNames.prop3] = i; break;
                     case "prop4": colNrs[(int)ColNames.prop4] = i; break;
                     case "prop5": colNrs[(int)ColNames.prop5] = i; break;
                     case "prop6": colNrs[(int)ColNames.prop6] = i; break;
                     case "prop7": colNrs[(int)ColNames.prop7] = i; break;
                     case "prop8": colNrs[(int)ColNames.prop8] = i; break;
                     case "prop9": colNrs[(int)ColNames.prop9] = i; break;
                     case "par1": colNrs[(int)ColNames.par1] = i; break;
                     case "par2": colNrs[(int)ColNames.par2] = i; break;
                     case "par3": colNrs[(int)ColNames.par3] = i; break;
                     case "par4": colNrs[(int)ColNames.par4] = i; break;
                     case "par5": colNrs[(int)ColNames.par5] = i; break;
                     case "par6": colNrs[(int)ColNames.par6] = i; break;
                     case "par7": colNrs[(int)ColNames.par7] = i; break;
                     case "par8": colNrs[(int)ColNames.par8] = i; break;
                     case "par9": colNrs[(int)ColNames.par9] = i; break;
                     case "min1": colNrs[(int)ColNames.min1] = i; break;
                     case "min2": colNrs[(int)ColNames.min2] = i; break;
                     case "min3": colNrs[(int)ColNames.min3] = i; break;
                     case "min4": colNrs[(int)ColNames.min4] = i; break;
                     case "min5": colNrs[(int)ColNames.min5] = i; break;
                     case "min6": colNrs[(int)ColNames.min6] = i; break;
                     case "min7": colNrs[(int)ColNames.min7] = i; break;
                     case "min8": colNrs[(int)ColNames.min8] = i; break;
                     case "min9": colNrs[(int)ColNames.min9] = i; break;
                     case "max1": colNrs[(int)ColNames.max1] = i; break;
                     case "max2": colNrs[(int)ColNames.max2] = i; break;
                     case "max3": colNrs[(int)ColNames.max3] = i; break;
                     case "max4": colNrs[(int)ColNames.max4] = i; break;
                     case "max5": colNrs[(int)ColNames.max5] = i; break;
                     case "max6": colNrs[(int)ColNames.max6] = i; break;
                     case "max7": colNrs[(int)ColNames.max7] = i; break;
                     case "max8": colNrs[(int)ColNames.max8] = i; break;
                     case "max9": colNrs[(int)ColNames.max9] = i; break;
                     // a-group headers: property, parameter, min and max for slots 1 to 5.
                     case "aprop1a": colNrs[(int)ColNames.aprop1a] = i; break;
                     case "aprop2a": colNrs[(int)ColNames.aprop2a] = i; break;
                     case "aprop3a": colNrs[(int)ColNames.aprop3a] = i; break;
                     case "aprop4a": colNrs[(int)ColNames.aprop4a] = i; break;
                     case "aprop5a": colNrs[(int)ColNames.aprop5a] = i; break;
                     case "apar1a": colNrs[(int)ColNames.apar1a] = i; break;
                     case "apar2a": colNrs[(int)ColNames.apar2a] = i; break;
                     case "apar3a": colNrs[(int)ColNames.apar3a] = i; break;
                     case "apar4a": colNrs[(int)ColNames.apar4a] = i; break;
                     case "apar5a": colNrs[(int)ColNames.apar5a] = i; break;
                     case "amin1a": colNrs[(int)ColNames.amin1a] = i; break;
                     case "amin2a": colNrs[(int)ColNames.amin2a] = i; break;
                     case "amin3a": colNrs[(int)ColNames.amin3a] = i; break;
                     case "amin4a": colNrs[(int)ColNames.amin4a] = i; break;
                     case "amin5a": colNrs[(int)ColNames.amin5a] = i; break;
                     case "amax1a": colNrs[(int)ColNames.amax1a] = i; break;
                     case "amax2a": colNrs[(int)ColNames.amax2a] = i; break;
                     case "amax3a": colNrs[(int)ColNames.amax3a] = i; break;
                     case "amax4a": colNrs[(int)ColNames.amax4a] = i; break;
                     case "amax5a": colNrs[(int)ColNames.amax5a] = i; break;
                     // b-group headers, following the same pattern as the a group.
                     case "aprop1b": colNrs[(int)ColNames.aprop1b] = i; break;
                     case "aprop2b": colNrs[(int)ColNames.aprop2b] = i; break;
                     case "aprop3b": colNrs[(int)ColNames.aprop3b] = i; break;
                     case "aprop4b": colNrs[(int)ColNames.aprop4b] = i; break;
                     case "aprop5b": colNrs[(int)ColNames.aprop5b] = i; break;
                     case "apar1b": colNrs[(int)ColNames.apar1b] = i; break;
                     case "apar2b": colNrs[(int)ColNames.apar2b] = i; break;
                     case "apar3b": colNrs[(int)ColNames.apar3b] = i; break;
                     case "apar4b": colNrs[(int)ColNames.apar4b] = i; break;
                     case "apar5b": colNrs[(int)ColNames.apar5b] = i; break;
                     case "amin1b": colNrs[(int)ColNames.amin1b] = i; break;
                     case "amin2b": colNrs[(int)ColNames.amin2b] = i; break;
                     case "amin3b": colNrs[(int)ColNames.amin3b] = i; break;
                     case "amin4b": colNrs[(int)ColNames.amin4b] = i; break;
                     case "amin5b": colNrs[(int)ColNames.amin5b] = i; break;
                     case "amax1b": colNrs[(int)ColNames.amax1b] = i; break;
                     case "amax2b": colNrs[(int)ColNames.amax2b] = i; break;
                     case "amax3b": colNrs[(int)ColNames.amax3b] = i; break;
                     case "amax4b": colNrs[(int)ColNames.amax4b] = i; break;
                     case "amax5b": colNrs[(int)ColNames.amax5b] = i; break;
                  }

               // All 81 columns must be present, and this is checked before any row is read; the
               // same pass finds maxend, the highest needed column index.
               for (int i=0;i<colNrs.Length;i++)
               {
                  if (colNrs[i]<0)
                     throw new ApplicationException("Header of setitems.txt not found or invalid");
                  maxend = Math.Max(maxend,colNrs[i]);
               }

               // insert sets
               while ((s = sr.ReadLine()) != null)
               {
                  // At most maxend+2 parts keeps every needed column separate, while any text past
                  // column maxend+1 stays unsplit in the last part; maxend 80 gives up to 82
                  // parts.
                  split = s.Split(sep, maxend+2);
                  // Rows with fewer than maxend+1 fields, or with an empty item cell, are skipped,
                  // so short or blank lines produce no entry.
                  if (split.Length > maxend && split[colNrs[(int)ColNames.item]]!="")
                  {
                     int ip;
                     SetItemsItem item = new SetItemsItem();

                     // index is the only field looked up in the string table; a cell not found
                     // there is kept unchanged.
                     item.index = tbl.table.ContainsKey(split[colNrs[(int)ColNames.index]])
                             ? tbl.table[split[colNrs[(int)ColNames.index]]]
                             : split[colNrs[(int)ColNames.index]];
                     // A blank or non-numeric cell gives 0, the same as a written 0; ip is reused
                     // by every parse in this row.
                     item.levelreq = Int32.TryParse(split[colNrs[(int)ColNames.levelreq]], out ip) ? ip : 0;
                     item.addfunc = Int32.TryParse(split[colNrs[(int)ColNames.addfunc]], out ip) ? ip : 0;
                     // item and set are stored raw; item is also the column the row filter tests.
                     item.item = split[colNrs[(int)ColNames.item]];
                     item.set = split[colNrs[(int)ColNames.set]];

                     // Property and parameter cells are copied as raw strings, so empty cells
                     // become empty strings, not null.
                     item.prop[0] = split[colNrs[(int)ColNames.prop1]];
                     item.prop[1] = split[colNrs[(int)ColNames.prop2]];
                     item.prop[2] = split[colNrs[(int)ColNames.prop3]];
                     item.prop[3] = split[colNrs[(int)ColNames.prop4]];
                     item.prop[4] = split[colNrs[(int)ColNames.prop5]];
                     item.prop[5] = split[colNrs[(int)ColNames.prop6]];
                     item.prop[6] = split[colNrs[(int)ColNames.prop7]];
                     item.prop[7] = split[colNrs[(int)ColNames.prop8]];
                     item.prop[8] = split[colNrs[(int)ColNames.prop9]];

                     item.par[0] = split[colNrs[(int)ColNames.par1]];
                     item.par[1] = split[colNrs[(int)ColNames.par2]];
                     item.par[2] = split[colNrs[(int)ColNames.par3]];
                     item.par[3] = split[colNrs[(int)ColNames.par4]];
                     item.par[4] = split[colNrs[(int)ColNames.par5]];
                     item.par[5] = split[colNrs[(int)ColNames.par6]];
                     item.par[6] = split[colNrs[(int)ColNames.par7]];
                     item.par[7] = split[colNrs[(int)ColNames.par8]];
                     item.par[8] = split[colNrs[(int)ColNames.par9]];

                     // Mins fill column 0 and maxes fill column 1 of arg, one row per slot; failed
                     // parses give 0.
                     item.arg[0,0] = Int32.TryParse(split[colNrs[(int)ColNames.min1]], out ip) ? ip : 0;
                     item.arg[1,0] = Int32.TryParse(split[colNrs[(int)ColNames.min2]], out ip) ? ip : 0;
                     item.arg[2,0] = Int32.TryParse(split[colNrs[(int)ColNames.min3]], out ip) ? ip : 0;
                     item.arg[3,0] = Int32.TryParse(split[colNrs[(int)ColNames.min4]], out ip) ? ip : 0;
                     item.arg[4,0] = Int32.TryParse(split[colNrs[(int)ColNames.min5]], out ip) ? ip : 0;
                     item.arg[5,0] = Int32.TryParse(split[colNrs[(int)ColNames.min6]], out ip) ? ip : 0;
                     item.arg[6,0] = Int32.TryParse(split[colNrs[(int)ColNames.min7]], out ip) ? ip : 0;
                     item.arg[7,0] = Int32.TryParse(split[colNrs[(int)ColNames.min8]], out ip) ? ip : 0;
                     item.arg[8,0] = Int32.TryParse(split[colNrs[(int)ColNames.min9]], out ip) ? ip : 0;
                     item.arg[0,1] = Int32.TryParse(split[colNrs[(int)ColNames.max1]], out ip) ? ip : 0;
                     item.arg[1,1] = Int32.TryParse(split[colNrs[(int)ColNames.max2]], out ip) ? ip : 0;
                     item.arg[2,1] = Int32.TryParse(split[colNrs[(int)ColNames.max3]], out ip) ? ip : 0;
                     item.arg[3,1] = Int32.TryParse(split[colNrs[(int)ColNames.max4]], out ip) ? ip : 0;
                     item.arg[4,1] = Int32.TryParse(split[colNrs[(int)ColNames.max5]], out ip) ? ip : 0;
                     item.arg[5,1] = Int32.TryParse(split[colNrs[(int)ColNames.max6]], out ip) ? ip : 0;
                     item.arg[6,1] = Int32.TryParse(split[colNrs[(int)ColNames.max7]], out ip) ? ip : 0;
                     item.arg[7,1] = Int32.TryParse(split[colNrs[(int)ColNames.max8]], out ip) ? ip : 0;
                     item.arg[8,1] = Int32.TryParse(split[colNrs[(int)ColNames.max9]], out ip) ? ip : 0;

                     // The a group is filled the same way across its five slots.
                     item.apropa[0] = split[colNrs[(int)ColNames.aprop1a]];
                     item.apropa[1] = split[colNrs[(int)ColNames.aprop2a]];
                     item.apropa[2] = split[colNrs[(int)ColNames.aprop3a]];
                     item.apropa[3] = split[colNrs[(int)ColNames.aprop4a]];
                     item.apropa[4] = split[colNrs[(int)ColNames.aprop5a]];

                     item.apara[0] = split[colNrs[(int)ColNames.apar1a]];
                     item.apara[1] = split[colNrs[(int)ColNames.apar2a]];
                     item.apara[2] = split[colNrs[(int)ColNames.apar3a]];
                     item.apara[3] = split[colNrs[(int)ColNames.apar4a]];
                     item.apara[4] = split[colNrs[(int)ColNames.apar5a]];

                     // amin(k)a goes to aarga[k-1,0] and amax(k)a to aarga[k-1,1]; failed parses
                     // give 0.
                     item.aarga[0,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin1a]], out ip) ? ip : 0;
                     item.aarga[1,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin2a]], out ip) ? ip : 0;
                     item.aarga[2,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin3a]], out ip) ? ip : 0;
                     item.aarga[3,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin4a]], out ip) ? ip : 0;
                     item.aarga[4,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin5a]], out ip) ? ip : 0;
                     item.aarga[0,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax1a]], out ip) ? ip : 0;
                     item.aarga[1,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax2a]], out ip) ? ip : 0;
                     item.aarga[2,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax3a]], out ip) ? ip : 0;
                     item.aarga[3,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax4a]], out ip) ? ip : 0;
                     item.aarga[4,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax5a]], out ip) ? ip : 0;

                     // The b group is filled with the same layout as the a group.
                     item.apropb[0] = split[colNrs[(int)ColNames.aprop1b]];
                     item.apropb[1] = split[colNrs[(int)ColNames.aprop2b]];
                     item.apropb[2] = split[colNrs[(int)ColNames.aprop3b]];
                     item.apropb[3] = split[colNrs[(int)ColNames.aprop4b]];
                     item.apropb[4] = split[colNrs[(int)ColNames.aprop5b]];

                     item.aparb[0] = split[colNrs[(int)ColNames.apar1b]];
                     item.aparb[1] = split[colNrs[(int)ColNames.apar2b]];
                     item.aparb[2] = split[colNrs[(int)ColNames.apar3b]];
                     item.aparb[3] = split[colNrs[(int)ColNames.apar4b]];
                     item.aparb[4] = split[colNrs[(int)ColNames.apar5b]];

                     // The amin and amax b columns go into aargb, with the min in column 0 and the
                     // max in column 1.
                     item.aargb[0,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin1b]], out ip) ? ip : 0;
                     item.aargb[1,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin2b]], out ip) ? ip : 0;
                     item.aargb[2,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin3b]], out ip) ? ip : 0;
                     item.aargb[3,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin4b]], out ip) ? ip : 0;
                     item.aargb[4,0] = Int32.TryParse(split[colNrs[(int)ColNames.amin5b]], out ip) ? ip : 0;
                     item.aargb[0,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax1b]], out ip) ? ip : 0;
                     item.aargb[1,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax2b]], out ip) ? ip : 0;
                     item.aargb[2,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax3b]], out ip) ? ip : 0;
                     item.aargb[3,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax4b]], out ip) ? ip : 0;
                     item.aargb[4,1] = Int32.TryParse(split[colNrs[(int)ColNames.amax5b]], out ip) ? ip : 0;

                     // Added in file order; rows that repeat are kept.
                     list.Add(item);
                  }
               }
            }
            finally
            {
               // Closes the file whether parsing finished or threw.
               sr.Close();
            }
         }
         else
            throw new FileNotFoundException("Missing file: setitems.txt");
      }
   }
}
