/*
 * A "Skills List" window that shows SkillsItem rows in an ObjectListView with number, name and
 * class columns. Each column reads its value through a static aspect getter assigned after
 * InitializeComponent. The list is public, so rows are supplied from outside. When the user closes
 * the window it is hidden instead of disposed, so the same instance and its rows can be shown
 * again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrightIdeasSoftware;
using System.Collections.Generic;

namespace MedianRSU {
	internal class Form3 : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        public BrightIdeasSoftware.ObjectListView objectListView1;
        private BrightIdeasSoftware.OLVColumn olvColumnSkill1;
        private BrightIdeasSoftware.OLVColumn olvColumnSkill2;
        private BrightIdeasSoftware.OLVColumn olvColumnSkill3;
        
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
            this.objectListView1 = new BrightIdeasSoftware.ObjectListView();
            this.olvColumnSkill1 = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnSkill2 = new BrightIdeasSoftware.OLVColumn();
            this.olvColumnSkill3 = new BrightIdeasSoftware.OLVColumn();
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).BeginInit();
            this.SuspendLayout();
            // 
            // objectListView1
            // 
            this.objectListView1.AlternateRowBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.objectListView1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.objectListView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumnSkill1,
            this.olvColumnSkill2,
            this.olvColumnSkill3});
            this.objectListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectListView1.FullRowSelect = true;
            this.objectListView1.HideSelection = false;
            this.objectListView1.Location = new System.Drawing.Point(0, 0);
            this.objectListView1.MultiSelect = false;
            this.objectListView1.Name = "objectListView1";
            this.objectListView1.RowFormatter = null;
            this.objectListView1.ShowGroups = false;
            this.objectListView1.ShowItemToolTips = true;
            this.objectListView1.Size = new System.Drawing.Size(310, 413);
            this.objectListView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.objectListView1.TabIndex = 0;
            this.objectListView1.UseCompatibleStateImageBehavior = false;
            this.objectListView1.View = System.Windows.Forms.View.Details;
            // 
            // olvColumnSkill1
            // 
            this.olvColumnSkill1.AspectName = null;
            this.olvColumnSkill1.Text = "N°";
            this.olvColumnSkill1.Width = 57;
            // 
            // olvColumnSkill2
            // 
            this.olvColumnSkill2.AspectName = null;
            this.olvColumnSkill2.Text = "Name";
            this.olvColumnSkill2.Width = 158;
            // 
            // olvColumnSkill3
            // 
            this.olvColumnSkill3.AspectName = null;
            this.olvColumnSkill3.Text = "Class";
            this.olvColumnSkill3.Width = 66;
            // 
            // Form3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(310, 413);
            this.Controls.Add(this.objectListView1);
            this.DoubleBuffered = true;
            this.Name = "Form3";
            this.ShowIcon = false;
            this.Text = "Skills List";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form3_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.objectListView1)).EndInit();
            this.ResumeLayout(false);

        }
		#region Variables
		#endregion
		
		#region AspectGetters
		/// <summary>
		/// The id is padded to three digits, so 7 shows as "007" and 1234 stays "1234". The padding
		/// keeps the ascending text sort in numeric order up to 999.
		/// </summary>
		private static AspectGetterDelegate idGetter = delegate(Object row) {
			return ((SkillsItem)row).id.ToString().PadLeft(3, '0');
		};
		private static AspectGetterDelegate nameGetter = delegate(Object row) {
			return ((SkillsItem) row).skilldesc;
		};
		private static AspectGetterDelegate classGetter = delegate(Object row) {
			return ((SkillsItem) row).charclass;
		};
		#endregion

		
		public Form3() {
			InitializeComponent();
			
			// The getters must be assigned after InitializeComponent has created the columns.
			olvColumnSkill1.AspectGetter = idGetter;
			olvColumnSkill2.AspectGetter = nameGetter;
			olvColumnSkill3.AspectGetter = classGetter;
		}
		
		void Form3_FormClosing(object sender, FormClosingEventArgs e) {
			// Only a close by the user is cancelled and turned into Hide. Other close reasons,
			// such as application exit, let the form close.
			if (e.CloseReason == CloseReason.UserClosing) {
				Hide();
				e.Cancel = true;
			}
		}
		
	}
}
