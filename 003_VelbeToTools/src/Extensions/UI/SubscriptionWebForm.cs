using System;
using CMS.UIControls;
using System.Web.UI.WebControls;

namespace VelbeTo.Tools.Extensions.UI
{
    /// <summary>
    /// Modal page for subscriptions.
    /// </summary>
    public class SubscriptionWebForm : CMSModalPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionWebForm"/> class.
        /// </summary>
        public SubscriptionWebForm()
        {
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the ActionPerformed event of the HeaderActions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.CommandEventArgs"/> instance containing the event data.</param>
        protected void HeaderActions_ActionPerformed(object sender, CommandEventArgs e)
        {
        }
    }
}
