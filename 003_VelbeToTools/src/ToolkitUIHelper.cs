/*
 * Shared helpers for the toolkit's admin pages: they record a site save, register a CSS rule, add
 * header buttons and render link cells in grids. ToolkitSiteListExtender calls
 * ProcessCommonColumns for every externally bound cell. That method turns non-empty Search, Lookup
 * and Compare cells into icons and passes every other column's value through unchanged.
 */
using CMS.ExtendedControls;
using ActionsConfig = CMS.ExtendedControls.ActionsConfig;
using CMS.Helpers;
using CMS.UIControls;
using System.Web.UI;

namespace VelbeTo.Tools
{
    public static class ToolkitUIHelper
    {
        #region Methods
        public static void TrackToolkitSiteSave(object sender)
        {
            // Only a UIForm whose edited object is a ToolkitSiteInfo is tracked; any other sender
            // is ignored without error.
            if (sender is CMS.FormControls.UIForm)
            {
                var form = (sender as CMS.FormControls.UIForm);
                if (form.EditedObject is ToolkitSiteInfo)
                {
                    var toolkitSite = form.EditedObject as ToolkitSiteInfo;
                    Services.TrackUsageCommonSaveSite(toolkitSite.ToolkitSiteGUID);
                }
            }
        }

        public static void AddListExtenderCss(ClientScriptManager scriptManager)
        {
            // The rule draws a small orange "!" badge at the lower right of any .icon-cog element
            // whose text attribute is "warning". It is registered under the key "bsCSS".
            var str = @".icon-cog[text='warning']:after{position: absolute;bottom: 6px;right: 6px;background-color: #FDB854;content: '!';border: 0;color: #fff;width: 12px;height: 12px;line-height: 11px;text-align: center;font-size: 10px;}";
            Common.ResourceHelper.RegisterCssBlock(scriptManager, @"bsCSS", str);
        }

        public static void AddHeaderButton(CMSUIPage UIPage, string Text, string Url, ButtonStyle ButtonStyle = ButtonStyle.Primary, string Target = "_self")
        {
            ActionsConfig.HeaderAction action = new ActionsConfig.HeaderAction();
            action.Text = Text;
            action.RedirectUrl = Url;
            action.ButtonStyle = ButtonStyle;
            action.Target = Target;
            UIPage.AddHeaderAction(action);
        }

        public static object ProcessCommonColumns(string sourceName, object parameter)
        {
            // Each of the three named columns returns an empty string for a null or empty
            // parameter, so rows without a value show no icon. Search yields a submit button,
            // while Lookup and Compare yield links to a URL built from the parameter that open in
            // a new tab.
            if (sourceName == "Search")
            {
                if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
                {
                    return @"<button type=""submit"" class=""icon-magnifier"" title=""Go to Search"">";
                }
                else
                {
                    return string.Empty;
                }
            }
            else if (sourceName == "Lookup")
            {
                if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
                {
                    return string.Format(@"<a href=""{0}"" target=""_blank"" class=""icon-magnifier"" title=""Go to Search""></a>", Core.UrlHelper.ResolveUrl(ToolkitHelper.GetUrlForRunSearch(parameter)));
                }
                else
                {
                    return string.Empty;
                }
            }
            else if (sourceName == "Compare")
            {
                if (parameter != null && !string.IsNullOrEmpty(parameter.ToString()))
                {
                    return string.Format(@"<a href=""{0}"" target=""_blank"" class=""icon-scale"" title=""Go to Compare""></a>", Core.UrlHelper.ResolveUrl(ToolkitHelper.GetUrlForRunCompare(parameter)));
                }
                else
                {
                    return string.Empty;
                }
            }
            return parameter;
        }

        #endregion
    }
}
