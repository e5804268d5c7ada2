namespace VelbeTo.Tools.Common.UI
{
    using System.Web.UI;

    public static partial class ControlHelper
    {
        /// <summary>
        /// Depth-first and pre-order: returns the first match in child order, or null when no
        /// descendant has the ID.
        /// </summary>
        public static Control FindControlRecursive(this Control control, string id)
        {
            // Iterate through all the child controls
            foreach (Control childControl in control.Controls)
            {
                // If the ID match, return the control
                if (childControl.ID == id)
                {
                    return childControl;
                }

                // If the control passed has its control collection,
                // call this method recursively
                Control recursiveControl = FindControlRecursive(childControl, id);

                if (recursiveControl != null)
                {
                    return recursiveControl;
                }
            }

            // No control is found. Returns null
            return null;
        }
    }
}
