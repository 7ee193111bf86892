/*
 * Builds a sorted list of SkillsItem from skills.txt, naming each skill through skilldesc.txt and
 * the string table. Both headers are read first into one shared column map and checked together.
 * skilldesc.txt is then loaded into a dictionary from its skilldesc key to display text, and each
 * skills.txt row looks up its skilldesc there, falling back to the skill name. Both files must
 * exist, and both readers are closed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace MedianRSU
{
   class SkillsTable
   {
      /// <summary>
      /// One column map spans two files: skill, id, skilldesc and charclass index skills.txt, while
      /// skilldesc2, stralt and strname index skilldesc.txt.
      /// </summary>
      private enum ColNames
      {
         skill = 0,     // general
         id,            // general
         skilldesc,     // general
         skilldesc2,    // skilldesc
         stralt,        // skilldesc
         strname,       // skilldesc
         charclass,     // general
         Length,        // general
      }
      /// <summary>
      /// Static input for NameIs, shared by all callers; set it before a search that uses the
      /// predicate.
      /// </summary>
      public static string name2search = "";
      public static bool NameIs(SkillsItem i) {return i.name.Equals(name2search);}
      public List<SkillsItem> list = new List<SkillsItem>();
      public SkillsTable(Tbl tbl)
      {
         string dir = Directory.GetCurrentDirectory();
         CreateTable(Path.Combine(dir,"skills.txt"),Path.Combine(dir,"skilldesc.txt"), tbl);
      }
      public SkillsTable(string skillsTXT, string skilldescTXT, Tbl tbl)
      {
         CreateTable(skillsTXT, skilldescTXT, tbl);
      }
      public void CreateTable(string skillsTXT, string skilldescTXT, Tbl tbl)
      {
         FileInfo fi1 = new FileInfo(skillsTXT);
         FileInfo fi2 = new FileInfo(skilldescTXT);
         if (fi1.Exists && fi2.Exists)
         {
            StreamReader sr1 = new StreamReader(fi1.OpenRead());
            StreamReader sr2 = new StreamReader(fi2.OpenRead());
            try
            {
               int[] colNrs = new int[(int)ColNames.Length];
               for (int i = 0; i < colNrs.Length; i++)
                  colNrs[i] = -1;
               int maxend = 0;
               string s;
               char[] sep = {'\t'};
               string[] split;

               // skills.txt header
               split = sr1.ReadLine().Split(sep);
               // Header names are matched lower-cased and trimmed, and a repeated name keeps its
               // last position.
               for (int i = 0; i < split.Length; i++)
                  switch (split[i].ToLower().Trim())
                  {
                     case "skill": colNrs[(int)ColNames.skill] = i; break;
                     case "id": colNrs[(int)ColNames.id] = i; break;
                     case "skilldesc": colNrs[(int)ColNames.skilldesc] = i; break;
                     case "charclass": colNrs[(int)ColNames.charclass] = i; break;
                  }

               // skilldesc.txt header
               split = sr2.ReadLine().Split(sep);
               for (int i = 0; i < split.Length; i++)
                  switch (split[i].ToLower().Trim())
                  {
                     case "skilldesc": colNrs[(int)ColNames.skilldesc2] = i; break;
                     case "str alt": colNrs[(int)ColNames.stralt] = i; break;
                     case "str name": colNrs[(int)ColNames.strname] = i; break;
                  }
               // The check runs only after both headers are read, so a column missing from either
               // file gives the same error.
               foreach (int i in colNrs)
                  if (i<0)
                     throw new ApplicationException("Header of skill.txt or skilldesc not found or invalid");
               // This maxend covers only the skilldesc.txt columns.
               maxend = Math.Max(Math.Max(colNrs[(int)ColNames.skilldesc2],colNrs[(int)ColNames.stralt]),colNrs[(int)ColNames.strname]);

               // read skilldesc
               Dictionary<string,string> dskilldesc = new Dictionary<string, string>();
               while ((s = sr2.ReadLine()) != null)
               {
                  split = s.Split(sep, maxend+2);
                  if (split.Length > maxend && split[colNrs[(int)ColNames.skilldesc2]]!="")
                  {
                     // Text is chosen in this order: the string-table entry for "str name", then
                     // the entry for "str alt", else the raw skilldesc key. A repeated key keeps
                     // the last row.
                     dskilldesc[split[colNrs[(int)ColNames.skilldesc2]]] = tbl.table.ContainsKey(split[colNrs[(int)ColNames.strname]])
                             ? tbl.table[split[colNrs[(int)ColNames.strname]]]
                             : tbl.table.ContainsKey(split[colNrs[(int)ColNames.stralt]])
                                  ? tbl.table[split[colNrs[(int)ColNames.stralt]]] 
                                  : split[colNrs[(int)ColNames.skilldesc2]];
                  }
               }

               // insert skills
               maxend = Math.Max(Math.Max(Math.Max(colNrs[(int)ColNames.skilldesc],colNrs[(int)ColNames.id]),colNrs[(int)ColNames.skill]),colNrs[(int)ColNames.charclass]);
               // maxend now spans the four skills.txt columns, so short-row filtering below
               // matches this file rather than skilldesc.txt.
               while ((s = sr1.ReadLine()) != null)
               {
                  split = s.Split(sep, maxend+2);
                  if (split.Length > maxend && split[colNrs[(int)ColNames.skill]]!="")
                  {
                     int id;
                     SkillsItem item = new SkillsItem();
                     // A non-numeric id is stored as -1.
                     item.id = Int32.TryParse(split[colNrs[(int)ColNames.id]], out id) ? id : -1;
                     item.name = split[colNrs[(int)ColNames.skill]];
                     // Uses the dictionary built above, so skilldesc.txt must be read first; a
                     // skill with no matching entry shows its own name.
                     item.skilldesc = dskilldesc.ContainsKey(split[colNrs[(int)ColNames.skilldesc]])
                                  ? dskilldesc[split[colNrs[(int)ColNames.skilldesc]]]
                                  : split[colNrs[(int)ColNames.skill]]; // default
                     item.charclass = split[colNrs[(int)ColNames.charclass]];
                     list.Add(item);
                  }
               }
               
               // Sorted with SkillsItem's default comparison after all rows are added.
               list.Sort();
            }
            finally
            {
               sr1.Close(); sr2.Close();
            }
         }
         else
            throw new FileNotFoundException("Missing file: skills.txt,skilldesc.txt");
      }

   }
}
