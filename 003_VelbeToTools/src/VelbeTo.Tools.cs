using System;
using System.Collections.Generic;
using System.Linq;

using CMS.Base;
using CMS.DataEngine;
using CMS.Helpers;

using System.Data;
using CMS.SiteProvider;
using System.Data.SqlClient;
using VelbeTo.Core;

using System.Web.Security;
using CMS.Membership;
using System.Web;
using System.Dynamic;

namespace VelbeTo.Tools
{
	public static class CompareHelper
	{

		/// <summary>
		/// Compares the source and target listings by Href. The result holds the items missing on
		/// each side, the matched and mismatched pairs, the skipped items and the two request
		/// objects. It returns null when either listing has neither list and neither side reports
		/// an error.
		/// </summary>
		public static dynamic GenerateComparisonLists(CompareProfile profile,RequestResponseCompareList sourceObjects, RequestResponseCompareList targetObjects)
		{

			dynamic response = new ExpandoObject();

			var skippedItems = new List<SkippedItemInfo>();


			if (sourceObjects != null && targetObjects != null)
			{
				if ((targetObjects.CompareList == null && targetObjects.SkippedList == null)
					|| (sourceObjects.CompareList == null && sourceObjects.SkippedList == null))
				{
					if (targetObjects.ErrorInfo.IsError || sourceObjects.ErrorInfo.IsError)
					{

						response.SourceRequestResponse = sourceObjects;
						response.TargetRequestResponse = targetObjects;
						return response;
						
					}
					


					return null;


				}

			}

			

			// Href sets give constant-time lookups. Duplicate Hrefs collapse into one entry.
			var targetHrefHash = new HashSet<string>(targetObjects.CompareList.Select(x => x.Href));

			var targetHrefPathHash = new HashSet<string>(
				targetObjects.CompareList.Where(x=>x.IsCollection)
				.Select(x => x.HrefPath)
				);



			// Source items whose Href is absent on the target, meaning the items the target lacks.
			response.TargetRequests = sourceObjects.CompareList.Where(x => !targetHrefHash.Contains(x.Href)).ToList();

			object targetRequests = response.TargetRequests;
			FilterByDate(profile, ref targetRequests, "Target", ref skippedItems);

			var sourceHrefHash = new HashSet<string>(sourceObjects.CompareList.Select(x => x.Href));

			var sourceHrefPathHash = new HashSet<string>(
				sourceObjects.CompareList.Where(x=>x.IsCollection)
				.Select(x => x.HrefPath)
				);

			// This mirrors line 70: target items whose Href is absent on the source.
			response.SourceRequests = targetObjects.CompareList.Where(x => !sourceHrefHash.Contains(x.Href)).ToList();

			object sourceRequests = response.SourceRequests;
			FilterByDate(profile, ref sourceRequests, "Source", ref skippedItems);

			// A take of 0 means no limit. The result is lazy, so it is enumerated again at line 93
			// and at line 127.
			var sourceObjectList = GenerateComparisonLists(sourceObjects, targetObjects, 0);

			
			List<ComparisonObjectInfo> matchedComparisonObjects;
			try
			{
				matchedComparisonObjects = sourceObjectList.Where(x=>x.IsMatchedHref).ToList();
			}
			catch (OutOfMemoryException)
			{
				matchedComparisonObjects =
					sourceObjectList.Where(x=>x.IsNotMatched).
					Take(1000).ToList();
			}
			
			// The window is inclusive at both ends, and DateTime.MinValue leaves a bound unset.
			// With From 1 Mar and To 31 Mar, an item from 31 Mar is kept and one from 1 Apr is
			// skipped.
			if(profile.UseDateTimeFilter){
				if (profile.DateTimeFrom != DateTime.MinValue)
				{
					skippedItems.AddRange(
						((List<ComparisonObjectInfo>)matchedComparisonObjects)
							.Where(x => x.LastModifiedDate < profile.DateTimeFrom)
							.Select(x=>new SkippedItemInfo(x))
						);
					matchedComparisonObjects = matchedComparisonObjects
							.Where(x => x.LastModifiedDate >= profile.DateTimeFrom).ToList();
				}

				if (profile.DateTimeTo != DateTime.MinValue)
				{
					skippedItems.AddRange(
						((List<ComparisonObjectInfo>)matchedComparisonObjects)
							.Where(x => x.LastModifiedDate > profile.DateTimeTo)
							.Select(x=>new SkippedItemInfo(x))
						);
					matchedComparisonObjects = matchedComparisonObjects
						.Where(x => x.LastModifiedDate <= profile.DateTimeTo).ToList();
				}
			}

			response.MatchedHref= matchedComparisonObjects;
			response.Mismatched = sourceObjectList.Where(x=>x.IsNotMatched).ToList();

			// SkippedList must be non-null here, and it is read before line 138 clears it.
			response.SkippedItems = sourceObjects.SkippedList.Where(x => !x.IsCollection).ToList();
			response.SkippedCollections = sourceObjects.SkippedList.Where(x => x.IsCollection).ToList();

			if(skippedItems.Count>0){
				response.SkippedItems.AddRange(skippedItems);
			}
			
			

			// The lists are cleared only after every result above has been built from them. The
			// request objects are returned without their listings.
			sourceObjects.SkippedList = null;
			sourceObjects.CompareList = null;
			targetObjects.SkippedList = null;
			targetObjects.CompareList = null;

			response.SourceRequestResponse = sourceObjects;
			response.TargetRequestResponse = targetObjects;

			return response;
		}


