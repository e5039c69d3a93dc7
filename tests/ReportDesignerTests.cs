/*
 * Drives the report designer's wizard, storage, column chooser, parameter editor, preview,
 * registry and logging code end to end, pressing buttons and raising control events as a user
 * would and reading results back from controls, report metadata and saved layouts. The nested
 * Wizard class opens the report wizard on its database objects page and keeps handles to the tree,
 * the chosen-entity list and the add and remove buttons. Several tests touch shared state: the
 * service proxy singleton's URL, the globally registered storage and design extensions, and rows
 * in the reports table; the URL change and the inserted rows are undone in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.UI;
using DevExpress.XtraWizard;
using Microsoft.Win32;
using OspreyReportUtils;
using ReportDesigner;
using ReportDesigner.Forms;
using ReportDesigner.ReportDataWizard;
using Xunit;

namespace Osprey.Tests
{
    /// <summary>The Report Designer's work through its own code, against the report service stand-in.</summary>
    public class ReportDesignerTests
    {
        /// <summary>
        /// Storage id of the report that the storage lists as "Client list", whose entity is
        /// client.
        /// </summary>
        const string ClientListId = "6f1a2b3c-0001-4000-8000-000000000001";

        /// <summary>
        /// Texts of a category's child nodes in tree order, the order the filter assertions compare
        /// against.
        /// </summary>
        static string[] Names(TreeNode category)
        {
            return category.Nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
        }

        /// <summary>
        /// Builds an empty report and loads a saved layout into it.
        /// </summary>
        static XReportOsprey Load(byte[] layout)
        {
            XReportOsprey report = new XReportOsprey();
            report.LoadLayout(new MemoryStream(layout));
            return report;
        }

        /// <summary>
        /// Holds one report wizard form on its database objects page, with the tree of available
        /// tables, views and stored procedures, the list of chosen entities and the add and remove
        /// buttons.
        /// </summary>
        class Wizard
        {
            public ReportWizard Form;
            public WizardControl Control;
            public TreeView Tree;
            public ListView Selected;
            public SimpleButton Add, Remove;

            /// <summary>Opens a new wizard, or takes one that is open, and goes on to the database objects page.</summary>
            public Wizard(ReportWizard open = null)
            {
                // A form that is already open is used as it is, so the start-up test can drive the
                // wizard the program's entry point opens.
                Form = open ?? new ReportWizard();
                Form.Show();
                Control = Ui.Find<WizardControl>(Form, "ReportWizardControl");
                // One press of Next moves from the first page to the database objects page, whose
                // controls are then looked up by name.
                Control.NextButton.PerformClick();
                Ui.Pump();
                Tree = Ui.Find<TreeView>(Form, "tvAvailableItems");
                Selected = Ui.Find<ListView>(Form, "lvSelectedItems");
                Add = Ui.Find<SimpleButton>(Form, "btnAddItem");
                Remove = Ui.Find<SimpleButton>(Form, "btnRemoveItem");
            }

            public void Choose(string category, string name)
            {
                // Single throws when the category has no node with that text or more than one, so
                // a wrong name fails the test right here.
                Tree.SelectedNode = Tree.Nodes[category].Nodes.Cast<TreeNode>().Single(node => node.Text == name);
                Add.PerformClick();
            }

            /// <summary>
            /// The operator indexes behave as the first test shows: 0 keeps names containing the
            /// value, 1 matches "CLIENT" to client alone, 2 keeps names starting with it, 3 the
            /// names ending in it, 4 the names without it.
            /// </summary>
            public void Filter(int operatorIndex, string value)
            {
                TreeNode tables = Tree.Nodes["Tables"];
                // The form's own node click handler is raised with a right button on the Tables
                // node before the filter menu item is pressed.
                Ui.Raise(Tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(tables, MouseButtons.Right, 1, 0, 0));
                Ui.WhenShown<FilterForm>(form =>
                {
                    // The filter form is filled with the operator and value and submitted from
                    // inside the handler, since the form is opened by the menu click on the last
                    // line.
                    form.cboOperator.SelectedIndex = operatorIndex;
                    Ui.Find<TextEdit>(form, "txtValue").Text = value;
                    Ui.Find<SimpleButton>(form, "btnFilter").PerformClick();
                });
                tables.ContextMenuStrip.Items["ctxMenuFilter"].PerformClick();
            }
        }

        [Fact]
        public void WizardListsChoosesFiltersAndFinishesWithATable()
        {
            Ui.Run(() =>
            {
                Wizard wizard = new Wizard();
                TreeNode tables = wizard.Tree.Nodes["Tables"];
                string[] allTables = Names(tables);
                // All nine tables in name order, saved before any filter so the cleared list can
                // be compared against it.
                Assert.Equal(new[] { "branch", "client", "domain_settings", "fee_earner", "field_descriptions", "matter", "reports", "sysinfo", "table_descriptions" }, allTables);
                Assert.Equal(new[] { "client_matters" }, Names(wizard.Tree.Nodes["Views"]));
                Assert.Contains("matters_for_client", Names(wizard.Tree.Nodes["StoredProcedures"]));

                // Next with nothing chosen keeps the wizard on this page and shows the error text
                // instead.
                BaseWizardPage objectsPage = wizard.Control.SelectedPage;
                wizard.Control.NextButton.PerformClick();
                Assert.Same(objectsPage, wizard.Control.SelectedPage);
                Assert.Equal("Please choose one entity to create the report datasource.", wizard.Control.ErrorLabel.Text);

                // Each filter starts again from the full table list: after "CLIENT" leaves only
                // client, "f" still finds fee_earner and field_descriptions.
                wizard.Filter(0, "ma");
                Assert.Equal(new[] { "domain_settings", "matter" }, Names(tables));
                wizard.Filter(1, "CLIENT");
                Assert.Equal(new[] { "client" }, Names(tables));
                wizard.Filter(2, "f");
                Assert.Equal(new[] { "fee_earner", "field_descriptions" }, Names(tables));
                wizard.Filter(3, "descriptions");
                Assert.Equal(new[] { "field_descriptions", "table_descriptions" }, Names(tables));
                // Not containing "_" drops the four names with an underscore and leaves five.
                wizard.Filter(4, "_");
                Assert.Equal(new[] { "branch", "client", "matter", "reports", "sysinfo" }, Names(tables));
                // Clearing is enabled once a filter has been set, and it brings back all nine
                // names.
                ToolStripItem clear = tables.ContextMenuStrip.Items["ctxMenuClearFilter"];
                Assert.True(clear.Enabled);
                clear.PerformClick();
                Assert.Equal(allTables, Names(tables));

                // A chosen entity leaves the tree and Add becomes disabled, since only one entity
                // may be chosen.
                wizard.Choose("Tables", "matter");
                Assert.Equal("matter", wizard.Selected.Items[0].Text);
                Assert.DoesNotContain("matter", Names(tables));
                Assert.False(wizard.Add.Enabled);
                // Double-clicking another table while one is chosen adds nothing; the list keeps
                // its single entry.
                TreeNode second = tables.Nodes[0];
                wizard.Tree.SelectedNode = second;
                Ui.Raise(wizard.Tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(second, MouseButtons.Left, 2, 0, 0));
                Assert.Single(wizard.Selected.Items);
                // Double-clicking a chosen entry sends it back to the tree.
                wizard.Selected.Items[0].Selected = true;
                Ui.Raise(wizard.Selected, "OnDoubleClick", EventArgs.Empty);
                Assert.Empty(wizard.Selected.Items);
                Assert.Contains("matter", Names(tables));
                TreeNode client = tables.Nodes.Cast<TreeNode>().Single(node => node.Text == "client");
                wizard.Tree.SelectedNode = client;
                Ui.Raise(wizard.Tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(client, MouseButtons.Left, 2, 0, 0));
                Assert.Equal("client", wizard.Selected.Items[0].Text);
                // The Remove button does the same for a selected entry.
                wizard.Selected.Items[0].Selected = true;
                wizard.Remove.PerformClick();
                Assert.Empty(wizard.Selected.Items);

                // Finishing with a table records its name and the Table type, and Filters stays
                // null.
                wizard.Choose("Tables", "client");
                wizard.Control.NextButton.PerformClick();
                Assert.IsType<CompletionWizardPage>(wizard.Control.SelectedPage);
                wizard.Control.FinishButton.PerformClick();
                Assert.Equal(DialogResult.OK, wizard.Form.DialogResult);
                Assert.Equal("client", wizard.Form.ReportMetadata.EntityName);
                Assert.Equal(DatabaseObjectType.Table, wizard.Form.ReportMetadata.EntityType);
                Assert.Null(wizard.Form.ReportMetadata.Filters);
            });
        }

        [Fact]
        public void WizardTakesAStoredProceduresParametersAndSurvivesAServiceFailure()
        {
            Ui.Run(() =>
            {
                Wizard wizard = new Wizard();
                // A stored procedure's parameters become filters in their order, named with the @
                // prefix and typed by their .NET type, here String and Decimal.
                wizard.Choose("StoredProcedures", "matters_for_client");
                wizard.Control.NextButton.PerformClick();
                wizard.Control.FinishButton.PerformClick();
                ReportMetadata metadata = wizard.Form.ReportMetadata;
                Assert.Equal(DatabaseObjectType.StoredProcedure, metadata.EntityType);
                Assert.Equal(new[] { "@clientno:System.String", "@minvalue:System.Decimal" }, metadata.Filters.Select(f => f.Name + ":" + f.FilterType));

                // A second wizard, on another procedure, where the parameter lookup on Finish is
                // made to fail.
                Wizard failing = new Wizard();
                failing.Choose("StoredProcedures", "fee_earner_totals");
                failing.Control.NextButton.PerformClick();
                // The proxy is a shared singleton, so its URL is saved here and put back in
                // finally for the tests that follow.
                string url = WSProxySingleton.GetInstance().Url;
                string caption = null;
                // The URL is pointed at port 9 on the local machine, where the service call is
                // expected to fail.
                WSProxySingleton.GetInstance().Url = "http://127.0.0.1:9/" + Constants.ServicePath;
                try
                {
                    // The caption of the error message box is recorded.
                    Ui.WhenMessageBox((title, text) => caption = title);
                    failing.Control.FinishButton.PerformClick();
                }
                finally
                {
                    WSProxySingleton.GetInstance().Url = url;
                }
                // The failure is reported under the application's name, yet the wizard still
                // finishes with OK, keeps the entity name and leaves Filters null.
                Assert.Equal(Constants.ApplicationName, caption);
                Assert.Equal(DialogResult.OK, failing.Form.DialogResult);
                Assert.Equal("fee_earner_totals", failing.Form.ReportMetadata.EntityName);
                Assert.Null(failing.Form.ReportMetadata.Filters);
            });
        }

        [Fact]
        public void StorageGetsSetsNamesAndListsReports()
        {
            Ui.Run(() =>
            {
                // A known id returns a layout; an unknown id returns an empty array rather than
                // null or an exception.
                DataSetReportStorage storage = new DataSetReportStorage();
                XReportOsprey clientList = Load(storage.GetData(ClientListId));
                Assert.Equal("client", clientList.ReportMetadata.EntityName);
                Assert.Empty(storage.GetData("no such report"));

                // Saving under an existing id overwrites that report, as the reloaded filter text
                // shows.
                clientList.ReportMetadata.Filtering = "branch = 'LON'";
                storage.SetData(clientList, ClientListId);
                Assert.Equal("branch = 'LON'", Load(storage.GetData(ClientListId)).ReportMetadata.Filtering);
                // A key that is not a stored id adds a new report, and its new GUID is written to
                // the report's StorageID extension.
                XReportOsprey added = new XReportOsprey(true);
                storage.SetData(added, "Added");
                Assert.True(Guid.TryParse(added.Extensions["StorageID"], out Guid addedId));
                Assert.NotEmpty(storage.GetData(added.Extensions["StorageID"]));

                XReportOsprey named = new XReportOsprey(true);
                // Saving a new report opens the editor with the suggested name and the report list
                // disabled; the name typed there becomes the DisplayName, and the returned URL is
                // the new StorageID.
                Ui.WhenShown<StorageEditorForm>(form =>
                {
                    Assert.Equal("Report1", form.txtReportName.Text);
                    Assert.False(form.lstReports.Enabled);
                    form.txtReportName.Text = "Quarterly fees";
                    form.btnOK.PerformClick();
                });
                string url = storage.SetNewData(named, "Report1");
                Assert.Equal(named.Extensions["StorageID"], url);
                Assert.Equal("Quarterly fees", named.DisplayName);
                Assert.NotEmpty(storage.GetData(url));

                // An existing name and an empty name are both refused with an "Incorrect report
                // name" message, and SetNewData then returns an empty string.
                foreach (string refused in new[] { "Client list", "" })
                {
                    string message = null;
                    Ui.WhenShown<StorageEditorForm>(form =>
                    {
                        form.txtReportName.Text = refused;
                        form.btnOK.PerformClick();
                    });
                    Ui.WhenMessageBox((title, text) => message = text);
                    Assert.Equal("", storage.SetNewData(new XReportOsprey(true), "Report1"));
                    Assert.Contains("Incorrect report name", message);
                }

                // Opening uses the same editor with the name box disabled; entries read name(id),
                // the saved report appears exactly once, and choosing an entry returns its id.
                Ui.WhenShown<StorageEditorForm>(form =>
                {
                    Assert.False(form.txtReportName.Enabled);
                    Assert.Equal(1, form.lstReports.Items.Cast<string>().Count(entry => entry.StartsWith("Quarterly fees(")));
                    form.lstReports.SelectedItem = "Client list(" + ClientListId + ")";
                    form.btnOK.PerformClick();
                });
                Assert.Equal(ClientListId, storage.GetNewUrl());

                // Registering the storage globally lets the designer list its subreport sources
                // from it.
                ReportStorageExtension.RegisterExtensionGlobal(storage);
                ReportDesignerForm designer = new ReportDesignerForm(clientList, Constants.NewReportPatternName);
                designer.AddSubreportItem.PerformClick();
                // The report being designed is left out of its own subreport sources, so there is
                // one entry fewer than the storage lists.
                string[] sources = designer.SubreportSources.Items.Cast<string>().ToArray();
                Assert.Contains("Quarterly fees(" + url + ")", sources);
                Assert.DoesNotContain("Client list(" + ClientListId + ")", sources);
                Assert.Equal(storage.GetStandardUrls(null).Length - 1, sources.Length);
                designer.SubreportSources.SelectedItem = "Quarterly fees(" + url + ")";
                // The placed subreport is the last control of the first band, and its source URL
                // loads the same layout as the chosen report.
                designer.PlaceSubreport();
                Assert.Equal(storage.GetData(url), storage.GetData(clientList.Bands[0].Controls.Last().ReportSourceUrl));

                // The service gives its reports fifteen a page; the storage lists them all.
                using (SqlConnection connection = new SqlConnection(DatabaseTests.ConnString))
                {
                    connection.Open();
                    try
                    {
                        // Expecting 18 entries means three stored reports besides these fifteen,
                        // more than one service page of fifteen, so a listing that stopped after
                        // the first page would fail.
                        for (int i = 1; i <= 15; i++)
                        {
                            SqlCommand insert = new SqlCommand("INSERT INTO reports (id, name) VALUES (@id, @name)", connection);
                            insert.Parameters.AddWithValue("@id", Guid.NewGuid());
                            insert.Parameters.AddWithValue("@name", "Paged " + i);
                            insert.ExecuteNonQuery();
                        }
                        string[] all = new DataSetReportStorage().GetStandardUrls(null);
                        Assert.Equal(18, all.Length);
                        Assert.Contains(all, entry => entry.StartsWith("Paged 15("));
                    }
                    finally
                    {
                        // The inserted rows are removed by name even when an assertion fails, so
                        // other tests see the table as it was.
                        new SqlCommand("DELETE FROM reports WHERE name LIKE 'Paged %'", connection).ExecuteNonQuery();
                    }
                }
            });
        }

        [Fact]
        public void ColumnsMoveBetweenTheListsWithoutLosingAny()
        {
            Ui.Run(() =>
            {
                // The entity is set before LoadData, which then fills the available list with
                // client's five columns.
                ChooseReportColumnsControl columns = new ChooseReportColumnsControl { Entity = "client" };
                Form host = new Form();
                host.Controls.Add(columns);
                host.Show();
                columns.LoadData();
                ListView available = Ui.Find<ListView>(columns, "lvAvailableColumns");
                ListView selected = Ui.Find<ListView>(columns, "lvSelectedColumns");
                // A sorted copy, so later comparisons ignore the order the buttons leave the items
                // in.
                string[] all = available.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(text => text).ToArray();
                Assert.Equal(5, all.Length);

                // Adding one column and then all must not duplicate it: the selected columns end
                // up equal to the five, and the available list is empty.
                available.Items[1].Selected = true;
                Ui.Find<SimpleButton>(columns, "btnAddColumn").PerformClick();
                Ui.Find<SimpleButton>(columns, "btnAddAllColumns").PerformClick();
                Assert.Empty(available.Items);
                Assert.Equal(all, columns.SelectedColumns.OrderBy(text => text));
                // With columns chosen, the page accepts the commit.
                Assert.True(columns.ValidateDataOnCommit());

                // Removing one and then all returns every column to the available list, again with
                // none lost or doubled.
                selected.Items[0].Selected = true;
                Ui.Find<SimpleButton>(columns, "btnRemoveColumn").PerformClick();
                Ui.Find<SimpleButton>(columns, "btnRemoveAllColumns").PerformClick();
                Assert.Empty(columns.SelectedColumns);
                Assert.Equal(all, available.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(text => text));
            });
        }

        [Fact]
        public void LookupParametersThroughTheDesigner()
        {
            Ui.Run(() =>
            {
                // The lookup extension is registered under the program's name for it and tied to
                // this report, which adds ten lookup types after the six basic parameter types.
                ReportDesignExtension.RegisterExtension(new LookupReportExtension(), Program.LookupExtensionName);
                XReportOsprey report = new XReportOsprey(true);
                ReportDesignExtension.AssociateReportWithExtension(report, Program.LookupExtensionName);
                ReportDesignerForm designer = new ReportDesignerForm(report, Constants.NewReportPatternName);
                designer.Show();
                string[] types = designer.ParameterType.Items.Cast<KeyValuePair<Type, string>>().Select(pair => pair.Value).ToArray();
                Assert.Equal(new[] { "String", "Date", "Number (Integer)", "Number (Floating-point)", "Number (Decimal)", "Boolean",
                    "Fee Earner", "Worktype", "Branch", "Department", "Franchise", "User", "Currency", "Bank", "Journal", "Private/LA" }, types);

                // Index 6 is Fee Earner; a lookup type gets an empty combo box as its value
                // editor, while index 0, String, gets a text box.
                designer.ParameterType.SelectedIndex = 6;
                Assert.Equal("", Assert.IsType<ComboBox>(designer.ValueEditor).Text);
                designer.ParameterName.Text = "FeeEarner";
                designer.AddParameterButton.PerformClick();
                // The lookup value is set directly on the report's parameter after it has been
                // added.
                report.Parameters["FeeEarner"].Value = new FeeEarnerLookUp { Description = "Jane Smith", Value = "JS" };
                designer.ParameterType.SelectedIndex = 0;
                Assert.IsType<TextBox>(designer.ValueEditor).Text = "Fees";
                designer.ParameterName.Text = "Title";
                designer.AddParameterButton.PerformClick();
                // A string parameter takes its value from the text box when it is added.
                Assert.Equal("Fees", report.Parameters["Title"].Value);

                // The saved layout holds an empty value attribute, and after reloading, the lookup
                // parameter keeps its FeeEarnerLookUp type but has no value.
                MemoryStream layout = new MemoryStream();
                report.SaveLayout(layout);
                Assert.Contains("Value=\"\"", Encoding.UTF8.GetString(layout.ToArray()));
                XReportOsprey loaded = Load(layout.ToArray());
                Assert.Equal(typeof(FeeEarnerLookUp), loaded.Parameters["FeeEarner"].Type);
                Assert.Null(loaded.Parameters["FeeEarner"].Value);
            });
        }

        [Fact]
        public void TheStartRunsTheWizardThenTheDesignerThatSavesAndOpensThroughTheProjectsExtensions()
        {
            // A fresh GUID in the name keeps this saved report apart from those left by earlier
            // runs, since nothing here deletes it.
            string name = "Start " + Guid.NewGuid().ToString("N");
            Ui.Run(() =>
            {
                // Both handlers are in place before the program's entry point runs, which opens
                // the wizard first and the designer after it.
                Ui.WhenShown<ReportWizard>(form =>
                {
                    Wizard wizard = new Wizard(form);
                    wizard.Choose("Views", "client_matters");
                    wizard.Control.NextButton.PerformClick();
                    wizard.Control.FinishButton.PerformClick();
                });
                Ui.WhenShown<ReportDesignerForm>(designer =>
                {
                    // By now the entry point has registered the storage and the lookup extension,
                    // and the designer's description shows the view chosen in the wizard.
                    Assert.IsType<DataSetReportStorage>(ReportStorageExtension.RegisteredExtension);
                    Assert.IsType<LookupReportExtension>(ReportDesignExtension.GetExtension(designer.Report));
                    Assert.Contains("EntityName: client_matters", designer.Description.Text);
                    designer.ParameterName.Text = "Branch";
                    // Index 8 in the type list is Branch.
                    designer.ParameterType.SelectedIndex = 8;
                    designer.AddParameterButton.PerformClick();

                    // The first save of an unsaved report asks for a name, suggesting the
                    // new-report pattern numbered 1.
                    Ui.WhenShown<StorageEditorForm>(form =>
                    {
                        Assert.Equal(string.Format(Constants.NewReportPatternName, 1), form.txtReportName.Text);
                        form.txtReportName.Text = name;
                        form.btnOK.PerformClick();
                    });
                    designer.SaveItem.PerformClick();
                    string url = designer.Url;
                    // A second save keeps the same URL.
                    designer.SaveItem.PerformClick();
                    Assert.Equal(url, designer.Url);

                    // Opening picks the saved report by its name( prefix; the reloaded report
                    // keeps the URL, the view entity and type, and the Branch lookup parameter
                    // with no value.
                    Ui.WhenShown<StorageEditorForm>(form =>
                    {
                        form.lstReports.SelectedItem = form.lstReports.Items.Cast<string>().Single(entry => entry.StartsWith(name + "("));
                        form.btnOK.PerformClick();
                    });
                    designer.OpenItem.PerformClick();
                    XReportOsprey opened = Assert.IsType<XReportOsprey>(designer.Report);
                    Assert.Equal(url, designer.Url);
                    Assert.Equal("client_matters", opened.ReportMetadata.EntityName);
                    Assert.Equal(DatabaseObjectType.View, opened.ReportMetadata.EntityType);
                    Assert.Equal(typeof(BranchLookUp), opened.Parameters["Branch"].Type);
                    Assert.Contains("Branch (Branch) = (null)", designer.Description.Text);
                    designer.Close();
                });
                // The program is run with the service address as its only argument.
                typeof(WSProxySingleton).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Ui.ServiceAddress } });
            });
        }

        [Fact]
        public void PreviewRaisesTheEventsOnACopyToTheReportsSubscribers()
        {
            Ui.Run(() =>
            {
                XReportOsprey report = new XReportOsprey(true);
                report.Parameters.Add(new DevExpress.XtraReports.Parameters.Parameter { Name = "From", Type = typeof(int), Value = 1 });
                List<string> raised = new List<string>();
                // Each handler records whether its sender differs from the original report, or the
                // changed value.
                report.ParametersRequestBeforeShow += (s, e) => raised.Add("BeforeShow " + (s != report));
                report.ParametersRequestValueChanged += (s, e) => raised.Add("ValueChanged " + e.ChangedParameter.Value);
                report.ParametersRequestSubmit += (s, e) => raised.Add("Submit " + (s != report));
                report.BeforePrint += (s, e) => raised.Add("BeforePrint " + (s != report));
                ReportDesignerForm designer = new ReportDesignerForm(report, Constants.NewReportPatternName);
                designer.Show();
                string page = null;
                Ui.WhenShown<PrintPreviewForm>(preview =>
                {
                    // The 5 typed and submitted in the preview must reach the subscribers and the
                    // rendered page.
                    preview.ParameterBoxes["From"].Text = "5";
                    preview.SubmitButton.PerformClick();
                    page = preview.Page.Text;
                    preview.Close();
                });
                designer.PreviewItem.PerformClick();
                // The events arrive in this order, each raised by a copy, and the original
                // report's parameter stays at 1.
                Assert.Equal(new[] { "BeforeShow True", "ValueChanged 5", "Submit True", "BeforePrint True" }, raised);
                Assert.Contains("From: 5", page);
                Assert.Equal(1, report.Parameters["From"].Value);
            });
        }

        [Fact]
        public void RegistrySettingsAndTheErrorLog()
        {
            // A unique key under the current user keeps runs apart; it is deleted at the end.
            RegistryHelper helper = new RegistryHelper(Registry.CurrentUser, @"Software\Osprey Tests\" + Guid.NewGuid().ToString("N"));
            Assert.True(helper.Write("Plain", "value"));
            // Value names are matched without regard to case, as registry value names are.
            Assert.Equal("value", helper.Read("plain"));
            // With the flag set, the stored text differs from what was written and comes back only
            // when read with the same flag.
            Assert.True(helper.Write("Secret", "p@ss word", true));
            Assert.NotEqual("p@ss word", helper.Read("Secret"));
            Assert.Equal("p@ss word", helper.Read("Secret", true));
            // After the value and then the whole key are deleted, reads return null.
            Assert.True(helper.DeleteValue("Plain"));
            Assert.Null(helper.Read("Plain"));
            Assert.True(helper.DeleteSubKeyTree());
            Assert.Null(helper.Read("Secret", true));

            try
            {
                throw new InvalidOperationException("report layout lost");
            }
            catch (InvalidOperationException e)
            {
                ReportDesigner.Logger.CreateLog(e);
            }
            // The log sits in the base directory joined with the relative search path; a null
            // search path adds nothing to the concatenated string.
            string log = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.RelativeSearchPath + "LogFile.log";
            // The entry labels the exception's message with a padded field name.
            Assert.Contains("Error message     : report layout lost", File.ReadAllText(log));
        }
    }
}
