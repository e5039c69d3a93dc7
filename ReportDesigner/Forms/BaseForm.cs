using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace ReportDesigner.Forms
{
	/// <summary>
	/// Base form providing an error provider.
	/// </summary>
	public class BaseForm : DevExpress.XtraEditors.XtraForm
	{
		#region Declarations & Controls

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Derived forms call BeginInit and EndInit on this provider inside their own
		/// InitializeComponent, so it must exist before that runs.
		/// </summary>
		protected DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider;
		
		#endregion

		/// <summary>
		/// InitializeComponent has to run here so errorProvider is ready before a derived form's
		/// constructor uses it.
		/// </summary>
		public BaseForm()
		{
			// Required designer variable.
			InitializeComponent();
		}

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
			this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// BaseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(597, 276);
			this.Name = "BaseForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "BaseForm";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
