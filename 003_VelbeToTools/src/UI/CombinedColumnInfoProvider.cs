/*
 * Builds a side-by-side comparison of two sets of named column values and renders it as ConfigTag
 * markup. GetCombinedColumns pairs columns by name, keeping left-side order and then appending
 * right-only columns. RemoveOneSidedWebPartProperties prunes rows that use the IsDifferent flags
 * set during combining. GetFormattedOutput flags long or multiline values as text areas, sorts the
 * rows and writes one tag per column. The formatting step changes IsTextArea and sometimes Sort on
 * the objects passed in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web;

using VelbeTo.Core;

namespace VelbeTo.Tools.UI
{
  public static class CombinedColumnInfoProvider
  {
    /// <summary>
    /// Combines two lists of column info data into one unified list
    /// </summary>
    public static List<CombinedColumnInfo> GetCombinedColumns( List<ColumnInfo> colsLeft, List<ColumnInfo> colsRight )
    {
      List<CombinedColumnInfo> colsCombined = new List<CombinedColumnInfo>();
      foreach ( ColumnInfo colL in colsLeft )
      {
        CombinedColumnInfo colCombined = new CombinedColumnInfo()
        {
          Name = colL.Name,
          AllowDifference = colL.AllowDifference,
          IsHeader = colL.IsHeader,
          IsVirtual = colL.IsVirtual,
          LeftValue = colL.Value,  
          RightValue =  colsRight.Where( c => c.Name == colL.Name ).Select( c => c.Value ).FirstOrDefault() ?? string.Empty,  
          Sort = colL.Sort,
        };

        // Virtual columns skip the comparison and keep whatever IsDifferent default the type has.
        if ( !colL.IsVirtual )
        {
          // Values are compared by their string forms, so differing objects with equal text count
          // as the same.
          colCombined.IsDifferent = 
            colCombined.LeftValue.ToString() != colCombined.RightValue.ToString();
        }

        colsCombined.Add( colCombined );
      }

      // add any remaining right columns not already present on left
      foreach ( var colR in colsRight.Where( d => !colsLeft.Any( c => c.Name == d.Name ) ) )
      {
        CombinedColumnInfo colCombined = new CombinedColumnInfo()
        {
          Name = colR.Name,
          AllowDifference = colR.AllowDifference,
          IsHeader = colR.IsHeader,
          IsVirtual = colR.IsVirtual,
          RightValue = colR.Value,
          LeftValue = string.Empty,
          Sort = colR.Sort,
          IsDifferent = true,
        };
        colsCombined.Add( colCombined );
      }
      return colsCombined;
    }

		/// <summary>
		/// Removes one sided web part properties for same web part
		/// </summary>
		public static void RemoveOneSidedWebPartProperties( ref List<CombinedColumnInfo> colsToProcess )
    {
      // ToArray takes a snapshot because the loop body removes items from colsToProcess, and
      // enumerating the live list would throw. This filter matches "_webpart_" anywhere in the
      // name, unlike IsOneSidedWebPartProperty, which requires a "webpart_" prefix.
      foreach ( CombinedColumnInfo colRemove in colsToProcess.Where( c => c.Name.Contains("_webpart_") && c.IsDifferent ).ToArray() )
      {
        var lftParts = colRemove.LeftValue.ToString().Split( new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries ).Distinct().ToList();
        var rgtParts = colRemove.RightValue.ToString().Split( new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries ).Distinct().ToList();

        // Lines common to both sides are dropped, leaving only lines unique to one side; for left
        // "a"/"b" and right "a"/"c", that leaves "b" and "c".
        var inBoth = lftParts.Intersect( rgtParts ).ToList();
        lftParts.RemoveAll( d => inBoth.Any( e => e == d ) );
        rgtParts.RemoveAll( d => inBoth.Any( e => e == d ) );
        foreach( string removeMe in lftParts.Concat( rgtParts ).ToList() )
        {
          // This removes every column whose whole left or right value equals one such line, which
          // can include columns other than colRemove.
          colsToProcess.RemoveAll( d => d.LeftValue.ToString() == removeMe || d.RightValue.ToString() == removeMe );
        }
      }

      // Each call drops a property when both sides are blank or equal to that default. Because of
      // this, isenabled with blank and False is removed, but False against True survives both
      // calls.
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "isenabled>", "False" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "isenabled>", "True" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "fadeoutaftertime>", "0" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "controlcssclass>", "None" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "customtemplate>", " " ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "customtemplateascii>", " " ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "continueprocessing>", "False" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "controlcssclass>", "" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "controlskinid>", "Default" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "operation>less_than", "less_than" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "versionnumber>1", "1" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "fieldvalueactors>", "" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "orderby>", "" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "roles>", "" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "users>", "all" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "itemskinid>", "" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "hideonsubpages>", "False" ) );
      colsToProcess.RemoveAll( c => IsOneSidedWebPartProperty( c, "cacheminutes>", "-1" ) );
    }

		/// <summary>
		/// Does CombinedColumnInfo have webpart property only on one side?
		/// </summary>
    private static bool IsOneSidedWebPartProperty( CombinedColumnInfo c, string webPartColumnName, string defaultValue )
    {
      // For example, "webpart_x_cacheminutes>" matches the property "cacheminutes>".
      if ( !c.Name.StartsWith( "webpart_" ) ) return false;
      if ( !c.Name.EndsWith( "_" + webPartColumnName ) ) return false;

      // if blank or default value on both sides then return true
      if ( string.IsNullOrEmpty( c.RightValue.ToString() ) || c.RightValue.ToString() == defaultValue  )
      {
        if( string.IsNullOrEmpty( c.LeftValue.ToString() ) || c.LeftValue.ToString() == defaultValue )
        {
          return true;
        }
      }

      return false;
    }

		/// <summary>
		/// Formatted text output using special config tags
		/// </summary>
		public static string GetFormattedOutput( List<CombinedColumnInfo> cols )
    {
      StringBuilder output = new StringBuilder( 1000 );

			// find common prefix for name if it exists (should be blank)
			string commonPrefix = Utils.FindCommonPrefix(cols.Where( c => !c.IsHeader ).Select( c => c.Name ).ToList() );

      foreach( CombinedColumnInfo col in cols )
      {
        // A row is shown as a text area when it is not a header and either side contains a newline
        // or is longer than 80 characters.
        if ( !col.IsHeader && ( col.LeftValue.ToString().Contains( "\n" ) || col.RightValue.ToString().Contains( "\n" ) || col.LeftValue.ToString().Length > 80 || col.RightValue.ToString().Length > 80 ) )
        {
          col.IsTextArea = true;

          // page template page xml needs to have no spaces in between
          if ( col.Name == "pagetemplate_pagetemplate_pagexml" )
          {
            col.IsTextArea = false;
          }
          if ( col.Name == "documenttype_documenttype_layoutxml" )
          {
            // Sort 100 places the layout XML among other Sort 100 rows in the ordering below.
            col.Sort = 100;
            col.IsTextArea = false;
          }
        }
        else
        {
          col.IsTextArea = false;
        }
      }

      // Ordering: headers first, then rows with any value before fully empty ones, AllowDifference
      // false before true, different before same, ascending Sort, text areas first, then name.
      foreach ( CombinedColumnInfo col in cols.OrderByDescending( c => c.IsHeader ? 1 : 0 ).ThenByDescending( c => ( c.LeftValue.ToString() + c.RightValue.ToString() ).Length == 0 ? 0 : 1 ).ThenBy( c => c.AllowDifference ).ThenByDescending( c => c.IsDifferent ).ThenBy( c => c.Sort ).ThenByDescending( c => c.IsTextArea ).ThenBy( c => c.Name ) )
      {
        if ( col.IsTextArea )
        {
          // Doubled braces become literal braces around the HtmlEncodeText token, and "}" inside
          // values becomes "&#125;" so it cannot close that token. Only this text-area form emits
          // ValueDifference.
          output.AppendFormat( "<ConfigTag LeftName='{0}' LeftValue='{{HtmlEncodeText:\"{1}\"}}' RightName='{0}' RightValue='{{HtmlEncodeText:\"{2}\"}}' AllowDifference='{3}' IsDifferent='{4}' DisplayName='{5}' ValueDifference='{6}' CssClass='{7}'/>\r\n", col.Name, col.LeftValue.ToString().Replace( "}", "&#125;" ), col.RightValue.ToString().Replace( "}", "&#125;" ), ( col.AllowDifference ? "ClickableArea" : "Unclickable" ), ( col.IsDifferent ? "Different" : "Same" ), ( commonPrefix != string.Empty ? col.Name.Replace( commonPrefix, string.Empty ) : col.Name ), ( col.IsDifferent ? " Different" : string.Empty ), ( col.IsHeader ? "Row Header" : string.Empty ) );
        }
        else
        {
          // Values are HTML-encoded and their braces escaped, except the page XML and layout XML
          // columns, which are written as they are.
          output.AppendFormat( "<ConfigTag LeftName='{0}' LeftValue='{1}' RightName='{0}' RightValue='{2}' AllowDifference='{3}' IsDifferent='{4}' DisplayName='{5}' CssClass='{6}'/>\r\n", col.Name, ( ( col.Name == "pagetemplate_pagetemplate_pagexml" || col.Name == "documenttype_documenttype_layoutxml" ) ? col.LeftValue : HttpUtility.HtmlEncode( col.LeftValue.ToString() ).Replace( "}", "&#125;" ) ), ( ( col.Name == "pagetemplate_pagetemplate_pagexml" || col.Name == "documenttype_documenttype_layoutxml" ) ? col.RightValue : HttpUtility.HtmlEncode( col.RightValue.ToString() ).Replace( "}", "&#125;" ) ), ( col.AllowDifference ? "ClickableArea" : "Unclickable" ), ( col.IsDifferent ? "Different" : "Same" ), ( commonPrefix != string.Empty ? col.Name.Replace( commonPrefix, string.Empty ) : col.Name ), ( col.IsHeader ? "Row Header" : string.Empty ) );
        }       
      }

      return output.ToString();
    }

  }
}
