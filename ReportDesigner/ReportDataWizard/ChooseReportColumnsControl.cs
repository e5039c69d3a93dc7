/*
 * Fills the available list with a data table's column names fetched from the web service, and lets
 * the user move names between the available and selected lists with four buttons or by
 * double-clicking. The two ListViews hold all of the selection state; the entity string is read
 * only when LoadData runs. Callers set Entity, call LoadData, and then read SelectedColumns or
 * ValidateDataOnCommit. Each move handler and each selection event ends with EnableButtons, which
 * keeps the buttons in step with the list contents.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ReportDesigner.ReportDataWizard
{
    /// <summary>
    /// Wizard step that lists a data table's columns and lets the user move them between an
    /// available list and a selected list. An item is moved by adding a new item with the same text
    /// to the other list and removing the original.
    /// </summary>
    public class ChooseReportColumnsControl : DevExpress.XtraEditors.XtraUserControl
    {
        #region Private members

        /// <summary>
        /// Stays null until Entity is set. While it is null, LoadData fetches nothing.
        /// </summary>
        private string _entity;
        
        #endregion

        #region Constructors

        public ChooseReportColumnsControl()
        {
            // Creates both lists and all four buttons and wires their events, so every other
            // member depends on this having run.
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Write-only. A new value takes effect on the next LoadData call.
        /// </summary>
        public string Entity
        {
            set { _entity = value; }
        }

        /// <summary>
        /// Returns the selected list's texts in display order, which is the order they were added.
        /// Returns an empty array when nothing is selected.
        /// </summary>
        public string[] SelectedColumns
        {
            get
            {
                // Builds a new array of the item texts, so later moves between the lists do not
                // change an array already returned.
                string[] selectedColumns = new string[lvSelectedColumns.Items.Count];

                for (int i = 0; i < lvSelectedColumns.Items.Count; i++)
                {
                    selectedColumns[i] = lvSelectedColumns.Items[i].Text;
                }

                return selectedColumns;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The step is valid only once at least one column has been selected.
        /// </summary>
        public bool ValidateDataOnCommit()
        {
            // Counts items in the selected list, not highlighted ones, so a filled list passes
            // even when nothing in it is highlighted.
            return lvSelectedColumns.Items.Count > 0;
        }

        public void LoadData()
        {
            // A null or empty entity skips the service call, so the lists keep their contents and
            // only the buttons are refreshed.
            if (!string.IsNullOrEmpty(_entity))
            {
                // The entity string is passed to the service unchanged, and names come back in the
                // order the service returns them.
                foreach (string columnName in WSProxySingleton.GetInstance().GetDataTableColumns(_entity))
                {
                    // Names already found in either list are skipped, so calling LoadData again
                    // does not add duplicates or pull selected columns back into the available
                    // list.
                    if (lvSelectedColumns.FindItemWithText(columnName) == null && lvAvailableColumns.FindItemWithText(columnName) == null)
                    {
                        // Each item carries only the column name as its text, so the text is
                        // everything that moves between the lists.
                        ListViewItem item = new ListViewItem(columnName);
                        lvAvailableColumns.Items.Add(item);
                    }
                }
            }

            // All four buttons start disabled in the designer, so this refresh is what enables
            // ">>" once columns have loaded.
            EnableButtons();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each button is enabled only when its move has something to act on. The method is
        /// idempotent, so it can be called from several selection events.
        /// </summary>
        private void EnableButtons()
        {
            // Example: five available items, none highlighted, and an empty selected list. Only
            // ">>" is enabled; ">", "<" and "<<" stay disabled.
            this.btnAddAllColumns.Enabled = lvAvailableColumns.Items.Count > 0;
            this.btnAddColumn.Enabled = lvAvailableColumns.SelectedItems.Count > 0;
            this.btnRemoveAllColumns.Enabled = lvSelectedColumns.Items.Count > 0;
            this.btnRemoveColumn.Enabled = lvSelectedColumns.SelectedItems.Count > 0;
        }

        #region Events

        private void btnAddColumn_Click(object sender, EventArgs e)
        {
            AddColumn();
        }

        private void AddColumn()
        {
            // SelectedItems is snapshotted into an array first, because removing items changes
            // that collection while the loop runs.
            ListViewItem[] items = new ListViewItem[lvAvailableColumns.SelectedItems.Count];
            lvAvailableColumns.SelectedItems.CopyTo(items, 0);

            foreach (ListViewItem item in items)
            {
                // Adds a new item built from the text, because a ListViewItem that already belongs
                // to one ListView cannot be added to another.
                lvSelectedColumns.Items.Add(item.Text);
                item.Remove();
            }

            // Runs after the whole loop, so the buttons reflect the final contents of both lists.
            EnableButtons();
        }

        private void btnAddAllColumns_Click(object sender, EventArgs e)
        {
            // Items is snapshotted into an array first, as in AddColumn, because removing items
            // changes that collection while the loop runs.
            ListViewItem[] items = new ListViewItem[lvAvailableColumns.Items.Count];
            lvAvailableColumns.Items.CopyTo(items, 0);

            foreach (ListViewItem item in items)
            {
                // Moved names are appended after any already selected. For example, available
                // [A,B,C] and selected [X] become selected [X,A,B,C].
                lvSelectedColumns.Items.Add(item.Text);
                item.Remove();
            }

            EnableButtons();
        }

        private void btnRemoveColumn_Click(object sender, EventArgs e)
        {
            RemoveColumn();
        }

        private void RemoveColumn()
        {
            // Like AddColumn, this snapshots the highlighted items first and moves only those.
            ListViewItem[] items = new ListViewItem[lvSelectedColumns.SelectedItems.Count];
            lvSelectedColumns.SelectedItems.CopyTo(items, 0);

            foreach (ListViewItem item in items)
            {
                // Returned columns go to the end of the available list rather than back to their
                // loaded position.
                lvAvailableColumns.Items.Add(item.Text);
                item.Remove();
            }

            EnableButtons();
        }

        private void btnRemoveAllColumns_Click(object sender, EventArgs e)
        {
            // Snapshot taken before removal for the same reason as in btnAddAllColumns_Click.
            // Afterwards the selected list is empty, so ValidateDataOnCommit returns false.
            ListViewItem[] items = new ListViewItem[lvSelectedColumns.Items.Count];
            lvSelectedColumns.Items.CopyTo(items, 0);

            foreach (ListViewItem item in items)
            {
                lvAvailableColumns.Items.Add(item.Text);
                item.Remove();
            }

            EnableButtons();
        }

        private void lvAvailableColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void lvSelectedColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        /// <summary>
        /// Both ItemSelectionChanged and SelectedIndexChanged are wired, so one click can refresh
        /// the buttons more than once.
        /// </summary>
        private void lvSelectedColumns_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            EnableButtons();
        }

        private void lvAvailableColumns_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            EnableButtons();
        }

        private void lvAvailableColumns_DoubleClick(object sender, EventArgs e)
        {
            // Reuses AddColumn, so a double-click moves every highlighted item, not only the one
            // clicked.
            AddColumn();
        }

        private void lvSelectedColumns_DoubleClick(object sender, EventArgs e)
        {
            // Reuses RemoveColumn, so every highlighted selected item returns to the available
            // list.
            RemoveColumn();
        }

        #endregion        

        #endregion

        #region Designer Generated Code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The designer creates all four buttons disabled. Only EnableButtons turns them on.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton btnRemoveAllColumns;
        private DevExpress.XtraEditors.SimpleButton btnRemoveColumn;
        private DevExpress.XtraEditors.SimpleButton btnAddAllColumns;
        private DevExpress.XtraEditors.SimpleButton btnAddColumn;
        private DevExpress.XtraEditors.LabelControl label4;
        private DevExpress.XtraEditors.LabelControl label3;
        /// <summary>
        /// The item collections of these two lists are the control's only store of which columns
        /// are available and which are selected.
        /// </summary>
        private System.Windows.Forms.ListView lvSelectedColumns;
        private System.Windows.Forms.ListView lvAvailableColumns;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // When disposing is true, the call comes from Dispose() and designer components are
            // released. When it is false, only the base cleanup runs.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnRemoveAllColumns = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemoveColumn = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddAllColumns = new DevExpress.XtraEditors.SimpleButton();
            this.btnAddColumn = new DevExpress.XtraEditors.SimpleButton();
            this.label4 = new DevExpress.XtraEditors.LabelControl();
            this.label3 = new DevExpress.XtraEditors.LabelControl();
            this.lvSelectedColumns = new System.Windows.Forms.ListView();
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.lvAvailableColumns = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.SuspendLayout();
            // 
            // btnRemoveAllColumns
            // 
            this.btnRemoveAllColumns.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnRemoveAllColumns.Appearance.Options.UseFont = true;
            this.btnRemoveAllColumns.Enabled = false;
            this.btnRemoveAllColumns.Location = new System.Drawing.Point(217, 188);
            this.btnRemoveAllColumns.Name = "btnRemoveAllColumns";
            this.btnRemoveAllColumns.Size = new System.Drawing.Size(44, 23);
            this.btnRemoveAllColumns.TabIndex = 15;
            this.btnRemoveAllColumns.Text = "<<";
            this.btnRemoveAllColumns.Click += new System.EventHandler(this.btnRemoveAllColumns_Click);
            // 
            // btnRemoveColumn
            // 
            this.btnRemoveColumn.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnRemoveColumn.Appearance.Options.UseFont = true;
            this.btnRemoveColumn.Enabled = false;
            this.btnRemoveColumn.Location = new System.Drawing.Point(217, 150);
            this.btnRemoveColumn.Name = "btnRemoveColumn";
            this.btnRemoveColumn.Size = new System.Drawing.Size(44, 23);
            this.btnRemoveColumn.TabIndex = 14;
            this.btnRemoveColumn.Text = "<";
            this.btnRemoveColumn.Click += new System.EventHandler(this.btnRemoveColumn_Click);
            // 
            // btnAddAllColumns
            // 
            this.btnAddAllColumns.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnAddAllColumns.Appearance.Options.UseFont = true;
            this.btnAddAllColumns.Enabled = false;
            this.btnAddAllColumns.Location = new System.Drawing.Point(217, 115);
            this.btnAddAllColumns.Name = "btnAddAllColumns";
            this.btnAddAllColumns.Size = new System.Drawing.Size(44, 23);
            this.btnAddAllColumns.TabIndex = 13;
            this.btnAddAllColumns.Text = ">>";
            this.btnAddAllColumns.Click += new System.EventHandler(this.btnAddAllColumns_Click);
            // 
            // btnAddColumn
            // 
            this.btnAddColumn.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnAddColumn.Appearance.Options.UseFont = true;
            this.btnAddColumn.Enabled = false;
            this.btnAddColumn.Location = new System.Drawing.Point(217, 86);
            this.btnAddColumn.Name = "btnAddColumn";
            this.btnAddColumn.Size = new System.Drawing.Size(44, 23);
            this.btnAddColumn.TabIndex = 12;
            this.btnAddColumn.Text = ">";
            this.btnAddColumn.Click += new System.EventHandler(this.btnAddColumn_Click);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(268, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Selected Columns:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Available Columns:";
            // 
            // lvSelectedColumns
            // 
            this.lvSelectedColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.lvSelectedColumns.FullRowSelect = true;
            this.lvSelectedColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvSelectedColumns.Location = new System.Drawing.Point(268, 25);
            this.lvSelectedColumns.Name = "lvSelectedColumns";
            this.lvSelectedColumns.Size = new System.Drawing.Size(205, 251);
            this.lvSelectedColumns.TabIndex = 9;
            this.lvSelectedColumns.UseCompatibleStateImageBehavior = false;
            this.lvSelectedColumns.View = System.Windows.Forms.View.Details;
            this.lvSelectedColumns.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvSelectedColumns_ItemSelectionChanged);
            this.lvSelectedColumns.SelectedIndexChanged += new System.EventHandler(this.lvSelectedColumns_SelectedIndexChanged);
            this.lvSelectedColumns.DoubleClick += new System.EventHandler(this.lvSelectedColumns_DoubleClick);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "";
            this.columnHeader2.Width = 200;
            // 
            // lvAvailableColumns
            // 
            this.lvAvailableColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvAvailableColumns.FullRowSelect = true;
            this.lvAvailableColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvAvailableColumns.Location = new System.Drawing.Point(6, 25);
            this.lvAvailableColumns.Name = "lvAvailableColumns";
            this.lvAvailableColumns.Size = new System.Drawing.Size(205, 251);
            this.lvAvailableColumns.TabIndex = 8;
            this.lvAvailableColumns.UseCompatibleStateImageBehavior = false;
            this.lvAvailableColumns.View = System.Windows.Forms.View.Details;
            this.lvAvailableColumns.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvAvailableColumns_ItemSelectionChanged);
            this.lvAvailableColumns.SelectedIndexChanged += new System.EventHandler(this.lvAvailableColumns_SelectedIndexChanged);
            this.lvAvailableColumns.DoubleClick += new System.EventHandler(this.lvAvailableColumns_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "";
            this.columnHeader1.Width = 200;
            // 
            // ChooseReportColumnsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemoveAllColumns);
            this.Controls.Add(this.btnRemoveColumn);
            this.Controls.Add(this.btnAddAllColumns);
            this.Controls.Add(this.btnAddColumn);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lvSelectedColumns);
            this.Controls.Add(this.lvAvailableColumns);
            this.Name = "ChooseReportColumnsControl";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.Size = new System.Drawing.Size(479, 280);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion
    }
}
