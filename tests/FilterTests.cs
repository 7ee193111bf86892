/*
 * Runs the program against a small data.xml and types.xml in a temporary folder, changes each
 * filter control, and compares the visible rows with the items expected to remain. Other tests add
 * text filters through the form's buttons, including an invalid regex whose message box is caught
 * and closed. The last test calls EnhancedDamageFilter directly on one-item descriptions, without
 * a window. Every form test resets the control it changed before moving on, so each expected list
 * differs from All only by the control under test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

namespace MedianRSU.Tests
{
	public class FilterTests
	{
		/// <summary>
		/// Six items can become rows: two runewords, two uniques and two set items; runes and sets
		/// only fill the filter lists. The levels run from 3 to 80, and each item is given to show
		/// up in exactly one of the cases below.
		/// </summary>
		const string DataXml = @"<?xml version=""1.0""?>
<DATA>
<RUNES>
<ITEM Name=""El Rune"" NameStr=""El"" Code=""r01"" WeaponDesc=""+50 to Attack Rating"" ArmorDesc=""+15 Defense"" ShieldDesc=""+15 Defense"" Level=""11"" RuneFlag=""1"" />
<ITEM Name=""Eld Rune"" NameStr=""Eld"" Code=""r02"" Level=""15"" RuneFlag=""2"" />
</RUNES>
<RUNEWORDS>
<ITEM Name=""Steel"" R0=""El"" R1=""Eld"" Level=""15"" ItemFlag=""1"" RuneFlag=""3"">
+150% Enhanced Damage
</ITEM>
<ITEM Name=""Nadir"" R0=""Eld"" Level=""10"" ItemFlag=""2"" RuneFlag=""2"">
+50% Enhanced Defense
</ITEM>
</RUNEWORDS>
<UNIQUES>
<ITEM Name=""Bladebone"" ItemName=""Short Sword"" Level=""30"" Grade=""2"" ItemFlag=""1"">
+100% Enhanced Damage
</ITEM>
<ITEM Name=""Thundergod"" ItemName=""Belt"" Level=""80"" Grade=""40"" ItemFlag=""4"">
+30% Enhanced Damage
</ITEM>
</UNIQUES>
<SETITEMS>
<ITEM Name=""Sigon's Visor"" SetIndex=""Sigon"" Level=""6"" ItemFlag=""2""><DESCB>
+25 Defense
</DESCB></ITEM>
<ITEM Name=""Arctic Horn"" SetIndex=""Arctic"" Level=""3"" ItemFlag=""1""><DESCB>
+20% Enhanced Damage
</DESCB></ITEM>
</SETITEMS>
<SETS>
<ITEM Name=""Sigon's Complete Steel"" Index=""Sigon""><DESCP>
+10 Defense (2 items)
</DESCP></ITEM>
<ITEM Name=""Arctic Gear"" Index=""Arctic""><DESCP>
+5 to Strength (2 items)
</DESCP></ITEM>
</SETS>
</DATA>";

		/// <summary>
		/// Two item type codes, giving the type box its entries after the first.
		/// </summary>
		const string TypesXml = @"<?xml version=""1.0""?>
<ITEMTYPESINFO>
<ITEMTYPE Code=""swor"" Flag=""0000000000000000000000000000000000000000000000000000000000000001"" ClassFlag=""00"" />
<ITEMTYPE Code=""helm"" Flag=""0000000000000000000000000000000000000000000000000000000000000002"" ClassFlag=""00"" />
</ITEMTYPESINFO>";

		/// <summary>
		/// Joins the row texts in display order, so the assertions check order as well as
		/// membership.
		/// </summary>
		static string Shown(Form1 form)
		{
			List<string> names = new List<string>();
			foreach (ListViewItem row in Running.Find<ObjectListView>(form, "objectListView1").Items)
				names.Add(row.Text);
			return string.Join(",", names);
		}

		/// <summary>
		/// Compares against the displayed text of each entry; when nothing matches it changes
		/// nothing, so a renamed entry shows up only as a wrong list in the next assertion.
		/// </summary>
		static void Check(Form1 form, string list, string entry, bool check)
		{
			CheckedListBox box = Running.Find<CheckedListBox>(form, list);
			for (int i = 0; i < box.Items.Count; i++)
				if (box.Items[i].ToString() == entry)
					box.SetItemChecked(i, check);
		}

		/// <summary>
		/// Running.Folder writes data.xml; types.xml is added next to it before the program starts.
		/// </summary>
		static string Folder()
		{
			string folder = Running.Folder(DataXml);
			File.WriteAllText(Path.Combine(folder, "types.xml"), TypesXml);
			return folder;
		}

		/// <summary>
		/// Runewords first, then uniques, then set items, each in data order.
		/// </summary>
		const string All = "Steel,Nadir,Bladebone,Thundergod,Sigon's Visor,Arctic Horn";

		[Fact]
		public void EachFilterControlHidesTheRightItems()
		{
			Running.Program(Folder(), form => {
				Assert.Equal(All, Shown(form));

				CheckBox uniques = Running.Find<CheckBox>(form, "checkBoxUniques");
				uniques.Checked = false;
				// Only the two uniques disappear.
				Assert.Equal("Steel,Nadir,Sigon's Visor,Arctic Horn", Shown(form));
				uniques.Checked = true;

				NumericUpDown min = Running.Find<NumericUpDown>(form, "numericUpDownLevelMin");
				NumericUpDown max = Running.Find<NumericUpDown>(form, "numericUpDownLevelMax");
				// The maximum starts at 80, the highest Level in DataXml.
				Assert.Equal(80, max.Value);
				min.Value = 10;
				max.Value = 30;
				// Both bounds are inclusive: Nadir at 10 and Bladebone at 30 stay, while levels 3,
				// 6 and 80 drop out.
				Assert.Equal("Steel,Nadir,Bladebone", Shown(form));
				min.Value = 0;
				max.Value = 80;

				ComboBox type = Running.Find<ComboBox>(form, "comboBoxType");
				// Two codes from types.xml plus one entry before them at index 0, which is used
				// below to undo the choice.
				Assert.Equal(3, type.Items.Count);
				Assert.Equal("helm", type.Items[2].ToString());
				type.SelectedIndex = 2;
				// Left are Nadir and Sigon's Visor, the two items with ItemFlag 2.
				Assert.Equal("Nadir,Sigon's Visor", Shown(form));
				type.SelectedIndex = 0;

				CheckedListBox runes = Running.Find<CheckedListBox>(form, "checkedListBoxRunes");
				System.Drawing.Rectangle first = runes.GetItemRectangle(0);
				// OnMouseMove is protected, so it is invoked by reflection at a point 2 pixels
				// inside the first entry to act as a hover over El.
				typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(runes, new object[] { new MouseEventArgs(MouseButtons.None, 0, first.X + 2, first.Y + 2, 0) });
				// toolTipRunes is a private field of Form1.
				ToolTip tip = (ToolTip)typeof(Form1).GetField("toolTipRunes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
				Assert.Equal("El Rune [11] : \r\n\r\n  Weapons:\t+50 to Attack Rating\r\n  Armors:\t+15 Defense\r\n  Shields:\t+15 Defense", tip.GetToolTip(runes));
				Check(form, "checkedListBoxRunes", "El", false);
				// Only Steel needs El; Nadir uses Eld alone, and uniques and set items have no
				// runes, so they stay.
				Assert.Equal("Nadir,Bladebone,Thundergod,Sigon's Visor,Arctic Horn", Shown(form));
				Check(form, "checkedListBoxRunes", "El", true);

				Check(form, "checkedListBoxGrades", "(2)", false);
				// Bladebone has Grade 2; Thundergod, with Grade 40, stays.
				Assert.Equal("Steel,Nadir,Thundergod,Sigon's Visor,Arctic Horn", Shown(form));
				Check(form, "checkedListBoxGrades", "(2)", true);

				Check(form, "checkedListBoxSets", "Sigon's Complete Steel", false);
				// Sigon's Visor goes because its SetIndex equals the set's Index; this is not
				// undone, since the test ends here.
				Assert.Equal("Steel,Nadir,Bladebone,Thundergod,Arctic Horn", Shown(form));
			});
		}

		[Fact]
		public void TextFiltersMustAllPass()
		{
			Running.Program(Folder(), form => {
				TextBox text = Running.Find<TextBox>(form, "textBoxFilter");
				ListBox filters = Running.Find<ListBox>(form, "listBoxFilters");
				Button add = Running.Find<Button>(form, "buttonAdd");

				text.Text = "BLADE";
				add.PerformClick();
				Assert.Equal("Bladebone", Shown(form));
				// A plain filter is listed with its text and the properties it was added with;
				// "BLADE" matches Bladebone despite the different case.
				Assert.Equal("BLADE [DescOnly, NameOnly]", filters.Items[0].ToString());
				// Remove acts on the selected filter, so one must be selected first.
				filters.SelectedIndex = 0;
				Running.Find<Button>(form, "buttonRemove").PerformClick();
				Assert.Equal(All, Shown(form));

				Running.Find<CheckBox>(form, "checkBoxRegex").Checked = true;
				text.Text = @"^\+1\d\d% Enhanced";
				add.PerformClick();
				// Only +150% and +100% fit three digits starting with 1; +30% and +20% do not.
				Assert.Equal("Steel,Bladebone", Shown(form));
				Running.Find<CheckBox>(form, "checkBoxRegex").Checked = false;
				// The regex filter stays in the list, so the items must pass both filters: only
				// Steel does.
				text.Text = "steel";
				add.PerformClick();
				Assert.Equal("Steel", Shown(form));

				Running.Find<CheckBox>(form, "checkBoxRegex").Checked = true;
				text.Text = "(";
				// "(" is not a valid regex, so a message box opens and Dismiss closes it.
				string message = Running.Dismiss(add.PerformClick);
				Assert.Contains("Not enough )'s", message);
				// The bad pattern is not added: the list keeps its two filters and the rows do not
				// change.
				Assert.Equal(2, filters.Items.Count);
				Assert.Equal("Steel", Shown(form));
			});
		}

		/// <summary>
		/// Wraps the text as the description of a Unique with every other field empty, so only the
		/// description can decide the result.
		/// </summary>
		static bool Passes(EnhancedDamageFilter filter, string desc)
		{
			return filter.GetSetVisible(new Unique { name = "", desc = desc, itemName = "", itemDesc = "" });
		}

		[Fact]
		public void EnhancedDamageFilterTakesARangeAnExactValueOrALowerBound()
		{
			// Both ends are inclusive, any line of a multi-line description counts, and only
			// Enhanced Damage lines are read.
			EnhancedDamageFilter range = new EnhancedDamageFilter(FilterProperties.DescOnly, 120, 150);
			Assert.True(Passes(range, "+120% Enhanced Damage"));
			Assert.True(Passes(range, "+150% Enhanced Damage"));
			Assert.True(Passes(range, "+10 to Strength\r\n+135% Enhanced Damage"));
			Assert.False(Passes(range, "+119% Enhanced Damage"));
			Assert.False(Passes(range, "+151% Enhanced Damage"));
			Assert.False(Passes(range, "+150% Enhanced Defense"));
			// The digits of +15% are a prefix of 150 and +105% starts like 100, yet only full
			// values within 100..150 pass.
			EnhancedDamageFilter zeroAfterShared = new EnhancedDamageFilter(FilterProperties.DescOnly, 100, 150);
			Assert.True(Passes(zeroAfterShared, "+100% Enhanced Damage") && Passes(zeroAfterShared, "+105% Enhanced Damage"));
			Assert.False(Passes(zeroAfterShared, "+15% Enhanced Damage"));
			EnhancedDamageFilter thousands = new EnhancedDamageFilter(FilterProperties.DescOnly, 1000, 1050);
			Assert.True(Passes(thousands, "+1005% Enhanced Damage"));
			Assert.False(Passes(thousands, "+105% Enhanced Damage"));

			// Equal bounds accept just that value: 1500 and 15 share its digits but fail.
			EnhancedDamageFilter exact = new EnhancedDamageFilter(FilterProperties.DescOnly, 150, 150);
			Assert.True(Passes(exact, "+150% Enhanced Damage"));
			Assert.False(Passes(exact, "+1500% Enhanced Damage"));
			Assert.False(Passes(exact, "+15% Enhanced Damage"));

			// A maximum of 0 leaves the range open at the top: 2500 passes and 99 does not.
			EnhancedDamageFilter atLeast = new EnhancedDamageFilter(FilterProperties.DescOnly, 100, 0);
			Assert.True(Passes(atLeast, "+150% Enhanced Damage"));
			Assert.True(Passes(atLeast, "+100% Enhanced Damage"));
			Assert.True(Passes(atLeast, "+2500% Enhanced Damage"));
			Assert.False(Passes(atLeast, "+99% Enhanced Damage"));
		}
	}
}
