/*
 * Loads a tab-separated property table into a dictionary keyed by property code, each entry
 * holding seven stat names with their func, set and val numbers. The header row is read first to
 * find every required column by name, so columns may come in any order and unknown columns are
 * ignored; data rows are then read through those positions.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MedianRSU
{
	class PropertiesItem
	{
		public string code;
		/// <summary>
		/// Index k of each array holds the column numbered k+1, so stat[0] comes from stat1.
		/// </summary>
		public string[] stat = new string[7];
		public int[] func = new int[7];
		public int[] set = new int[7];
		public int[] val = new int[7];
	}

	class PropertiesTable
	{
		/// <summary>
		/// Length is the number of real columns and sizes the position array.
		/// </summary>
		enum ColNames : int // 29
		{
			code,
			stat1,
			stat2,
			stat3,
			stat4,
			stat5,
			stat6,
			stat7,
			func1,
			func2,
			func3,
			func4,
			func5,
			func6,
			func7,
			set1,
			set2,
			set3,
			set4,
			set5,
			set6,
			set7,
			val1,
			val2,
			val3,
			val4,
			val5,
			val6,
			val7,
			Length
		}

		public Dictionary<string, PropertiesItem> table = new Dictionary<string, PropertiesItem>();

		public PropertiesTable()
		{
			// Reads properties.txt from the current working directory.
			CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "properties.txt"));
		}

		public PropertiesTable(string pTXT)
		{
			CreateTable(pTXT);
		}

		public void CreateTable(string pTXT)
		{
			FileInfo file = new FileInfo(pTXT);
			if (file.Exists)
			{
				StreamReader reader = new StreamReader(file.OpenRead());
				// Maps each column name to its field index in a row; -1 means the header lacks
				// that column.
				int[] pos = new int[(int)ColNames.Length];
				try
				{
					int i;
					int count = 0;

					for (i = 0; i < pos.Length; i++)
					{
						pos[i] = -1;
					}

					string s;
					string[] line;

					line = reader.ReadLine().Split('\t');

					for (i = 0; i < line.Length; i++)
					{
						// Header names are matched after lower-casing and trimming, so "Stat1 "
						// still matches stat1.
						switch (line[i].ToLower().Trim())
						{
							case "code":
								pos[(int)ColNames.code] = i;
								break;
							case "stat1":
								pos[(int)ColNames.stat1] = i;
								break;
							case "stat2":
								pos[(int)ColNames.stat2] = i;
								break;
							case "stat3":
								pos[(int)ColNames.stat3] = i;
								break;
							case "stat4":
								pos[(int)ColNames.stat4] = i;
								break;
							case "stat5":
								pos[(int)ColNames.stat5] = i;
								break;
							case "stat6":
								pos[(int)ColNames.stat6] = i;
								break;
							case "stat7":
								pos[(int)ColNames.stat7] = i;
								break;
							case "func1":
								pos[(int)ColNames.func1] = i;
								break;
							case "func2":
								pos[(int)ColNames.func2] = i;
								break;
							case "func3":
								pos[(int)ColNames.func3] = i;
								break;
							case "func4":
								pos[(int)ColNames.func4] = i;
								break;
							case "func5":
								pos[(int)ColNames.func5] = i;
								break;
							case "func6":
								pos[(int)ColNames.func6] = i;
								break;
							case "func7":
								pos[(int)ColNames.func7] = i;
								break;
							case "set1":
								pos[(int)ColNames.set1] = i;
								break;
							case "set2":
								pos[(int)ColNames.set2] = i;
								break;
							case "set3":
								pos[(int)ColNames.set3] = i;
								break;
							case "set4":
								pos[(int)ColNames.set4] = i;
								break;
							case "set5":
								pos[(int)ColNames.set5] = i;
								break;
							case "set6":
								pos[(int)ColNames.set6] = i;
								break;
							case "set7":
								pos[(int)ColNames.set7] = i;
								break;
							case "val1":
								pos[(int)ColNames.val1] = i;
								break;
							case "val2":
								pos[(int)ColNames.val2] = i;
								break;
							case "val3":
								pos[(int)ColNames.val3] = i;
								break;
							case "val4":
								pos[(int)ColNames.val4] = i;
								break;
							case "val5":
								pos[(int)ColNames.val5] = i;
								break;
							case "val6":
								pos[(int)ColNames.val6] = i;
								break;
							case "val7":
								pos[(int)ColNames.val7] = i;
								break;
						}
					}

					// Every one of the 29 columns must be present, otherwise loading stops with an
					// ApplicationException; count ends as the highest column index used.
					for (i = 0; i < pos.Length; i++)
					{
						if (pos[i] < 0)
							throw new ApplicationException("Header of properties.txt not found or invalid");
						count = Math.Max(count, pos[i]);
					}

					while ((s = reader.ReadLine()) != null)
					{
						// The split keeps at most count+2 fields, so all needed columns stay
						// separate and any extra text goes into the last field; with columns at
						// indexes 0 to 28, count is 28 and at most 30 fields result.
						line = s.Split(new char[] { '\t' }, count + 2);
						// Rows with too few fields to reach the last needed column, or with an
						// empty code, are skipped.
						if (line.Length > count && line[pos[(int)ColNames.code]] != "")
						{
							string code = line[pos[(int)ColNames.code]];
							// A repeated code replaces the earlier row.
							table[code] = new PropertiesItem();
							PropertiesItem item = table[code];
							item.code = code;
							item.stat[0] = line[pos[(int)ColNames.stat1]];
							item.stat[1] = line[pos[(int)ColNames.stat2]];
							item.stat[2] = line[pos[(int)ColNames.stat3]];
							item.stat[3] = line[pos[(int)ColNames.stat4]];
							item.stat[4] = line[pos[(int)ColNames.stat5]];
							item.stat[5] = line[pos[(int)ColNames.stat6]];
							item.stat[6] = line[pos[(int)ColNames.stat7]];

							int n;

							// Numeric fields that are empty or not integers are stored as 0.
							item.func[0] = int.TryParse(line[pos[(int)ColNames.func1]], out n) ? n : 0;
							item.func[1] = int.TryParse(line[pos[(int)ColNames.func2]], out n) ? n : 0;
							item.func[2] = int.TryParse(line[pos[(int)ColNames.func3]], out n) ? n : 0;
							item.func[3] = int.TryParse(line[pos[(int)ColNames.func4]], out n) ? n : 0;
							item.func[4] = int.TryParse(line[pos[(int)ColNames.func5]], out n) ? n : 0;
							item.func[5] = int.TryParse(line[pos[(int)ColNames.func6]], out n) ? n : 0;
							item.func[6] = int.TryParse(line[pos[(int)ColNames.func7]], out n) ? n : 0;

							item.set[0] = int.TryParse(line[pos[(int)ColNames.set1]], out n) ? n : 0;
							item.set[1] = int.TryParse(line[pos[(int)ColNames.set2]], out n) ? n : 0;
							item.set[2] = int.TryParse(line[pos[(int)ColNames.set3]], out n) ? n : 0;
							item.set[3] = int.TryParse(line[pos[(int)ColNames.set4]], out n) ? n : 0;
							item.set[4] = int.TryParse(line[pos[(int)ColNames.set5]], out n) ? n : 0;
							item.set[5] = int.TryParse(line[pos[(int)ColNames.set6]], out n) ? n : 0;
							item.set[6] = int.TryParse(line[pos[(int)ColNames.set7]], out n) ? n : 0;

							item.val[0] = int.TryParse(line[pos[(int)ColNames.val1]], out n) ? n : 0;
							item.val[1] = int.TryParse(line[pos[(int)ColNames.val2]], out n) ? n : 0;
							item.val[2] = int.TryParse(line[pos[(int)ColNames.val3]], out n) ? n : 0;
							item.val[3] = int.TryParse(line[pos[(int)ColNames.val4]], out n) ? n : 0;
							item.val[4] = int.TryParse(line[pos[(int)ColNames.val5]], out n) ? n : 0;
							item.val[5] = int.TryParse(line[pos[(int)ColNames.val6]], out n) ? n : 0;
							item.val[6] = int.TryParse(line[pos[(int)ColNames.val7]], out n) ? n : 0;
						}
					}
				}
				finally
				{
					// The file is closed even when the header check throws.
					reader.Close();
				}
			}
			else
			   throw new FileNotFoundException("Missing file: properties.txt");
		}
	}
}
