/*
 * Reads a tab-separated charstats file into a dictionary keyed by the lowercased first three
 * letters of each row's class cell. The header row is scanned first to find seven required columns
 * by name, in any order, and a missing one aborts with an exception. Each later row that is long
 * enough and is not the "expansion" row becomes one CharStatsItem. Its text cells are swapped for
 * their value in the Tbl table when the cell is a key there, and otherwise are kept as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
///Represents a row in charstats.txt
/// </summary>
namespace MedianRSU
{
	class CharStatsItem
	{
		public string clas, code, skillAll, skillTab1, skillTab2, skillTab3, classOnly;
		public int block, num;

		public CharStatsItem()
		{
			clas = "";
			code = "";
			block = 0;
			skillAll = "";
			skillTab1 = "";
			skillTab2 = "";
			skillTab3 = "";
			classOnly = "";
			// num stays -1 until CreateTable sets it to the row's position among accepted rows.
			num = -1;
		}
	}

	class CharStatsTable
	{
		public Dictionary<string, CharStatsItem> table;

		/// <summary>
		///Creates a table using pre translated charstats.txt file from game files
		/// </summary>
		public CharStatsTable(Tbl tbl)
		{
			CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "charstats.txt"), tbl);
		}

		/// <summary>
		///Creates a table using file
		/// </summary>
		public CharStatsTable(string txt, Tbl tbl)
		{
			CreateTable(txt, tbl);
		}

		/// <summary>
		///Creates a table using file
		/// </summary>
		public void CreateTable(string txt, Tbl tbl)
		{
			FileInfo f = new FileInfo(txt);

			if (f.Exists)
			{
				StreamReader sr = new StreamReader(f.OpenRead());

				try
				{
					table = new Dictionary<string, CharStatsItem>();

					// Slots in order: class, blockfactor, strallskills, strskilltab1,
					// strskilltab2, strskilltab3, strclassonly; -1 means the column has not been
					// found.
					int[] headerIndex = { -1, -1, -1, -1, -1, -1, -1 };
					int maxIndex = 0;

					string line;
					string[] strArray;
					char[] delimiter = { '\t' };

					// The first line must be the header; on an empty file ReadLine returns null
					// and this Split throws.
					strArray = sr.ReadLine().Split(delimiter);

					for (int i = 0; i < strArray.Length; i++)
					{
						// Names match case-insensitively with whitespace trimmed; a repeated name
						// keeps its last column.
						switch (strArray[i].ToLower().Trim())
						{
							case "class": headerIndex[0] = i;
								break;
							case "blockfactor": headerIndex[1] = i;
								break;
							case "strallskills": headerIndex[2] = i;
								break;
							case "strskilltab1": headerIndex[3] = i;
								break;
							case "strskilltab2": headerIndex[4] = i;
								break;
							case "strskilltab3": headerIndex[5] = i;
								break;
							case "strclassonly": headerIndex[6] = i;
								break;
						}
					}

					foreach (int j in headerIndex)
					{
						if (j < 0) { throw new ApplicationException("Header of charstats.txt not found or invalid"); }
						maxIndex = Math.Max(maxIndex, j);
					}

					int ci = 0;
					while ((line = sr.ReadLine()) != null)
					{
						// The limit splits only as far as the needed columns. With maxIndex 5, a
						// row yields at most 7 pieces and the 7th holds the rest of the line.
						strArray = line.Split(delimiter, maxIndex + 2);

						// Length > maxIndex keeps every header index in range, so short rows are
						// skipped.
						if (strArray.Length > maxIndex && strArray[headerIndex[0]].ToLower() != "expansion")
						{
							// "Amazon" gives key "ama"; a class cell under three characters makes
							// Substring throw.
							string key = strArray[headerIndex[0]].Substring(0, 3).ToLower();

							// A later row with the same key replaces the earlier entry, but ci
							// still advances, which leaves a gap in num.
							table[key] = new CharStatsItem();
							table[key].clas = tbl.table.ContainsKey(strArray[headerIndex[0]]) ? tbl.table[strArray[headerIndex[0]]] : strArray[headerIndex[0]];
							table[key].code = key;
							table[key].classOnly = tbl.table.ContainsKey(strArray[headerIndex[6]]) ? tbl.table[strArray[headerIndex[6]]] : strArray[headerIndex[6]];
							table[key].skillAll = tbl.table.ContainsKey(strArray[headerIndex[2]]) ? tbl.table[strArray[headerIndex[2]]] : strArray[headerIndex[2]];
							table[key].skillTab1 = tbl.table.ContainsKey(strArray[headerIndex[3]]) ? tbl.table[strArray[headerIndex[3]]] : strArray[headerIndex[3]];
							table[key].skillTab2 = tbl.table.ContainsKey(strArray[headerIndex[4]]) ? tbl.table[strArray[headerIndex[4]]] : strArray[headerIndex[4]];
							table[key].skillTab3 = tbl.table.ContainsKey(strArray[headerIndex[5]]) ? tbl.table[strArray[headerIndex[5]]] : strArray[headerIndex[5]];

							int p;

							table[key].block = int.TryParse(strArray[headerIndex[1]], out p) ? p : 0;
							table[key].num = ci;
							ci++;
						}
					}
				}
				finally { sr.Close(); }
			}
			else
			{
				throw new FileNotFoundException("Missing file: charstats.txt");
			}
		}
	}
}
