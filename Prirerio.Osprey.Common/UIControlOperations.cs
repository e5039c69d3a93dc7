using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Web;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Prirerio.Osprey.Common.Constants;

namespace Prirerio.Osprey.Common
{
	/// <summary>
	/// An utility class for manipulating web controls.
	/// </summary>
	public class UIControlOperations
	{
		// Empty List Item
        public const string EmptyItem = "";
        public const string ChooseItem = "Please choose a value";
		/// <summary>
		/// Finds a ListItem in a DropDownList using its Value and set it as SelectedIndex.
		/// </summary>
		/// <param name="myList">Target DropdownList Control.</param>
		/// <param name="valueToFind">Value to search.</param>
		public static void FindAndSelectListItem( DropDownList myList, string valueToFind )
		{
			// Only this overload clears the old selection first. The others assign SelectedIndex
			// directly.
			myList.ClearSelection();
			ListItem foundItem;
			foundItem = myList.Items.FindByValue( valueToFind );
			// FindByValue returns null when nothing matches, and IndexOf(null) gives -1, which
			// leaves the list with nothing selected.
			myList.SelectedIndex = myList.Items.IndexOf( foundItem );
		}

		/// <summary>
		/// Finds a ListItem in a ListBox using its Value and set it as SelectedIndex.
		/// </summary>
		/// <param name="myList">Target ListBox Control.</param>
		/// <param name="valueToFind">Value to search.</param>
		public static void FindAndSelectListItem( ListBox myList, string valueToFind )
		{
			ListItem foundItem;
			foundItem = myList.Items.FindByValue( valueToFind );
			// A missing value gives index -1, as in the DropDownList overload.
			myList.SelectedIndex = myList.Items.IndexOf( foundItem );
		}

		/// <summary>
		/// Finds a ListItem in a ListBox using its Text and set it as SelectedIndex.
		/// </summary>
		/// <param name="myListBox">Target ListBox Control.</param>
		/// <param name="valueToFind">Value to search.</param>
		public static void FindAndSelectListItemByText( ListBox myListBox, string valueToFind )
		{
			ListItem foundItem;
			foundItem = myListBox.Items.FindByText( valueToFind );
			myListBox.SelectedIndex = myListBox.Items.IndexOf( foundItem );
		}

		/// <summary>
		/// Finds a ListItem in a Dropdownlist using its Text and set it as SelectedIndex.
		/// </summary>
		/// <param name="myList">Target Dropdownlist Control.</param>
		/// <param name="valueToFind">Value to search.</param>
		public static void FindAndSelectListItemByText( DropDownList myList, string valueToFind )
		{
			ListItem foundItem;
			foundItem = myList.Items.FindByText( valueToFind );
			myList.SelectedIndex = myList.Items.IndexOf( foundItem );
		}

		/// <summary>
		/// Finds a ListItem in a DropDownList using its Value and set it as SelectedIndex.
		/// </summary>
		/// <param name="myList">Target DropDownList Control.</param>
		/// <param name="valueToFind">Value to search.</param>
		public static void FindAndSelectListItemByValue( DropDownList myList, string valueToFind )
		{
			ListItem foundItem;
			foundItem = myList.Items.FindByValue( valueToFind );
			myList.SelectedIndex = myList.Items.IndexOf( foundItem );
		}

