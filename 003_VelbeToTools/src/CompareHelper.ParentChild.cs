/*
 * Builds compare profiles that narrow a remote search to one parent object or page, sends them to
 * source and target toolkit sites, and turns the JSON replies into comparison data or a single
 * parent entry. The two profile builders set all four search switches and clear the object and
 * keyword lists before adding their own filter. GetCompareListFromRemoteSite sends a search
 * request, can suppress toolkit errors for the item, and deserializes the reply. It returns null
 * on an empty or unreadable reply. The list methods query both sites and wrap the result in a
 * dynamic object. GetParentByCodeName tries an object search first, then a page search.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web.Script.Serialization;
using VelbeTo.Core;

namespace VelbeTo.Tools
{
    public static partial class CompareHelper
    {
        /// <summary>
        /// Get a profile that searches objects related to the parent name
        /// </summary>
        public static VelbeTo.Core.CompareProfile GetKenticoObjectsProfileBaseOnParentName(VelbeTo.Core.CompareProfile baseProfile, string parentName, bool returnParent = true, bool returnChildren = true)
        {
            // The four search switches are set and both lists emptied first, so filters left on
            // the profile from earlier use don't mix with the filter added below.
            var profile = baseProfile;
            profile.SearchCustomTableData = false;
            profile.SearchFileSystem = false;
            profile.SearchPages = false;
            profile.SearchDatabaseObjects = false;
            profile.ObjectFilterOption = VelbeTo.Core.CompareProfile.FilterOptions.IncludeAll;
            profile.ObjectList.Clear();
            profile.KeywordList.Clear();

            // A name starting with Resources.PERIOD_VALUE is listed as an object name, along with
            // the form type, and keywords are turned off. Any other name becomes the only keyword:
            // a parent name "abc" gives KeywordList ["abc"] with UseKeywordFilter on.
            if (parentName.StartsWith(Resources.PERIOD_VALUE))
            {
                profile.ObjectFilterOption = VelbeTo.Core.CompareProfile.FilterOptions.IncludeOnlyListed;
                profile.ExcludeAllExtraObjects();
                profile.ObjectList.Add(parentName);
                profile.ObjectList.Add(Resources.KENTICO_TYPE_FORM);
                profile.UseKeywordFilter = false;
            }
            else
            {
                profile.UseKeywordFilter = true;
                profile.KeywordList.Add(parentName);
            }

            return profile;
        }

        /// <summary>
        /// Get a profile that searches pages related to the parent name
        /// </summary>
        public static VelbeTo.Core.CompareProfile GetKenticoPagesProfileBaseOnParentName(VelbeTo.Core.CompareProfile baseProfile, string parentName, bool returnParent = true, bool returnChildren = true)
        {
            var profile = baseProfile;
            profile.SearchCustomTableData = false;
            profile.SearchFileSystem = false;
            // Unlike the object profile, pages are the only source switched on, and the listed
            // filter holds just the page type.
            profile.SearchPages = true;
            profile.SearchDatabaseObjects = false;
            profile.ObjectFilterOption = VelbeTo.Core.CompareProfile.FilterOptions.IncludeOnlyListed;
            profile.ObjectList.Clear();
            profile.ObjectList.Add(Resources.KENTICO_TYPE_PAGE);
            profile.UseKeywordFilter = false;
            profile.KeywordList.Clear();

            // Without the separator only the page-type filter applies. With it, split[1] is the
            // text between the first and second separator: for "x" + separator + "y" + separator +
            // "z", "y" is added as the alias path and "z" is ignored.
            if (parentName.Contains(Resources.OBJECT_PARENT_CHILD_SEPARATOR))
            {
                var split = parentName.Split(new string[] { Resources.OBJECT_PARENT_CHILD_SEPARATOR }, StringSplitOptions.None);
                profile.PageNodeAliasPathIncludeList.Add(split[1]);
            }

            return profile;
        }

        private static VelbeTo.Core.RequestResponseCompareList GetCompareListFromRemoteSite(ToolkitSiteInfo siteInfo, VelbeTo.Core.CompareProfile profile, string type, string objectName, bool suppressToolKitError)
        {
            // The caller's profile is sent as is, with type and objectName carried as Type and Id.
            var remoteArguments = new VelbeTo.Core.ToolkitRequestArguments
            {
                Action = Convert.ToString(TkCompareActions.search),
                Type = type,
                Id = objectName,
                Profile = profile
            };

            var json = ToolkitHelper.GetJsonFromRemoteSite(siteInfo, remoteArguments);

            if (suppressToolKitError)
            {
                // Suppression runs once the request returns, before the reply is checked, so it
                // happens whether or not the JSON is empty or parses.
                Services.Suppress(siteInfo.ToolkitSiteGUID, type, objectName);
            }

            if (!String.IsNullOrEmpty(json))
            {
                try
                {
                    // MaxJsonLength is raised to Int32.MaxValue so that large compare lists are
                    // not rejected by the serializer's default length limit.
                    return new JavaScriptSerializer() { MaxJsonLength = Int32.MaxValue }.Deserialize<VelbeTo.Core.RequestResponseCompareList>(json);
                }
                catch (Exception error)
                {
                    // On a parse failure the raw JSON is logged with the site URL, action, type
                    // and id, and the error is tracked. The method then falls through to return
                    // null, as it does for an empty reply.
                    ToolkitHelper.WriteToErrorLog(String.Format(Resources.SERIALIZE_FORMAT_ERROR, siteInfo.ToolkitSiteUrl, remoteArguments.Action, remoteArguments.Type, remoteArguments.Id, json));
                    Services.TrackError(String.Format(Resources.SERIALIZE_ERROR, type), error);
                }
            }

            return null;
        }

        /// <summary>
        /// Get Parent and Child list of objects using CompareList
        /// </summary>
        public static dynamic GetParentChildList_Deprecated(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, VelbeTo.Core.CompareProfile profile, string type, string objectName, List<DeploymentObjectInfo> originalDeploymentList)
        {
            // The parent name is lowercased once here. The name filters below compare ignoring
            // case.
            var parentName = GetParentNameFromObjectName(objectName).ToLower();

            // get base profile for settings
            VelbeTo.Core.CompareProfile parentAndChildProfile;
            // A type starting with the tree deployment type is treated as a page and gets the page
            // profile. Every other type gets the object profile.
            if (type.StartsWith(TkDeploymentTypes.tree))
            {
                parentAndChildProfile = GetKenticoPagesProfileBaseOnParentName(profile, parentName);         
            }
            else
            {
                parentAndChildProfile = GetKenticoObjectsProfileBaseOnParentName(profile, parentName);         
            }

            // make sure we are only searching for forms
            string parentChildKeyword = string.Empty;

            var isForm = type == Resources.KENTICO_TYPE_FORM;

            if (isForm)
            {
                // For forms, the keyword comes from the matching deployment entry's full code
                // name, lowercased with Resources.PERIOD_VALUE removed. With no matching entry, it
                // is the second separator segment of the parent name.
                var deploymentParentObject = originalDeploymentList.Where(x => x.ShortCodeName.Equals(parentName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (deploymentParentObject != null)
                {
                    parentChildKeyword = deploymentParentObject.FullCodeName.ToLower().Replace(Resources.PERIOD_VALUE, string.Empty);
                }
                else
                {
                    // find this information from the parent name
                    var split = parentName.Split(new string[] { Resources.OBJECT_PARENT_CHILD_SEPARATOR }, StringSplitOptions.None);
                    parentChildKeyword = split[1];
                }

                // This first pass is limited to the form type plus the keyword, so it returns form
                // candidates from which the parent is picked below.
                parentAndChildProfile.ObjectFilterOption = VelbeTo.Core.CompareProfile.FilterOptions.IncludeOnlyListed;
                parentAndChildProfile.ObjectList.Add(Resources.KENTICO_TYPE_FORM);   
                parentAndChildProfile.ExcludeAllExtraObjects();
                parentAndChildProfile.KeywordList.Add(parentChildKeyword);                                           
            }

            // get the parent and children (if it is a form)                                    
            var sourceCompareList = GetCompareListFromRemoteSite(sourceSiteInfo, parentAndChildProfile);
            var destinationCompareList = GetCompareListFromRemoteSite(targetSiteInfo, parentAndChildProfile);

            // filter out the extra items from the parent search
            if (isForm)
            {
                // Only entries whose name equals the parent name are kept, so other forms that
                // matched the keyword are dropped.
                sourceCompareList.CompareList = sourceCompareList.CompareList.Where(x => x.Name.Equals(parentName, StringComparison.OrdinalIgnoreCase)).ToList();
                destinationCompareList.CompareList = destinationCompareList.CompareList.Where(x => x.Name.Equals(parentName, StringComparison.OrdinalIgnoreCase)).ToList();
            
                // revert profile filters to search other associated items
                parentAndChildProfile.ObjectFilterOption = VelbeTo.Core.CompareProfile.FilterOptions.IncludeAll;
                parentAndChildProfile.ExcludeAllExtraObjects();   
                parentAndChildProfile.ObjectList.Clear();
                parentAndChildProfile.UseKeywordFilter = true;
                parentAndChildProfile.KeywordList.Clear();
                
                // get all other related objects using the parent and child keyword
                parentAndChildProfile.KeywordList.Add(Resources.PERIOD_VALUE + parentChildKeyword);   
                // Second-pass results are appended without the parent entry, which the first pass
                // already supplied, so the parent appears only once.
                var sourceChildCompareList = GetCompareListFromRemoteSite(sourceSiteInfo, parentAndChildProfile);
                var destinationChildCompareList = GetCompareListFromRemoteSite(targetSiteInfo, parentAndChildProfile);

                // add all the extra items
                sourceCompareList.CompareList.AddRange(sourceChildCompareList.CompareList.Where(x => !x.Name.Equals(parentName, StringComparison.OrdinalIgnoreCase)).ToList());
                destinationCompareList.CompareList.AddRange(destinationChildCompareList.CompareList.Where(x => !x.Name.Equals(parentName, StringComparison.OrdinalIgnoreCase)).ToList());
            }
            else
            {
                // filter out this objects from the parent search
                sourceCompareList.CompareList = sourceCompareList.CompareList.Where(x => !x.Name.Equals(objectName)).ToList();
                // For non-forms, this line and the one above drop the requested object with a
                // case-sensitive match on the unchanged objectName. The form branch instead
                // matches the parent name ignoring case.
                destinationCompareList.CompareList = destinationCompareList.CompareList.Where(x => !x.Name.Equals(objectName)).ToList();
            }

            dynamic parentChildObject = new ExpandoObject();        
            // The comparison lists are built with the caller's original profile, not the narrowed
            // search profile, and stored under ComparisonList on an ExpandoObject.
            parentChildObject.ComparisonList = GenerateComparisonLists(profile, sourceCompareList, destinationCompareList);

            return parentChildObject;
        }

        /// <summary>
        /// Get Parent and Child list of objects using compare list
        /// </summary>
        public static dynamic GetParentChildCompareList(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, VelbeTo.Core.CompareProfile profile, string type, string objectName)
        {
            // get the parent and children (if it is a form)                                    
            var sourceCompareList = GetCompareListFromRemoteSite(sourceSiteInfo, profile, type, objectName, suppressToolKitError: true);
            // Both sites get the same profile, type and name, with error suppression on. Either
            // reply may be null when that site returns nothing readable.
            var destinationCompareList = GetCompareListFromRemoteSite(targetSiteInfo, profile, type, objectName, suppressToolKitError: true);

            dynamic parentChildObject = new ExpandoObject();
            parentChildObject.ComparisonList = GenerateComparisonLists(profile, sourceCompareList, destinationCompareList);

            return parentChildObject;
        }

        /// <summary>
        /// Get parent object by code name or site name
        /// </summary>
        public static VelbeTo.Core.CompareObjectInfo GetParentByCodeName(ToolkitSiteInfo sourceSiteInfo, VelbeTo.Core.CompareProfile profile, string objectName)
        {
            // The lowercased parent name is first searched as an object, only on the source site.
            var localObjectName = GetParentNameFromObjectName(objectName).ToLower();
            var parentAndChildProfile = GetKenticoObjectsProfileBaseOnParentName(profile, localObjectName, returnParent: true, returnChildren: false);

            // find only site or only by code name
            var compareList = GetCompareListFromRemoteSite(sourceSiteInfo, parentAndChildProfile);
            // The page search below runs only when the object search returns nothing. If it
            // returns entries but none match the name, the method returns null without trying
            // pages.
            if (compareList != null && compareList.CompareList != null && compareList.CompareList.Count > 0)
            {
                if (localObjectName.StartsWith(Resources.PERIOD_VALUE))
                {
                    compareList.CompareList = compareList.CompareList.Where(x => x.Name.Equals(localObjectName, StringComparison.OrdinalIgnoreCase)).ToList();
                }
                else
                {
                    compareList.CompareList = compareList.CompareList.Where(x => x.Name.Equals(localObjectName, StringComparison.OrdinalIgnoreCase)).ToList();
                }

                // When several entries share the name, the first one is returned, so the result
                // follows the order of the remote reply.
                if (compareList.CompareList.Count == 1)
                {
                    return compareList.CompareList[0];
                }
                else if (compareList.CompareList.Count > 1)
                {
                    return compareList.CompareList[0];
                }
            }
            else
            {
                // check for page instead of object
                parentAndChildProfile = GetKenticoPagesProfileBaseOnParentName(profile, localObjectName, returnParent: true, returnChildren: false);
                // This page search uses the same lowercased parent name, so a plain name matches
                // only as a keyword-free page-type search, and a separated name adds its alias
                // path.
                compareList = GetCompareListFromRemoteSite(sourceSiteInfo, parentAndChildProfile);
                if (compareList != null && compareList.CompareList != null && compareList.CompareList.Count > 0)
                {
                    // The alias path is compared ignoring case, as the name is lowercased.
                    compareList.CompareList = compareList.CompareList.Where(x => x.Name.Equals(localObjectName, StringComparison.OrdinalIgnoreCase)).ToList();
                    if (compareList.CompareList.Count == 1)
                    {
                        return compareList.CompareList[0];
                    }
                    else if (compareList.CompareList.Count > 1)
                    {
                        return compareList.CompareList[0];
                    }
                }
            }

            // Reached when neither the object search nor the page search yields an entry named
            // like the parent.
            return null;
        }
    }
}
