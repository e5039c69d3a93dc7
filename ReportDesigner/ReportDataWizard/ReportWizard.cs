/*
 * Runs a wizard that gathers the report's data source into a ReportMetadata object. Moving forward
 * from the database objects page requires a valid selection. Committing that page jumps straight
 * to the completion page, and rolling back from completion returns to it. On Finish, the chosen
 * entity name and type are copied into the metadata. For a stored procedure, Finish also fetches
 * its parameters through the web-service proxy and stores them as the metadata's filters.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using DevExpress.XtraEditors;
using OspreyReportUtils;
using ReportDesigner.Service;

namespace ReportDesigner.ReportDataWizard
{
	/// <summary>
	/// Wizard that builds the report data source.
	/// </summary>
	public class ReportWizard : DevExpress.XtraEditors.XtraForm
	{
        #region Declarations & Controls

        /// <summary>
        /// The constructor creates this object and the Finish handler fills it in, so callers read
        /// the wizard's result from here.
        /// </summary>
        private OspreyReportUtils.ReportMetadata _reportMetadata;

		private System.ComponentModel.IContainer components;
        private DevExpress.XtraWizard.WizardControl ReportWizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage WizPageWelcome;
        private DevExpress.XtraWizard.CompletionWizardPage WizPageCompletion;
        private DevExpress.XtraWizard.WizardPage WizPageDatabaseObjects;
        private DevExpress.XtraWizard.WizardPage WizPageChooseColumns;
		private DatabaseObjectSelectionControl DbObjectSelectionCtrl;
		private ChooseReportColumnsControl ChooseReportColumnsCtrl;

		#endregion

		#region Constructor

		public ReportWizard()
		{
			InitializeComponent();
			_reportMetadata = new ReportMetadata();
		}

		#endregion

		#region Properties

        /// <summary>
        /// The Finish handler writes into whatever instance is held here, so a caller can pass in
        /// an object and read the same object back afterwards.
        /// </summary>
        public ReportMetadata ReportMetadata
		{
			get { return _reportMetadata; }
			set { _reportMetadata = value; }
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The handler never sets e.Cancel, so the wizard finishes even when fetching the
		/// parameters fails.
		/// </summary>
		private void ReportWizardControl_FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//Fill the Report MetaData object.
			_reportMetadata.EntityName = this.DbObjectSelectionCtrl.EntityName;
            _reportMetadata.EntityType = this.DbObjectSelectionCtrl.EntityType;

            // if the entityType is SP, the report is to fill the data into parameters
            if (DbObjectSelectionCtrl.EntityType == DatabaseObjectType.StoredProcedure)
            {
                // Any exception from the service call or the copy is shown to the user. In that
                // case Filters keeps whatever value it held before.
                try
                {
                    // retrieve SP parameters
                    ReportDesigner.Service.Filter[] procParameters = WSProxySingleton.GetInstance().GetStoredProcedureParameters(this.DbObjectSelectionCtrl.EntityName);
                    // copy Service.Filter to OspreyReportUtils.Filter
                    OspreyReportUtils.Filter[] parameters = new OspreyReportUtils.Filter[procParameters.Length];
                    // Each parameter's name, type and value are copied field by field into the
                    // utility Filter type. A procedure with no parameters yields an empty array.
                    for (int i = 0; i < procParameters.Length; i++)
                    {
                        parameters[i] = new OspreyReportUtils.Filter();
                        parameters[i].Name = procParameters[i].Name;
                        parameters[i].FilterType = procParameters[i].FilterType;
                        parameters[i].Value = procParameters[i].Value;
                    }
                    // SP parameters are being put into metadata.Filters
                    _reportMetadata.Filters = parameters;
                }
                catch (Exception ex)
                {
                    MessageUtil.DisplayError(ex.Message);
                }
            }
		}

        // this method should not be used any more since SP parameters comes from metadata.Filters
		private void SetDummyValuesToSPParameters(ref ReportDesigner.Service.Filter[] parameters)
		{
			foreach(ReportDesigner.Service.Filter parameter in parameters)
			{
                parameter.Value = "";
				if(parameter.FilterType == typeof(decimal).ToString())
				{
					parameter.Value = "0.00";
				}
				else if(parameter.FilterType == typeof(Int32).ToString())
				{
					parameter.Value = "0";
				}
				else if(parameter.FilterType == typeof(DateTime).ToString())
				{
					parameter.Value = System.DateTime.Now.ToString();
				}
				else if(parameter.FilterType == typeof(Boolean).ToString())
				{
					parameter.Value = "0";
				}
				else if(parameter.FilterType == typeof(Guid).ToString())
				{
					parameter.Value = Guid.Empty.ToString();
				}
			}
		}

        /// <summary>
        /// A valid selection moves the wizard directly to the completion page.
        /// </summary>
        private void WizPageDatabaseObjects_PageCommit(object sender, System.EventArgs e)
        {
            if (this.DbObjectSelectionCtrl.ValidateDataOnCommit())
                this.ReportWizardControl.SelectedPageIndex = this.ReportWizardControl.Pages.IndexOf(this.WizPageCompletion);
        }

        /// <summary>
        /// This handler acts only for tables and views: when the column choice is valid, it jumps
        /// to the completion page. For stored procedures it does nothing.
        /// </summary>
        private void WizPageChooseColumns_PageCommit(object sender, System.EventArgs e)
        {
            if (this.DbObjectSelectionCtrl.EntityType != DatabaseObjectType.StoredProcedure)
                if (this.ChooseReportColumnsCtrl.ValidateDataOnCommit())
                    this.ReportWizardControl.SelectedPageIndex = this.ReportWizardControl.Pages.IndexOf(this.WizPageCompletion);
        }

		/// <summary>
		/// Stored procedures always pass without a column check. Tables and views are checked only
		/// when moving forward, so going Back is never blocked.
		/// </summary>
		private void WizPageChooseColumns_PageValidating(object sender, DevExpress.XtraWizard.WizardPageValidatingEventArgs e)
		{
			if (this.DbObjectSelectionCtrl.EntityType != DatabaseObjectType.StoredProcedure)
			{
				if (e.Direction == Direction.Forward)
				{
					e.Valid = this.ChooseReportColumnsCtrl.ValidateDataOnCommit();
					if (!e.Valid)
						e.ErrorText = "Please choose at least one column to be displayed in the report.";
				}
			}
			else
				e.Valid = true;
		}

        /// <summary>
        /// Only forward moves are checked, so the user can always go back. When validation fails,
        /// the wizard shows ErrorText and stays on the page.
        /// </summary>
        private void WizPageDatabaseObjects_PageValidating(object sender, DevExpress.XtraWizard.WizardPageValidatingEventArgs e)
        {
			if (e.Direction == Direction.Forward)
			{
				e.Valid = this.DbObjectSelectionCtrl.ValidateDataOnCommit();
				if (!e.Valid)
					e.ErrorText = "Please choose one entity to create the report datasource.";
			}
        }

		/// <summary>
		/// Going back from the completion page always lands on the database objects page.
		/// </summary>
		private void WizPageCompletion_PageRollback(object sender, System.EventArgs e)
		{
			//Take the user back on the database objects page.
			this.ReportWizardControl.SelectedPageIndex = this.ReportWizardControl.Pages.IndexOf(this.WizPageDatabaseObjects);
		}

		#endregion

		#region Windows Designer Generated Code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.ReportWizardControl = new DevExpress.XtraWizard.WizardControl();
			this.WizPageWelcome = new DevExpress.XtraWizard.WelcomeWizardPage();
			this.WizPageCompletion = new DevExpress.XtraWizard.CompletionWizardPage();
			this.WizPageDatabaseObjects = new DevExpress.XtraWizard.WizardPage();
			this.DbObjectSelectionCtrl = new ReportDesigner.ReportDataWizard.DatabaseObjectSelectionControl();
			this.WizPageChooseColumns = new DevExpress.XtraWizard.WizardPage();
			this.ChooseReportColumnsCtrl = new ReportDesigner.ReportDataWizard.ChooseReportColumnsControl();
			((System.ComponentModel.ISupportInitialize)(this.ReportWizardControl)).BeginInit();
			this.ReportWizardControl.SuspendLayout();
			this.WizPageDatabaseObjects.SuspendLayout();
			this.WizPageChooseColumns.SuspendLayout();
			this.SuspendLayout();
			// 
			// ReportWizardControl
			// 
			this.ReportWizardControl.Controls.Add(this.WizPageWelcome);
			this.ReportWizardControl.Controls.Add(this.WizPageCompletion);
			this.ReportWizardControl.Controls.Add(this.WizPageDatabaseObjects);
			this.ReportWizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ReportWizardControl.Location = new System.Drawing.Point(0, 0);
			this.ReportWizardControl.Name = "ReportWizardControl";
			this.ReportWizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
																								   this.WizPageWelcome,
																								   this.WizPageDatabaseObjects,
																								   this.WizPageCompletion});
			this.ReportWizardControl.Size = new System.Drawing.Size(524, 434);
			this.ReportWizardControl.UseAcceptButton = false;
			this.ReportWizardControl.FinishClick += new System.ComponentModel.CancelEventHandler(this.ReportWizardControl_FinishClick);
			// 
			// WizPageWelcome
			// 
			this.WizPageWelcome.IntroductionText = "This wizard will guide you through the creation of the report data source\r\n";
			this.WizPageWelcome.Name = "WizPageWelcome";
			this.WizPageWelcome.Size = new System.Drawing.Size(307, 278);
			this.WizPageWelcome.Text = "Welcome to the report data source wizard";
			// 
			// WizPageCompletion
			// 
			this.WizPageCompletion.Name = "WizPageCompletion";
			this.WizPageCompletion.Size = new System.Drawing.Size(307, 301);
			this.WizPageCompletion.PageRollback += new System.EventHandler(this.WizPageCompletion_PageRollback);
			// 
			// WizPageDatabaseObjects
			// 
			this.WizPageDatabaseObjects.Controls.Add(this.DbObjectSelectionCtrl);
			this.WizPageDatabaseObjects.DescriptionText = "Choose from a database tables, views or stored procedures to create the report da" +
				"ta source";
			this.WizPageDatabaseObjects.Name = "WizPageDatabaseObjects";
			this.WizPageDatabaseObjects.Size = new System.Drawing.Size(492, 289);
			this.WizPageDatabaseObjects.Text = "Database objects";
			this.WizPageDatabaseObjects.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.WizPageDatabaseObjects_PageValidating);
			this.WizPageDatabaseObjects.PageCommit += new System.EventHandler(this.WizPageDatabaseObjects_PageCommit);
			// 
			// DbObjectSelectionCtrl
			// 
			this.DbObjectSelectionCtrl.Location = new System.Drawing.Point(4, 4);
			this.DbObjectSelectionCtrl.Margin = new System.Windows.Forms.Padding(0);
			this.DbObjectSelectionCtrl.Name = "DbObjectSelectionCtrl";
			this.DbObjectSelectionCtrl.Padding = new System.Windows.Forms.Padding(3);
			this.DbObjectSelectionCtrl.Size = new System.Drawing.Size(486, 276);
			this.DbObjectSelectionCtrl.TabIndex = 0;
			// 
			// WizPageChooseColumns
			// 
			this.WizPageChooseColumns.Controls.Add(this.ChooseReportColumnsCtrl);
			this.WizPageChooseColumns.DescriptionText = "Choose the columns to be displayed in the report";
			this.WizPageChooseColumns.Name = "WizPageChooseColumns";
			this.WizPageChooseColumns.Size = new System.Drawing.Size(492, 289);
			this.WizPageChooseColumns.Text = "Tables/Views Columns";
			this.WizPageChooseColumns.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.WizPageChooseColumns_PageValidating);
			this.WizPageChooseColumns.PageCommit += new System.EventHandler(this.WizPageChooseColumns_PageCommit);
			// 
			// ChooseReportColumnsCtrl
			// 
			this.ChooseReportColumnsCtrl.Location = new System.Drawing.Point(4, 4);
			this.ChooseReportColumnsCtrl.Name = "ChooseReportColumnsCtrl";
			this.ChooseReportColumnsCtrl.Padding = new System.Windows.Forms.Padding(3);
			this.ChooseReportColumnsCtrl.Size = new System.Drawing.Size(485, 285);
			this.ChooseReportColumnsCtrl.TabIndex = 0;
			// 
			// ReportWizard
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(524, 434);
			this.Controls.Add(this.ReportWizardControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReportWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Report Data Source Wizard";
			((System.ComponentModel.ISupportInitialize)(this.ReportWizardControl)).EndInit();
			this.ReportWizardControl.ResumeLayout(false);
			this.WizPageDatabaseObjects.ResumeLayout(false);
			this.WizPageChooseColumns.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion
	}
}
