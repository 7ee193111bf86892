using System;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;
using System.Collections.Generic;

namespace MedianRSU {
	/// <summary>
	/// Main window: the item list, the selected item's card and the skills window; rows are Item
	/// objects read through the aspect getters set in the constructor.
	/// </summary>
	internal class Form1 : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private BrightIdeasSoftware.ObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn olvColumnName;
        private BrightIdeasSoftware.OLVColumn olvColumnLevel;
        private BrightIdeasSoftware.OLVColumn olvColumnType;
        private BrightIdeasSoftware.OLVColumn olvColumnInfo;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.RichTextBox richTextBox2;
        private System.Windows.Forms.Button buttonSkills;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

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
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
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
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.objectListView1);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.richTextBox2);
            this.Controls.Add(this.buttonSkills);
            this.DoubleBuffered = true;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.Text = "MedianRSU";
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.ResumeLayout(false);

        }
		#region Variables
		private List<Rune> runes;
		private List<Item> items;
		private Dictionary<string, Set> sets;
		private List<SkillsItem> skills;
		private Form3 form3;
		#endregion

		#region AspectGetters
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

			this.runes = runes;
			this.items = items;
			this.sets = sets;
			this.skills = skills;
			objectListView1.SetObjects(items);
		}

		/// <summary>
		/// Shows the selected item's card: its rtf in the first box and its rtfinfo in the second.
		/// </summary>
		void ObjectListView1_SelectedIndexChanged(object sender, EventArgs e) {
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
				form3.objectListView1.SetObjects(skills);
			}
			form3.Show();
			form3.BringToFront();
		}

	}
}
