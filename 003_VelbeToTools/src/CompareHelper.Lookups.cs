using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using CMS.DataEngine;
using CMS.EventLog;
using CMS.Helpers;
using CMS.PortalEngine;
using CMS.SiteProvider;

using VelbeTo.Core;


using CMS.Membership;
using System.Web.UI.WebControls;
using CMS.Base;
using CMS.FormEngine;


namespace VelbeTo.Tools
{
	public static partial class CompareHelper
	{
		/// <summary>
		/// This function will get the ObjectName and check the relationship
		/// between parent and child
		/// </summary>
		/// <param name="objectName">The object name, with its parts separated by periods.</param>
		/// <returns>The name of the Class</returns>
		public static string GetParentNameFromObjectName(string objectName)
		{
			//if the string is null or empty return empty
			if (String.IsNullOrEmpty(objectName))
				return String.Empty;

			//count the number of periods in the string
			var count = objectName.Count(c => c == '.');
			//if there is one period we return the full name
			if (count == 1)
				return objectName;
			else if (count == 2) // if we have 2 we have to take the first for codename
			{
				//look for the second period
				var index = objectName.LastIndexOf('.');
				//if we find a period we split the string to get the class code name
				if (index != -1)
					return objectName.Substring(0, index);
			}

			//any other case will be invalid and return the orginal object
			return objectName;
		}

		/// <summary>
		/// This function will get the ObjectName and check the relationship
		/// between parent and child
		/// </summary>
		/// <param name="objectName">The object name, with its parts separated by periods.</param>
		/// <returns>The name of the Class</returns>
		public static string GetChildNameFromObjectName(string objectName)
		{   
			//if the string is null or empty return empty
			if (String.IsNullOrEmpty(objectName))
				return String.Empty;

			//count the number of periods in the string
			var count = objectName.Count(c => c == '.');

            // if there are no periods we return the object name instead of nothing
            if(count == 0)
                return objectName;
			// if we have 2 we hace to take the second for codename
            else if(count == 2) 
			{
				//look for the second period
				var index = objectName.LastIndexOf('.');
				//if we find a period we split the string to get the class code name
				if (index != -1)
					return objectName.Substring(index + 1);
			}

			//any other case will be invalid and return the orginal object
			return objectName;
		}

		/// <summary>
		/// This function GetPossibleParentTypes will be used to return a list of strings that could be parent types based on the condition at the IF statement.
		/// </summary>
        /// <param name="getOnlyOldWayOfCoding">True to return only the original types; false to also include the newer ones.</param>
		/// <returns>A list of object type names.</returns>
		public static List<string> GetPossibleParentTypes(bool getOnlyOldWayOfCoding = false)
		{
			// A new list is built on every call, so callers may change it without affecting later
			// calls.
			var typeList = new List<string>();
			
			//Add in the hard coded classes; the newer ones are only added when getOnlyOldWayOfCoding is false.
            typeList.Add(ToolkitHelperStatic.Classes.Document);
			typeList.Add(ToolkitHelperStatic.Classes.TaxClass);
			typeList.Add(ToolkitHelperStatic.Classes.MetaFile);
			typeList.Add(ToolkitHelperStatic.Classes.Category);
			if (!getOnlyOldWayOfCoding)
			{
				typeList.Add(ToolkitHelperStatic.Classes.RelationshipName);
				typeList.Add(ToolkitHelperStatic.Classes.AllowedChildClass);
			}
			return typeList;
		}

        /// <summary>
        /// This function GetTypesThatNeedParents will be used to return a list of strings that are types that need a parent, based on the condition at the IF statement.
        /// </summary>
        /// <param name="getOnlyOldWayOfCoding">True to return only the original types; false to also include the newer ones.</param>
        /// <returns>A list of object type names.</returns>
        public static List<string> GetTypesThatNeedParents(bool getOnlyOldWayOfCoding = false)
        {
            // A new list is built on every call, so callers may change it without affecting later
            // calls.
            var typeList = new List<string>();

            //Add in the hard coded classes; the newer ones are only added when getOnlyOldWayOfCoding is false.
            typeList.Add(ToolkitHelperStatic.Classes.Menu);
            typeList.Add(ToolkitHelperStatic.Classes.TextField);
            typeList.Add(ToolkitHelperStatic.Classes.LongField);
            typeList.Add(ToolkitHelperStatic.Classes.DateField);
            typeList.Add(ToolkitHelperStatic.Classes.Macro);
            if (!getOnlyOldWayOfCoding)
            {
                typeList.Add(ToolkitHelperStatic.Classes.MVC);
                typeList.Add(ToolkitHelperStatic.Classes.Widget);
            }
            return typeList;
        }

