/*
 * Lets the user pick exactly one table, view or stored procedure from a tree of available database
 * objects and move it into a one-item list. The three name lists are fetched through
 * WSProxySingleton on Load, cached, and used to fill the three category nodes of the tree.
 * Filtering or clearing a filter rebuilds one category from its cached list. Adding moves a leaf
 * out of the tree into the list, and removing puts it back under the category matching its tag.
 * Every tree node and list item carries a DatabaseObjectType in its Tag, which the switches and
 * the filter-state dictionary rely on, and each change ends in EnableButtons.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using OspreyReportUtils;
using ReportDesigner.Forms;

namespace ReportDesigner.ReportDataWizard
{
		public partial class DatabaseObjectSelectionControl : XtraUserControl
		{
				private SimpleButton btnRemoveItem;
				private SimpleButton btnAddItem;
				private LabelControl label2;
				private LabelControl label1;
				private ListView lvSelectedItems;
				private TreeView tvAvailableItems;
				private ColumnHeader ColumnHeader3;

				/// <summary>
				/// Cached object names; null until GetData first runs, then reused so filtering and
				/// clearing never call the service again.
				/// </summary>
				private List<string> _tableList;
				private List<string> _viewList;
				private List<string> _storedprocList;

				private ContextMenuStrip contextMenuTree;
				private ToolStripMenuItem ctxMenuFilter;
				private ToolStripSeparator toolStripSeparator1;
				private ToolStripMenuItem ctxMenuClearFilter;
				/// <summary>
				/// Per-category flag that decides whether Clear Filter is enabled when a category
				/// is right-clicked; all three keys are set in the constructor so lookups never
				/// miss.
				/// </summary>
				private Dictionary<DatabaseObjectType, bool> _treeFilteredMode;

			  public string EntityName
			  {
					 // Reads the first list item, so an item must exist; ValidateDataOnCommit
					 // returning true guarantees that.
					 get { return lvSelectedItems.Items[0].Text; }
			  }

				public DatabaseObjectType EntityType
				{
					 // The tag was copied from the tree node in AddItem, so it is a
					 // DatabaseObjectType and the cast holds.
					 get { return (DatabaseObjectType)lvSelectedItems.Items[0].Tag; }
				}

			 

				public DatabaseObjectSelectionControl()
				{
					 InitializeComponent();
					 
					 // Root tags are set here because the designer gives them an empty string; the
					 // casts in the filter and right-click handlers need a DatabaseObjectType on
					 // the roots too.
					 _treeFilteredMode = new Dictionary<DatabaseObjectType, bool>();
					 _treeFilteredMode[DatabaseObjectType.Table] = false;
					 _treeFilteredMode[DatabaseObjectType.View] = false;
					 _treeFilteredMode[DatabaseObjectType.StoredProcedure] = false;

					 this.tvAvailableItems.Nodes["Tables"].Tag = DatabaseObjectType.Table;
					 this.tvAvailableItems.Nodes["Views"].Tag = DatabaseObjectType.View;
					 this.tvAvailableItems.Nodes["StoredProcedures"].Tag = DatabaseObjectType.StoredProcedure;

					 // Only the category roots get the menu, so filtering is offered per category.
					 this.tvAvailableItems.Nodes["Tables"].ContextMenuStrip = contextMenuTree;
					 this.tvAvailableItems.Nodes["Views"].ContextMenuStrip = contextMenuTree;
					 this.tvAvailableItems.Nodes["StoredProcedures"].ContextMenuStrip = contextMenuTree;
				}

				private void btnAddItem_Click(object sender, EventArgs e)
				{
					 // The add and remove buttons, double-clicks and context menu all funnel
					 // through AddItem/RemoveItem so the single-selection rule and button
					 // states stay in one place.
					 AddItem();
				}

				private void AddItem()
				{
					 TreeNode treeNode = tvAvailableItems.SelectedNode;
					 // Category roots are excluded by Name, not Tag, because they carry a
					 // DatabaseObjectType tag just like leaves. Moving the node out of the tree
					 // keeps an object from being picked twice, and only one object is taken,
					 // also by a double-click while the add button is disabled.
					 if (treeNode != null && treeNode.Name != "Tables" && treeNode.Name != "Views" && treeNode.Name != "StoredProcedures" && lvSelectedItems.Items.Count < 1)
					 {
							ListViewItem newItem = new ListViewItem(treeNode.Text);
							// Carry the type tag so RemoveItem can return the name to the right
							// category.
							newItem.Tag = treeNode.Tag;

							treeNode.Remove();
							lvSelectedItems.Items.Add(newItem);
					 }

					 EnableButtons();
				}

				private void RemoveItem()
				{
					 // With nothing highlighted in the list, only the button states are refreshed.
					 if (lvSelectedItems.SelectedItems.Count > 0)
					 {
							ListViewItem selectedItem = lvSelectedItems.SelectedItems[0];
							if (selectedItem != null)
							{
								 // The returned node is appended at the end of its category, not
								 // at its former position.
								 TreeNode nodeToReturn = new TreeNode(selectedItem.Text);
								 nodeToReturn.Tag = selectedItem.Tag;
								 //identify which node container needs to be re-added
								 switch ((DatabaseObjectType)selectedItem.Tag)
								 {
										case DatabaseObjectType.Table:
											 this.tvAvailableItems.Nodes["Tables"].Nodes.Add(nodeToReturn);
											 break;
										case DatabaseObjectType.View:
											 this.tvAvailableItems.Nodes["Views"].Nodes.Add(nodeToReturn);
											 break;
										case DatabaseObjectType.StoredProcedure:
											 this.tvAvailableItems.Nodes["StoredProcedures"].Nodes.Add(nodeToReturn);
											 break;
								 }
								 selectedItem.Remove();
							}
					 }

					 EnableButtons();
				}

				private void btnRemoveItem_Click(object sender, EventArgs e)
				{
					 RemoveItem();
				}

				/// <summary>
				/// EntityName and EntityType can only be read safely after this returns true.
				/// </summary>
				public bool ValidateDataOnCommit()
				{
					 return (lvSelectedItems.Items.Count > 0);
				}

				public void LoadData()
				{
					 // GetData fetches each list only while it is still null, so a second LoadData
					 // refills the tree from the cache.
					 GetData();

					 FillTreeNode(DatabaseObjectType.Table, _tableList);
					 FillTreeNode(DatabaseObjectType.View, _viewList);
					 FillTreeNode(DatabaseObjectType.StoredProcedure, _storedprocList);

					 EnableButtons();
				}

				private void GetData()
				{
					 if (_tableList == null)
					 {
							// The service result is copied into a List so FindAll can be used on
							// it later.
							_tableList = new List<string>(WSProxySingleton.GetInstance().GetTables());
					 }
					 
					 if (_viewList == null)
					 {
							_viewList = new List<string>(WSProxySingleton.GetInstance().GetViews());
					 } 
					
					 if (_storedprocList == null)
					 {
							_storedprocList = new List<string>(WSProxySingleton.GetInstance().GetStoredProcedures());
					 }
				}

				private void FillTreeNode(DatabaseObjectType objectType, List<string> itemList)
				{
					 TreeNode newNode = null;
					 // parentNode is the designer Name of the matching root, used as the key into
					 // Nodes.
					 string parentNode = "";
					 switch (objectType)
					 { 
							case DatabaseObjectType.Table: 	parentNode = "Tables"; break;
							case DatabaseObjectType.View:			parentNode = "Views"; break;
							case DatabaseObjectType.StoredProcedure: parentNode = "StoredProcedures"; break;
					 }
					 //clear all existing items
					 this.tvAvailableItems.Nodes[parentNode].Nodes.Clear();

					 foreach(string item in itemList)
					 {
							 // The selected object stays out of the tree when it is refilled.
							 if (lvSelectedItems.Items.Count > 0 && EntityName == item && EntityType == objectType) continue;
							 newNode = new TreeNode(item);
							 newNode.Tag = objectType;
							 this.tvAvailableItems.Nodes[parentNode].Nodes.Add(newNode);
					 }
				}

				/// <summary>
				/// Filters run on the full cached list, not on the nodes shown, so a second filter
				/// replaces the first instead of narrowing it.
				/// </summary>
				private void FilterTreeNode(DatabaseObjectType nodeObjectType, DatabaseObjectFilterOperator filterOperator, string filterValue)
				{
					List<string> filteredList = new List<string>();
					
					switch (nodeObjectType)
					{
						 case DatabaseObjectType.Table:
								filteredList = FilterList(_tableList, filterOperator, filterValue);
								break;
						 case DatabaseObjectType.View:
								filteredList = FilterList(_viewList, filterOperator, filterValue);
								break;
						 case DatabaseObjectType.StoredProcedure:
								filteredList = FilterList(_storedprocList, filterOperator, filterValue);
								break;
					}
					FillTreeNode(nodeObjectType, filteredList);
				}

				private void ClearFilterTreeNode(DatabaseObjectType nodeObjectType)
				{
					// Clearing refills the category from its full cached list; FillTreeNode still
					// leaves out the selected object.
					List<string> filteredList = new List<string>();

					switch (nodeObjectType)
					{
						 case DatabaseObjectType.Table:
								filteredList = _tableList;
								break;
						 case DatabaseObjectType.View:
								filteredList = _viewList;
								break;
						 case DatabaseObjectType.StoredProcedure:
								filteredList = _storedprocList;
								break;
					}
					FillTreeNode(nodeObjectType, filteredList);
				}

				/// <summary>
				/// Matching ignores case using the invariant culture. Example with "ord" over
				/// Orders and Customers: Contains gives Orders, NotContain gives Customers,
				/// StartsWith gives Orders, and Equal needs the whole name, such as "orders".
				/// FindAll returns a new list and leaves the source untouched.
				/// </summary>
				private List<string> FilterList(List<string> listToFilter, DatabaseObjectFilterOperator filterOperator, string filterValue)
				{
					List<string> filterResult = null;
					switch (filterOperator)
					{
						 case DatabaseObjectFilterOperator.Contains:
								filterResult = listToFilter.FindAll(delegate(string x)
								{
									 return (x.IndexOf(filterValue, StringComparison.InvariantCultureIgnoreCase) >= 0);
								});
							 break;
						 case DatabaseObjectFilterOperator.NotContain:
							 filterResult = listToFilter.FindAll(delegate(string x)
								{
									 return (x.IndexOf(filterValue, StringComparison.InvariantCultureIgnoreCase) < 0);
								});
							 break;

						 case DatabaseObjectFilterOperator.Equal:
							 filterResult = listToFilter.FindAll(delegate(string x)
								{
									 return x.Equals(filterValue, StringComparison.InvariantCultureIgnoreCase);
								});
							 break;

						 case DatabaseObjectFilterOperator.EndsWith:
							 filterResult = listToFilter.FindAll(delegate(string x)
								{
									 return x.EndsWith(filterValue, StringComparison.InvariantCultureIgnoreCase);
								});
							 break;

						 case DatabaseObjectFilterOperator.StartsWith:
							 filterResult = listToFilter.FindAll(delegate(string x)
								{
									 return x.StartsWith(filterValue, StringComparison.InvariantCultureIgnoreCase);
								});
							 break;
					}
		 
					return filterResult;
				}

				private void DatabaseObjectSelection_Load(object sender, EventArgs e)
				{
						LoadData();
				}

				private void EnableButtons()
				{
					 // Add is enabled when any category still holds a leaf (GetNodeCount(true)
					 // counts all descendants) and nothing is chosen yet; whether the highlighted
					 // tree node is a leaf is left to AddItem.
					 this.btnAddItem.Enabled = ((tvAvailableItems.Nodes["Tables"].GetNodeCount(true) > 0 ||
																		 tvAvailableItems.Nodes["StoredProcedures"].GetNodeCount(true) > 0 ||
																		 tvAvailableItems.Nodes["Views"].GetNodeCount(true) > 0) && 
																		 lvSelectedItems.Items.Count < 1);

					 // Remove needs a highlighted list item, not just a present one.
					 this.btnRemoveItem.Enabled = lvSelectedItems.SelectedItems.Count > 0;
				}

				private void lvSelectedItems_SelectedIndexChanged(object sender, EventArgs e)
				{
						EnableButtons();
				}

				private void tvAvailableItems_AfterSelect(object sender, TreeViewEventArgs e)
				{
						 EnableButtons();
				}

				/// <summary>
				/// Both list selection events call EnableButtons so Remove follows the highlight.
				/// </summary>
				private void lvSelectedItems_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
				{
						EnableButtons();
				}

				private void ctxMenuFilter_Click(object sender, EventArgs e)
				{
					 // Relies on NodeMouseClick having selected the right-clicked node.
					 TreeNode selectedNode = this.tvAvailableItems.SelectedNode;

					 if (selectedNode != null)
					 {
							FilterForm filterForm = new FilterForm();
							// A cancelled dialog leaves the tree and the flag unchanged.
							if (filterForm.ShowDialog() == DialogResult.OK)
							{
								 DatabaseObjectType nodeType = (DatabaseObjectType)selectedNode.Tag;
								 FilterTreeNode(nodeType, filterForm.Operator, filterForm.FilterValue);
								 // The flag is kept per category so later right-clicks enable
								 // Clear Filter only for categories that are filtered.
								 _treeFilteredMode[nodeType] = true;
								 ctxMenuClearFilter.Enabled = true;
							}
					 }
				}

				private void ctxMenuClearFilter_Click(object sender, EventArgs e)
				{
					 TreeNode selectedNode = this.tvAvailableItems.SelectedNode;

					 if (selectedNode != null)
					 {
							DatabaseObjectType nodeType = (DatabaseObjectType)selectedNode.Tag;
							ClearFilterTreeNode(nodeType);
							_treeFilteredMode[nodeType] = false;
							ctxMenuClearFilter.Enabled = false;
					 }
				}

				private void tvAvailableItems_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
				{
					 if (e.Button == MouseButtons.Right)
					 {
							// A TreeView does not select a node on right-click by itself, so it is
							// selected here for the menu handlers, and Clear Filter then reflects
							// this category's flag.
							this.tvAvailableItems.SelectedNode = e.Node;
							DatabaseObjectType nodeType = (DatabaseObjectType)e.Node.Tag;
							ctxMenuClearFilter.Enabled = _treeFilteredMode[nodeType];
					 }
				}

				private void lvSelectedItems_DoubleClick(object sender, EventArgs e)
				{
					 RemoveItem();
				}

				private void tvAvailableItems_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
				{
					 // AddItem ignores category roots, so double-clicking a root only refreshes
					 // the buttons.
					 AddItem();
				}
		}
}
