/*
 * Loads a tab-separated gem table from a file into a dictionary keyed by each row's code. The
 * header row is read first and each required column name is mapped to its position through the
 * private ColNames enum, so columns may come in any order and unknown columns are ignored. Each
 * later row that reaches the furthest required column and has a non-empty code becomes a GemsItem
 * with three mod slots each for weapon, helm and shield. Both constructors load at once, and a
 * missing file or a missing required header column throws.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MedianRSU
{
	/// <summary>
	/// One gem row. CreateTable fills the fields ending in w from weapon columns, h from helm
	/// columns and s from shield columns, and index 0 to 2 of each array holds mod slot 1 to 3.
	/// </summary>
	class GemsItem
	{
		public string code = "";
		public string letter = "";

		public string[] modcodew = new string[3];
		/// <summary>
		/// Row i holds slot i+1, with column 0 from the Min column and column 1 from the Max
		/// column; text that does not parse as an integer is stored as 0.
		/// </summary>
		public int[,] modargw = new int[3, 2];
		public string[] modparaw = new string[3];

		public string[] modcodeh = new string[3];
		public int[,] modargh = new int[3, 2];
		public string[] modparah = new string[3];

		public string[] modcodes = new string[3];
		public int[,] modargs = new int[3, 2];
		public string[] modparas = new string[3];
	}

	class GemsTable
	{
		/// <summary>
		/// Keyed by the code column; a later row with the same code replaces the earlier one.
		/// </summary>
		public Dictionary<string, GemsItem> table = new Dictionary<string, GemsItem>();

		public GemsTable()
		{
			// Resolved against the process's current working directory, not the executable's
			// folder.
			CreateTable(Path.Combine(Directory.GetCurrentDirectory(), "gems.txt"));
		}

		public GemsTable(string gemsTXT)
		{
			CreateTable(gemsTXT);
		}

		// Reads data from gems.txt and puts everything into the table object for easy lookup later
		public void CreateTable(string gemsTXT)
		{
			FileInfo gemsFile = new FileInfo(gemsTXT);
			if (gemsFile.Exists)
			{
				StreamReader reader = new StreamReader(gemsFile.OpenRead());

				try
				{
					// Sized by ColNames.Length, so it has one slot per required column (38). Each
					// slot starts at -1 so a column absent from the header can be detected after
					// the scan.
					int[] ColIndex = new int[(int)ColNames.Length];
					for (int j = 0; j < ColIndex.Length; j++)
					{
						ColIndex[j] = -1;
					}

					// Highest header position among the required columns, used to bound the split
					// of each data row and to reject rows too short to hold every field.
					int largestColIndex = 0;

					// Find column data in header row
					string line;
					char[] delim = new char[] { '\t' };
					string[] token = reader.ReadLine().Split(delim);
					for (int i = 0; i < token.Length; i++)
					{
						// Header names are lower-cased and trimmed before matching, so
						// "WeaponMod1Code" and " weaponmod1code " both match; if a name appears
						// twice, the later position wins.
						switch (token[i].ToLower().Trim())
						{
						case "code":
							ColIndex[(int)ColNames.code] = i;
							break;
						case "letter":
							ColIndex[(int)ColNames.letter] = i;
							break;

						case "weaponmod1code":
							ColIndex[(int)ColNames.weaponMod1Code] = i;
							break;
						case "weaponmod2code":
							ColIndex[(int)ColNames.weaponMod2Code] = i;
							break;
						case "weaponmod3code":
							ColIndex[(int)ColNames.weaponMod3Code] = i;
							break;

						case "helmmod1code":
							ColIndex[(int)ColNames.helmMod1Code] = i;
							break;
						case "helmmod2code":
							ColIndex[(int)ColNames.helmMod2Code] = i;
							break;
						case "helmmod3code":
							ColIndex[(int)ColNames.helmMod3Code] = i;
							break;

						case "shieldmod1code":
							ColIndex[(int)ColNames.shieldMod1Code] = i;
							break;
						case "shieldmod2code":
							ColIndex[(int)ColNames.shieldMod2Code] = i;
							break;
						case "shieldmod3code":
							ColIndex[(int)ColNames.shieldMod3Code] = i;
							break;

						case "weaponmod1param":
							ColIndex[(int)ColNames.weaponMod1Param] = i;
							break;
						case "weaponmod2param":
							ColIndex[(int)ColNames.weaponMod2Param] = i;
							break;
						case "weaponmod3param":
							ColIndex[(int)ColNames.weaponMod3Param] = i;
							break;

						case "helmmod1param":
							ColIndex[(int)ColNames.helmMod1Param] = i;
							break;
						case "helmmod2param":
							ColIndex[(int)ColNames.helmMod2Param] = i;
							break;
						case "helmmod3param":
							ColIndex[(int)ColNames.helmMod3Param] = i;
							break;

						case "shieldmod1param":
							ColIndex[(int)ColNames.shieldMod1Param] = i;
							break;
						case "shieldmod2param":
							ColIndex[(int)ColNames.shieldMod2Param] = i;
							break;
						case "shieldmod3param":
							ColIndex[(int)ColNames.shieldMod3Param] = i;
							break;

						case "weaponmod1min":
							ColIndex[(int)ColNames.weaponMod1Min] = i;
							break;
						case "weaponmod2min":
							ColIndex[(int)ColNames.weaponMod2Min] = i;
							break;
						case "weaponmod3min":
							ColIndex[(int)ColNames.weaponMod3Min] = i;
							break;

						case "helmmod1min":
							ColIndex[(int)ColNames.helmMod1Min] = i;
							break;
						case "helmmod2min":
							ColIndex[(int)ColNames.helmMod2Min] = i;
							break;
						case "helmmod3min":
							ColIndex[(int)ColNames.helmMod3Min] = i;
							break;

						case "shieldmod1min":
							ColIndex[(int)ColNames.shieldMod1Min] = i;
							break;
						case "shieldmod2min":
							ColIndex[(int)ColNames.shieldMod2Min] = i;
							break;
						case "shieldmod3min":
							ColIndex[(int)ColNames.shieldMod3Min] = i;
							break;

						case "weaponmod1max":
							ColIndex[(int)ColNames.weaponMod1Max] = i;
							break;
						case "weaponmod2max":
							ColIndex[(int)ColNames.weaponMod2Max] = i;
							break;
						case "weaponmod3max":
							ColIndex[(int)ColNames.weaponMod3Max] = i;
							break;

						case "helmmod1max":
							ColIndex[(int)ColNames.helmMod1Max] = i;
							break;
						case "helmmod2max":
							ColIndex[(int)ColNames.helmMod2Max] = i;
							break;
						case "helmmod3max":
							ColIndex[(int)ColNames.helmMod3Max] = i;
							break;

						case "shieldmod1max":
							ColIndex[(int)ColNames.shieldMod1Max] = i;
							break;
						case "shieldmod2max":
							ColIndex[(int)ColNames.shieldMod2Max] = i;
							break;
						case "shieldmod3max":
							ColIndex[(int)ColNames.shieldMod3Max] = i;
							break;
						}
					}

					// Make sure header was not missing or out of order
					for (int k = 0; k < ColIndex.Length; k++)
					{
						// Any required column still at -1 aborts the whole load; the finally block
						// still closes the reader.
						if (ColIndex[k] < 0)
						{
							throw new ApplicationException("Header of gems.txt not found or invalid");
						}
						else
						{
							largestColIndex = Math.Max(largestColIndex, ColIndex[k]);
						}
					}

					// Read rest of file and dump all data into the table
					while ((line = reader.ReadLine()) != null)
					{
						// The count caps the split, so any fields after the last needed column end
						// up joined in the final element and are never read. Example: if
						// largestColIndex is 37, the line splits into at most 39 parts and indices
						// 0 to 37 are used.
						token = line.Split(delim, (largestColIndex + 2));
						// A row needs at least largestColIndex + 1 fields so every indexed token
						// exists; rows that are shorter or have an empty code cell are skipped
						// silently.
						if (token.Length > largestColIndex && token[ColIndex[(int)ColNames.code]] != "")
						{
							Int32 val;
							string key = token[ColIndex[(int)ColNames.code]];
							// Assigning by key rather than calling Add lets duplicate codes
							// overwrite without an exception.
							table[key] = new GemsItem();
							table[key].code = key;
							// Data cells are stored exactly as split, without the trimming or
							// lower-casing applied to the header.
							table[key].letter = token[ColIndex[(int)ColNames.letter]];

							table[key].modcodew[0] = token[ColIndex[(int)ColNames.weaponMod1Code]];
							table[key].modcodew[1] = token[ColIndex[(int)ColNames.weaponMod2Code]];
							table[key].modcodew[2] = token[ColIndex[(int)ColNames.weaponMod3Code]];

							table[key].modcodeh[0] = token[ColIndex[(int)ColNames.helmMod1Code]];
							table[key].modcodeh[1] = token[ColIndex[(int)ColNames.helmMod2Code]];
							table[key].modcodeh[2] = token[ColIndex[(int)ColNames.helmMod3Code]];

							table[key].modcodes[0] = token[ColIndex[(int)ColNames.shieldMod1Code]];
							table[key].modcodes[1] = token[ColIndex[(int)ColNames.shieldMod2Code]];
							table[key].modcodes[2] = token[ColIndex[(int)ColNames.shieldMod3Code]];

							table[key].modparaw[0] = token[ColIndex[(int)ColNames.weaponMod1Param]];
							// TryParse falls back to 0, so "12" gives 12 while an empty cell or
							// "x" gives 0 with no error.
							table[key].modargw[0, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.weaponMod1Min]], out val) ? val : 0;
							table[key].modargw[0, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.weaponMod1Max]], out val) ? val : 0;

							table[key].modparaw[1] = token[ColIndex[(int)ColNames.weaponMod2Param]];
							table[key].modargw[1, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.weaponMod2Min]], out val) ? val : 0;
							table[key].modargw[1, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.weaponMod2Max]], out val) ? val : 0;

							table[key].modparaw[2] = token[ColIndex[(int)ColNames.weaponMod3Param]];
							table[key].modargw[2, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.weaponMod3Min]], out val) ? val : 0;
							table[key].modargw[2, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.weaponMod3Max]], out val) ? val : 0;

							table[key].modparah[0] = token[ColIndex[(int)ColNames.helmMod1Param]];
							table[key].modargh[0, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.helmMod1Min]], out val) ? val : 0;
							table[key].modargh[0, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.helmMod1Max]], out val) ? val : 0;

							table[key].modparah[1] = token[ColIndex[(int)ColNames.helmMod2Param]];
							table[key].modargh[1, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.helmMod2Min]], out val) ? val : 0;
							table[key].modargh[1, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.helmMod2Max]], out val) ? val : 0;

							table[key].modparah[2] = token[ColIndex[(int)ColNames.helmMod3Param]];
							table[key].modargh[2, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.helmMod3Min]], out val) ? val : 0;
							table[key].modargh[2, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.helmMod3Max]], out val) ? val : 0;

							table[key].modparas[0] = token[ColIndex[(int)ColNames.shieldMod1Param]];
							table[key].modargs[0, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.shieldMod1Min]], out val) ? val : 0;
							table[key].modargs[0, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.shieldMod1Max]], out val) ? val : 0;

							table[key].modparas[1] = token[ColIndex[(int)ColNames.shieldMod2Param]];
							table[key].modargs[1, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.shieldMod2Min]], out val) ? val : 0;
							table[key].modargs[1, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.shieldMod2Max]], out val) ? val : 0;

							table[key].modparas[2] = token[ColIndex[(int)ColNames.shieldMod3Param]];
							table[key].modargs[2, 0] = Int32.TryParse(token[ColIndex[(int)ColNames.shieldMod3Min]], out val) ? val : 0;
							table[key].modargs[2, 1] = Int32.TryParse(token[ColIndex[(int)ColNames.shieldMod3Max]], out val) ? val : 0;
						}
					}
				}

				finally
				{
					// Runs whether the rows load fully or an exception leaves the try block early,
					// so the file handle is always released.
					reader.Close();
				}
			}
			else
			{
				throw new FileNotFoundException("Missing file: gems.txt");
			}
		}

		/// <summary>
		/// Each value indexes ColIndex. Length has to stay last because its value is the count of
		/// real names, which sizes ColIndex and bounds the header check loop.
		/// </summary>
		private enum ColNames
		{
			// Don't change the order of this list!
			code = 0,
			letter,

			weaponMod1Code,
			weaponMod2Code,
			weaponMod3Code,

			weaponMod1Param,
			weaponMod2Param,
			weaponMod3Param,

			weaponMod1Min,
			weaponMod2Min,
			weaponMod3Min,

			weaponMod1Max,
			weaponMod2Max,
			weaponMod3Max,

			helmMod1Code,
			helmMod2Code,
			helmMod3Code,

			helmMod1Param,
			helmMod2Param,
			helmMod3Param,

			helmMod1Min,
			helmMod2Min,
			helmMod3Min,

			helmMod1Max,
			helmMod2Max,
			helmMod3Max,

			shieldMod1Code,
			shieldMod2Code,
			shieldMod3Code,

			shieldMod1Param,
			shieldMod2Param,
			shieldMod3Param,

			shieldMod1Min,
			shieldMod2Min,
			shieldMod3Min,

			shieldMod1Max,
			shieldMod2Max,
			shieldMod3Max,

			Length // number of names in this enum
		}
	}
}
