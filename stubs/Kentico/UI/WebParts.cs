// Stand-in for Kentico CMS (CMS.PortalControls): the web part base, a user control whose properties are
// kept by name (GetValue/SetValue) for the request.
using System;
using System.Collections.Generic;
using System.Web.UI;
using CMS.Helpers;

namespace CMS.PortalControls
{
    public partial class CMSAbstractWebPart : UserControl
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The web part property of that name, or null.</summary>
        public object GetValue(string propertyName) => properties.TryGetValue(propertyName, out object value) ? value : null;

        public void SetValue(string propertyName, object value) => properties[propertyName] = value;

        /// <summary>The CSS class of the web part (the property "CssClass").</summary>
        public string CssClass
        {
            get => ValidationHelper.GetString(GetValue(nameof(CssClass)), string.Empty);
            set => SetValue(nameof(CssClass), value);
        }
    }
}
