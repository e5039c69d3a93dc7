/*
 * Binds a list control to a dictionary, showing each key as text and storing each value. It can
 * also put a blank-valued prompt item first and preselect an item by its value.
 */
namespace Prirerio.Osprey.Common.Constants 
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI.WebControls;

	public sealed class ControlHelper
	{
		public const string EmptyItem = "";
		public const string ChooseItem = "Please choose a value";

		public static void FillDropDownList( ListControl control, IDictionary dataSource, bool chooseItem, string selectByValue )
		{
			control.DataSource = dataSource;
			control.DataTextField = "Key";
			control.DataValueField = "Value";
			control.DataBind();
			if ( chooseItem ) 
			{
				// This is inserted after DataBind, which rebuilds the item list, so the prompt
				// stays at index 0.
				control.Items.Insert( 0, new ListItem( ChooseItem , EmptyItem ) );
			}
			if ( selectByValue != null ) 
			{
				// A value that matches no item leaves nothing selected.
				ListItem item = control.Items.FindByValue( selectByValue );
				if ( item != null ) item.Selected = true;
			}
		}
	}
}
