/*
 * Exercises the web helpers. It covers filling list controls and selecting items by value, text or
 * leading code, and null and date conversions under a fixed culture. Tests that need HttpContext
 * and a Page handler run inside the hosted site: enabling controls, registering client scripts,
 * default buttons, grid column setup and the cookie check. Codes builds the shared list whose item
 * texts start with a code.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Prirerio.Osprey.Common;
using Prirerio.Osprey.Common.Constants;
using Xunit;

namespace Osprey.Tests
{
    public class WebTests
    {
        /// <summary>
        /// Each text begins with a code; the third has a space after its code instead of a hyphen.
        /// </summary>
        static DropDownList Codes()
        {
            DropDownList list = new DropDownList();
            list.Items.Add(new ListItem("AB12 - Acme", "1"));
            list.Items.Add(new ListItem("CD34 - Brown", "2"));
            list.Items.Add(new ListItem("EF56 Smith Jones - Ltd", "3"));
            return list;
        }

        [Fact]
        public void ListsAreFilledAndSelected()
        {
            // SortedList orders by key, so Leeds comes before London in the filled lists.
            SortedList source = new SortedList { { "London", "LON" }, { "Leeds", "LDS" } };
            DropDownList drop = new DropDownList();
            // true puts the choose-item prompt first with an empty value, and "LON" selects by
            // value, giving three items with London selected.
            ControlHelper.FillDropDownList(drop, source, true, "LON");
            Assert.Equal(3, drop.Items.Count);
            Assert.Equal(ControlHelper.ChooseItem, drop.Items[0].Text);
            Assert.Equal("", drop.Items[0].Value);
            Assert.Equal("London", drop.SelectedItem.Text);

            ListBox box = new ListBox();
            // With no prompt and a null selection, nothing is selected.
            UIControlOperations.FillListControl(box, source, false, null);
            Assert.Equal("Leeds", box.Items[0].Text);
            Assert.Equal(-1, box.SelectedIndex);

            DropDownList list = Codes();
            UIControlOperations.FindAndSelectListItem(list, "2");
            Assert.Equal(1, list.SelectedIndex);
            UIControlOperations.FindAndSelectListItemByText(list, "AB12 - Acme");
            Assert.Equal(0, list.SelectedIndex);
            UIControlOperations.FindAndSelectListItemByValue(list, "3");
            Assert.Equal(2, list.SelectedIndex);
            // The match ignores case and compares only the code before the hyphen, so
            // "cd34-anything" selects CD34. "ef56" selects the item whose code ends at a space.
            Assert.True(UIControlOperations.FindAndSelectListItemByCode(list, "cd34-anything"));
            Assert.Equal(1, list.SelectedIndex);
            Assert.True(UIControlOperations.FindAndSelectListItemByCode(list, "ef56"));
            Assert.Equal(2, list.SelectedIndex);
            // Both a string with no hyphen that is no item's code and an unknown code give false.
            Assert.False(UIControlOperations.FindAndSelectListItemByCode(list, "ABCDEFGHIJ"));
            Assert.False(UIControlOperations.FindAndSelectListItemByCode(list, "ZZ99"));

            ListBox names = new ListBox();
            names.Items.Add(new ListItem("Ann", "a"));
            names.Items.Add(new ListItem("Bob", "b"));
            // The same calls work on a ListBox.
            UIControlOperations.FindAndSelectListItem(names, "b");
            Assert.Equal(1, names.SelectedIndex);
            UIControlOperations.FindAndSelectListItemByText(names, "Ann");
            Assert.Equal(0, names.SelectedIndex);
        }

        [Fact]
        public void ValueChecksAndDates()
        {
            // Whitespace-only text becomes empty, but other text keeps its surrounding spaces.
            Assert.Equal("", UIControlOperations.CheckNull("  "));
            Assert.Equal(" x ", UIControlOperations.CheckNull(" x "));
            Assert.Equal("01/01/1900 00:00:00", UIControlOperations.CheckNullDate(null));
            Assert.Equal("0", UIControlOperations.CheckNullNum(""));
            // Both 01/01/1900 and 01/01/0001 count as no date and give an empty string; other
            // dates pass through unchanged.
            Assert.Equal("", UIControlOperations.CheckDate("01/01/1900"));
            Assert.Equal("", UIControlOperations.CheckDate("01/01/0001"));
            Assert.Equal("02/01/1900", UIControlOperations.CheckDate("02/01/1900"));

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // en-GB reads the day first, so the parse results below do not depend on the machine's
            // culture. The finally block restores the culture for other tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                Assert.Equal(new DateTime(2024, 3, 5), UIControlOperations.GetDateValue("05/03/2024"));
                // Empty or unparsable text falls back to the same default that CheckNullDate
                // returns.
                Assert.Equal(new DateTime(1900, 1, 1), UIControlOperations.GetDateValue(""));
                Assert.Equal(new DateTime(1900, 1, 1), UIControlOperations.GetDateValue("not a date"));
                // GetDateValueToday sets the time to 08:00, and falls back to today when the text
                // does not parse.
                Assert.Equal(new DateTime(2024, 3, 5, 8, 0, 0), UIControlOperations.GetDateValueToday("05/03/2024"));
                Assert.Equal(DateTime.Today.AddHours(8), UIControlOperations.GetDateValueToday("bad"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ControlsScriptsAndColumns()
        {
            WebSite.Run(ControlsScriptsAndColumnsInRequest);
        }

        static void ControlsScriptsAndColumnsInRequest()
        {
            // The returned page is the request's handler, which the script helpers below register
            // on.
            Page page = WebSite.Request("site.local");
            HtmlForm form = new HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            TextBox name = new TextBox { ID = "name" };
            TextBox kept = new TextBox { ID = "kept" };
            Panel menu = new Panel { ID = "mainMenu" };
            TextBox inMenu = new TextBox { ID = "inMenu" };
            Panel panel = new Panel { ID = "panel" };
            menu.Controls.Add(inMenu);
            panel.Controls.Add(name);
            form.Controls.Add(panel);
            form.Controls.Add(kept);
            form.Controls.Add(menu);
            // Disables controls recursively, so name inside panel is disabled too. The listed ID
            // "kept" and the whole mainMenu panel keep their state.
            UIControlOperations.SetControlsEnable(form, false, new StringCollection { "kept" });
            Assert.False(name.Enabled);
            Assert.False(panel.Enabled);
            Assert.True(kept.Enabled);
            Assert.True(inMenu.Enabled);

            UIControlOperations.SetFocus(name);
            Assert.True(page.IsStartupScriptRegistered("SetFocus"));

            UIControlOperations.PopupMessage("Saved \"ok\"");
            Assert.True(page.ClientScript.IsClientScriptBlockRegistered(page.GetType(), "alert"));
            // A new request gives a fresh page, so the second alert check cannot be met by the
            // first registration.
            Page ajaxPage = WebSite.Request("site.local");
            UIControlOperations.PopupMessage("Saved", true);
            Assert.True(ajaxPage.ClientScript.IsClientScriptBlockRegistered(ajaxPage.GetType(), "alert"));
            Page plainPage = new Page();
            // When the handler is not a Page, PopupMessage registers nothing and does not throw.
            HttpContext.Current.Handler = new DefaultHttpHandler();
            UIControlOperations.PopupMessage(false, "none");
            Assert.False(plainPage.ClientScript.IsClientScriptBlockRegistered(plainPage.GetType(), "alert"));

            // InjectJavaScript appends "();" to a function name, while InjectJavaScriptParms wraps
            // its text unchanged.
            Assert.Equal("<script type=\"text/javascript\" >Refresh();</script>", UIControlOperations.InjectJavaScript("Refresh"));
            Assert.Equal("<script type=\"text/javascript\" >Go(1);</script>", UIControlOperations.InjectJavaScriptParms("Go(1);"));

            UserControl part = new UserControl { ID = "part" };
            Button button = new Button { ID = "save" };
            part.Controls.Add(button);
            form.Controls.Add(part);
            UIControlOperations.SetDefaultButton(button, name);
            // The button's client ID is prefixed with the UserControl's ID, giving part_save, so
            // the script clicks the button inside part.
            Assert.Contains("getElementById('part_save').click()", name.Attributes["onkeydown"]);
            TextBox notes = new TextBox { TextMode = TextBoxMode.MultiLine };
            // A multi-line box gets no onkeydown handler, so Enter there still starts a new line.
            UIControlOperations.SetDefaultButton(button, notes);
            Assert.Null(notes.Attributes["onkeydown"]);

            ButtonColumn buttonColumn = new ButtonColumn();
            UIControlOperations.CreateButtonColumn(buttonColumn, "Edit", "Go", "edit");
            Assert.Equal("Go", buttonColumn.Text);
            UIControlOperations.CreateButtonColumnWithDataText(buttonColumn, "Edit", "Name", "open");
            Assert.Equal("Name", buttonColumn.DataTextField);
            HyperLinkColumn link = new HyperLinkColumn();
            UIControlOperations.CreateLinkColumnWithDataAndImageToNewWindow(link, "Doc", "doc.gif", "Id", "doc.aspx?id={0}");
            Assert.Equal("_new", link.Target);
            Assert.Equal("doc.aspx?id={0}", link.DataNavigateUrlFormatString);

            HttpCookieCollection cookies = new HttpCookieCollection();
            HttpCookie user = new HttpCookie("user");
            user.Values["id"] = "7";
            cookies.Add(user);
            cookies.Add(new HttpCookie("plain", "x"));
            // Both a multi-value cookie and a single-value cookie count as present.
            Assert.True(HttpOperations.CookieExists(cookies, "user"));
            Assert.True(HttpOperations.CookieExists(cookies, "plain"));
            Assert.False(HttpOperations.CookieExists(cookies, "none"));
        }
    }
}
