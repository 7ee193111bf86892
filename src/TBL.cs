/*
 * Builds one key-to-text dictionary from tab-separated string files. string.txt,
 * expansionstring.txt and patchstring.txt must all exist; other.txt is optional. The files are
 * applied in that order, so a key in a later file replaces the same key from an earlier one. The
 * public table is the only result.
 */
using System.Collections.Generic;
using System.IO;

namespace MedianRSU
{
	internal class Tbl
	{
		string stringTBL;
		string expansionstringTBL;
		string patchstringTBL;
		string otherTBL;
		public Dictionary<string, string> table;
		
		// constructor
		public Tbl()
		{
			string path = Directory.GetCurrentDirectory();
			stringTBL = Path.Combine(path, "string.txt");
			expansionstringTBL = Path.Combine(path, "expansionstring.txt");
			patchstringTBL = Path.Combine(path, "patchstring.txt");
			otherTBL = Path.Combine(path, "other.txt");
			createTbl();
		}
		public Tbl(string s1, string s2, string s3)
		{
			stringTBL = s1; 
			expansionstringTBL = s2; 
			patchstringTBL = s3;
			otherTBL = Path.Combine(Directory.GetCurrentDirectory(), "other.txt");
			createTbl();
		}
		public Tbl(string s1, string s2, string s3, string s4)
		{
			stringTBL = s1; 
			expansionstringTBL = s2; 
			patchstringTBL = s3;
			otherTBL = s4;
			createTbl();
		}
		
		// Create lines TBL
		private void createTbl()
		{
			FileInfo f1 = new FileInfo(stringTBL);
			FileInfo f2 = new FileInfo(expansionstringTBL);
			FileInfo f3 = new FileInfo(patchstringTBL);
			FileInfo f4 = new FileInfo(otherTBL);
			// Only the first three files are required. If any of them is missing, nothing is read
			// and a FileNotFoundException is thrown.
			if (f1.Exists && f2.Exists && f3.Exists)
			{
				StreamReader s1 = new StreamReader(f1.OpenRead());
				StreamReader s2 = new StreamReader(f2.OpenRead());
				StreamReader s3 = new StreamReader(f3.OpenRead());

				try
				{
					table = new Dictionary<string, string>();
					Dictionary<string, string> T2 = new Dictionary<string, string>();

	
					//TBL processing. strings with same name replace values in previous table, including "X" 
					string line;
					string[] parts;
					char[] sep = new char[] {'\t'};
					while ((line = s1.ReadLine()) != null)
					{
						// Each line is split into at most 3 parts. The first part is the key and
						// the second is the value; a line without a tab is skipped.
						parts = line.Split(sep, 3);
						if (parts.Length >= 2) {
							// Within string.txt a repeated key keeps its last value.
							table[parts[0]] = parts[1];
						}
					}
					
					int csubtract = 0;
					while ((line = s2.ReadLine()) != null)
					{
						parts = line.Split(sep, 3);
						if (parts.Length >= 2) {
							// Within expansionstring.txt the first value of a key wins, except for
							// key "X", where every occurrence overwrites the previous one. The
							// seventh "X" line is also copied under "X-ETH".
							if (!T2.ContainsKey(parts[0]) || parts[0] == "X") {
								T2[parts[0]] = parts[1];
								if (parts[0] == "X") {
									csubtract++;
									if (csubtract == 7) {
										T2["X-ETH"] = parts[1];
									}
								}
							}
						}
					}
					// Merging after the whole file has been read lets the expansion values replace
					// string.txt values without affecting the first-wins rule inside this file.
					foreach (KeyValuePair<string, string> kvp in T2)
					{
						table[kvp.Key] = kvp.Value;
					}
					T2.Clear();
					
					// patchstring.txt follows the first-wins rule and then overrides both earlier
					// files.
					while ((line = s3.ReadLine()) != null)
					{
						parts = line.Split(sep, 3);
						if (parts.Length >= 2 && !T2.ContainsKey(parts[0])) {
							T2[parts[0]] = parts[1];
						}
					}
					foreach (KeyValuePair<string, string> kvp in T2)
					{
						table[kvp.Key] = kvp.Value;
					}
					T2.Clear();
					
					//other added	
					StreamReader s4;
					// When other.txt exists, it is read last with the same first-wins rule, so its
					// values override every other file.
					if (f4.Exists) {
						s4 = new StreamReader(f4.OpenRead());
						while ((line = s4.ReadLine()) != null)
						{
							parts = line.Split(sep, 3);
							if (parts.Length >= 2 && !T2.ContainsKey(parts[0])) {
								T2[parts[0]] = parts[1];
							}
						}
						foreach (KeyValuePair<string, string> kvp in T2)
						{
							table[kvp.Key] = kvp.Value;
						}
						s4.Close();
					}
					// Any key read from an empty first column is dropped from the result.
					table.Remove("");
				}
				finally
				{
					s1.Close();
					s2.Close();
					s3.Close();
				}
			}else{
				throw new FileNotFoundException("Missing file: string.txt,expansionstring.txt,patchstring.txt");
			}
		}	
	}
}
