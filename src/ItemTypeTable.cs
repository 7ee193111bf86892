/*
 * Builds a dictionary of item types by merging itemtypes.txt with settings.xml, using the Tbl
 * table for default class text. CreateTable first collects CLASS and ITEMTYPE elements from the
 * XML. It then fills in default description and name strings for seven class codes whose Desc was
 * empty. Next it reads the tab-separated item type rows, and last it copies class text and flag,
 * plus any replacement description, onto each row. Both files must exist. On any exception the
 * table is emptied and the exception rethrown, so a failed build leaves no partial rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
///Itemtypestable
/// </summary>
namespace MedianRSU
{
	/// <summary>
	/// Class data from a CLASS element; flag comes from the element's hexadecimal Flag attribute.
	/// </summary>
	class ITTCClass
	{
		public string classCode, classDesc, className;
		public byte flag;

		public ITTCClass()
		{
			classCode = "";
			classDesc = "";
			className = "";
			flag = 0x00;
		}
	}

	/// <summary>
	/// Per-item-type description override from an ITEMTYPE element.
	/// </summary>
	class ITTSettings
	{
		public string code;
		public string desc;

		public ITTSettings()
		{
			code = "";
			desc = "";
		}
	}

	class ITTItem
	{
		public string code;
		public string parent1;
		public string parent2;
		public string desc;
		public string classCode;
		public string classDesc;
		public string className;
		public int maxSock;
		public byte classFlag;

		public ITTItem()
		{
			code = "";
			parent1 = "";
			parent2 = "";
			desc = "";
			classCode = "";
			classDesc = "";
			className = "";
			maxSock = 0;
			classFlag = 0x00;
		}

		/// <summary>
		/// desc starts as the type's name from itemtypes.txt (d); a Desc in settings.xml replaces it.
		/// </summary>
		public ITTItem(string c, string p1, string p2, string cc, string d, int i)
		{
			code = c;
			parent1 = p1;
			parent2 = p2;
			classCode = cc;
			desc = d;
			classDesc = "";
			className = "";
			maxSock = i;
			classFlag = 0x00;
		}
	}

	class ItemTypeTable
	{
		/// <summary>
		/// Paths fixed by the constructor and read once by CreateTable.
		/// </summary>
		private string settings_xml, itemTypes_txt;
		public Dictionary<string, ITTItem> table = new Dictionary<string, ITTItem>();
		/// <summary>
		/// Translation source for the default class strings; it must be set before CreateTable
		/// runs.
		/// </summary>
		private Tbl tbl;

		/// <summary>
		/// Create new table from default source files
		/// </summary>
		public ItemTypeTable(Tbl t)
		{
			string curDir = Directory.GetCurrentDirectory();

			settings_xml = Path.Combine(curDir, "settings.xml");
			itemTypes_txt = Path.Combine(curDir, "itemtypes.txt");

			tbl = t;
			this.CreateTable();
		}

		/// <summary>
		/// Create new table
		/// </summary>
		public ItemTypeTable(Tbl t, string s1, string s2)
		{
			settings_xml = s1;
			itemTypes_txt = s2;

			tbl = t;
			this.CreateTable();
		}

		private void XMLtoITTCClass(XmlReader reader, Dictionary<string, ITTCClass> dico)
		{
			// Elements without a Code attribute are ignored.
			string code = reader.GetAttribute("Code");

			if (code != null)
			{
				ITTCClass ittcClass = new ITTCClass();

				// The key is lowercased and trimmed, and a repeated code keeps its last element.
				ittcClass.classCode = code.ToLowerInvariant().Trim();
				ittcClass.classDesc = reader.GetAttribute("Desc") ?? "";
				ittcClass.className = reader.GetAttribute("Name") ?? "";

				try
				{
					// The Flag attribute is parsed as hex, so "1F" gives 31. A missing, non-hex or
					// out-of-range value throws, and the catch turns it into 0.
					ittcClass.flag = Byte.Parse(reader.GetAttribute("Flag"), System.Globalization.NumberStyles.HexNumber);
				}
				catch (Exception)
				{
					ittcClass.flag = 0;
				}

				dico[ittcClass.classCode] = ittcClass;
			}

			return;
		}

		private void XMLtoITTSettings(XmlReader reader, Dictionary<string, ITTSettings> dico)
		{
			string code = reader.GetAttribute("Code");

			if (code != null)
			{
				ITTSettings ittSettings = new ITTSettings();

				// Lowercased and trimmed like class codes, and the later element wins on a
				// repeated code.
				ittSettings.code = code.ToLowerInvariant().Trim();
				ittSettings.desc = reader.GetAttribute("Desc") ?? "";

				dico[ittSettings.code] = ittSettings;
			}

			return;
		}

		private void CreateTable()
		{
			StreamReader settingsReader = null, itemTypesReader = null;
			try
			{
				FileInfo f1 = new FileInfo(itemTypes_txt);
				FileInfo f2 = new FileInfo(settings_xml);

				if (f1.Exists && f2.Exists)
				{
					settingsReader = new StreamReader(f2.OpenRead());
					itemTypesReader = new StreamReader(f1.OpenRead());

					XmlTextReader reader = new XmlTextReader(settingsReader);
					// With the resolver cleared, external DTDs and entities are not fetched while
					// reading.
					reader.XmlResolver = null;

					Dictionary<string, ITTCClass> dicoClass = new Dictionary<string, ITTCClass>();
					Dictionary<string, ITTSettings> dicoSettings = new Dictionary<string, ITTSettings>();

					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							// Element names match case-insensitively; all other elements, and all
							// attributes except those read, are skipped.
							switch (reader.LocalName.ToUpperInvariant())
							{
								case "CLASS":
									this.XMLtoITTCClass(reader, dicoClass);
									break;
								case "ITEMTYPE":
									this.XMLtoITTSettings(reader, dicoSettings);
									break;
								default:
									break;
							}
						}
					}

					foreach (KeyValuePair<string, ITTCClass> kp in dicoClass)
					{
						// Only a class whose Desc was empty gets defaults, and then its Name is
						// replaced too, even if settings.xml gave one. Changing the values' fields
						// during the loop is allowed because the dictionary's keys are not
						// changed.
						if (kp.Value.classDesc == "")
						{
							switch (kp.Key)
							{
								case "ama":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("AmaOnly") ? tbl.table["AmaOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Amazon") ? tbl.table["Amazon"] : "";
									break;
								case "pal":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("PalOnly") ? tbl.table["PalOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Paladin") ? tbl.table["Paladin"] : "";
									break;
								case "sor":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("SorOnly") ? tbl.table["SorOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Sorceress") ? tbl.table["Sorceress"] : "";
									break;
								case "nec":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("NecOnly") ? tbl.table["NecOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Necromancer") ? tbl.table["Necromancer"] : "";
									break;
								case "dru":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("DruOnly") ? tbl.table["DruOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Druid") ? tbl.table["Druid"] : "";
									break;
								case "bar":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("BarOnly") ? tbl.table["BarOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Barbarian") ? tbl.table["Barbarian"] : "";
									break;
								case "ass":
									dicoClass[kp.Key].classDesc = tbl.table.ContainsKey("AssOnly") ? tbl.table["AssOnly"] : "";
									dicoClass[kp.Key].className = tbl.table.ContainsKey("Assassin") ? tbl.table["Assassin"] : "";
									break;
							}
						}
					}

					// header

					int codeIndex = -1, p1Index = -1, p2Index = -1, classIndex = -1, maxsockIndex = -1, maxIndex = 0;

					char[] delimiter = { '\t' };

					string[] strArray;

					// The first line of itemtypes.txt must be the header; an empty file makes
					// ReadLine return null and Split throw.
					strArray = itemTypesReader.ReadLine().Split(delimiter);

					for (int i = 0; i < strArray.Length; i++)
					{
						switch (strArray[i].ToLower().Trim())
						{
							case "code": codeIndex = i; break;
							case "equiv1": p1Index = i; break;
							case "equiv2": p2Index = i; break;
							case "class": classIndex = i; break;
							case "maxsock40": maxsockIndex = i; break;
						}
					}

					if (codeIndex < 0 || p1Index < 0 || p2Index < 0 || classIndex < 0 || maxsockIndex < 0) { throw new ApplicationException("Header of itemtypes.txt not found or invalid"); }
					// maxIndex is the right-most required column and is used to reject short rows.
					maxIndex = Math.Max(codeIndex, Math.Max(p1Index, Math.Max(p2Index, Math.Max(maxsockIndex, classIndex))));

					// body

					while (itemTypesReader.Peek() >= 0)
					{
						// This split has no limit, so every tab yields a piece.
						strArray = itemTypesReader.ReadLine().Split(delimiter);

						if (strArray.Length > maxIndex && strArray[codeIndex] != "")
						{
							int x;
							// A repeated code replaces the earlier row. The desc argument is
							// always column 0, whatever its header. A maxsock cell that does not
							// parse gives 0.
							table[strArray[codeIndex]] = new ITTItem(strArray[codeIndex], strArray[p1Index], strArray[p2Index], strArray[classIndex], strArray[0], int.TryParse(strArray[maxsockIndex], out x) ? x : 0);
						}
					}


					// complete items with settings.xml info

					foreach (KeyValuePair<string, ITTItem> kp in table)
					{
						ITTCClass value;
						// Codes in both XML dictionaries are lowercased and trimmed, but these
						// lookups use the raw cells, so only codes already in that form find a
						// match.
						if (dicoClass.TryGetValue(table[kp.Key].classCode, out value))
						{
							table[kp.Key].classDesc = value.classDesc;
							table[kp.Key].className = value.className;
							table[kp.Key].classFlag = value.flag;
						}

						ITTSettings value2;
						if (dicoSettings.TryGetValue(table[kp.Key].code, out value2))
						{
							// A non-empty Desc in settings.xml replaces the name from itemtypes.txt;
							// an empty one keeps it.
							if (value2.desc != "") { table[kp.Key].desc = value2.desc; }
						}

					}
				}
				else
				{
					// Thrown inside the try, so the catch below still clears the table before the
					// exception propagates.
					throw new FileNotFoundException("Missing file: itemtypes.txt,settings.xml");
				}
			}
			catch
			{
				// This clears rows added before the failure.
				table.Clear();
				throw;
			}
			finally
			{
				// Each reader is closed only if it was opened, since the exception may come before
				// either is created.
				if (settingsReader != null) { settingsReader.Close(); }
				if (itemTypesReader != null) { itemTypesReader.Close(); }
			}
		}
	}
}