		/// <summary>
		/// Pairs items by equal Href. Dropping null targets turns the left join into an inner join,
		/// so originalItem is never null and the null branches never run. The nested Where scans
		/// the whole second list for each item of the first.
		/// </summary>
		static IEnumerable<ComparisonObjectInfo> GenerateComparisonLists(
		  RequestResponseCompareList first,
		  RequestResponseCompareList second,
		  int take)

		{


			var result =
						(from originalItem in first.CompareList
						 from targetItem in second.CompareList
										 .Where(targetItem2 => targetItem2.Href == originalItem.Href)
										 .DefaultIfEmpty()
						 select new { originalItem = originalItem, targetItem = targetItem })
						 .Where(x => x.targetItem != null)
						 .Select(x => new ComparisonObjectInfo
						 {
							 Href = x.originalItem == null ? x.targetItem.Href : x.originalItem.Href,
							 IsCollection = x.originalItem == null ? x.targetItem.IsCollection : x.originalItem.IsCollection,
							 OldStatusCode = x.originalItem == null ? x.targetItem.StatusCode : x.originalItem.StatusCode,
							 NewStatusCode = x.targetItem == null ? 0 : x.targetItem.StatusCode,
							 OldContentMD5 = x.originalItem == null ? x.targetItem.ContentMD5 : x.originalItem.ContentMD5,
							 NewContentMD5 = x.targetItem == null ? null : x.targetItem.ContentMD5

						 }
					  );


			if (take > 0)
			{
				return result.Take(take);
			}
			else
			{
				return result;
			}

		}

		static void FilterByDate(CompareProfile profile, ref object items, string listName, ref List<SkippedItemInfo> skippedItems)
		{
			if (!profile.UseDateTimeFilter)
			{
				return;
			}
		}

		/// <summary>
		/// A From bound drops items strictly earlier than it, and a To bound drops items strictly
		/// later than it. Each dropped item is recorded under listName.
		/// </summary>
		static void FilterByDate(CompareProfile profile, ref List<CompareObjectInfo> items, string listName, ref List<SkippedItemInfo> skippedItems)
		{
			if (!profile.UseDateTimeFilter)
			{
				return;
			}

			if (profile.DateTimeFrom != DateTime.MinValue)
			{
				skippedItems.AddRange(
					items
						.Where(x => x.LastModifiedDate < profile.DateTimeFrom)
						.Select(x => new SkippedItemInfo(x, listName))
					);
				items = items
						.Where(x => x.LastModifiedDate >= profile.DateTimeFrom).ToList();
			}

			if (profile.DateTimeTo != DateTime.MinValue)
			{
				skippedItems.AddRange(
					items
						.Where(x => x.LastModifiedDate > profile.DateTimeTo)
						.Select(x => new SkippedItemInfo(x, listName))
					);
				items = items
					.Where(x => x.LastModifiedDate <= profile.DateTimeTo).ToList();
			}
		}

	}
}
