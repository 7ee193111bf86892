/*
 * Reads data.xml from the working directory into runes, items, sets and skills, links set items
 * with their sets, prepares item names and rich text, then opens the main form with these
 * collections. When data.xml is absent the form still opens, with empty collections; any exception
 * that reaches Main is shown in an error box and the application ends.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MedianRSU
{
	static class Program
	{
		// The main entry point for the application.
		[STAThread]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		static void Main()
		{
			try
			{
				List<Rune> listRune = new List<Rune>();
				List<Item> listItem = new List<Item>();
				Dictionary<string, Set> dictSet = new Dictionary<string, Set>();
				List<SkillsItem> listSkill = new List<SkillsItem>();
				FileInfo file;
				XmlTextReader reader;

				file = new FileInfo("data.xml");
				if(file.Exists)
				{
					StreamReader streamReader = new StreamReader(file.OpenRead());
					reader = new XmlTextReader(streamReader);
					// External resources referenced by the XML are not resolved.
					reader.XmlResolver = null;
					while(reader.Read())
					{
						switch(reader.NodeType)
						{
							case XmlNodeType.Element:
								switch(reader.LocalName.ToUpperInvariant())
								{
									case "RUNES":
										// Builds one object per ITEM element of the section; the
										// loop ends at the first node that is neither an element
										// nor whitespace, such as the section's closing tag.
										while(reader.Read() && (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Whitespace))
										{
											if(reader.LocalName.ToUpperInvariant() == "ITEM")
											{
												listRune.Add(new Rune(reader));
											}
										}
										break;

									case "RUNEWORDS":
										while(reader.Read() && (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Whitespace))
										{
											if(reader.LocalName.ToUpperInvariant() == "ITEM")
											{
												listItem.Add(new RuneWord(reader));
											}
										}
										break;

									case "UNIQUES":
										while(reader.Read() && (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Whitespace))
										{
											if(reader.LocalName.ToUpperInvariant() == "ITEM")
											{
												listItem.Add(new Unique(reader));
											}
										}
										break;

									case "SETITEMS":
										while(reader.Read() && (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Whitespace))
										{
											if(reader.LocalName.ToUpperInvariant() == "ITEM")
											{
												listItem.Add(new SetItems(reader));
											}
										}
										break;

									case "SKILLS":
										while(reader.Read() && (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Whitespace))
										{
											if(reader.LocalName.ToUpperInvariant() == "ITEM")
											{
												listSkill.Add(new SkillsItem(reader));
											}
										}
										break;

									case "SETS":
										while(reader.Read() && (reader.NodeType == XmlNodeType.Element || reader.NodeType == XmlNodeType.Whitespace))
										{
											if(reader.LocalName.ToUpperInvariant() == "ITEM")
											{
												Set tmpSet = new Set(reader);
												// Sets are keyed by their index, so a later set with
												// the same index replaces the earlier one.
												dictSet[tmpSet.index] = tmpSet;
											}
										}
										break;
								}
								break;
						}
					}
					streamReader.Close();
				}

				foreach(Item x in listItem)
				{
					// Items whose rus is 2 are treated as set items; each is linked both ways with
					// its set, and items whose set index is unknown stay unlinked.
					if(x.rus == 2 && dictSet.ContainsKey(((SetItems)x).setIndex))
					{
						((SetItems)x).set = dictSet[((SetItems)x).setIndex];
						dictSet[((SetItems)x).setIndex].setItems.Add((SetItems)x);
					}
				}

				foreach(Item x in listItem)
				{
					// Escaped newline sequences in names become real line breaks before the rich
					// text is built, so the rich text sees the converted name.
					x.name = x.name.Replace("\\n", "\r\n");
					x.CreateRtf();
					x.CreateRtfInfo();
				}

				foreach(KeyValuePair<string, Set> pair in dictSet)
				{
					pair.Value.name = pair.Value.name.Replace("\\n", "\r\n");
				}

				// Orders skills by SkillsItem's own comparison before the form receives them.
				listSkill.Sort();

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);
				Application.Run(new Form1(listRune, listItem, dictSet, listSkill));
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Error: ", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
