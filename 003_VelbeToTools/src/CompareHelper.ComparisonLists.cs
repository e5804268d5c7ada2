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
	public static partial class CompareHelper
	{

		/// <summary>
		/// Pairs the objects of the two sites by KCID and sorts them into the result lists the
		/// results page shows: only on the left, only on the right, changed (split by which side
		/// is newer: the right is missing the left's change, or the left is missing the right's),
		/// identical, and skipped (both sites' skipped items and what the date filter leaves out).
		/// Returns null when either site sent no list and no error.
		/// </summary>
		public static dynamic GenerateComparisonLists(CompareProfile profile,RequestResponseCompareList sourceObjects, RequestResponseCompareList targetObjects)
		{

			dynamic response = new ExpandoObject();

			var skippedItems = new List<SkippedItemInfo>();

			if (sourceObjects == null || targetObjects == null)
			{
				return null;
			}

			response.ToolkitSiteToolkitListOutputObject = sourceObjects;
			response.ToolkitSiteToolkitListInputObject = targetObjects;
			response.LeftUrlList = new List<ComparisonObjectInfo>();
			response.RightUrlList = new List<ComparisonObjectInfo>();
			response.MissingLeftUrlList = new List<ComparisonObjectInfo>();
			response.MissingRightUrlList = new List<ComparisonObjectInfo>();
			response.IdenticalUrlList = new List<ComparisonObjectInfo>();
			response.SkippedUrlList = skippedItems;

			if ((targetObjects.CompareList == null && targetObjects.SkippedList == null)
				|| (sourceObjects.CompareList == null && sourceObjects.SkippedList == null))
			{
				if ((targetObjects.ErrorInfo != null && targetObjects.ErrorInfo.IsError) || (sourceObjects.ErrorInfo != null && sourceObjects.ErrorInfo.IsError))
				{
					return response;
				}
				return null;
			}

			var sourceList = sourceObjects.CompareList ?? new List<CompareObjectInfo>();
			var targetList = targetObjects.CompareList ?? new List<CompareObjectInfo>();
			FilterByDate(profile, ref sourceList, "Source", ref skippedItems);
			FilterByDate(profile, ref targetList, "Target", ref skippedItems);

			// KCID sets give constant-time lookups. Duplicate KCIDs collapse into one entry.
			var targetByKcid = targetList.GroupBy(x => x.KCID).ToDictionary(g => g.Key, g => g.First());
			var sourceByKcid = sourceList.GroupBy(x => x.KCID).ToDictionary(g => g.Key, g => g.First());

			var matched = sourceByKcid.Values.Where(x => targetByKcid.ContainsKey(x.KCID))
				.Select(x => ToComparison(x, targetByKcid[x.KCID])).ToList();

			response.LeftUrlList = sourceByKcid.Values.Where(x => !targetByKcid.ContainsKey(x.KCID)).Select(x => ToComparison(x, null)).ToList();
			response.RightUrlList = targetByKcid.Values.Where(x => !sourceByKcid.ContainsKey(x.KCID)).Select(x => ToComparison(null, x)).ToList();
			response.MissingRightUrlList = matched.Where(x => x.Hash != x.RightHash && x.TimeStamp >= x.RightTimeStamp).ToList();
			response.MissingLeftUrlList = matched.Where(x => x.Hash != x.RightHash && x.TimeStamp < x.RightTimeStamp).ToList();
			response.IdenticalUrlList = matched.Where(x => x.Hash == x.RightHash).ToList();

			skippedItems.AddRange(sourceObjects.SkippedList ?? new List<SkippedItemInfo>());
			skippedItems.AddRange(targetObjects.SkippedList ?? new List<SkippedItemInfo>());

			return response;
		}

		/// <summary>
		/// One result row: the object's own values (the left object's when it exists on both sites),
		/// and the right object's where the object exists there.
		/// </summary>
		static ComparisonObjectInfo ToComparison(CompareObjectInfo left, CompareObjectInfo right)
		{
			var either = left ?? right;
			return new ComparisonObjectInfo
			{
				KCID = either.KCID,
				TypeAndId = either.TypeAndId,
				Type = either.Type,
				FullName = either.FullName,
				Display = either.Display,
				Guid = either.Guid,
				Id = left?.Id,
				Hash = either.Hash,
				Size = either.Size,
				TimeStamp = either.TimeStamp,
				RightObjectId = right?.Id,
				RightHash = right?.Hash,
				RightSize = right?.Size ?? 0,
				RightTimeStamp = right?.TimeStamp ?? DateTime.MinValue,
				Result = left == null ? "RightOnly" : right == null ? "LeftOnly" : left.Hash == right.Hash ? "Identical" : "Changed",
				DiffAmount = left != null && right != null ? Math.Abs(left.Size - right.Size) : 0
			};
		}

		// The window is inclusive at both ends, and DateTime.MinValue leaves a bound unset.
		// With From 1 Mar and To 31 Mar, an item from 31 Mar is kept and one from 1 Apr is
		// skipped.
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
						.Where(x => x.TimeStamp < profile.DateTimeFrom)
						.Select(x => new SkippedItemInfo(x.FullName, listName + ": modified before " + profile.DateTimeFrom))
					);
				items = items
						.Where(x => x.TimeStamp >= profile.DateTimeFrom).ToList();
			}

			if (profile.DateTimeTo != DateTime.MinValue)
			{
				skippedItems.AddRange(
					items
						.Where(x => x.TimeStamp > profile.DateTimeTo)
						.Select(x => new SkippedItemInfo(x.FullName, listName + ": modified after " + profile.DateTimeTo))
					);
				items = items
					.Where(x => x.TimeStamp <= profile.DateTimeTo).ToList();
			}
		}

	}
}
