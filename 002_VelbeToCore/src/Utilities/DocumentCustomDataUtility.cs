/*
 * Reads and writes typed values in a document's custom data. GetData converts the stored object to
 * the requested type and falls back to a default for missing or empty values. GetNullableBool
 * builds on GetData to read loose yes/true flags as text, and UpdateData stores a value and saves
 * the document.
 */
using System;

namespace VelbeTo.Core.Utilities
{
    public static class DocumentCustomDataUtility
    {
        public static T GetData<T>(CMS.DocumentEngine.TreeNode documentNode, string key)
        {
            return GetData(documentNode, key, default(T));
        }

        public static T GetData<T>(CMS.DocumentEngine.TreeNode documentNode, string key, T defaultValue)
        {
            // A null document or a missing value yields the caller's default rather than
            // default(T).
            if (documentNode == null || documentNode.DocumentCustomData[key] == null)
            {
                return defaultValue;
            }

            if (!documentNode.DocumentCustomData.ContainsColumn(key))
            {
                return default(T);
            }

            object val = documentNode.DocumentCustomData[key];
            Type conversionType = typeof(T);
            T retValue;

            try
            {
                retValue = (T)Convert.ChangeType(val, conversionType);
            }
            catch (FormatException)
            {
                // Only an empty string that fails conversion falls back: "" read as int gives
                // defaultValue, while text such as "abc" rethrows.
                if (string.Empty.Equals(val))
                {
                    retValue = defaultValue;
                }
                else
                {
                    throw;
                }
            }

            return retValue;
        }

        public static bool? GetNullableBool(CMS.DocumentEngine.TreeNode node, string key, bool? defaultValue)
        {
            string theVal = GetData(node, key, (!defaultValue.HasValue ? null : defaultValue.ToString()));

            if (string.IsNullOrEmpty(theVal))
            {
                return null;
            }
            else
            {
                // Only the first letter counts: "Yes" or "True" give true, and "no" or "0" give
                // false. A default of true is passed as "True", so it is used when the value is
                // absent.
                string strVal = theVal.ToString().ToLower().Substring(0, 1);

                if (strVal == "y" || strVal == "t")
                    return true;
                else
                    return false;
            }
        }

        public static void UpdateData(CMS.DocumentEngine.TreeNode documentNode, string key, object value)
        {
            documentNode.DocumentCustomData[key] = value;

            using (var context = new CMS.Base.CMSActionContext())
            {
                context.DisableAll();
                documentNode.Update();
            }
        }

    }
}
