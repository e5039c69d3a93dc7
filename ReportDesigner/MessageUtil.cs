/*
 * Shows modal message boxes captioned with Constants.ApplicationName, one helper per icon; only
 * DisplayConfirm offers Cancel and returns the button chosen.
 */
using System.Windows.Forms;

namespace ReportDesigner
{
    public class MessageUtil
    {
        public static void DisplayError(string msg)
        {
            MessageBox.Show(msg, Constants.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void DisplayWarning(string msg)
        {
            MessageBox.Show(msg, Constants.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void DisplayInfo(string msg)
        {
            MessageBox.Show(msg, Constants.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Closing the box returns Cancel, so callers go on only on OK.
        /// </summary>
        public static DialogResult DisplayConfirm(string msg)
        {
            return MessageBox.Show(msg, Constants.ApplicationName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
    }
}
