/*
 * Keeps each list item's attributes across postbacks by saving them next to the ListBox's own view
 * state. Slot 0 of the saved array holds the base state and slot i holds the attributes of item
 * i-1 as name/value pairs, so loading relies on the items coming back in the same number and
 * order.
 */
namespace VelbeTo.Tools.Common.CustomControls
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// A custom listbox that saves all the attributes on the list items.
    /// </summary>
    [ToolboxData("<{0}:ServerControl1 runat=server></{0}:ServerControl1>")]
    [DefaultProperty("Text")]
    public class CustomListBox : ListBox
    {
        public CustomListBox() : base() { }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        protected override object SaveViewState()
        {
            // One slot per item plus the base slot: three items give an array of length four.
            object[] allStates = new object[this.Items.Count + 1];
            object baseState = base.SaveViewState();
            allStates[0] = baseState;
            int current = 1;
            foreach (ListItem li in this.Items)
            {
                int attributeIndex = 0;
                string[][] attributes = new string[li.Attributes.Count][];
                foreach (string skey in li.Attributes.Keys)
                    attributes[attributeIndex++] = new string[2] { skey, li.Attributes[skey] };
                allStates[current++] = attributes;
            }
            return allStates;
        }


        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] allStates = (object[])savedState;
                if (allStates[0] != null)
                    base.LoadViewState(allStates[0]);
                int current = 1;
                foreach (ListItem li in this.Items)
                {
                    foreach (string[] value in (string[][])allStates[current++])
                        li.Attributes[value[0]] = value[1];
                }
            }
        }
    }
}
