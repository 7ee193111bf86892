/*
 * Starts the real program through its Main method on its own STA thread, with the working
 * directory set to a temporary folder, waits for the main window, and runs each check on that
 * window's thread before closing it. Errors thrown by a check are caught on the UI thread and
 * thrown again on the test thread after the program ends. Because the working directory and
 * Application.OpenForms are shared by the whole process, test parallelization is switched off. The
 * tests check the starting rows, an empty start without data.xml, the text shown for a selected
 * item, and the skills window.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrightIdeasSoftware;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MedianRSU.Tests
{
	/// <summary>
	/// Starts the program as a user does: Program.Main in a folder holding data.xml, on a UI thread
	/// of its own; the check runs on that thread while the main window is open, then closes it.
	/// </summary>
	internal static class Running
	{
		public static string Folder(string dataXml)
		{
			// The "N" format gives 32 hex digits with no dashes, so each call gets its own folder.
			string folder = Path.Combine(Path.GetTempPath(), "medianrsu-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// With null no data.xml is written, which is how the empty start is tested.
			if (dataXml != null)
				File.WriteAllText(Path.Combine(folder, "data.xml"), dataXml);
			return folder;
		}

		public static void Program(string folder, Action<Form1> check)
		{
			string before = Environment.CurrentDirectory;
			// The program is started with this folder as its working directory; the old value is
			// put back in finally.
			Environment.CurrentDirectory = folder;
			try
			{
				// Main is static and non-public, so it is found by reflection.
				MethodInfo main = typeof(Form1).Assembly.GetType("MedianRSU.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
				Thread ui = new Thread(() => main.Invoke(null, null));
				// Windows Forms needs a single-threaded apartment on the thread that runs its
				// message loop.
				ui.SetApartmentState(ApartmentState.STA);
				ui.Start();
				Form1 form = null;
				// Polls 300 times every 100 ms, about 30 seconds; the ?? keeps the first Form1
				// found.
				for (int i = 0; i < 300 && form == null; i++)
				{
					Thread.Sleep(100);
					foreach (Form open in Application.OpenForms)
						form = form ?? open as Form1;
				}
				Assert.NotNull(form);
				Exception failure = null;
				form.Invoke((MethodInvoker)delegate {
					// Catching here lets Close run even when the check fails, so Main returns and
					// the Join below can finish.
					try { check(form); } catch (Exception ex) { failure = ex; }
					form.Close();
				});
				// Waits up to 30 seconds for Main to return after the window closes.
				Assert.True(ui.Join(30000));
				// Thrown again on the test thread, with the original kept as the inner exception.
				if (failure != null)
					throw new Exception(failure.Message, failure);
			}
			finally
			{
				Environment.CurrentDirectory = before;
			}
		}

		/// <summary>
		/// Runs the action, closing the message box that it opens; returns the box's message (Mono
		/// keeps it in the field msgbox_text), or null when no box opened.
		/// </summary>
		public static string Dismiss(Action action)
		{
			string message = null;
			// A Windows Forms timer ticks on the thread's message loop, so it keeps running inside
			// the loop of a modal box that the action opens; the action must therefore run on the
			// UI thread.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				foreach (Form open in Application.OpenForms) {
					// The first modal form found is taken to be the box; its text is read before
					// it is closed.
					if (open.Modal) {
						message = (string)open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
						open.Close();
						timer.Stop();
						return;
					}
				}
			};
			timer.Start();
			action();
			// When the action returns without a box, the timer never fired, so message is still
			// null.
			timer.Dispose();
			return message;
		}

		public static T Find<T>(Control form, string name) where T : Control
		{
			// Searches all nested children; [0] throws when no control has the name, and the cast
			// throws when it has another type.
			return (T)form.Controls.Find(name, true)[0];
		}
	}

	public class ProgramTests
	{
		/// <summary>
		/// One item per kind plus two skills; Eld's description fields and the set's DESCF give the
		/// card tests text to find.
		/// </summary>
		internal const string DataXml = @"<?xml version=""1.0""?>
<DATA>
<RUNES>
<ITEM Name=""El Rune"" NameStr=""El"" Code=""r01"" WeaponDesc=""+50 to Attack Rating"" ArmorDesc=""+15 Defense"" ShieldDesc=""+15 Defense"" Level=""11"" Tiers=""1"" RuneFlag=""0000000000000001"" />
<ITEM Name=""Eld Rune"" NameStr=""Eld"" Code=""r02"" WeaponDesc=""+75% Damage to Undead"" ArmorDesc=""15% Slower Stamina Drain"" ShieldDesc=""+7% Block"" Level=""15"" Tiers=""1"" RuneFlag=""0000000000000002"" />
</RUNES>
<RUNEWORDS>
<ITEM Name=""Steel"" RuneName=""ElEld"" R0=""El"" R1=""Eld"" R2="""" R3="""" R4="""" R5="""" Level=""15"" Type=""Swords"" ItemFlag=""1"" RuneFlag=""0000000000000003"" ClassFlag=""00"">
+150% Enhanced Damage
</ITEM>
</RUNEWORDS>
<UNIQUES>
<ITEM Name=""Bladebone"" ItemName=""Short Sword (2)"" Level=""30"" Grade=""00000002"" ItemFlag=""1"" ClassFlag=""00"" ItemDesc=""One-Hand Damage.: 8 To 20"">
+100% Enhanced Damage
+10 to Strength
</ITEM>
<ITEM Name=""Thundergod"" ItemName=""Belt (Sacred)"" Level=""80"" Grade=""00000040"" ItemFlag=""4"" ClassFlag=""00"" ItemDesc=""Defense.: 40"">
+30% Enhanced Damage
</ITEM>
</UNIQUES>
<SETITEMS>
<ITEM Name=""Sigon's Visor"" SetIndex=""Sigon"" ItemName=""Great Helm"" Level=""6"" ItemFlag=""2"" ClassFlag=""00"" ItemDesc=""Defense.: 30 To 35"">
<DESCB>
+25 Defense
</DESCB>
<DESCS>
+8 to Attack Rating (2 items)
</DESCS>
</ITEM>
</SETITEMS>
<SETS>
<ITEM Name=""Sigon's Complete Steel"" CheckName=""Sigon's Steel"" Index=""Sigon"">
<DESCP>
+10 Defense (2 items)
</DESCP>
<DESCF>
+24% Life Stolen
</DESCF>
</ITEM>
</SETS>
<SKILLS>
<ITEM Id=""036"" Name=""Fire Bolt"" Class=""sor"" />
<ITEM Id=""7"" Name=""Magic Arrow"" Class=""ama"" />
</SKILLS>
</DATA>";

		[Fact]
		public void StartListsEveryItemWithItsColumns()
		{
			Running.Program(Running.Folder(DataXml), form => {
				ObjectListView list = Running.Find<ObjectListView>(form, "objectListView1");
				// Runes and sets are not rows, so four items remain.
				Assert.Equal(4, list.Items.Count);
				string[] rows = new string[list.Items.Count];
				for (int i = 0; i < rows.Length; i++) {
					ListViewItem row = list.Items[i];
					// The columns after the name are the level, then the rune string for runewords
					// or the kind for others, then the runeword Type or the item name.
					rows[i] = row.Text + "|" + row.SubItems[1].Text + "|" + row.SubItems[2].Text + "|" + row.SubItems[3].Text;
				}
				Assert.Equal(new[] {
					"Steel|15|ElEld|Swords",
					"Bladebone|30|Unique|Short Sword (2)",
					"Thundergod|80|Unique|Belt (Sacred)",
					"Sigon's Visor|6|Set Item|Great Helm" }, rows);
			});
		}

		[Fact]
		public void StartWithoutDataOpensAnEmptyWindow()
		{
			Running.Program(Running.Folder(null), form =>
				Assert.Empty(Running.Find<ObjectListView>(form, "objectListView1").Items));
		}

		[Fact]
		public void SelectingAnItemShowsItsCard()
		{
			Running.Program(Running.Folder(DataXml), form => {
				ObjectListView list = Running.Find<ObjectListView>(form, "objectListView1");
				// Row 3 is Sigon's Visor, the only set item.
				list.Items[3].Selected = true;
				string card = Running.Find<RichTextBox>(form, "richTextBox1").Text;
				Assert.Contains("Sigon's Complete Steel", card);
				Assert.Contains("Sigon's Visor", card);
				Assert.Contains("+8 to Attack Rating (2 items)", card);
				// The second box holds the item's ItemDesc together with its set's DESCF text.
				string info = Running.Find<RichTextBox>(form, "richTextBox2").Text;
				Assert.Contains("Defense.: 30 To 35", info);
				Assert.Contains("+24% Life Stolen", info);
			});
		}

		[Fact]
		public void SkillsButtonShowsTheSkillsAgainAfterClosing()
		{
			Running.Program(Running.Folder(DataXml), form => {
				Running.Find<Button>(form, "buttonSkills").PerformClick();
				Form3 skills = null;
				foreach (Form open in Application.OpenForms)
					skills = skills ?? open as Form3;
				Assert.True(skills.Visible);
				ObjectListView list = skills.objectListView1;
				Assert.Equal(2, list.Items.Count);
				// Magic Arrow is listed second in the data but comes first, with its Id 7 shown as
				// 007.
				Assert.Equal("007|Magic Arrow|ama", list.Items[0].Text + "|" + list.Items[0].SubItems[1].Text + "|" + list.Items[0].SubItems[2].Text);
				Assert.Equal("036", list.Items[1].Text);
				skills.Close();
				// Closing hides the window without disposing it, so the next click shows the same
				// instance again.
				Assert.False(skills.IsDisposed);
				Assert.False(skills.Visible);
				Running.Find<Button>(form, "buttonSkills").PerformClick();
				Assert.True(skills.Visible);
			});
		}
	}
}
