/*
 * Runs WinForms code on one background STA thread fed from a queue. Run posts an action there,
 * points the designer's service proxy at the local address first and records any exception. It
 * then disposes the open forms and signals the waiting test, which rethrows the failure with its
 * original stack. WhenShown and WhenMessageBox poll with a WinForms timer on that thread, so they
 * can act on a modal dialog while the dialog's own loop runs.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ReportDesigner;

namespace Osprey.Tests
{
    /// <summary>
    /// Runs the Report Designer's windows on one STA thread, as the program's own UI thread, and
    /// answers the dialogs that it opens.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            // GetConsumingEnumerable blocks until an action arrives. IsBackground keeps the thread
            // from holding the process open at exit.
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            // WinForms and its dialogs need a single-threaded apartment, which must be set before
            // Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>The report service stand-in that stubs/services --report-service starts.</summary>
        public static string ServiceAddress
        {
            get { return "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("OSPREY_SERVICE_PORT") ?? "8085") + "/"; }
        }

        public static void Run(Action action)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        // Written before each action, so the proxy settings hold this address when
                        // the action starts.
                        WSProxySingleton.Settings.Write(WSProxySingleton.ServerAddressKey, ServiceAddress);
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        // ToArray copies the list first, since disposing a form removes it from
                        // OpenForms during the loop.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                            form.Dispose();
                        done.Set();
                    }
                });
                // Waits up to two minutes. failure is set on the UI thread before done.Set, so
                // reading it after the wait sees the value.
                if (!done.Wait(120000))
                    throw new TimeoutException("The windows did not finish");
            }
            // Rethrows on the test's thread with the original stack trace.
            failure?.Throw();
        }

        /// <summary>Once a visible form of type T is open (a dialog's own loop runs), acts on it.</summary>
        public static void WhenShown<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Checked every 50 ms. The timer ticks only while the UI thread pumps messages,
                // for example inside a dialog's ShowDialog.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null)
                    return;
                // Stopped and disposed before act, so a form is handled once even if act opens
                // another dialog that keeps pumping.
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Answers the next message box: gives its text and closes it.</summary>
        public static void WhenMessageBox(Action<string, string> seen)
        {
            WhenShown<Form>(form =>
            {
                // Gathers the form's private string fields, one per line, and passes them on as
                // the message text.
                string text = string.Join("\n", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)));
                seen(form.Text, text);
                form.Close();
            }, form => form.GetType().Name.Contains("MessageBox"));
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; Single throws when no control, or more than one, has the
            // name.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Raises a control's protected On... method, as a mouse action would.</summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            // The method is looked up by name, with a parameter of exactly the argument's runtime
            // type.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public static void Pump()
        {
            // Five rounds of DoEvents let messages posted while handling earlier ones run too.
            for (int i = 0; i < 5; i++)
                Application.DoEvents();
        }
    }
}