		/// <summary>
		/// This function will get basic info about the parent object by using the type and id
		/// </summary>
		/// <param name="sourceSiteInfo">The site to ask.</param>
		/// <param name="profile">The compare profile.</param>
		/// <param name="objectTypeCode">The object type.</param>
		/// <param name="objectId">The object id.</param>
		/// <param name="TrackUsage">Whether the usage is tracked.</param>
		/// <returns>The object info, or null.</returns>
		public static CompareObjectInfo GetParentByTypeAndId(ToolkitSiteInfo sourceSiteInfo, CompareProfile profile, string objectTypeCode, string objectId, bool TrackUsage = true)
		{
			//This information is needed for each different site the first time we connect
			var request = new ToolkitRequestArguments
			{
				Action = ActionNames.GetParentByTypeAndId,
				Type = objectTypeCode,
				Id = objectId,
				Profile = profile
			};

			// Post from target to source
			string json = ToolkitHelper.GetJsonFromRemoteSite(sourceSiteInfo, request);
			
			// Usage is tracked as soon as the call returns, before the JSON is checked, so empty
			// or unparsable replies are counted as well.
			if (TrackUsage)
				Services.TrackUsageObjectDetail(sourceSiteInfo.ToolkitSiteGUID, objectTypeCode, objectId);

			//Process Results
			if (!String.IsNullOrEmpty(json))
			{
				try
				{
					// MaxJsonLength is raised to Int32.MaxValue because the serializer's default
					// limit would reject large object payloads.
					var serializer = new JavaScriptSerializer
					{
						MaxJsonLength = Int32.MaxValue
					};

					return serializer.Deserialize<CompareObjectInfo>(json);
				}
				catch (Exception ex)
				{
					// The raw JSON is written to the log in full so a bad reply can be examined
					// later; the exception itself goes to TrackError.
					ToolkitHelper.WriteToErrorLog(string.Format("URL: [{0}], Action: [{1}], Type: [{2}], Id: [{3}], Json: [{4}]", sourceSiteInfo.ToolkitSiteUrl, request.Action, request.Type, request.Id, json));
					Services.TrackError(string.Format("CompareHelper.GetParentByTypeAndId - type: [{0}]", objectTypeCode), ex);
				}
			}

			// Null covers both an empty reply and one that could not be deserialized, so callers
			// cannot tell these apart.
			return null;
		}
		
		/// <summary>
		/// This function will get basic info about the object from the site with the given guid
		/// </summary>
		/// <param name="siteGuid">The guid of the site to ask.</param>
		/// <param name="compareObjectType">The object type.</param>
		/// <param name="objectId">The object id.</param>
		/// <param name="profile">The compare profile.</param>
		/// <param name="TrackUsage">Whether the usage is tracked.</param>
		/// <returns>The object info, or null.</returns>
		public static CompareObjectInfo GetObjectDetails(Guid siteGuid, string compareObjectType, string objectId, CompareProfile profile, bool TrackUsage = true)
		{
			//This information is needed for each different site the first time we connect
			var request = new ToolkitRequestArguments
			{
				Action = ActionNames.GetObjectDetails,
				Type = compareObjectType,
				Id = objectId,
				Profile = profile
			};

			//get the site to ask
			var sourceSiteInfo = ToolkitSiteInfoProvider.GetToolkitSiteInfo(siteGuid);

			// The site returned by the guid lookup is used below for its GUID and URL with no null
			// check, so an unknown siteGuid is not caught here.
			string json = ToolkitHelper.GetJsonFromRemoteSite(sourceSiteInfo, request);

			// Usage is tracked as soon as the call returns, before the JSON is checked, so empty
			// or unparsable replies are counted as well.
			if (TrackUsage)
				Services.TrackUsageCompareDetail(sourceSiteInfo.ToolkitSiteGUID, compareObjectType, objectId);

			//Process Results
			if (!String.IsNullOrEmpty(json))
			{
				try
				{
					// MaxJsonLength is raised to Int32.MaxValue because the serializer's default
					// limit would reject large object payloads.
					var serializer = new JavaScriptSerializer
					{
						MaxJsonLength = Int32.MaxValue
					};

					return serializer.Deserialize<CompareObjectInfo>(json);
				}
				catch (Exception ex)
				{
					ToolkitHelper.WriteToErrorLog(string.Format("URL: [{0}], Action: [{1}], Type: [{2}], Id: [{3}], Json: [{4}]", sourceSiteInfo.ToolkitSiteUrl, request.Action, request.Type, request.Id, json));
					Services.TrackError(string.Format("CompareHelper.GetObjectDetails - type: [{0}]", compareObjectType), ex);
				}
			}

			// Null covers both an empty reply and one that could not be deserialized, so callers
			// cannot tell these apart.
			return null;
		}

