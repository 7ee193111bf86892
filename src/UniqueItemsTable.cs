/*
 * Reads a tab-separated uniqueitems file into a list of enabled rows, kept in file order. The
 * header is matched against all 52 ColNames columns, and a missing one throws an
 * ApplicationException. Each data row whose enabled cell parses to 1 becomes a UniqueItemsItem
 * holding a level requirement, a code and up to twelve property slots. Every slot has a property
 * string, a parameter string and a min/max pair. Only the index cell goes through the Tbl table,
 * and it keeps the raw cell when no key matches. The property, parameter and code cells are stored
 * exactly as read.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
///Represents a single entry in UniqueItems.txt
/// </summary>
namespace MedianRSU
{
	class UniqueItemsItem
	{
		public string index, code;
		/// <summary>
		/// Slot n (0 to 11) holds the prop{n+1} and par{n+1} cells; empty cells are kept as "".
		/// </summary>
		public string[] prop = new string[12], par = new string[12];
		/// <summary>
		/// arg[n,0] is min{n+1} and arg[n,1] is max{n+1}; a cell that doesn't parse gives 0.
		/// </summary>
		public int[,] arg = new int[12, 2];
		public int levelreq;

		public UniqueItemsItem() { }
	}

	class UniqueItemsTable
	{
		/// <summary>
		/// Rows are appended in file order and never keyed, so repeated index values all stay.
		/// </summary>
		public List<UniqueItemsItem> list = new List<UniqueItemsItem>();

		/// <summary>
		///Creates a table using pre translated uniqueitems.txt file from game files
		/// </summary>
		public UniqueItemsTable(Tbl tbl)
		{
			CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "uniqueitems.txt"), tbl);
		}

		/// <summary>
		///Creates a table using uniqueitems.txt file
		/// </summary>
		public UniqueItemsTable(string uniqueTXT, Tbl tbl)
		{
			CreateTable(uniqueTXT, tbl);
		}

		/// <summary>
		/// Each member indexes headerIndex in header order; Length is a count sentinel that sizes
		/// the array to 52 and is not itself a column.
		/// </summary>
		private enum ColNames
		{
			index, enabled, levelreq,
			code, prop1, prop2, prop3,
			prop4, prop5, prop6, prop7,
			prop8, prop9, prop10, prop11,
			prop12, par1, par2, par3,
			par4, par5, par6, par7,
			par8, par9, par10, par11,
			par12, min1, min2, min3,
			min4, min5, min6, min7,
			min8, min9, min10, min11,
			min12, max1, max2, max3,
			max4, max5, max6, max7,
			max8, max9, max10, max11,
			max12, Length
		};

		/// <summary>
		///Creates a table using uniqueitems.txt file
		/// </summary>
		public void CreateTable(string uniqueTXT, Tbl tbl)
		{
			FileInfo finf = new FileInfo(uniqueTXT);

			if (finf.Exists)
			{
				StreamReader sr = new StreamReader(finf.OpenRead());

				try
				{
					int[] headerIndex = new int[(int)ColNames.Length];

					// -1 marks a column not yet found, which the check after the header loop
					// rejects.
					for (int i = 0; i < headerIndex.Length; i++) { headerIndex[i] = -1; }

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
							case "index": headerIndex[(int)ColNames.index] = i;
								break;
							case "enabled": headerIndex[(int)ColNames.enabled] = i;
								break;
							// The level requirement column is headed "lvl req", with a space.
							case "lvl req": headerIndex[(int)ColNames.levelreq] = i;
								break;
							case "code": headerIndex[(int)ColNames.code] = i;
								break;
							case "prop1": headerIndex[(int)ColNames.prop1] = i;
								break;
							case "prop2": headerIndex[(int)ColNames.prop2] = i;
								break;
							case "prop3": headerIndex[(int)ColNames.prop3] = i;
								break;
							case "prop4": headerIndex[(int)ColNames.prop4] = i;
								break;
							case "prop5": headerIndex[(int)ColNames.prop5] = i;
								break;
							case "prop6": headerIndex[(int)ColNames.prop6] = i;
								break;
							case "prop7": headerIndex[(int)ColNames.prop7] = i;
								break;
							case "prop8": headerIndex[(int)ColNames.prop8] = i;
								break;
							case "prop9": headerIndex[(int)ColNames.prop9] = i;
								break;
							case "prop10": headerIndex[(int)ColNames.prop10] = i;
								break;
							case "prop11": headerIndex[(int)ColNames.prop11] = i;
								break;
							case "prop12": headerIndex[(int)ColNames.prop12] = i;
								break;
							case "par1": headerIndex[(int)ColNames.par1] = i;
								break;
							case "par2": headerIndex[(int)ColNames.par2] = i;
								break;
							case "par3": headerIndex[(int)ColNames.par3] = i;
								break;
							case "par4": headerIndex[(int)ColNames.par4] = i;
								break;
							case "par5": headerIndex[(int)ColNames.par5] = i;
								break;
							case "par6": headerIndex[(int)ColNames.par6] = i;
								break;
							case "par7": headerIndex[(int)ColNames.par7] = i;
								break;
							case "par8": headerIndex[(int)ColNames.par8] = i;
								break;
							case "par9": headerIndex[(int)ColNames.par9] = i;
								break;
							case "par10": headerIndex[(int)ColNames.par10] = i;
								break;
							case "par11": headerIndex[(int)ColNames.par11] = i;
								break;
							case "par12": headerIndex[(int)ColNames.par12] = i;
								break;
							case "min1": headerIndex[(int)ColNames.min1] = i;
								break;
							case "min2": headerIndex[(int)ColNames.min2] = i;
								break;
							case "min3": headerIndex[(int)ColNames.min3] = i;
								break;
							case "min4": headerIndex[(int)ColNames.min4] = i;
								break;
							case "min5": headerIndex[(int)ColNames.min5] = i;
								break;
							case "min6": headerIndex[(int)ColNames.min6] = i;
								break;
							case "min7": headerIndex[(int)ColNames.min7] = i;
								break;
							case "min8": headerIndex[(int)ColNames.min8] = i;
								break;
							case "min9": headerIndex[(int)ColNames.min9] = i;
								break;
							case "min10": headerIndex[(int)ColNames.min10] = i;
								break;
							case "min11": headerIndex[(int)ColNames.min11] = i;
								break;
							case "min12": headerIndex[(int)ColNames.min12] = i;
								break;
							case "max1": headerIndex[(int)ColNames.max1] = i;
								break;
							case "max2": headerIndex[(int)ColNames.max2] = i;
								break;
							case "max3": headerIndex[(int)ColNames.max3] = i;
								break;
							case "max4": headerIndex[(int)ColNames.max4] = i;
								break;
							case "max5": headerIndex[(int)ColNames.max5] = i;
								break;
							case "max6": headerIndex[(int)ColNames.max6] = i;
								break;
							case "max7": headerIndex[(int)ColNames.max7] = i;
								break;
							case "max8": headerIndex[(int)ColNames.max8] = i;
								break;
							case "max9": headerIndex[(int)ColNames.max9] = i;
								break;
							case "max10": headerIndex[(int)ColNames.max10] = i;
								break;
							case "max11": headerIndex[(int)ColNames.max11] = i;
								break;
							case "max12": headerIndex[(int)ColNames.max12] = i;
								break;
						}
					}

					// Every column is required. maxIndex ends as the right-most one, so rows are
					// split no further than needed.
					for (int j = 0; j < headerIndex.Length; j++) {
						if (headerIndex[j] < 0) { throw new ApplicationException("Header of uniqueitems.txt not found or invalid"); }
						maxIndex = Math.Max(maxIndex, headerIndex[j]);
					}

					while ((line = sr.ReadLine()) != null)
					{
						// The limit keeps anything past the last needed column together in one
						// final piece. With maxIndex 60, a row yields at most 62 pieces.
						strArray = line.Split(delimiter, maxIndex + 2);

						// Rows with too few tabs to reach every required column are skipped
						// without error.
						if (strArray.Length > maxIndex)
						{
							int i;

							// Only an enabled cell that parses to exactly 1 keeps the row; an
							// empty cell, 0 or any other number drops it.
							if (int.TryParse(strArray[headerIndex[(int)ColNames.enabled]], out i) && i == 1)
							{
								UniqueItemsItem u = new UniqueItemsItem();

								// If the index cell is a Tbl key its value is stored; otherwise
								// the raw cell is kept.
								u.index = tbl.table.ContainsKey(strArray[headerIndex[(int)ColNames.index]]) ? tbl.table[strArray[headerIndex[(int)ColNames.index]]] : strArray[headerIndex[(int)ColNames.index]];

								// i is reused as the TryParse output for each numeric cell, and a
								// cell that fails gives 0.
								u.levelreq = int.TryParse(strArray[headerIndex[(int)ColNames.levelreq]], out i) ? i : 0;
								// The code is stored as read, without trimming or changing case.
								u.code = strArray[headerIndex[(int)ColNames.code]];

								// The twelve property columns fill slots 0 to 11 in order, so
								// prop1 goes to prop[0].
								u.prop[0] = strArray[headerIndex[(int)ColNames.prop1]];
								u.prop[1] = strArray[headerIndex[(int)ColNames.prop2]];
								u.prop[2] = strArray[headerIndex[(int)ColNames.prop3]];
								u.prop[3] = strArray[headerIndex[(int)ColNames.prop4]];
								u.prop[4] = strArray[headerIndex[(int)ColNames.prop5]];
								u.prop[5] = strArray[headerIndex[(int)ColNames.prop6]];
								u.prop[6] = strArray[headerIndex[(int)ColNames.prop7]];
								u.prop[7] = strArray[headerIndex[(int)ColNames.prop8]];
								u.prop[8] = strArray[headerIndex[(int)ColNames.prop9]];
								u.prop[9] = strArray[headerIndex[(int)ColNames.prop10]];
								u.prop[10] = strArray[headerIndex[(int)ColNames.prop11]];
								u.prop[11] = strArray[headerIndex[(int)ColNames.prop12]];
								// Each parameter lines up with the property of the same slot.
								u.par[0] = strArray[headerIndex[(int)ColNames.par1]];
								u.par[1] = strArray[headerIndex[(int)ColNames.par2]];
								u.par[2] = strArray[headerIndex[(int)ColNames.par3]];
								u.par[3] = strArray[headerIndex[(int)ColNames.par4]];
								u.par[4] = strArray[headerIndex[(int)ColNames.par5]];
								u.par[5] = strArray[headerIndex[(int)ColNames.par6]];
								u.par[6] = strArray[headerIndex[(int)ColNames.par7]];
								u.par[7] = strArray[headerIndex[(int)ColNames.par8]];
								u.par[8] = strArray[headerIndex[(int)ColNames.par9]];
								u.par[9] = strArray[headerIndex[(int)ColNames.par10]];
								u.par[10] = strArray[headerIndex[(int)ColNames.par11]];
								u.par[11] = strArray[headerIndex[(int)ColNames.par12]];

								// Minimums go in column 0 of arg. For example, min3 "5" sets
								// arg[2,0] to 5, and an empty min3 sets it to 0.
								u.arg[0, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min1]], out i) ? i : 0;
								u.arg[1, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min2]], out i) ? i : 0;
								u.arg[2, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min3]], out i) ? i : 0;
								u.arg[3, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min4]], out i) ? i : 0;
								u.arg[4, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min5]], out i) ? i : 0;
								u.arg[5, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min6]], out i) ? i : 0;
								u.arg[6, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min7]], out i) ? i : 0;
								u.arg[7, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min8]], out i) ? i : 0;
								u.arg[8, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min9]], out i) ? i : 0;
								u.arg[9, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min10]], out i) ? i : 0;
								u.arg[10, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min11]], out i) ? i : 0;
								u.arg[11, 0] = int.TryParse(strArray[headerIndex[(int)ColNames.min12]], out i) ? i : 0;

								// Maximums go in column 1 of arg, so slot n pairs min{n+1} with
								// max{n+1}.
								u.arg[0, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max1]], out i) ? i : 0;
								u.arg[1, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max2]], out i) ? i : 0;
								u.arg[2, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max3]], out i) ? i : 0;
								u.arg[3, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max4]], out i) ? i : 0;
								u.arg[4, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max5]], out i) ? i : 0;
								u.arg[5, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max6]], out i) ? i : 0;
								u.arg[6, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max7]], out i) ? i : 0;
								u.arg[7, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max8]], out i) ? i : 0;
								u.arg[8, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max9]], out i) ? i : 0;
								u.arg[9, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max10]], out i) ? i : 0;
								u.arg[10, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max11]], out i) ? i : 0;
								u.arg[11, 1] = int.TryParse(strArray[headerIndex[(int)ColNames.max12]], out i) ? i : 0;

								// Only enabled rows reach the list.
								list.Add(u);
							}
						}
					}
				}
				finally { sr.Close(); }
			}
			else
			{
				throw new FileNotFoundException("Missing file: uniqueitems.txt");
			}
		}
	}
}
