/*
 * Modal dialog in which the user types a report name or picks one of the entries the caller puts
 * in lstReports; afterwards the caller reads the public controls and SelectedReportId. OK, Enter
 * or a double-click on an entry closes it with DialogResult.OK, and Cancel or Escape closes it
 * with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ReportDesigner.Forms
{
	/// <summary>
	/// Dialog for naming a new report or choosing a stored one; the storage lists its reports as
	/// "Name(Id)".
	/// </summary>
	public class StorageEditorForm : BaseForm
	{
		#region Declarations & Controls

		public DevExpress.XtraEditors.TextEdit txtReportName;
		public System.Windows.Forms.ListBox lstReports;
		public DevExpress.XtraEditors.SimpleButton btnOK;
		public DevExpress.XtraEditors.SimpleButton btnCancel;
		private DevExpress.XtraEditors.LabelControl lblReportName;

		#endregion

		#region Constructor
		public StorageEditorForm()
		{
			InitializeComponent();
		}
		#endregion

		#region Properties

		/// <summary>
		/// The Id of the chosen entry: the text inside its last parentheses, so "Fees(1f2e)" gives
		/// "1f2e". Nothing chosen gives an empty string.
		/// </summary>
		public string SelectedReportId
		{
			get
			{
				string entry = this.lstReports.SelectedItem as string;
				if (entry == null)
					return string.Empty;
				int start = entry.LastIndexOf('(');
				if (start < 0 || !entry.EndsWith(")"))
					return string.Empty;
				// For "Fees(1f2e)", start is 4 and the length is 10 - 4 - 2 = 4, so both
				// parentheses are skipped; a name with its own parentheses, such as "A(b)(c1)",
				// still gives "c1".
				return entry.Substring(start + 1, entry.Length - start - 2);
			}
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblReportName = new DevExpress.XtraEditors.LabelControl();
			this.txtReportName = new DevExpress.XtraEditors.TextEdit();
			this.lstReports = new System.Windows.Forms.ListBox();
			this.btnOK = new DevExpress.XtraEditors.SimpleButton();
			this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// lblReportName
			// 
			this.lblReportName.Location = new System.Drawing.Point(12, 15);
			this.lblReportName.Name = "lblReportName";
			this.lblReportName.Text = "Report name:";
			// 
			// txtReportName
			// 
			this.txtReportName.Location = new System.Drawing.Point(100, 12);
			this.txtReportName.Name = "txtReportName";
			this.txtReportName.Size = new System.Drawing.Size(320, 20);
			this.txtReportName.TabIndex = 0;
			// 
			// lstReports
			// 
			this.lstReports.Location = new System.Drawing.Point(12, 42);
			this.lstReports.Name = "lstReports";
			this.lstReports.Size = new System.Drawing.Size(408, 186);
			this.lstReports.TabIndex = 1;
			this.lstReports.DoubleClick += new System.EventHandler(this.lstReports_DoubleClick);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(264, 238);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(345, 238);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "&Cancel";
			// 
			// StorageEditorForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(432, 272);
			this.Controls.Add(this.lblReportName);
			this.Controls.Add(this.txtReportName);
			this.Controls.Add(this.lstReports);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StorageEditorForm";
			this.Text = "Reports";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Event Handlers
		private void lstReports_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click on empty space selects nothing and leaves the dialog open.
			if (this.lstReports.SelectedItem != null)
				this.DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
