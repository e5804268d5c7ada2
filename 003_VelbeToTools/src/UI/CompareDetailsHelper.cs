/*
 * Loads one side of a comparison. It resolves the site, fetches the object's details through
 * CompareHelper and parses them into columns. Optionally, XML columns are expanded into
 * per-property columns. If either key is missing or nothing is found, columns stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using VelbeTo.Core;

namespace VelbeTo.Tools.UI
{
  public static class CompareDetailsHelper
  {
		/// <summary>
		/// Loads data out of DB (or remote server) using column info objects
		/// </summary>
		public static void LoadColumnDataFromRemoteServer( string sideName, out List<ColumnInfo> columns, out CompareObjectInfo coi, out string siteUrl, Guid siteGuid, String objectId, String objectType, CompareProfile profile, List<string> colsThatCanBeDiff, List<string> colsThatCanBeDiffEndsWith, bool getExtraCompareColumns = false )
    {
      // The outputs are given defaults so callers get null or empty results when siteGuid is empty
      // or objectId is "".
      columns = null;
      coi = null;
      siteUrl = string.Empty;

      if ( siteGuid != Guid.Empty && objectId != "" )
      {
        ToolkitSiteInfo sciTarget = ToolkitSiteInfoProvider.GetToolkitSiteInfo( siteGuid );
        coi = CompareHelper.GetObjectDetails( siteGuid, objectType, objectId, profile, true );

        columns = ColumnInfoProvider.GetColumns( coi.FullText, colsThatCanBeDiff, colsThatCanBeDiffEndsWith );
        siteUrl = sciTarget.ToolkitSiteUrl;

        if ( getExtraCompareColumns )
        {
          List<ColumnInfo> newColsToAdd = new List<ColumnInfo>();
          ColumnInfo colToRemove = null;
          foreach( ColumnInfo col in columns )
          {
            if ( Utils.ColumnXmlShouldBeConvertedToProperties( col.Name ) )
            {
              var properties = Utils.ConvertXmlIntoProperties( col.Name, col.Value.ToString(), profile );
              foreach( var prop in properties )
              {
                int sort = 1000;
                if ( prop.Key.Contains( @"_properties_" ) )
                {
                  sort = 100;
                }
                newColsToAdd.Add( new ColumnInfo() { Name = prop.Key, Value = prop.Value, IsHeader = false, AllowDifference = false, Sort = sort } );
              }
              colToRemove = col;
            }
          }

          if ( colToRemove != null )
          {
            columns.Remove( colToRemove );
          }

          // The new columns are added after the loop, since changing columns inside the foreach
          // would throw.
          columns.AddRange( newColsToAdd );
        }

        // For om.permission, the page XML value becomes a red HTML notice with the value and side
        // name encoded; GetFormattedOutput writes this column unencoded, so the span renders as
        // HTML.
        if ( objectType == "om.permission" )
        {
          ColumnInfo ci = columns.SingleOrDefault( d => d.Name == "pagetemplate_pagetemplate_pagexml" );
          if ( ci != null )
          {
            ci.Value = @"<span style='color:red;font-weight:bold'>" + HttpUtility.HtmlEncode( ci.Value?.ToString() ) + @" is not present on " + HttpUtility.HtmlEncode( sideName ) + @".</span>";
          }
        }

        // An empty result is turned into null, so callers see it the same as nothing loaded.
        if ( columns.Count == 0 )
        {
          columns = null;
        }
      }
    }
  }
}
