// Stand-in for DevExpress.XtraWizard (DevExpress is served by no registry): a wizard control over
// System.Windows.Forms that shows its selected page with Back, Next, Finish and Cancel and raises
// the page events as it moves.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public enum Direction { Forward, Backward }

    public class WizardPageValidatingEventArgs : EventArgs
    {
        public WizardPageValidatingEventArgs(Direction direction)
        {
            Direction = direction;
            Valid = true;
        }

        public Direction Direction { get; private set; }
        public bool Valid { get; set; }
        public string ErrorText { get; set; }
    }

    public delegate void WizardPageValidatingEventHandler(object sender, WizardPageValidatingEventArgs e);

    public class BaseWizardPage : Panel
    {
        public event WizardPageValidatingEventHandler PageValidating;
        public event EventHandler PageCommit;
        public event EventHandler PageRollback;

        public BaseWizardPage()
        {
            Dock = DockStyle.Fill;
            Visible = false;
        }

        internal WizardPageValidatingEventArgs Validate(Direction direction)
        {
            WizardPageValidatingEventArgs e = new WizardPageValidatingEventArgs(direction);
            PageValidating?.Invoke(this, e);
            return e;
        }

        internal void Commit() { PageCommit?.Invoke(this, EventArgs.Empty); }
        internal void Rollback() { PageRollback?.Invoke(this, EventArgs.Empty); }
    }

    public class WizardPage : BaseWizardPage
    {
        public string DescriptionText { get; set; }
    }

    public class WelcomeWizardPage : BaseWizardPage
    {
        public string IntroductionText { get; set; }
    }

    public class CompletionWizardPage : BaseWizardPage {}

    public class WizardPageCollection : Collection<BaseWizardPage>
    {
        public void AddRange(BaseWizardPage[] pages)
        {
            foreach (BaseWizardPage page in pages)
                Add(page);
        }
    }

    public class WizardControl : Control, ISupportInitialize
    {
        readonly Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 64 };
        readonly Label title = new Label { Dock = DockStyle.Top, Height = 64, Padding = new Padding(8) };
        int selectedPageIndex = -1;

        public WizardControl()
        {
            Pages = new WizardPageCollection();
            ErrorLabel = new Label { Left = 8, Top = 4, Width = 500, ForeColor = Color.DarkRed };
            BackButton = new Button { Text = "< &Back", Top = 30, Width = 80 };
            NextButton = new Button { Text = "&Next >", Top = 30, Width = 80 };
            FinishButton = new Button { Text = "&Finish", Top = 30, Width = 80 };
            CancelButton = new Button { Text = "Cancel", Top = 30, Width = 80 };
            int left = 160;
            foreach (Button button in new[] { BackButton, NextButton, FinishButton, CancelButton })
            {
                button.Left = left;
                left += 88;
                buttons.Controls.Add(button);
            }
            buttons.Controls.Add(ErrorLabel);
            BackButton.Click += (s, e) => Back();
            NextButton.Click += (s, e) => Next();
            FinishButton.Click += (s, e) => Finish();
            // Cancel sets DialogResult.Cancel on the hosting form and closes it without raising an
            // event, unlike the DevExpress wizard, which raises CancelClick.
            CancelButton.Click += (s, e) => Close(DialogResult.Cancel);
            Controls.Add(buttons);
            Controls.Add(title);
        }

        public WizardPageCollection Pages { get; private set; }
        /// <summary>
        /// This stub stores the value but never reads it, whereas in DevExpress it makes Next or
        /// Finish the form's accept button, so Enter presses it.
        /// </summary>
        public bool UseAcceptButton { get; set; }
        public event CancelEventHandler FinishClick;

        public Button BackButton { get; private set; }
        public Button NextButton { get; private set; }
        public Button FinishButton { get; private set; }
        public Button CancelButton { get; private set; }
        /// <summary>Shows the ErrorText of a page that refused to be left.</summary>
        public Label ErrorLabel { get; private set; }

        public BaseWizardPage SelectedPage
        {
            get { return selectedPageIndex >= 0 && selectedPageIndex < Pages.Count ? Pages[selectedPageIndex] : null; }
        }

        /// <summary>Shows the page at this index; its controls load when it is first shown.</summary>
        public int SelectedPageIndex
        {
            get { return selectedPageIndex; }
            set
            {
                selectedPageIndex = value;
                foreach (BaseWizardPage page in Pages)
                {
                    if (page != SelectedPage)
                        page.Visible = false;
                }
                BaseWizardPage selected = SelectedPage;
                if (selected == null)
                    return;
                if (selected.Parent != this)
                    Controls.Add(selected);
                selected.BringToFront();
                selected.Visible = true;
                string description = selected is WizardPage ? ((WizardPage)selected).DescriptionText : selected is WelcomeWizardPage ? ((WelcomeWizardPage)selected).IntroductionText : "";
                title.Text = selected.Text + Environment.NewLine + description;
                BackButton.Enabled = selectedPageIndex > 0;
                NextButton.Enabled = selectedPageIndex < Pages.Count - 1;
                FinishButton.Enabled = selected is CompletionWizardPage || selectedPageIndex == Pages.Count - 1;
            }
        }

        public void BeginInit() {}

        public void EndInit()
        {
            if (selectedPageIndex < 0 && Pages.Count > 0)
                SelectedPageIndex = 0;
        }

        /// <summary>Validates and commits the page, then moves on unless a handler moved the wizard.</summary>
        public void Next()
        {
            Move(Direction.Forward, page => page.Commit(), 1);
        }

        /// <summary>Validates and rolls back the page, then goes back unless a handler moved the wizard.</summary>
        public void Back()
        {
            Move(Direction.Backward, page => page.Rollback(), -1);
        }

        /// <summary>
        /// Moving between pages raises no SelectedPageChanging or SelectedPageChanged event here,
        /// though DevExpress raises both around a page change.
        /// </summary>
        void Move(Direction direction, Action<BaseWizardPage> leave, int step)
        {
            BaseWizardPage page = SelectedPage;
            WizardPageValidatingEventArgs e = page.Validate(direction);
            ErrorLabel.Text = e.Valid ? "" : e.ErrorText;
            if (!e.Valid)
                return;
            int index = selectedPageIndex;
            leave(page);
            if (selectedPageIndex == index && index + step >= 0 && index + step < Pages.Count)
                SelectedPageIndex = index + step;
        }

        public void Finish()
        {
            CancelEventArgs e = new CancelEventArgs();
            FinishClick?.Invoke(this, e);
            if (!e.Cancel)
                Close(DialogResult.OK);
        }

        void Close(DialogResult result)
        {
            Form form = FindForm();
            if (form != null)
            {
                form.DialogResult = result;
                form.Close();
            }
        }
    }
}
