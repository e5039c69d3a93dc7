using System.ComponentModel;

namespace ReportDesigner.ReportDataWizard
{
	partial class DatabaseObjectSelectionControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Tables");
      System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Views");
      System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Stored Procedures");
      this.btnRemoveItem = new DevExpress.XtraEditors.SimpleButton();
      this.btnAddItem = new DevExpress.XtraEditors.SimpleButton();
      this.label2 = new DevExpress.XtraEditors.LabelControl();
      this.label1 = new DevExpress.XtraEditors.LabelControl();
      this.lvSelectedItems = new System.Windows.Forms.ListView();
      this.ColumnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.tvAvailableItems = new System.Windows.Forms.TreeView();
      this.contextMenuTree = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ctxMenuFilter = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.ctxMenuClearFilter = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuTree.SuspendLayout();
      this.SuspendLayout();
      // 
      // btnRemoveItem
      // 
      this.btnRemoveItem.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.btnRemoveItem.Appearance.Options.UseFont = true;
      this.btnRemoveItem.Enabled = false;
      this.btnRemoveItem.Location = new System.Drawing.Point(221, 133);
      this.btnRemoveItem.Name = "btnRemoveItem";
      this.btnRemoveItem.Size = new System.Drawing.Size(44, 23);
      this.btnRemoveItem.TabIndex = 11;
      this.btnRemoveItem.Text = "<";
      this.btnRemoveItem.Click += new System.EventHandler(this.btnRemoveItem_Click);
      // 
      // btnAddItem
      // 
      this.btnAddItem.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
      this.btnAddItem.Appearance.Options.UseFont = true;
      this.btnAddItem.Enabled = false;
      this.btnAddItem.Location = new System.Drawing.Point(221, 104);
      this.btnAddItem.Name = "btnAddItem";
      this.btnAddItem.Size = new System.Drawing.Size(44, 23);
      this.btnAddItem.TabIndex = 10;
      this.btnAddItem.Text = ">";
      this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(271, 6);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(68, 13);
      this.label2.TabIndex = 9;
      this.label2.Text = "Selected item:";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(10, 6);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(75, 13);
      this.label1.TabIndex = 8;
      this.label1.Text = "Available items:";
      // 
      // lvSelectedItems
      // 
      this.lvSelectedItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnHeader3});
      this.lvSelectedItems.FullRowSelect = true;
      this.lvSelectedItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lvSelectedItems.Location = new System.Drawing.Point(271, 22);
      this.lvSelectedItems.Name = "lvSelectedItems";
      this.lvSelectedItems.Size = new System.Drawing.Size(205, 251);
      this.lvSelectedItems.TabIndex = 7;
      this.lvSelectedItems.UseCompatibleStateImageBehavior = false;
      this.lvSelectedItems.View = System.Windows.Forms.View.Details;
      this.lvSelectedItems.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lvSelectedItems_ItemSelectionChanged);
      this.lvSelectedItems.SelectedIndexChanged += new System.EventHandler(this.lvSelectedItems_SelectedIndexChanged);
      this.lvSelectedItems.DoubleClick += new System.EventHandler(this.lvSelectedItems_DoubleClick);
      // 
      // ColumnHeader3
      // 
      this.ColumnHeader3.Text = "";
      this.ColumnHeader3.Width = 200;
      // 
      // tvAvailableItems
      // 
      this.tvAvailableItems.Location = new System.Drawing.Point(10, 22);
      this.tvAvailableItems.Name = "tvAvailableItems";
      treeNode1.Name = "Tables";
      treeNode1.Tag = "";
      treeNode1.Text = "Tables";
      treeNode2.Name = "Views";
      treeNode2.Tag = "";
      treeNode2.Text = "Views";
      treeNode3.Name = "StoredProcedures";
      treeNode3.Tag = "";
      treeNode3.Text = "Stored Procedures";
      this.tvAvailableItems.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
      this.tvAvailableItems.Size = new System.Drawing.Size(205, 251);
      this.tvAvailableItems.TabIndex = 6;
      this.tvAvailableItems.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvAvailableItems_AfterSelect);
      this.tvAvailableItems.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvAvailableItems_NodeMouseClick);
      this.tvAvailableItems.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvAvailableItems_NodeMouseDoubleClick);
      // 
      // contextMenuTree
      // 
      this.contextMenuTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuFilter,
            this.toolStripSeparator1,
            this.ctxMenuClearFilter});
      this.contextMenuTree.Name = "contextMenuTree";
      this.contextMenuTree.Size = new System.Drawing.Size(131, 54);
      // 
      // ctxMenuFilter
      // 
      this.ctxMenuFilter.Name = "ctxMenuFilter";
      this.ctxMenuFilter.Size = new System.Drawing.Size(130, 22);
      this.ctxMenuFilter.Text = "Filter";
      this.ctxMenuFilter.ToolTipText = "Filter";
      this.ctxMenuFilter.Click += new System.EventHandler(this.ctxMenuFilter_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(127, 6);
      // 
      // ctxMenuClearFilter
      // 
      this.ctxMenuClearFilter.Enabled = false;
      this.ctxMenuClearFilter.Name = "ctxMenuClearFilter";
      this.ctxMenuClearFilter.Size = new System.Drawing.Size(130, 22);
      this.ctxMenuClearFilter.Text = "Clear Filter";
      this.ctxMenuClearFilter.Click += new System.EventHandler(this.ctxMenuClearFilter_Click);
      // 
      // DatabaseObjectSelectionControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btnAddItem);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.btnRemoveItem);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.tvAvailableItems);
      this.Controls.Add(this.lvSelectedItems);
      this.Name = "DatabaseObjectSelectionControl";
      this.Padding = new System.Windows.Forms.Padding(3);
      this.Size = new System.Drawing.Size(479, 280);
      this.Load += new System.EventHandler(this.DatabaseObjectSelection_Load);
      this.contextMenuTree.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

		} 
		#endregion
		

	}
}