		/// <summary>
		/// This function will get the staging server info from the target site
		/// </summary>
		/// <returns></returns>
		public static GenericResponse GetStagingServerInfoFromTarget(ToolkitSiteInfo targetSiteInfo)
		{
			//This information is needed for each different site the first time we connect
			var request = new ToolkitRequestArguments
			{
				Action = ActionNames.LightDeployment_GetStagingInfo,
			};

			//get from the target
			var json = ToolkitHelper.GetJsonFromRemoteSite(targetSiteInfo, request, null, true);
			// The method name comes from reflection, so renaming this method changes the label
			// that ProcessResponseMethodResults receives.
			return PostProcessResponse(MethodBase.GetCurrentMethod().Name, targetSiteInfo, request, json);
		}

		/// <summary>
		/// This function GetTargetStagingServerId will be used to return a GenericResponse.
		/// </summary>
		/// <param name="sourceSiteInfo">This is the source ToolkitSiteInfo object.</param>
		/// <param name="targetSiteInfo">This is the target ToolkitSiteInfo object.</param>
		/// <returns>A GenericRepsonse object.</returns>
		public static GenericResponse GetTargetStagingServerId(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo)
        {
			//Get the staging servers
			var stagingServerInfo = GetStagingServerInfoFromTarget(targetSiteInfo);
			//if the information is invalid send back an error
			if (stagingServerInfo.ResultID == -1)
			{
				// A ResultID of -1 from the target is taken to mean the toolkit is not reachable
				// there, so the call to the source is skipped and the target response goes back
				// with this message.
				stagingServerInfo.ErrorMessage = "Please install the toolkit into the staging server";
				return stagingServerInfo;
			}

            // send the target staging server and site name

			var url = targetSiteInfo.ToolkitSiteUrl;
            var request = new ToolkitRequestArguments();
            request.Action = ActionNames.LightDeployment_CheckForStagingServer;

            // requires a blank anon obj to store args
			request.Args = new System.Dynamic.ExpandoObject();

			// Args is an ExpandoObject, so these members are created here by assignment; the names
			// Url, SiteName, IsValid and Color are what the source side receives.
			request.Args.Url = url;
			request.Args.SiteName = targetSiteInfo.ToolkitSiteDisplayName;
			// This reads Properties from the target response with no null check, unlike gr below,
			// so it relies on a target response that got past the -1 check always carrying
			// Properties.
			request.Args.IsValid = stagingServerInfo.Properties.IsValid;
			request.Args.Color = stagingServerInfo.Properties.ServerColor;

            var jsonResult = ToolkitHelper.GetJsonFromRemoteSite(sourceSiteInfo, request, null, true);
            // The target URL is passed as an extra argument so results that are logged or
            // processed for this call can point at the target rather than the source that was
            // asked.
            var gr = PostProcessResponse(MethodBase.GetCurrentMethod().Name, sourceSiteInfo, request, jsonResult, url);

            // make sure there are props to work with; without them the source's check is not valid
            if(gr.Properties == null)
                gr.Properties = DynamicJson.ToExpando(new Dictionary<string, object> { ["IsValid"] = false });

            // Both branches return gr unchanged apart from IsValid, so callers must read ResultID
            // themselves. For ResultID above zero or exactly -2 the final IsValid is true only
            // when both the target's staging info and the source's check say so; for example
            // target true and source false gives false.
            if (gr.ResultID > 0 || gr.ResultID == -2)
            {
                // Properties is dynamic, so a missing or non-boolean IsValid on either response
                // fails only at run time, not at compile time.
                gr.Properties.IsValid = stagingServerInfo.Properties.IsValid && gr.Properties.IsValid;
                
                return gr;
            }

            return gr;
		}
	}
}
