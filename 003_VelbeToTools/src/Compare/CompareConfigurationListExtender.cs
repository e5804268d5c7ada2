/*
 * Hooks a UniGrid's external data binding so the CompareProfileJson column shows the parsed
 * compare profile as text. In that text, %0A markers are inserted after commas and opening braces
 * that precede a quote, and before closing braces. Every other column, and any null or empty
 * value, is returned unchanged.
 */
using CMS.ExtendedControls;
using CMS.UIControls;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using VelbeTo.Core;

namespace VelbeTo.Tools.Compare
{
    /// <summary>
    /// Compare Configuration Web Part Extender
    /// </summary>
    public class CompareConfigurationListExtender : ControlExtender<UniGrid>
    {
        ///////////////////////////////////////////////////////////////////////
        // Public Methods
        ///////////////////////////////////////////////////////////////////////
        public override void OnInit()
        {
            // Event for setting the Grid and custom column values
            this.Control.OnExternalDataBound += new OnExternalDataBoundEventHandler(this.cdsGrid_OnExternalDataBound);
        }

        private object cdsGrid_OnExternalDataBound(object sender, string sourceName, object parameter)
        {
            if (sourceName == "CompareProfileJson")
            {
                if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
                {
                    // If the profile text were {"a":1,"b":2}, it would become
                    // {%0A"a":1,%0A"b":2%0A}; carriage returns become spaces.
                    return Utils.GetCompareProfileFromJson(parameter.ToString()).ToString().Replace(@",""", @",%0A""").Replace(@"{""", @"{%0A""").Replace(@"}", @"%0A}").Replace("\r", " ");
                }
                return parameter;
            }
            return parameter;
        }
    }
}