		/// <summary>
		/// Search an item in the list using its code only.
		/// </summary>
		public static bool FindAndSelectListItemByCode( DropDownList myList, string valueToFind )
		{
			string code = ExtractCode( valueToFind );
			// A search text with no usable code never matches, even against items whose own code
			// is also empty.
			if( code == string.Empty )
				return false;
			else
			{
				foreach( ListItem li in myList.Items )
				{
					// The first item whose code matches wins, and its Value is ignored. Later
					// items with the same code are never selected.
					if( code == ExtractCode( li.Text ) )
					{
						myList.SelectedIndex = myList.Items.IndexOf( li );
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Extract the first part of a string.
		/// </summary>
		private static string ExtractCode( string listText )
		{
			// The code is the text before the first '-', trimmed and upper-cased, so "ab12 - Name"
			// and "AB12-Other" both give "AB12". Text with no '-' is taken whole.
			string[] splitedText = listText.Split('-');
			splitedText[0] = splitedText[0].Trim();
			// If code length is greater than 8 try find on the first space position.
			if( splitedText[0].Length > 8 )
			{
				// This split is on the untrimmed original text, so leading spaces give an empty
				// first part, and an empty code makes the caller report no match.
				splitedText = listText.Split(' ');
				if( splitedText[0].Length > 8 )
				{
					// Neither split gives a code of 8 characters or fewer, so the text counts as
					// having no code.
					return string.Empty;
				}
			}
			return splitedText[0].ToUpper();
		}


		/// <summary>
		/// Fills with the proper values a DropDownList.
		/// </summary>
		/// <param name="list">DropDownList to fill.</param>
		/// <param name="dataSource">SQL result with the data source.</param>
		/// <param name="dataTextField">Data field used to display on the list.</param>
		/// <param name="dataValueField">Data field used to set the list value.</param>
		public static void FillDropDownList(DropDownList list, SqlDataReader dataSource, string dataTextField, string dataValueField)
		{
			// The reader is forward-only, so it can be bound only once. It is closed after
			// DataBind has consumed it.
			list.DataSource = dataSource;
			list.DataTextField = dataTextField.Trim();
			list.DataValueField = dataValueField.Trim();
			list.DataBind();
			list.Visible = true;
			dataSource.Close();
		}

		/// <summary>
		/// Fills with the proper values a DropDownList.
		/// </summary>
		/// <param name="list">DropDownList to fill.</param>
		/// <param name="dataSource">SQL result with the data source.</param>
		/// <param name="dataTextField">Data field used to display on the list.</param>
		/// <param name="dataValueField1">Data field used to set the list value.</param>
		/// <param name="dataValueField2">Data field used to set the list value.</param>
		public static void FillDropDownList(DropDownList list, SqlDataReader dataSource, string dataTextField, string dataValueField1, string dataValueField2)
		{
			// Items are rebuilt from the reader, so earlier items never survive. The reader is
			// closed only if no read throws.
			list.Items.Clear();
			while ( dataSource.Read() )
			{
				// The value joins both fields with " - ", for example "12" and "A" become "12 -
				// A". FindAndSelectListItemByValue needs that full joined string.
				ListItem item = new ListItem(dataSource[dataTextField].ToString(), 
					dataSource[dataValueField1].ToString() + " - " + dataSource[dataValueField2].ToString());
				list.Items.Add(item);
			}
			dataSource.Close();
			list.Visible = true;
		}

		/// <summary>
		/// Fills with the proper values a ListBox.
		/// </summary>
		/// <param name="list">ListBox to fill.</param>
		/// <param name="dataSource">SQL result with the data source.</param>
		/// <param name="dataTextField">Data field used to display on the list.</param>
		/// <param name="dataValueField">Data field used to set the list value.</param>
		public static void FillListBox(ListBox list, SqlDataReader dataSource, string dataTextField, string dataValueField)
		{
			list.DataSource = dataSource;
			list.DataTextField = dataTextField;
			list.DataValueField = dataValueField;
			list.DataBind();
			dataSource.Close();
		}
        public static void FillListControl(ListControl control, IDictionary dataSource, bool chooseItem, string selectByValue)
        {
            control.DataSource = dataSource;
            // Dictionary entries bind by their Key and Value properties, so the key is shown and
            // the value is stored.
            control.DataTextField = "Key";
            control.DataValueField = "Value";
            control.DataBind();

            if( chooseItem )
            {
                // The prompt goes in after binding so it stays at index 0 with an empty value.
                control.Items.Insert(0, new ListItem(ChooseItem, EmptyItem));
            }
            if( selectByValue != null )
            {
                // FindByValue returns null for an unknown value, so the caller must pass a value
                // that exists or null.
                control.Items.FindByValue(selectByValue).Selected = true;
            }
        }
		/// <summary>
		/// Function to check a string and return "" if null.
		/// </summary>
		/// <param name="sr">The string to check.</param>
		/// <returns>A string with value "" in null, the same string in other cases.</returns>
		public static string CheckNull( string sr )
		{
			// Whitespace-only input also becomes "", but any other input is returned untrimmed.
			if (sr == null || sr.Trim() == "")
			{
				sr = "";
			}
			return sr;
		}

		/// <summary>
		/// Function to check a string and return 01/01/1900 if null.
		/// </summary>
		/// <param name="sr">The string to check.</param>
		/// <returns>A string with value 01/01/1900 in null, the same string in other cases.</returns>
		public static string CheckNullDate( string sr )
		{
            if( sr == null || sr.Trim() == "" )
            {
                // This sentinel keeps its time part, unlike the "01/01/1900" that CheckDate turns
                // back into "".
                sr = "01/01/1900 00:00:00";
            }
			return sr;
		}
        /// <summary>
        /// Function to check a string and return a DateTime Object with 00::00
        /// </summary>
        public static DateTime GetDateValue(string DateText)
        {
            try
            {
                // A null DateText gets past this check, then DateTime.Parse throws and the catch
                // returns 1900-01-01. Parsing uses the current culture.
                if(DateText != String.Empty)
                    return DateTime.Parse(DateText);
                return DateTime.Parse("01/01/1900");
            }
            catch
            {
                return DateTime.Parse("01/01/1900");
            }
        }
        /// <summary>
        /// Function to check a string and return a DateTime Object with 08:00
        /// </summary>
        public static DateTime GetDateValueToday(string DateText)
        {
            try
            {
                if( DateText != String.Empty )
                    return DateTime.Parse(DateText).AddHours(8);
                return DateTime.Today.AddHours(8);
            }
            catch
            {
                // Unparsable text falls back to today at 08:00, not to the 1900 sentinel.
                return DateTime.Today.AddHours(8);
            }
        }

		/// <summary>
		/// Function to check a string and return 0 if null.
		/// </summary>
		/// <param name="sr">The string to check.</param>
		/// <returns>A string with value 0 in null, the same string in other cases.</returns>
		public static string CheckNullNum( string sr )
		{
			if (sr == null || sr.Trim() == "")
			{
				sr = "0";
			}
			return sr;
		}

		/// <summary>
		/// Create a Button for a control column on the define Datagrid.
		/// </summary>
		/// <param name="column">Column Control to define.</param>
		/// <param name="headerText">Button Header Text.</param>
		/// <param name="btnText">Button Text.</param>
		/// <param name="commandName">Button Command Name.</param>
		public static void CreateButtonColumn(DataGridColumn column, string headerText, string btnText, string commandName)
		{
			ButtonColumn buttonColumn = (ButtonColumn)column;
			buttonColumn.HeaderText = headerText;
			buttonColumn.Text = btnText;
			buttonColumn.CommandName = commandName;
		}

		/// <summary>
		/// Create a ButtonColumn controlled with Data.
		/// </summary>
		/// <param name="column">Column Control to define.</param>
		/// <param name="headerText">Button Header Text.</param>
		/// <param name="dataTextField">Data field used for the button text.</param>
		/// <param name="commandName">Button Command Name.</param>
		public static void CreateButtonColumnWithDataText(DataGridColumn column, string headerText, string dataTextField, string commandName)
		{
			ButtonColumn buttonColumn = (ButtonColumn)column;
			buttonColumn.HeaderText = headerText;
			buttonColumn.DataTextField = dataTextField;
			buttonColumn.CommandName = commandName;
		}

		/// <summary>
		/// Create a HyperlinkColumn controlled with Data in the Url.
		/// </summary>
		/// <param name="column">Column Control to define.</param>
		/// <param name="headerText">Column Header Text.</param>
		/// <param name="dataUrlField">Data column to control the URL.</param>
		/// <param name="dataUrlFormat">Data format for the URL.</param>
		public static void CreateLinkColumnWithData(DataGridColumn column, string headerText, string dataUrlField, string dataUrlFormat)
		{
			HyperLinkColumn linkColumn = (HyperLinkColumn)column;
			linkColumn.HeaderText = headerText;
            linkColumn.HeaderStyle.ForeColor = System.Drawing.Color.Black;
			linkColumn.DataNavigateUrlField = dataUrlField;
			linkColumn.DataNavigateUrlFormatString = dataUrlFormat;
		}

		/// <summary>
		/// Create a HyperlinkColumn controlled with Data in the Url.
		/// </summary>
		/// <param name="column">Column Control to define.</param>
		/// <param name="headerText">Column Header Text.</param>
		/// <param name="dataUrlField">Data column to control the URL.</param>
		/// <param name="dataUrlFormat">Data format for the URL.</param>
		public static void CreateLinkColumnWithDataToNewWindow(DataGridColumn column, string headerText, string dataUrlField, string dataUrlFormat)
		{
			HyperLinkColumn linkColumn = (HyperLinkColumn)column;
			linkColumn.HeaderText = headerText;
			linkColumn.DataNavigateUrlField = dataUrlField;
			linkColumn.DataNavigateUrlFormatString = dataUrlFormat;
			linkColumn.Target = "_new";
		}

		/// <summary>
		/// Create a HyperlinkColumn controlled with Data in the Url and with a image in whith the link.
		/// </summary>
		/// <param name="column">Column Control to define.</param>
		/// <param name="headerText">Column Header Text.</param>
		/// <param name="lnkText">Local image URL.</param>
		/// <param name="dataUrlField">Data column to control the URL.</param>
		/// <param name="dataUrlFormat">Data format for the URL.</param>
		public static void CreateLinkColumnWithDataAndImage(DataGridColumn column, string headerText, string lnkText, string dataUrlField, string dataUrlFormat)
		{
			HyperLinkColumn linkColumn = (HyperLinkColumn)column;
			linkColumn.HeaderText = headerText;
			linkColumn.DataNavigateUrlField = dataUrlField;
			linkColumn.DataNavigateUrlFormatString = dataUrlFormat;
			linkColumn.Text = lnkText;
		}

		/// <summary>
		/// Create a HyperlinkColumn controlled with Data in the Url and with a image in whith the link.
		/// </summary>
		/// <param name="column">Column Control to define.</param>
		/// <param name="headerText">Column Header Text.</param>
		/// <param name="lnkText">Local image URL.</param>
		/// <param name="dataUrlField">Data column to control the URL.</param>
		/// <param name="dataUrlFormat">Data format for the URL.</param>
		public static void CreateLinkColumnWithDataAndImageToNewWindow(DataGridColumn column, string headerText, string lnkText, string dataUrlField, string dataUrlFormat)
		{
			HyperLinkColumn linkColumn = (HyperLinkColumn)column;
			linkColumn.HeaderText = headerText;
			linkColumn.DataNavigateUrlField = dataUrlField;
			linkColumn.DataNavigateUrlFormatString = dataUrlFormat;
			linkColumn.Target = "_new";
			linkColumn.Text = lnkText;
		}

		/// <summary>
		/// Function to check a string value of date and change it is necesary
		/// </summary>
		/// <param name="sr">String to check.</param>
		/// <returns>If the value of the parameter 'sr' was 01/01/1900 or 01/01/0001 it is substituted by an empty string, the same value in other cases.</returns>
		public static string CheckDate(string sr)
		{
			// This is an exact string match, so "01/01/1900 00:00:00" from CheckNullDate passes
			// through unchanged.
			sr = (sr=="01/01/1900" || sr=="01/01/0001" ? "" : sr);
			return sr;
		}

		/// <summary>
		/// Method that enables all controls on a container with some exceptions
		/// </summary>
		/// <param name="cont">Root container.</param>
		/// <param name="enableit">Boolean value to set on the controls.</param>
		/// <param name="ignoreControls">Strings with controls that will ignored</param>
		public static void SetControlsEnable( Control cont, bool enableit, StringCollection ignoreControls )
		{
			for (int i=0;i<cont.Controls.Count;i++)
			{
				Control cont1 = cont.Controls[i];
                // Menus are skipped along with all of their children.
                if (cont1.ID == "mainMenu" || cont1.ID == "menu1" )
                {
                    // do nothing do not include the menus
                }
                else
                {
                    // Ignored controls keep their state, but their children are still visited.
                    if (cont1 is WebControl && !ignoreControls.Contains(cont1.ID))
                    {
                        WebControl c = (WebControl)cont1;
                        c.Enabled = enableit;
                    }
                    if (cont1.Controls.Count > 0)
                    {
                        SetControlsEnable(cont1, enableit, ignoreControls);
                    }
                }
			}
		}

		/// <summary>
		/// Set the focus on a control
		/// </summary>
		/// <param name="control">Control to set focus to.</param>
		public static void SetFocus( Control control )
		{
			StringBuilder writer = new StringBuilder( 150 );
			// JavaScript block
			writer.Append("\r\n<script language='JavaScript'>\r\n");
			// Add function to set the focus
			writer.Append("<!--\r\n");
			writer.Append("function SetFocus()\r\n");
			writer.Append("{\r\n");
			writer.Append("\tdocument.");
			// Search form
            Control parent = control.Parent;
			// The walk assumes the control sits inside an HtmlForm. Outside one, it reaches a null
			// parent and throws.
			while( !(parent is HtmlForm) )
    			parent = parent.Parent;
            writer.Append(parent.ClientID);
			writer.Append("['");
			// UniqueID is the posted form-field name, so it matches the key in the form's element
			// collection.
			writer.Append(control.UniqueID);
			writer.Append("'].focus();\r\n");
			writer.Append("}\r\n");
			writer.Append("SetFocus();\r\n");
			writer.Append("// -->\r\n");
			writer.Append("</script>");
			// Under the "SetFocus" key, only one focus script is kept per page.
			control.Page.RegisterStartupScript("SetFocus", writer.ToString());
		}

		

		/// <summary>
		/// Display a client script alert from code behind and client side
		/// </summary>
		/// <param name="onload">Show the message when the page loads.</param>
		/// <param name="message">Message to display.</param>
		/// <param name="AjaxEnabled">Show the message right away for partial page updates.</param>
		public static void PopupMessage(bool onload, string message, bool AjaxEnabled)
		{
			StringBuilder sb = new StringBuilder(200);
			if(onload)
			{
				sb.Append("function ShowMessage()");
				sb.Append(Environment.NewLine);
				sb.Append("{");
				sb.Append(Environment.NewLine);
			}
			// The message is escaped so quotes, line breaks and markup characters can neither end
			// the string nor close the script block.
			sb.AppendFormat("alert(\"{0}\");", EncodeJsString(message));
			sb.Append(Environment.NewLine);
			if(onload)
			{
				sb.Append("}");
				sb.Append(Environment.NewLine);
			}
			
			// Outside a Page handler, such as a plain handler, nothing is registered.
			if(HttpContext.Current.Handler is Page)
			{
				Page p = (Page)HttpContext.Current.Handler;
				if(AjaxEnabled)
				{
					// Without onload the alert is called directly, and there is no ShowMessage.
					if(onload)
					{
						sb.Append(Environment.NewLine);
						sb.Append("ShowMessage();");
						sb.Append(Environment.NewLine);
					}
					// Both branches use the "alert" key, so a second popup in one request is
					// dropped. Through the page's ScriptManager, if it has one, the script also
					// reaches a partial update.
					ScriptManager.RegisterClientScriptBlock(p, p.GetType(), "alert", sb.ToString(), true);
					p.ClientScript.RegisterClientScriptBlock(p.GetType(), "alert", sb.ToString(), true);
				}
				else 
				{
					if(onload)
					{
						sb.Append(Environment.NewLine);
						// This assignment replaces any existing window.onload handler.
						sb.Append("window.onload = ShowMessage;");
						sb.Append(Environment.NewLine);
					}
					p.ClientScript.RegisterClientScriptBlock(p.GetType(), "alert", sb.ToString(), true);
				}
					
			}
		}

		/// <summary>
		/// Encodes a value for use inside a quoted JavaScript string literal.
		/// </summary>
		private static string EncodeJsString(string value)
		{
			StringBuilder sb = new StringBuilder(value.Length + 16);
			foreach (char c in value)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\'': sb.Append("\\'"); break;
					case '\r': sb.Append("\\r"); break;
					case '\n': sb.Append("\\n"); break;
					default:
						if (c < ' ' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
							sb.AppendFormat("\\u{0:x4}", (int)c);
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		public static void PopupMessage(string message)
		{
			PopupMessage(true, message);
		}

		public static void PopupMessage(string message, bool AjaxEnabled)
		{
			PopupMessage(true, message, AjaxEnabled);
		}
		/// <summary>
		/// Redefine Popup function to with Ajax enabled, maintains the existing function.
		/// </summary>
		/// <param name="onload">Show the message when the page loads.</param>
		/// <param name="message">Message to display.</param>
		public static void PopupMessage(bool onload, string message)
		{
			PopupMessage(onload, message, false);
		}

		public static string InjectJavaScript(string MethodName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\" >");
			// MethodName is inserted as is and called with no arguments.
			sb.AppendFormat("{0}();", MethodName);
			sb.Append("</script>");
			return sb.ToString();
		}
		public static string InjectJavaScriptParms(string MethodName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\" >");
			// The text is emitted verbatim as the script body, so the caller supplies the whole
			// call, including its arguments.
			sb.Append(MethodName);
			sb.Append("</script>");
			return sb.ToString();
		}
		public static void SetDefaultButton(WebControl button, TextBox tb)
		{
		    // In a multi-line box, Enter must still insert line breaks.
		    if( tb.TextMode == TextBoxMode.MultiLine ) return;
			// Enter (key code 13) clicks the button and returns false to block the browser's own
			// submit. The element id is the button's ClientID, as the page renders it.
			tb.Attributes.Add("onkeydown", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {document.getElementById('" + button.ClientID + "').click();return false;}} else {return true}; ");
		}
	}
}
