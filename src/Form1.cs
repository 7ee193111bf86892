/*
 * Shows a filterable list of items, the selected item's card, and a skills window. The constructor
 * connects the column getters, fills the type box from types.xml, checks every rune, grade and
 * set, and widens the level range to the highest item level. Every filter change ends in
 * RefreshList. RefreshList runs each item through the built-in filters using the rune and grade
 * masks kept in fields, then through the added filters in list order. It then rebuilds the list
 * from the items still visible. The Convert button writes new XML files, which are read only at
 * the next start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace MedianRSU {
	/// <summary>
	/// Main window: the filters, the item list, the selected item's card and the skills window;
	/// rows are Item objects read through the aspect getters set in the constructor.
	/// </summary>
	internal class Form1 : System.Windows.Forms.Form {
        /// <summary>
        /// Owns the rune tooltip, which is created with this container, so Dispose frees it along
        /// with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private BrightIdeasSoftware.ObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn olvColumnName;
        private BrightIdeasSoftware.OLVColumn olvColumnLevel;
        private BrightIdeasSoftware.OLVColumn olvColumnType;
        private BrightIdeasSoftware.OLVColumn olvColumnInfo;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.RichTextBox richTextBox2;
        private System.Windows.Forms.Button buttonSkills;
        private System.Windows.Forms.CheckBox checkBoxRuneWords;
        private System.Windows.Forms.CheckBox checkBoxUniques;
        private System.Windows.Forms.CheckBox checkBoxSetItems;
        private System.Windows.Forms.Label labelLevel;
        private System.Windows.Forms.NumericUpDown numericUpDownLevelMin;
        private System.Windows.Forms.NumericUpDown numericUpDownLevelMax;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.CheckedListBox checkedListBoxRunes;
        private System.Windows.Forms.CheckedListBox checkedListBoxGrades;
        private System.Windows.Forms.CheckedListBox checkedListBoxSets;
        private System.Windows.Forms.TextBox textBoxFilter;
        private System.Windows.Forms.CheckBox checkBoxRegex;
        private System.Windows.Forms.CheckBox checkBoxName;
        private System.Windows.Forms.CheckBox checkBoxDesc;
        private System.Windows.Forms.CheckBox checkBoxItem;
        private System.Windows.Forms.CheckBox checkBoxSet;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.NumericUpDown numericUpDownEdMin;
        private System.Windows.Forms.NumericUpDown numericUpDownEdMax;
        private System.Windows.Forms.Button buttonAddEd;
        private System.Windows.Forms.ListBox listBoxFilters;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.ToolTip toolTipRunes;
        private System.Windows.Forms.Button buttonConvert;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The columns have no AspectName; their text comes from the getters set in the
        /// constructor. Every built-in filter control routes to Filter_Changed. The text box, its
        /// option boxes and the ED range raise no events, so they only take effect through the Add
        /// and Add ED buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.objectListView1 = new BrightIdeasSoftware.ObjectListView();
            this.olvColumnName = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnLevel = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnType = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnInfo = new BrightIdeasSoftware.OLVColumn();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.richTextBox2 = new System.Windows.Forms.RichTextBox();
            this.buttonSkills = new System.Windows.Forms.Button();
            this.checkBoxRuneWords = new System.Windows.Forms.CheckBox();
            this.checkBoxUniques = new System.Windows.Forms.CheckBox();
            this.checkBoxSetItems = new System.Windows.Forms.CheckBox();
            this.labelLevel = new System.Windows.Forms.Label();
            this.numericUpDownLevelMin = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownLevelMax = new System.Windows.Forms.NumericUpDown();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.checkedListBoxRunes = new System.Windows.Forms.CheckedListBox();
            this.checkedListBoxGrades = new System.Windows.Forms.CheckedListBox();
            this.checkedListBoxSets = new System.Windows.Forms.CheckedListBox();
            this.textBoxFilter = new System.Windows.Forms.TextBox();
            this.checkBoxRegex = new System.Windows.Forms.CheckBox();
            this.checkBoxName = new System.Windows.Forms.CheckBox();
            this.checkBoxDesc = new System.Windows.Forms.CheckBox();
            this.checkBoxItem = new System.Windows.Forms.CheckBox();
            this.checkBoxSet = new System.Windows.Forms.CheckBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.numericUpDownEdMin = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownEdMax = new System.Windows.Forms.NumericUpDown();
            this.buttonAddEd = new System.Windows.Forms.Button();
            this.listBoxFilters = new System.Windows.Forms.ListBox();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.toolTipRunes = new System.Windows.Forms.ToolTip(this.components);
            this.buttonConvert = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLevelMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLevelMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEdMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEdMax)).BeginInit();
            this.SuspendLayout();
            // 
            // objectListView1
            // 
            this.objectListView1.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(245)))));
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnName,
            this.olvColumnLevel,
            this.olvColumnType,
            this.olvColumnInfo});
            this.objectListView1.FullRowSelect = true;
            this.objectListView1.HideSelection = false;
            this.objectListView1.Location = new System.Drawing.Point(280, 12);
            this.objectListView1.MultiSelect = false;
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.RowFormatter = null;
            this.objectListView1.ShowGroups = false;
            this.objectListView1.Size = new System.Drawing.Size(480, 676);
            this.objectListView1.TabIndex = 0;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            this.objectListView1.SelectedIndexChanged += new System.EventHandler(this.ObjectListView1_SelectedIndexChanged);
            // 
            // olvColumnName
            // 
            this.olvColumnName.AspectName = null;
            this.olvColumnName.Text = "Name";
            this.olvColumnName.Width = 160;
            // 
            // olvColumnLevel
            // 
            this.olvColumnLevel.AspectName = null;
            this.olvColumnLevel.Text = "Level";
            this.olvColumnLevel.Width = 40;
            // 
            // olvColumnType
            // 
            this.olvColumnType.AspectName = null;
            this.olvColumnType.Text = "Type";
            this.olvColumnType.Width = 110;
            // 
            // olvColumnInfo
            // 
            this.olvColumnInfo.AspectName = null;
            this.olvColumnInfo.Text = "Info";
            this.olvColumnInfo.Width = 160;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.Black;
            this.richTextBox1.Location = new System.Drawing.Point(768, 12);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(320, 336);
            this.richTextBox1.TabIndex = 1;
            this.richTextBox1.Text = "";
            // 
            // richTextBox2
            // 
            this.richTextBox2.BackColor = System.Drawing.Color.Black;
            this.richTextBox2.Location = new System.Drawing.Point(768, 352);
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.ReadOnly = true;
            this.richTextBox2.Size = new System.Drawing.Size(320, 336);
            this.richTextBox2.TabIndex = 2;
            this.richTextBox2.Text = "";
            // 
            // buttonSkills
            // 
            this.buttonSkills.Location = new System.Drawing.Point(12, 662);
            this.buttonSkills.Name = "buttonSkills";
            this.buttonSkills.Size = new System.Drawing.Size(120, 26);
            this.buttonSkills.TabIndex = 3;
            this.buttonSkills.Text = "Skills";
            this.buttonSkills.Click += new System.EventHandler(this.ButtonSkills_Click);
            // 
            // checkBoxRuneWords
            // 
            this.checkBoxRuneWords.Checked = true;
            this.checkBoxRuneWords.Location = new System.Drawing.Point(12, 12);
            this.checkBoxRuneWords.Name = "checkBoxRuneWords";
            this.checkBoxRuneWords.Size = new System.Drawing.Size(90, 20);
            this.checkBoxRuneWords.TabIndex = 4;
            this.checkBoxRuneWords.Text = "Rune Words";
            this.checkBoxRuneWords.CheckedChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // checkBoxUniques
            // 
            this.checkBoxUniques.Checked = true;
            this.checkBoxUniques.Location = new System.Drawing.Point(104, 12);
            this.checkBoxUniques.Name = "checkBoxUniques";
            this.checkBoxUniques.Size = new System.Drawing.Size(76, 20);
            this.checkBoxUniques.TabIndex = 5;
            this.checkBoxUniques.Text = "Uniques";
            this.checkBoxUniques.CheckedChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // checkBoxSetItems
            // 
            this.checkBoxSetItems.Checked = true;
            this.checkBoxSetItems.Location = new System.Drawing.Point(182, 12);
            this.checkBoxSetItems.Name = "checkBoxSetItems";
            this.checkBoxSetItems.Size = new System.Drawing.Size(86, 20);
            this.checkBoxSetItems.TabIndex = 6;
            this.checkBoxSetItems.Text = "Set Items";
            this.checkBoxSetItems.CheckedChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // labelLevel
            // 
            this.labelLevel.Location = new System.Drawing.Point(12, 40);
            this.labelLevel.Name = "labelLevel";
            this.labelLevel.Size = new System.Drawing.Size(60, 20);
            this.labelLevel.Text = "Level:";
            // 
            // numericUpDownLevelMin
            // 
            this.numericUpDownLevelMin.Location = new System.Drawing.Point(80, 38);
            this.numericUpDownLevelMin.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDownLevelMin.Name = "numericUpDownLevelMin";
            this.numericUpDownLevelMin.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownLevelMin.TabIndex = 7;
            this.numericUpDownLevelMin.ValueChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // numericUpDownLevelMax
            // 
            this.numericUpDownLevelMax.Location = new System.Drawing.Point(140, 38);
            this.numericUpDownLevelMax.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDownLevelMax.Name = "numericUpDownLevelMax";
            this.numericUpDownLevelMax.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownLevelMax.TabIndex = 8;
            this.numericUpDownLevelMax.ValueChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.Location = new System.Drawing.Point(12, 64);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(256, 21);
            this.comboBoxType.TabIndex = 9;
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.Filter_Changed);
            // 
            // checkedListBoxRunes
            // 
            this.checkedListBoxRunes.CheckOnClick = true;
            this.checkedListBoxRunes.IntegralHeight = false;
            this.checkedListBoxRunes.Location = new System.Drawing.Point(12, 92);
            this.checkedListBoxRunes.Name = "checkedListBoxRunes";
            this.checkedListBoxRunes.Size = new System.Drawing.Size(126, 214);
            this.checkedListBoxRunes.TabIndex = 10;
            this.checkedListBoxRunes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckedListBoxRunes_ItemCheck);
            this.checkedListBoxRunes.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CheckedListBoxRunes_MouseMove);
            // 
            // checkedListBoxGrades
            // 
            this.checkedListBoxGrades.CheckOnClick = true;
            this.checkedListBoxGrades.IntegralHeight = false;
            this.checkedListBoxGrades.Location = new System.Drawing.Point(142, 92);
            this.checkedListBoxGrades.Name = "checkedListBoxGrades";
            this.checkedListBoxGrades.Size = new System.Drawing.Size(126, 214);
            this.checkedListBoxGrades.TabIndex = 11;
            this.checkedListBoxGrades.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckedListBoxGrades_ItemCheck);
            // 
            // checkedListBoxSets
            // 
            this.checkedListBoxSets.CheckOnClick = true;
            this.checkedListBoxSets.IntegralHeight = false;
            this.checkedListBoxSets.Location = new System.Drawing.Point(12, 312);
            this.checkedListBoxSets.Name = "checkedListBoxSets";
            this.checkedListBoxSets.Size = new System.Drawing.Size(256, 154);
            this.checkedListBoxSets.Sorted = true;
            this.checkedListBoxSets.TabIndex = 12;
            this.checkedListBoxSets.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckedListBoxSets_ItemCheck);
            // 
            // textBoxFilter
            // 
            this.textBoxFilter.Location = new System.Drawing.Point(12, 472);
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Size = new System.Drawing.Size(256, 20);
            this.textBoxFilter.TabIndex = 13;
            // 
            // checkBoxRegex
            // 
            this.checkBoxRegex.Location = new System.Drawing.Point(12, 496);
            this.checkBoxRegex.Name = "checkBoxRegex";
            this.checkBoxRegex.Size = new System.Drawing.Size(56, 20);
            this.checkBoxRegex.TabIndex = 14;
            this.checkBoxRegex.Text = "Regex";
            // 
            // checkBoxName
            // 
            this.checkBoxName.Checked = true;
            this.checkBoxName.Location = new System.Drawing.Point(68, 496);
            this.checkBoxName.Name = "checkBoxName";
            this.checkBoxName.Size = new System.Drawing.Size(54, 20);
            this.checkBoxName.TabIndex = 15;
            this.checkBoxName.Text = "Name";
            // 
            // checkBoxDesc
            // 
            this.checkBoxDesc.Checked = true;
            this.checkBoxDesc.Location = new System.Drawing.Point(122, 496);
            this.checkBoxDesc.Name = "checkBoxDesc";
            this.checkBoxDesc.Size = new System.Drawing.Size(50, 20);
            this.checkBoxDesc.TabIndex = 16;
            this.checkBoxDesc.Text = "Desc";
            // 
            // checkBoxItem
            // 
            this.checkBoxItem.Location = new System.Drawing.Point(172, 496);
            this.checkBoxItem.Name = "checkBoxItem";
            this.checkBoxItem.Size = new System.Drawing.Size(48, 20);
            this.checkBoxItem.TabIndex = 17;
            this.checkBoxItem.Text = "Item";
            // 
            // checkBoxSet
            // 
            this.checkBoxSet.Location = new System.Drawing.Point(220, 496);
            this.checkBoxSet.Name = "checkBoxSet";
            this.checkBoxSet.Size = new System.Drawing.Size(48, 20);
            this.checkBoxSet.TabIndex = 18;
            this.checkBoxSet.Text = "Set";
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(12, 520);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(80, 24);
            this.buttonAdd.TabIndex = 19;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
            // 
            // numericUpDownEdMin
            // 
            this.numericUpDownEdMin.Location = new System.Drawing.Point(96, 522);
            this.numericUpDownEdMin.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.numericUpDownEdMin.Name = "numericUpDownEdMin";
            this.numericUpDownEdMin.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownEdMin.TabIndex = 20;
            // 
            // numericUpDownEdMax
            // 
            this.numericUpDownEdMax.Location = new System.Drawing.Point(154, 522);
            this.numericUpDownEdMax.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.numericUpDownEdMax.Name = "numericUpDownEdMax";
            this.numericUpDownEdMax.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownEdMax.TabIndex = 21;
            // 
            // buttonAddEd
            // 
            this.buttonAddEd.Location = new System.Drawing.Point(212, 520);
            this.buttonAddEd.Name = "buttonAddEd";
            this.buttonAddEd.Size = new System.Drawing.Size(56, 24);
            this.buttonAddEd.TabIndex = 22;
            this.buttonAddEd.Text = "Add ED";
            this.buttonAddEd.Click += new System.EventHandler(this.ButtonAddEd_Click);
            // 
            // listBoxFilters
            // 
            this.listBoxFilters.IntegralHeight = false;
            this.listBoxFilters.Location = new System.Drawing.Point(12, 550);
            this.listBoxFilters.Name = "listBoxFilters";
            this.listBoxFilters.Size = new System.Drawing.Size(256, 80);
            this.listBoxFilters.TabIndex = 23;
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(12, 634);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(80, 24);
            this.buttonRemove.TabIndex = 24;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new System.EventHandler(this.ButtonRemove_Click);
            // 
            // buttonConvert
            // 
            this.buttonConvert.Location = new System.Drawing.Point(148, 662);
            this.buttonConvert.Name = "buttonConvert";
            this.buttonConvert.Size = new System.Drawing.Size(120, 26);
            this.buttonConvert.TabIndex = 25;
            this.buttonConvert.Text = "Convert";
            this.buttonConvert.Click += new System.EventHandler(this.ButtonConvert_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.objectListView1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.richTextBox2);
            this.Controls.Add(this.buttonSkills);
            this.Controls.Add(this.checkBoxRuneWords);
            this.Controls.Add(this.checkBoxUniques);
            this.Controls.Add(this.checkBoxSetItems);
            this.Controls.Add(this.labelLevel);
            this.Controls.Add(this.numericUpDownLevelMin);
            this.Controls.Add(this.numericUpDownLevelMax);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.checkedListBoxRunes);
            this.Controls.Add(this.checkedListBoxGrades);
            this.Controls.Add(this.checkedListBoxSets);
            this.Controls.Add(this.textBoxFilter);
            this.Controls.Add(this.checkBoxRegex);
            this.Controls.Add(this.checkBoxName);
            this.Controls.Add(this.checkBoxDesc);
            this.Controls.Add(this.checkBoxItem);
            this.Controls.Add(this.checkBoxSet);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.numericUpDownEdMin);
            this.Controls.Add(this.numericUpDownEdMax);
            this.Controls.Add(this.buttonAddEd);
            this.Controls.Add(this.listBoxFilters);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonConvert);
            this.DoubleBuffered = true;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.Text = "MedianRSU";
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLevelMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLevelMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEdMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownEdMax)).EndInit();
            this.ResumeLayout(false);

        }
		#region Variables
		/// <summary>
		/// Every item, shown or not; the list view only ever receives the subset for which
		/// Item.IsVisible holds.
		/// </summary>
		private List<Item> items;
		private List<SkillsItem> skills;
		private Form3 form3;
		/// <summary>
		/// OR of the flags of the checked runes; it starts at zero and the constructor ORs in every
		/// rune, since all start checked.
		/// </summary>
		private UInt64 runeMask;
		/// <summary>
		/// One bit per entry of grades, eight in all, every bit set because every grade starts
		/// checked.
		/// </summary>
		private Int32 gradeMask = 0xFF;
		/// <summary>
		/// Row under the pointer the last time the tooltip was set; -1 means no row.
		/// </summary>
		private int toolTipIndex = -1;
		/// <summary>
		/// The unique grade bits that TxtToXml gives, in bit order: entry n is bit 1 &lt;&lt; n.
		/// </summary>
		private static string[] grades = { "(1)", "(2)", "(3)", "(4)", "(5)", "(6)", "(Sacred)", "Other" };
		#endregion

		#region AspectGetters
		/// <summary>
		/// Each getter casts its row to Item, so every object handed to SetObjects must be an Item.
		/// </summary>
		private static AspectGetterDelegate nameGetter = delegate(Object row) {
			return ((Item) row).Name;
		};
		private static AspectGetterDelegate levelGetter = delegate(Object row) {
			return ((Item) row).Level;
		};
		private static AspectGetterDelegate typeGetter = delegate(Object row) {
			return ((Item) row).RUS;
		};
		private static AspectGetterDelegate infoGetter = delegate(Object row) {
			return ((Item) row).Info;
		};
		#endregion


		public Form1(List<Rune> runes, List<Item> items, Dictionary<string, Set> sets, List<SkillsItem> skills) {
			InitializeComponent();

			olvColumnName.AspectGetter = nameGetter;
			olvColumnLevel.AspectGetter = levelGetter;
			olvColumnType.AspectGetter = typeGetter;
			olvColumnInfo.AspectGetter = infoGetter;

			// Assigned before the combo selection and the level maximum are set below, because
			// both changes raise Filter_Changed, which runs RefreshList over items.
			this.items = items;
			this.skills = skills;

			// Index 0 is the catch-all type, built from the complement of a default Tools.Flags
			// with class flag 0; SelectedIndex = 0 below picks it.
			comboBoxType.Items.Add(new iTypeSettings("All", ~new Tools.Flags(), 0));
			// Read from the current folder; without types.xml only the catch-all entry is offered.
			FileInfo file = new FileInfo("types.xml");
			if (file.Exists) {
				using (XmlTextReader reader = new XmlTextReader(file.OpenRead())) {
					reader.XmlResolver = null;
					while (reader.Read()) {
						// The element name is compared after upper-casing, so ItemType and
						// ITEMTYPE both match.
						if (reader.NodeType == XmlNodeType.Element && reader.LocalName.ToUpperInvariant() == "ITEMTYPE") {
							Tools.Flags flag;
							// The TryParse results are ignored. A ClassFlag that is missing or not
							// hex leaves classflag at 0; for example, "1F" gives 31.
							Tools.Flags.TryParse(reader.GetAttribute("Flag"), out flag);
							byte classflag;
							Byte.TryParse(reader.GetAttribute("ClassFlag"), NumberStyles.HexNumber, null, out classflag);
							// A missing Code attribute becomes an empty label rather than null.
							comboBoxType.Items.Add(new iTypeSettings(reader.GetAttribute("Code") ?? "", flag, classflag));
						}
					}
				}
			}
			comboBoxType.SelectedIndex = 0;

			foreach (Rune rune in runes) {
				runeMask |= rune.flag;
				checkedListBoxRunes.Items.Add(rune, true);
			}
			foreach (string grade in grades) {
				checkedListBoxGrades.Items.Add(grade, true);
			}
			// Sets start selected to match their checked boxes; the box is Sorted, so its order
			// need not follow the dictionary.
			foreach (Set set in sets.Values) {
				set.IsSelected = true;
				checkedListBoxSets.Items.Add(set, true);
			}
			// Starts at 0, so an empty item list leaves the maximum at 0; a level above the
			// control's maximum of 999 would make the assignment below throw.
			int levelMax = 0;
			foreach (Item item in items) {
				levelMax = Math.Max(levelMax, item.Level);
			}
			numericUpDownLevelMax.Value = levelMax;
			// Runs once more after the masks and the level range are final, since refreshes raised
			// earlier in the constructor saw partial state.
			RefreshList();
		}

		/// <summary>
		/// Runs every item through the category, level, type, rune, grade and set filters, then
		/// through each active text filter; the list shows the items still visible.
		/// </summary>
		void RefreshList() {
			// Category bits: 1 rune words, 2 uniques, 4 set items; with only Uniques and Set Items
			// checked, rus is 6.
			int rus = (checkBoxRuneWords.Checked ? 1 : 0) | (checkBoxUniques.Checked ? 2 : 0) | (checkBoxSetItems.Checked ? 4 : 0);
			iTypeSettings type = (iTypeSettings)comboBoxType.SelectedItem;
			foreach (Item item in items) {
				// Items rejected here skip the added filters. The added filters run in list order
				// and stop at the first that returns false. The list is then rebuilt from
				// Item.IsVisible, so these calls must leave each item's visibility set.
				if (item.SetGetVisible(rus, (int)numericUpDownLevelMin.Value, (int)numericUpDownLevelMax.Value, type.flag, type.classflag, runeMask, gradeMask)) {
					foreach (Filter filter in listBoxFilters.Items) {
						if (!filter.GetSetVisible(item))
							break;
					}
				}
			}
			objectListView1.SetObjects(items.FindAll(Item.IsVisible));
		}

		void Filter_Changed(object sender, EventArgs e) {
			RefreshList();
		}

		/// <summary>
		/// ItemCheck comes before the check state changes, so the masks follow e.NewValue.
		/// </summary>
		void CheckedListBoxRunes_ItemCheck(object sender, ItemCheckEventArgs e) {
			UInt64 flag = ((Rune)checkedListBoxRunes.Items[e.Index]).flag;
			// Unchecking a rune whose flag is 0x2 clears just that bit and leaves the others.
			runeMask = e.NewValue == CheckState.Checked ? runeMask | flag : runeMask & ~flag;
			RefreshList();
		}

		void CheckedListBoxGrades_ItemCheck(object sender, ItemCheckEventArgs e) {
			// The bit is the row index, so grades must stay in bit order. For example, unchecking
			// "(Sacred)" at index 6 clears 1 << 6 and turns 0xFF into 0xBF.
			gradeMask = e.NewValue == CheckState.Checked ? gradeMask | (1 << e.Index) : gradeMask & ~(1 << e.Index);
			RefreshList();
		}

		void CheckedListBoxSets_ItemCheck(object sender, ItemCheckEventArgs e) {
			((Set)checkedListBoxSets.Items[e.Index]).IsSelected = e.NewValue == CheckState.Checked;
			RefreshList();
		}

		void CheckedListBoxRunes_MouseMove(object sender, MouseEventArgs e) {
			// IndexFromPoint gives -1 away from any row, which clears the tooltip text.
			int index = checkedListBoxRunes.IndexFromPoint(e.Location);
			// The text is set only when the pointer crosses to another row, not on every mouse
			// move.
			if (index != toolTipIndex) {
				toolTipIndex = index;
				toolTipRunes.SetToolTip(checkedListBoxRunes, index < 0 ? "" : ((Rune)checkedListBoxRunes.Items[index]).Tooltip());
			}
		}

		/// <summary>
		/// Shared by both Add buttons. Name and Desc start checked, so a new filter searches those
		/// by default.
		/// </summary>
		FilterProperties TextProperties() {
			return (checkBoxRegex.Checked ? FilterProperties.Regex : FilterProperties.None)
				| (checkBoxName.Checked ? FilterProperties.NameOnly : FilterProperties.None)
				| (checkBoxDesc.Checked ? FilterProperties.DescOnly : FilterProperties.None)
				| (checkBoxItem.Checked ? FilterProperties.ItemOnly : FilterProperties.None)
				| (checkBoxSet.Checked ? FilterProperties.SetOnly : FilterProperties.None);
		}

		/// <summary>
		/// A regex that does not parse shows its message and adds nothing.
		/// </summary>
		void ButtonAdd_Click(object sender, EventArgs e) {
			CustomFilter filter;
			try {
				// The filter keeps the text and options as they are at this click; later edits to
				// the box do not change it.
				filter = new CustomFilter(textBoxFilter.Text, TextProperties());
			} catch (ArgumentException ex) {
				MessageBox.Show(ex.Message, "Error: ", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			listBoxFilters.Items.Add(filter);
			RefreshList();
		}

		void ButtonAddEd_Click(object sender, EventArgs e) {
			// Takes the same option flags as the text filter, plus the current ED range.
			listBoxFilters.Items.Add(new EnhancedDamageFilter(TextProperties(), (int)numericUpDownEdMin.Value, (int)numericUpDownEdMax.Value));
			RefreshList();
		}

		/// <summary>
		/// Turns the game's .txt tables in the current folder into data.xml and types.xml there; a
		/// missing table or a bad header shows its message and the window stays open.
		/// </summary>
		void ButtonConvert_Click(object sender, EventArgs e) {
			try {
				new TxtToXml().Transform();
				MessageBox.Show("data.xml and types.xml were written to " + Directory.GetCurrentDirectory() + "; they are read at the next start.", "Convert", MessageBoxButtons.OK, MessageBoxIcon.Information);
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Error: ", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		void ButtonRemove_Click(object sender, EventArgs e) {
			if (listBoxFilters.SelectedItem != null) {
				// Refreshing after removal brings back items that only this filter was hiding.
				listBoxFilters.Items.Remove(listBoxFilters.SelectedItem);
				RefreshList();
			}
		}

		/// <summary>
		/// Shows the selected item's card: its rtf in the first box and its rtfinfo in the second.
		/// </summary>
		void ObjectListView1_SelectedIndexChanged(object sender, EventArgs e) {
			// SelectedObject is null when nothing is selected, and the boxes then keep the
			// previous card.
			Item item = objectListView1.SelectedObject as Item;
			if (item != null) {
				richTextBox1.Rtf = item.rtf;
				richTextBox2.Rtf = item.rtfinfo;
			}
		}

		/// <summary>
		/// The skills window is created once; closing it only hides it, so this shows it again.
		/// </summary>
		void ButtonSkills_Click(object sender, EventArgs e) {
			if (form3 == null) {
				form3 = new Form3();
				// Rows are loaded only when the window is created, so it keeps showing the skills
				// list it got then.
				form3.objectListView1.SetObjects(skills);
			}
			form3.Show();
			form3.BringToFront();
		}

	}
}
