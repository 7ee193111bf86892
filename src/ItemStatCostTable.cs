/*
 * Reads a tab-separated itemstatcost file into a dictionary keyed by the stat cell, and counts how
 * many rows share each nonzero dgrp value. The header row is matched against the ColNames columns,
 * and all sixteen must be present or an ApplicationException is thrown. Each data row that is long
 * enough and has a non-empty stat cell becomes one ItemStatCostItem. Numeric cells fall back to
 * defaults when they don't parse. Text cells are used as keys into the Tbl table and become its
 * value, or "" when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
///Represents a single entry in ItemStatCost.txt
/// </summary>
namespace MedianRSU
{
	class ItemStatCostItem
	{
		public string stat, descstrpos, descstrneg, descstr2, dgrpstrpos, dgrpstrneg, dgrpstr2;
		public int descpriority, descfunc, descval, dgrp, dgrpfunc, dgrpval, op, opparam;
		/// <summary>
		/// -1 marks an entry whose id cell did not parse.
		/// </summary>
		public int id = -1;

		public ItemStatCostItem()
		{
		}
	}

	class ItemStatCostTable
	{
		public Dictionary<string, ItemStatCostItem> table = new Dictionary<string, ItemStatCostItem>();
		/// <summary>
		/// Maps a dgrp value to the number of rows carrying it; rows with dgrp 0 are not counted.
		/// </summary>
		public Dictionary<int, int> groups = new Dictionary<int, int>();

		/// <summary>
		///Creates a table using pre translated itemstatcost.txt file from game files
		/// </summary>
		public ItemStatCostTable(Tbl tbl)
		{
			CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "itemstatcost.txt"), tbl);
		}

		/// <summary>
		///Creates a table using file
		/// </summary>
		public ItemStatCostTable(string iscTXT, Tbl tbl)
		{
			CreateTable(iscTXT, tbl);
		}

		/// <summary>
		/// Each member indexes headerIndex; Length is a count sentinel, not a column, and sizes the
		/// array to 16.
		/// </summary>
		private enum ColNames
		{
			stat, id, descpriority, descfunc, descval, descstrpos, descstrneg, descstr2, dgrp, dgrpfunc, dgrpval,
			dgrpstrpos, dgrpstrneg, dgrpstr2, op, opparam, Length
		};

		/// <summary>
		///Creates a table using itemstatcost.txt file
		/// </summary>
		public void CreateTable(string iscTXT, Tbl tbl)
		{
			FileInfo finf = new FileInfo(iscTXT);

			if (finf.Exists)
			{
				StreamReader sr = new StreamReader(finf.OpenRead());

				try
				{
					int[] headerIndex = new int[(int)ColNames.Length];

					// -1 marks a column not yet found, which the check below treats as missing.
					for (int i = 0; i < headerIndex.Length; i++) { headerIndex[i] = -1; }

					int maxIndex = 0;

					string line;
					string[] strArray;
					char[] delimiter = { '\t' };

					// The first line must be the header; an empty file makes ReadLine return null
					// and Split throw.
					strArray = sr.ReadLine().Split(delimiter);

					for (int i = 0; i < strArray.Length; i++)
					{
						switch (strArray[i].ToLower().Trim())
						{
							case "stat": headerIndex[(int)ColNames.stat] = i;
								break;
							case "id": headerIndex[(int)ColNames.id] = i;
								break;
							case "descpriority": headerIndex[(int)ColNames.descpriority] = i;
								break;
							case "descfunc": headerIndex[(int)ColNames.descfunc] = i;
								break;
							case "descval": headerIndex[(int)ColNames.descval] = i;
								break;
							case "descstrpos": headerIndex[(int)ColNames.descstrpos] = i;
								break;
							case "descstrneg": headerIndex[(int)ColNames.descstrneg] = i;
								break;
							case "descstr2": headerIndex[(int)ColNames.descstr2] = i;
								break;
							case "dgrp": headerIndex[(int)ColNames.dgrp] = i;
								break;
							case "dgrpfunc": headerIndex[(int)ColNames.dgrpfunc] = i;
								break;
							case "dgrpval": headerIndex[(int)ColNames.dgrpval] = i;
								break;
							case "dgrpstrpos": headerIndex[(int)ColNames.dgrpstrpos] = i;
								break;
							case "dgrpstrneg": headerIndex[(int)ColNames.dgrpstrneg] = i;
								break;
							case "dgrpstr2": headerIndex[(int)ColNames.dgrpstr2] = i;
								break;
							case "op": headerIndex[(int)ColNames.op] = i;
								break;
							// The header for this column is "op param" with a space.
							case "op param": headerIndex[(int)ColNames.opparam] = i;
								break;
						}
					}

					for (int j = 0; j < headerIndex.Length; j++)
					{
						// maxIndex becomes the right-most required column, so rows are split no
						// further than needed.
						if (headerIndex[j] < 0) { throw new ApplicationException("Header of itemstatcost.txt not found or invalid"); }
						maxIndex = Math.Max(maxIndex, headerIndex[j]);
					}

					while ((line = sr.ReadLine()) != null)
					{
						// The limit leaves everything past the last needed column in one final
						// piece. With maxIndex 30, a row yields at most 32 pieces.
						strArray = line.Split(delimiter, maxIndex + 2);

						// Rows too short to hold every required column, and rows with an empty
						// stat cell, are skipped.
						if (strArray.Length > maxIndex && strArray[headerIndex[(int)ColNames.stat]] != "")
						{
							int a;
							string key = strArray[headerIndex[(int)ColNames.stat]];
							// A repeated stat name replaces the earlier entry.
							table[key] = new ItemStatCostItem();

							table[key].stat = key;
							// A non-integer id cell gives -1; the other numeric cells below fall
							// back to 0.
							table[key].id = Int32.TryParse(strArray[headerIndex[(int)ColNames.id]], out a) ? a : -1;
							table[key].descpriority = Int32.TryParse(strArray[headerIndex[(int)ColNames.descpriority]], out a) ? a : 0;
							table[key].descfunc = Int32.TryParse(strArray[headerIndex[(int)ColNames.descfunc]], out a) ? a : 0;
							table[key].descval = Int32.TryParse(strArray[headerIndex[(int)ColNames.descval]], out a) ? a : 0;

							// Unlike the numeric cells, the description strings are never the raw
							// cell: a cell that is not a Tbl key yields "".
							table[key].descstrpos = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.descstrpos]]) ? tbl.table[strArray[headerIndex[(int)ColNames.descstrpos]]] : "";
							table[key].descstrneg = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.descstrneg]]) ? tbl.table[strArray[headerIndex[(int)ColNames.descstrneg]]] : "";
							table[key].descstr2 = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.descstr2]]) ? tbl.table[strArray[headerIndex[(int)ColNames.descstr2]]] : "";

							table[key].dgrp = Int32.TryParse(strArray[headerIndex[(int)ColNames.dgrp]], out a) ? a : 0;
							table[key].dgrpfunc = Int32.TryParse(strArray[headerIndex[(int)ColNames.dgrpfunc]], out a) ? a : 0;
							table[key].dgrpval = Int32.TryParse(strArray[headerIndex[(int)ColNames.dgrpval]], out a) ? a : 0;

							table[key].dgrpstrpos = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.dgrpstrpos]]) ? tbl.table[strArray[headerIndex[(int)ColNames.dgrpstrpos]]] : "";
							table[key].dgrpstrneg = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.dgrpstrneg]]) ? tbl.table[strArray[headerIndex[(int)ColNames.dgrpstrneg]]] : "";
							table[key].dgrpstr2 = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.dgrpstr2]]) ? tbl.table[strArray[headerIndex[(int)ColNames.dgrpstr2]]] : "";

							table[key].op = Int32.TryParse(strArray[headerIndex[(int)ColNames.op]], out a) ? a : 0;
							table[key].opparam = Int32.TryParse(strArray[headerIndex[(int)ColNames.opparam]], out a) ? a : 0;

							// groups is counted once per accepted row, so a repeated stat name
							// with dgrp 5 adds 2 to groups[5].
							if (table[key].dgrp != 0)
							{
								if (groups.ContainsKey(table[key].dgrp))
								{
									groups[table[key].dgrp]++;
								}
								else
								{
									groups[table[key].dgrp] = 1;
								}
							}
						}
					}
				}
				finally { sr.Close(); }
			}
			else
			{
				throw new FileNotFoundException("Missing file: itemstatcost.txt");
			}
		}
	}
}
