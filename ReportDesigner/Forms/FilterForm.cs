/*
 * Shows a small modal dialog in which the user picks a filter operator and types a value. The
 * constructor fills the operator list with five fixed captions and selects the first one. The
 * caller shows the form, checks for OK, and then reads Operator and FilterValue. Filter sets the
 * result to OK, while Close returns Cancel through its designer-set DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ReportDesigner.Forms
{
	/// <summary>
	/// Dialog for choosing a filter operator and value.
	/// </summary>
	public class FilterForm : BaseForm
	{

		#region Declarations & Controls
		private System.ComponentModel.IContainer components;

		private DevExpress.XtraEditors.SimpleButton btnFilter;
		private DevExpress.XtraEditors.SimpleButton btnClose;
		private DevExpress.XtraEditors.LabelControl lblObject;
		private DevExpress.XtraEditors.TextEdit txtValue;
		public DevExpress.XtraEditors.ComboBoxEdit cboOperator;
		
		#endregion

		#region Constructor
		public FilterForm()
		{
			// Required designer variable.
			InitializeComponent();

			// After lowercasing, each caption must match a case label in the Operator getter. A
			// caption with no matching label is silently read as Contains.
			this.cboOperator.Properties.Items.AddRange(new object[]{"Contains", "Equals", "Starts with", "Ends with", "Does not contain"});
			// The editor does not accept typed text, so selecting an item here means SelectedItem
			// is never null when Operator is read.
			this.cboOperator.SelectedIndex=0;
		}
		#endregion

		#region Properties

		public DatabaseObjectFilterOperator Operator
		{
			get
			{
				// This value is the fallback when the lowercased caption matches no case below.
				DatabaseObjectFilterOperator filterOperator = DatabaseObjectFilterOperator.Contains;

				// For example, "Starts with" becomes "starts with", which maps to StartsWith.
				switch(this.cboOperator.SelectedItem.ToString().ToLower())
				{
					case "contains":
						filterOperator = DatabaseObjectFilterOperator.Contains;
						break;
					case "equals":
						filterOperator = DatabaseObjectFilterOperator.Equal;
						break;
					case "starts with":
						filterOperator = DatabaseObjectFilterOperator.StartsWith;
						break;
					case "ends with":
						filterOperator = DatabaseObjectFilterOperator.EndsWith;
						break;
					case "does not contain":
						filterOperator = DatabaseObjectFilterOperator.NotContain;
						break;
				}

				return filterOperator;
			}
			set
			{
				this.cboOperator.SelectedIndex = 0;
			}
		}

		public string FilterValue
		{
			get
			{
				// Surrounding whitespace is dropped, so "  abc " becomes "abc" and input that is
				// only spaces becomes an empty string.
				return this.txtValue.Text.Trim();
			}
			set
			{
				this.txtValue.Text = value;
			}
		}
		#endregion

		#region Event Handlers
		private void btnFilter_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
			this.DialogResult = DialogResult.OK;
		}
		#endregion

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
			this.btnFilter = new DevExpress.XtraEditors.SimpleButton();
			this.btnClose = new DevExpress.XtraEditors.SimpleButton();
			this.lblObject = new DevExpress.XtraEditors.LabelControl();
			this.cboOperator = new DevExpress.XtraEditors.ComboBoxEdit();
			this.txtValue = new DevExpress.XtraEditors.TextEdit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboOperator.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnFilter
			// 
			this.btnFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFilter.Location = new System.Drawing.Point(269, 35);
			this.btnFilter.Name = "btnFilter";
			this.btnFilter.Size = new System.Drawing.Size(75, 23);
			this.btnFilter.TabIndex = 4;
			this.btnFilter.Text = "&Filter";
			this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(350, 35);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 5;
			this.btnClose.Text = "&Close";
			// 
			// lblObject
			// 
			this.lblObject.Location = new System.Drawing.Point(12, 12);
			this.lblObject.Name = "lblObject";
			this.lblObject.Size = new System.Drawing.Size(36, 13);
			this.lblObject.TabIndex = 6;
			this.lblObject.Text = "Object:";
			// 
			// cboOperator
			// 
			this.cboOperator.Location = new System.Drawing.Point(54, 9);
			this.cboOperator.Name = "cboOperator";
			this.cboOperator.Properties.AutoComplete = false;
			this.cboOperator.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																												   new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cboOperator.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cboOperator.Size = new System.Drawing.Size(181, 20);
			this.cboOperator.TabIndex = 7;
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(248, 9);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(177, 20);
			this.txtValue.TabIndex = 8;
			// 
			// FilterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(437, 64);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.cboOperator);
			this.Controls.Add(this.lblObject);
			this.Controls.Add(this.btnFilter);
			this.Controls.Add(this.btnClose);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilterForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Filter";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboOperator.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtValue.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
