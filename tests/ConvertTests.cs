/*
 * Tests the table converter and the main window against small made-up game tables. Tables.Write
 * lays out a tab-separated table, and Tables.Folder fills a fresh folder with every table the
 * converter reads. One test starts the program in that folder, clicks Convert, checks data.xml and
 * types.xml, and then starts again to see the new rows and types listed. The other tests build
 * TxtToXml inside the folder through InFolder, because it reads from the current directory. They
 * then check stat lines, skill and poison text, item-type inheritance and the override order of
 * the string tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using BrightIdeasSoftware;
using Xunit;

namespace MedianRSU.Tests
{
	/// <summary>
	/// Small made-up game tables: each is written with every column its reader needs, a row naming
	/// only the cells it fills.
	/// </summary>
	internal static class Tables
	{
		/// <summary>
		/// Columns are separated by commas, and "prop{1-3}" stands for prop1,prop2,prop3; a row is
		/// "column=value|column=value".
		/// </summary>
		public static void Write(string folder, string file, string columns, params string[] rows)
		{
			// Expands ranges in column names. "prop{1-3}" gives prop1, prop2, prop3, and
			// "aprop{1-5}a" gives aprop1a through aprop5a, because only the braces are replaced.
			List<string> names = new List<string>();
			foreach (string column in columns.Split(','))
			{
				Match range = Regex.Match(column, @"\{(\d+)-(\d+)\}");
				if (!range.Success)
					names.Add(column);
				else
					for (int i = int.Parse(range.Groups[1].Value); i <= int.Parse(range.Groups[2].Value); i++)
						names.Add(column.Replace(range.Value, i.ToString()));
			}
			List<string> lines = new List<string> { string.Join("\t", names) };
			foreach (string row in rows)
			{
				// Every cell starts empty and a row fills only the cells it names. A name absent
				// from the columns gives index -1 and throws. A value keeps only the text up to
				// any second '='.
				string[] cells = new string[names.Count];
				for (int i = 0; i < cells.Length; i++)
					cells[i] = "";
				foreach (string cell in row.Split('|'))
					cells[names.IndexOf(cell.Split('=')[0])] = cell.Split('=')[1];
				lines.Add(string.Join("\t", cells));
			}
			File.WriteAllLines(Path.Combine(folder, file), lines);
		}

		/// <summary>
		/// One column set shared by weapons.txt, armor.txt and misc.txt.
		/// </summary>
		const string Items = "code,type,type2,namestr,skipname,levelreq,hasinv,gemsockets,invwidth,invheight,gemapplytype,minac,maxac,block,durability,reqstr,nodurability,mindam,maxdam,strbonus,dexbonus,speed,normcode,ubercode,ultracode,2handmindam,2handmaxdam,minmisdam,maxmisdam,1or2handed,2handed,rangeadder,reqdex,minstack,maxstack,stackable";
		/// <summary>
		/// Written three times with "mod" replaced, giving weaponmod1code, helmmod1code,
		/// shieldmod1code and so on.
		/// </summary>
		const string Gem = "mod{1-3}code,mod{1-3}param,mod{1-3}min,mod{1-3}max";

		/// <summary>
		/// A folder holding every table that the converter reads, and settings.xml as shipped with
		/// item-type descriptions added.
		/// </summary>
		public static string Folder()
		{
			string folder = Running.Folder(null);
			// settings.xml is copied from the test binaries, and three ITEMTYPE descriptions are
			// inserted just before its closing tag.
			File.WriteAllText(Path.Combine(folder, "settings.xml"), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml")).Replace("</SETTINGS>",
				"<ITEMTYPE Code=\"amas\" Desc=\"Amazon Spears\" /><ITEMTYPE Code=\"tors\" Desc=\"Body Armor\" /><ITEMTYPE Code=\"shld\" Desc=\"Shields\" /></SETTINGS>"));
			File.WriteAllLines(Path.Combine(folder, "string.txt"), new[] {
				"ssw\tShort Sword", "qui\tQuilted Armor", "buc\tBuckler", "am1\tMaiden Spear", "r01\tEl Rune", "r02\tEld Rune", "Runeword1\tSteel",
				"Amazon\tAmazon", "AmaOnly\t(Amazon Only)", "Sorceress\tSorceress", "SorOnly\t(Sorceress Only)",
				"ModStr1i\tDefense", "ModStr1a\tto Strength", "ModStr1h\tto Attack Rating", "ModStr3g\tIncreased Chance of Blocking",
				"ModStr1g\tto Minimum Damage", "ModStr1f\tto Maximum Damage", "skillname0\tAttack", "skillname36\tFire Bolt", "skillname6\tMagic Arrow" });
			File.WriteAllText(Path.Combine(folder, "expansionstring.txt"), "");
			File.WriteAllText(Path.Combine(folder, "patchstring.txt"), "");
			// Eight types: weap over swor and amaw, amaw (class ama) over amas, armo over tors and
			// shld, and a lone rune.
			Write(folder, "itemtypes.txt", "ItemType,code,equiv1,equiv2,class,maxsock40",
				"code=weap", "ItemType=Sword|code=swor|equiv1=weap|maxsock40=3", "code=amaw|equiv1=weap|class=ama", "ItemType=Amazon Spear|code=amas|equiv1=amaw|maxsock40=4",
				"code=armo", "ItemType=Armor|code=tors|equiv1=armo|maxsock40=3", "ItemType=Shield|code=shld|equiv1=armo|maxsock40=3", "ItemType=Rune|code=rune");
			// gemapplytype is 0 for both weapons, 1 for the quilted armor and 2 for the buckler;
			// gemsockets 2 and 6 sit against their types' maxsock40 of 3 and 4.
			Write(folder, "weapons.txt", Items,
				"code=ssw|type=swor|namestr=ssw|hasinv=1|gemsockets=2|invwidth=1|invheight=3|gemapplytype=0|mindam=4|maxdam=12",
				"code=am1|type=amas|namestr=am1|hasinv=1|gemsockets=6|invwidth=2|invheight=4|gemapplytype=0|mindam=10|maxdam=20");
			Write(folder, "armor.txt", Items,
				"code=qui|type=tors|namestr=qui|hasinv=1|gemsockets=2|invwidth=2|invheight=3|gemapplytype=1|minac=20|maxac=30",
				"code=buc|type=shld|namestr=buc|hasinv=1|gemsockets=1|invwidth=2|invheight=2|gemapplytype=2|block=20");
			// Rune levels 11 and 35.
			Write(folder, "misc.txt", Items, "code=r01|type=rune|namestr=r01|levelreq=11", "code=r02|type=rune|namestr=r02|levelreq=35");
			Write(folder, "charstats.txt", "class,blockfactor,strallskills,strskilltab{1-3},strclassonly",
				"class=Amazon|strclassonly=AmaOnly", "class=Sorceress|strclassonly=SorOnly");
			// El gives +50 attack rating in weapons and +15 defense in helms; Eld gives +5
			// strength in weapons.
			Write(folder, "gems.txt", "code,letter," + Gem.Replace("mod", "weaponmod") + "," + Gem.Replace("mod", "helmmod") + "," + Gem.Replace("mod", "shieldmod"),
				"code=r01|letter=El|weaponmod1code=att|weaponmod1min=50|weaponmod1max=50|helmmod1code=ac|helmmod1min=15|helmmod1max=15",
				"code=r02|letter=Eld|weaponmod1code=str|weaponmod1min=5|weaponmod1max=5");
			// The second rune word has complete=0, so only Steel should reach data.xml.
			Write(folder, "runes.txt", "name,complete,server,itype{1-6},etype{1-3},rune{1-6},t1code{1-7},t1param{1-7},t1min{1-7},t1max{1-7}",
				"name=Runeword1|complete=1|itype1=swor|itype2=amas|rune1=r01|rune2=r02|t1code1=dmg%|t1min1=20|t1max1=20",
				"name=Unfinished|complete=0|itype1=swor|rune1=r01");
			Write(folder, "skills.txt", "skill,id,skilldesc,charclass",
				"skill=Attack|id=0|skilldesc=attack", "skill=Fire Bolt|id=1|skilldesc=fire bolt|charclass=sor", "skill=Magic Arrow|id=2|skilldesc=magic arrow|charclass=ama");
			Write(folder, "skilldesc.txt", "skilldesc,str name,str alt",
				"skilldesc=attack|str name=skillname0", "skilldesc=fire bolt|str name=skillname36", "skilldesc=magic arrow|str name=skillname6");
			Write(folder, "monstats.txt", "id,hcidx,namestr,montype", "id=skeleton1|hcidx=0|namestr=Skeleton|montype=skeleton");
			Write(folder, "montype.txt", "type,strsing,strplur", "type=skeleton|strsing=Skeleton|strplur=Skeletons");
			// The fourth unique has enabled=0, which leaves three uniques to convert.
			Write(folder, "uniqueitems.txt", "index,enabled,lvl req,code,prop{1-12},par{1-12},min{1-12},max{1-12}",
				"index=Bladebone (2)|enabled=1|lvl req=30|code=ssw|prop1=dmg%|min1=80|max1=120|prop2=dmg-min|min2=3|max2=3|prop3=dmg-max|min3=7|max3=7",
				"index=Vipermagi|enabled=1|lvl req=29|code=qui|prop1=ac|min1=15|max1=15",
				"index=Umbral Disk|enabled=1|lvl req=9|code=buc|prop1=block|min1=10|max1=10",
				"index=Disabled|enabled=0|lvl req=1|code=buc");
			Write(folder, "setitems.txt", "index,set,item,lvl req,add func,prop{1-9},par{1-9},min{1-9},max{1-9},aprop{1-5}a,apar{1-5}a,amin{1-5}a,amax{1-5}a,aprop{1-5}b,apar{1-5}b,amin{1-5}b,amax{1-5}b",
				"index=Sigon's Sabre|set=Sigon|item=ssw|lvl req=6|add func=2|prop1=dmg%|min1=50|max1=50|aprop1a=ac|amin1a=15|amax1a=15|aprop1b=dmg-max|amin1b=6|amax1b=6",
				"index=Sigon's Shelter|set=Sigon|item=qui|lvl req=6|prop1=ac|min1=25|max1=25");
			Write(folder, "sets.txt", "index,name,fcode{1-8},fparam{1-8},fmin{1-8},fmax{1-8},pcode{2-5}a,pparam{2-5}a,pmin{2-5}a,pmax{2-5}a,pcode{2-5}b,pparam{2-5}b,pmin{2-5}b,pmax{2-5}b",
				"index=Sigon|name=Sigon's Complete Steel|pcode2a=att|pmin2a=50|pmax2a=50|fcode1=str|fmin1=10|fmax1=10");
			Write(folder, "properties.txt", "code,stat{1-7},func{1-7},set{1-7},val{1-7}",
				"code=ac|stat1=armorclass|func1=1", "code=str|stat1=strength|func1=1", "code=att|stat1=tohit|func1=1", "code=block|stat1=toblock|func1=1",
				"code=dmg%|func1=7", "code=dmg-min|stat1=mindamage|func1=5", "code=dmg-max|stat1=maxdamage|func1=6",
				"code=skill|stat1=item_singleskill|func1=22", "code=skill-rand|stat1=item_singleskill|func1=12",
				"code=dmg-pois|stat1=poisonmindam|func1=15|stat2=poisonmaxdam|func2=16|stat3=poisonlength|func3=17", "code=pois-min|stat1=poisonmindam|func1=15|stat2=poisonlength|func2=17");
			// Only the stats the properties above use. The poison stats carry no description
			// columns.
			Write(folder, "itemstatcost.txt", "stat,id,descpriority,descfunc,descval,descstrpos,descstrneg,descstr2,dgrp,dgrpfunc,dgrpval,dgrpstrpos,dgrpstrneg,dgrpstr2,op,op param",
				"stat=armorclass|id=31|descpriority=71|descfunc=1|descval=1|descstrpos=ModStr1i|descstrneg=ModStr1i",
				"stat=strength|id=0|descpriority=67|descfunc=1|descval=1|descstrpos=ModStr1a|descstrneg=ModStr1a",
				"stat=tohit|id=19|descpriority=115|descfunc=1|descval=1|descstrpos=ModStr1h|descstrneg=ModStr1h",
				"stat=toblock|id=20|descpriority=134|descfunc=2|descval=1|descstrpos=ModStr3g|descstrneg=ModStr3g",
				"stat=mindamage|id=21|descpriority=126|descfunc=1|descval=1|descstrpos=ModStr1g|descstrneg=ModStr1g",
				"stat=maxdamage|id=22|descpriority=127|descfunc=1|descval=1|descstrpos=ModStr1f|descstrneg=ModStr1f",
				"stat=item_singleskill|id=107|descpriority=81|descfunc=27|descval=1",
				"stat=poisonmindam|id=57|descpriority=92", "stat=poisonmaxdam|id=58", "stat=poisonlength|id=59");
			return folder;
		}
	}

	public class ConvertTests
	{
		static XmlElement Item(XmlDocument data, string section, string attribute, string value)
		{
			// Finds one ITEM under the section whose attribute equals value; the value is put
			// inside double quotes in the XPath.
			return (XmlElement)data.SelectSingleNode("/DATA/" + section + "/ITEM[@" + attribute + "=\"" + value + "\"]");
		}

		static string[] Lines(string text)
		{
			// Splits on CRLF after trimming the whole text, then trims each line.
			return Array.ConvertAll(text.Trim().Split(new[] { "\r\n" }, StringSplitOptions.None), line => line.Trim());
		}

		[Fact]
		public void ConvertWritesDataAndTypesThatTheNextStartLists()
		{
			string folder = Tables.Folder();
			// Compares the message the Convert click shows with the success text from
			// ButtonConvert_Click.
			Running.Program(folder, form =>
				Assert.Contains("data.xml and types.xml were written", Running.Dismiss(Running.Find<Button>(form, "buttonConvert").PerformClick)));

			XmlDocument data = new XmlDocument();
			data.Load(Path.Combine(folder, "data.xml"));
			XmlElement rune = Item(data, "RUNES", "Code", "r02");
			// Eld's level, 35, comes from misc.txt and its weapon line, +5 to Strength, comes from
			// gems.txt.
			Assert.Equal("Eld Rune|Eld|35|2|0000000000000002|+5 to Strength", string.Join("|", rune.GetAttribute("Name"), rune.GetAttribute("NameStr"), rune.GetAttribute("Level"), rune.GetAttribute("Tiers"), rune.GetAttribute("RuneFlag"), rune.GetAttribute("WeaponDesc")));
			Assert.Equal("1", Item(data, "RUNES", "Code", "r01").GetAttribute("Tiers"));

			Assert.Single(data.SelectNodes("/DATA/RUNEWORDS/ITEM"));
			XmlElement runeword = Item(data, "RUNEWORDS", "Name", "Steel");
			// Steel's level equals Eld's 35, the higher of its two runes. Its type text joins the
			// descriptions of itype1 swor and itype2 amas.
			Assert.Equal("ElEld|El|Eld|Amazon Spears/Sword|35|0000000000000003", string.Join("|", runeword.GetAttribute("RuneName"), runeword.GetAttribute("R0"), runeword.GetAttribute("R1"), runeword.GetAttribute("Type"), runeword.GetAttribute("Level"), runeword.GetAttribute("RuneFlag")));
			// Its own +20% line is followed by the weapon mods of El (+50 attack rating) and Eld
			// (+5 strength).
			Assert.Equal(new[] { "+20% Enhanced Damage", "+50 to Attack Rating", "+5 to Strength" }, Lines(runeword.InnerText));

			Assert.Equal(3, data.SelectNodes("/DATA/UNIQUES/ITEM").Count);
			XmlElement unique = Item(data, "UNIQUES", "Name", "Bladebone (2)");
			Assert.Equal("00000002|Short Sword|30", string.Join("|", unique.GetAttribute("Grade"), unique.GetAttribute("ItemName"), unique.GetAttribute("Level")));
			// dmg-min 3 and dmg-max 7 merge into one "Adds 3-7 damage." line.
			Assert.Equal(new[] { "+80-120% Enhanced Damage", "Adds 3-7 damage." }, Lines(unique.InnerText));
			// Short Sword 4-12 with +80-120% plus the flat 3 and 7: 4×1.8+3=10.2 and 4×2.2+3=11.8
			// give 10-11; 12×1.8+7=28.6 and 12×2.2+7=33.4 give 28-33. The averages are
			// (10+28)/2=19 and (11+33)/2=22.
			Assert.Equal(new[] { @"One-Hand Damage.:\blue; (10-11) To (28-33) \white;(19-22 Avg)" }, Lines(unique.GetAttribute("ItemDesc")));
			// Bladebone (2) gets bit 1 << 1, the "(2)" entry of Form1's grades. Vipermagi has no
			// grade marker and gets 1 << 7, the "Other" entry.
			Assert.Equal("00000080", Item(data, "UNIQUES", "Name", "Vipermagi").GetAttribute("Grade"));

			XmlElement set = Item(data, "SETS", "Index", "Sigon");
			Assert.Equal("Sigon's Complete Steel", set.GetAttribute("CheckName"));
			Assert.Equal("+50 to Attack Rating (2 items)", set["DESCP"].InnerText.Trim());
			Assert.Equal("+10 to Strength", set["DESCF"].InnerText.Trim());
			XmlElement setItem = Item(data, "SETITEMS", "Name", "Sigon's Sabre");
			Assert.Equal("Sigon|Short Sword|6", string.Join("|", setItem.GetAttribute("SetIndex"), setItem.GetAttribute("ItemName"), setItem.GetAttribute("Level")));
			Assert.Equal(new[] { "+50% Enhanced Damage" }, Lines(setItem["DESCB"].InnerText));
			Assert.Equal(new[] { "+6 to Maximum Damage  (Complete Set)", "+15 Defense (Complete Set)" }, Lines(setItem["DESCS"].InnerText));

			// Ids are padded to three digits, and Class comes from the charclass column, empty for
			// Attack.
			Assert.Equal(new[] { "000 Attack ", "001 Fire Bolt sor", "002 Magic Arrow ama" }, Array.ConvertAll(new List<XmlElement>(Elements(data.SelectNodes("/DATA/SKILLS/ITEM"))).ToArray(), skill => skill.GetAttribute("Id") + " " + skill.GetAttribute("Name") + " " + skill.GetAttribute("Class")));

			XmlDocument types = new XmlDocument();
			types.Load(Path.Combine(folder, "types.xml"));
			// One ITEMTYPE per row of itemtypes.txt.
			Assert.Equal(8, types.SelectNodes("/ITEMTYPESINFO/ITEMTYPE").Count);

			Running.Program(folder, form => {
				ObjectListView list = Running.Find<ObjectListView>(form, "objectListView1");
				// One rune word, three uniques and two set items. The combo holds the catch-all
				// entry plus the eight types.
				Assert.Equal(6, list.Items.Count);
				// SubItems[3] is the Info column.
				Assert.Equal("Steel|Amazon Spears/Sword", list.Items[0].Text + "|" + list.Items[0].SubItems[3].Text);
				Assert.Equal(9, Running.Find<ComboBox>(form, "comboBoxType").Items.Count);
			});
		}

		static IEnumerable<XmlElement> Elements(XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
				yield return (XmlElement)node;
		}

		[Fact]
		public void AMissingTableOrABadHeaderIsNamedAndTheWindowStaysOpen()
		{
			string folder = Tables.Folder();
			// Without sets.txt the converter names the missing file. A sets.txt that keeps only
			// its index and name columns is then rejected by its header. Neither attempt writes
			// data.xml.
			File.Delete(Path.Combine(folder, "sets.txt"));
			Running.Program(folder, form => {
				Button convert = Running.Find<Button>(form, "buttonConvert");
				Assert.Equal("Missing file: sets.txt", Running.Dismiss(convert.PerformClick));
				Tables.Write(folder, "sets.txt", "index,name", "index=Sigon|name=Sigon's Complete Steel");
				Assert.Equal("Header of sets.txt not found or invalid", Running.Dismiss(convert.PerformClick));
				Assert.True(form.Visible);
			});
			Assert.False(File.Exists(Path.Combine(folder, "data.xml")));
		}

		static T InFolder<T>(string folder, Func<T> action)
		{
			// The current directory is restored in finally, so a throwing action does not leave
			// later tests in the wrong folder.
			string before = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			try { return action(); }
			finally { Environment.CurrentDirectory = before; }
		}

		[Fact]
		public void StatLinesAddEachFlatBonusOnceAndCountBonusesRunOnTheirOwnRow()
		{
			string folder = Tables.Folder();
			XmlDocument data = InFolder(folder, () => {
				new TxtToXml().Transform();
				XmlDocument written = new XmlDocument();
				written.Load("data.xml");
				return written;
			});
			// Quilted Armor's 20-30 plus the unique's +15 defense gives 35 To 45.
			Assert.Equal(new[] { @"Defense.:\blue; 35 To 45 \white;(20-30 Base Def)" }, Lines(Item(data, "UNIQUES", "Name", "Vipermagi").GetAttribute("ItemDesc")));
			// The buckler's block of 20 plus the unique's +10 gives 30%.
			Assert.Equal(new[] { @"Chance to Block.:\blue; 30% \white;" }, Lines(Item(data, "UNIQUES", "Name", "Umbral Disk").GetAttribute("ItemDesc")));
			// Short Sword 4-12 with +50% gives 6-18, average 12. The second row adds the set's +6
			// maximum: 12×1.5+6=24, so 6-24, average 15.
			Assert.Equal(new[] { @"One-Hand Damage.:\blue; 6 To 18 \white;(12 Avg)", @"One-Hand Damage.:\green; 6 To 24 \white;(15 Avg) (2 items)" },
				Lines(Item(data, "SETITEMS", "Name", "Sigon's Sabre").GetAttribute("ItemDesc")));
		}

		[Fact]
		public void SkillPropertiesTakeTheClassOfTheirOwnSkillAndStayInsideTheList()
		{
			TxtToXml converter = InFolder(Tables.Folder(), () => new TxtToXml());
			// Builds the text of one property from its code, param and a single min/max pair.
			Func<string, string, int, int, string> desc = (code, param, min, max) => converter.GetDesc(new[] { code }, new[] { param }, new int[,] { { min, max } });
			// For skill-rand the min-max pair bounds the skill ids. 2-2 is Magic Arrow alone, with
			// its Amazon class. 1-2 spans Fire Bolt (sor) and Magic Arrow (ama), so the text falls
			// back to Class Only. For skill, a param of 3 names no skill and yields empty text.
			Assert.Equal("+1 To Magic Arrow (Amazon Only)", desc("skill-rand", "1", 2, 2));
			Assert.Equal("+3 To Magic Arrow (Amazon Only)", desc("skill-rand", "3", 2, 2));
			Assert.Equal("+1 To Random Skill (2-3) (Amazon Only)", desc("skill-rand", "1", 2, 3));
			Assert.Equal("+1 To Random Skill (1-2) (Class Only)", desc("skill-rand", "1", 1, 2));
			Assert.Equal("+1 To Magic Arrow (Amazon Only)", desc("skill", "2", 1, 1));
			Assert.Equal("", desc("skill", "3", 1, 1));
		}

		[Fact]
		public void PoisonDamageIsTheTotalOverItsLengthInSeconds()
		{
			TxtToXml converter = InFolder(Tables.Folder(), () => new TxtToXml());
			// With length param 75, the range 512-1024 is expected as 6-12 over 3 seconds. The
			// single-stat pois-min with 512 gives +6.
			Assert.Equal("Adds 6-12 poison damage over 3 seconds", converter.GetDesc(new[] { "dmg-pois" }, new[] { "75" }, new int[,] { { 512, 1024 } }).Trim());
			Assert.Equal("+6 to minimum poison damage over 3 seconds", converter.GetDesc(new[] { "pois-min" }, new[] { "75" }, new int[,] { { 512, 512 } }).Trim());
		}

		[Fact]
		public void ItemTypesTakeClassFromParentsAndDescriptionAndSocketsFromChildren()
		{
			ItemTypeList types = InFolder(Tables.Folder(), () => new TxtToXml()).itemTypeList;
			ItemType spear = types.table["amas"];
			// amas has no class of its own and takes ama from its parent amaw. The name and
			// "(Amazon Only)" come from charstats.txt through string.txt; swor, under weap, gets
			// none.
			Assert.Equal("ama|1|Amazon|(Amazon Only)", string.Join("|", spear.ClassCode, spear.ClassFlag, spear.ClassName, spear.ClassDesc));
			Assert.Equal("", types.table["swor"].ClassCode);
			// weap joins its children's descriptions, while amaw, without one in settings.xml,
			// takes its single child's.
			Assert.Equal("Amazon Spears/Sword", types.table["weap"].Desc);
			Assert.Equal("Amazon Spears", types.table["amaw"].Desc);
			Assert.Equal("Sword", types.table["swor"].Desc);

			ItemType weapon = types.table["weap"], armor = types.table["armo"];
			// Socket kinds follow gemapplytype of the items beneath: 0 under weap, 1 and 2 under
			// armo, and none under rune.
			Assert.True(weapon.GemSocketWeapon && !weapon.GemSocketArmor && !weapon.MultiGemSocket);
			Assert.True(armor.GemSocketArmor && armor.GemSocketShield && armor.MultiGemSocket && !armor.GemSocketWeapon);
			Assert.False(types.table["rune"].GemSocketWeapon || types.table["rune"].GemSocketArmor);
			// swor stops at 2 though maxsock40 is 3, matching the Short Sword's 2 sockets. amas
			// stops at 4 though its spear has 6. weap takes 4, the larger of its children.
			Assert.Equal(2, types.table["swor"].MaxSocket);
			Assert.Equal(4, spear.MaxSocket);
			Assert.Equal(4, weapon.MaxSocket);
			// A parent's Flag ORs its own FlagSelf with that of every type below it.
			Assert.Equal(types.table["swor"].FlagSelf | types.table["amas"].FlagSelf | types.table["amaw"].FlagSelf | weapon.FlagSelf, weapon.Flag);
		}

		[Fact]
		public void LaterStringTablesOverrideEarlierOnes()
		{
			string folder = Running.Folder(null);
			Func<string, string[], string> write = (name, lines) => { string path = Path.Combine(folder, name); File.WriteAllLines(path, lines); return path; };
			// Within one file "a" appears twice and "X" eight times.
			List<string> expansion = new List<string> { "a\texpansion a", "a\tsecond expansion a", "c\texpansion c" };
			for (int i = 1; i <= 8; i++)
				expansion.Add("X\tx" + i);
			Tbl tbl = new Tbl(
				write("string.txt", new[] { "a\tstring a", "b\tstring b", "c\tstring c", "d\tstring d", "no tab here", "\tstarts with a tab" }),
				write("expansionstring.txt", expansion.ToArray()),
				write("patchstring.txt", new[] { "c\tpatch c", "c\tsecond patch c", "d\tpatch d" }),
				write("other.txt", new[] { "d\tother d" }));
			// A key in a later file replaces the earlier one: c from patchstring.txt and d from
			// other.txt. Within a file the first "a" and the first "c" win. The eight X rows leave
			// x8 under X and x7 under X-ETH.
			Assert.Equal("expansion a|string b|patch c|other d|x8|x7", string.Join("|", tbl.table["a"], tbl.table["b"], tbl.table["c"], tbl.table["d"], tbl.table["X"], tbl.table["X-ETH"]));
			// A line without a tab and a line starting with a tab add no key.
			Assert.False(tbl.table.ContainsKey("") || tbl.table.ContainsKey("no tab here"));
		}
	}
}
