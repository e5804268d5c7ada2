using System;
using CMS.ExtendedControls;
using CMS.Helpers;
using CMS.UIControls;
using VelbeTo.Tools.Common;
using VelbeTo.Tools.Utilities;
using static VelbeTo.Core.VersionInfo;
using VelbeTo.Core;
using CMS.Modules;
using CMS.SiteProvider;

namespace VelbeTo.Tools.Compare
{
	/// <summary>
	/// Class handling events on the Compare Projects list.
	/// </summary>
	public class CompareProjectListExtender : ControlExtender<UniGrid>
	{
		#region "Fields"

		/// <summary>
		/// Number of sites in the toolkit. Used to track compare session start usage info.
		/// </summary>
		private int mSiteCount;

		/// <summary>
		/// Number of existing Compare projects. Used for tracking and for the guided tour messages.
		/// </summary>
		private int mProjectCount;

		/// <summary>
		/// Holds the latest subscription info. Used to decide which subscription messages to show.
		/// </summary>
		private dynamic mSubscriptionInfo;
		
		#endregion


		#region "Methods"

		/// <summary>
		/// Constructor.
		/// </summary>
		public CompareProjectListExtender()
		{
		}


		/// <summary>
		/// Initializes the control extender.
		/// </summary>
		public override void OnInit()
		{
			// Register javascript and css
			ResourceHelper.Register(Control.Page.ClientScript, ToolkitConstants.ToolkitCommonCssRef, ToolkitConstants.ToolkitCommonFilesNs);
			// With no rows the whole grid is hidden, so the empty-list guidance comes from the
			// guided tour messages added after data reload.
			Control.HideControlForZeroRows = true;
			Control.FilteredZeroRowsText = ToolkitConstants.MsgCompareProjectZeroResultsMsg;

			// Number of sites set up in toolkit, used later in tracking.
			mSiteCount = RunOnceHelper.GetSiteCount();
			// May raise the count by one when the current site is not yet registered, so tracking
			// and the empty-list hints see the adjusted number.
			mSiteCount = RunOnceHelper.AddSelfSiteIfNeededGetNewSitecount(mSiteCount);

			InitSession();
			Control.OnAction += Control_OnAction;
			Control.OnExternalDataBound += Control_OnExternalDatabound;
			Control.OnAfterDataReload += Control_OnAfterDataReload;
		}


		/// <summary>
		/// Initialises the session variables. Also builds the UI links when a Compare session starts.
		/// </summary>
		private void InitSession()
		{
			// If this is a new session, track compare creation and usage info.
			if (System.Web.HttpContext.Current.Session[ToolkitConstants.ToolkitCompareSessionUsageKey] == null)
			{
				// The key is set before tracking runs, so the session start is tracked only once
				// per ASP.NET session, even if TrackSessionStart throws.
				System.Web.HttpContext.Current.Session[ToolkitConstants.ToolkitCompareSessionUsageKey] = ToolkitConstants.ToolkitCompareSessionUsageValue;
				TrackSessionStart();
			}

			// This runs on every init, so the header messages reflect the subscription state of
			// the current request and not only that of the first one.
			UpdateSubscriptionInfoUI();
			// Check if a new version is available
			RunOnceHelper.CheckForNewVersion(Control.Page, Component.Compare);

			// Add list styles in UI
			ToolkitUIHelper.AddListExtenderCss(Control.Page.ClientScript);
		}


		/// <summary>
		/// Helper function to get subscription info for CompareProjects.
		/// </summary>
		private void SetLatestSubscriptionInfo()
		{
			this.mSubscriptionInfo = SubscriptionUtility.GetSubscriptionInfo(Core.VersionInfo.Component.Compare);
		} 


		/// <summary>
		/// Add a new message to the message container in the screen.
		/// </summary>
		/// <param name="type">MessageTypeEnum</param>
		/// <param name="text">Content.</param>
		private void AddMessageToScreen(MessageTypeEnum type, string text)
		{
			((CMSUIPage)Control.Page).AddMessage(type, text);
		}


		/// <summary>
		/// Tracks the start of a Compare session together with the number of sites, projects and configurations.
		/// </summary>
		private void TrackSessionStart()
		{
			var configs = CompareConfigurationInfoProvider.GetCompareConfigurations();
			// A null result from the provider counts as zero, both for configurations and for
			// projects.
			int configsCount = configs == null ? 0 : configs.Count;
			var projects = CompareProjectInfoProvider.GetCompareProjects();
			// mProjectCount is set only when a new session starts; on later requests it stays zero
			// until the after-reload handler fills it in.
			mProjectCount = projects == null ? 0 : projects.Count;
			Services.TrackUsageCompareSessionStart(mSiteCount, mProjectCount, configsCount);
		}


		/// <summary>
		/// Actions to execute after the UniGrid has reloaded data.
		/// </summary>
		private void Control_OnAfterDataReload()
		{
			SetLatestSubscriptionInfo();
			// If no projects were loaded on startup, check to see if there's any project at all
			if (mProjectCount == 0)
			{
				// The pager result count replaces the zero, so the "no projects" hints appear only
				// when the grid really has no rows.
				mProjectCount = Control.PagerForceNumberOfResults;
			}

			// Point the user to the license key help if no serial number is set yet.
			bool hasSerialFromSettings = Settings.GetSerialNumber() == string.Empty;
			var tourControl = GuidedTourHelper.GetGuidedTourMessageControl(Control.Page);
			// The serial number check takes priority: while it is empty, only the license hint is
			// shown and no empty-list hints are added.
			if (hasSerialFromSettings)
			{
				// Initialise settings object in custom settings if it isn't already
				Settings.EnsureCustomSettingsExist();
				// Add link to the help page
				string url = ToolkitHelper.GetUrlForHelp("gettingStartedLicenseKey.htm", "Getting_started-_Step_1.htm");
				GuidedTourHelper.AddGuidedTourMessage(tourControl, string.Format(ToolkitConstants.MsgCompareProjectsSettingsLnk, url), true);
			}
			else if (mProjectCount == 0 && !RequestHelper.IsPostBack())
			{
				// The list is empty, display a help text inviting the user to start the guided tour.
				Control.ZeroRowsText = string.Empty;

				// Single site and no projects
				if (mSiteCount < 2)
				{
					// The same help link is used for the zero-site and the one-site message.
					string linkToHowTo = ToolkitHelper.GetUrlForHelp("steppedHelpSettings.htm", "title_37");
					if (mSiteCount == 0)
					{
						// Zero sites is possible only if adding the current site did not raise the
						// count.
						GuidedTourHelper.AddGuidedTourMessage(tourControl, string.Format(ToolkitConstants.MsgCompareProjectNoSitesNoProjects, linkToHowTo), false);
					}
					else
					{
						GuidedTourHelper.AddGuidedTourMessage(tourControl, string.Format(ToolkitConstants.MsgCompareProjectsHide, linkToHowTo), false);
					}
				}
				else
				{
					// Multiple sites and no projects
					GuidedTourHelper.AddGuidedTourMessage(tourControl, string.Format(ToolkitConstants.MsgCompareProjectsNoProjectsMultipleSites), false);
				}
			}
		}


		/// <summary>
		/// Helper function to update UI with latest subscription info.
		/// </summary>
		private void UpdateSubscriptionInfoUI()
		{
			SetLatestSubscriptionInfo();
			// Without an active subscription, show why: the trial period has ended, or the toolkit needs an update
			if (!mSubscriptionInfo.GetToolkitAddOns)
			{
				if (mSubscriptionInfo.SerialNumberNeeded)
				{
					Settings.EnsureCustomSettingsExist();
					// Both scheduling results are added as Confirmation, which AddHeaderMessageUI
					// draws with the warning style and uses to replace all header actions.
					AddHeaderMessageUI(MessageTypeEnum.Confirmation, string.Format(ToolkitConstants.MsgCompareProjectSubscriptionScheduled, ToolkitConstants.MsgSpanTag));
				}
				else if (mSubscriptionInfo.UpdateRequired)
				{
					AddHeaderMessageUI(MessageTypeEnum.Confirmation, string.Format(ToolkitConstants.MsgCompareProjectsSubscriptionFailedPage, ToolkitConstants.MsgSpanTag));
				}
			}
			else if (mSubscriptionInfo.SerialNumberNeeded && mSubscriptionInfo.SerialNumberNeededDaysLeft > 0)
			{
				// Warn that the subscription is running out
				AddHeaderMessageUI(MessageTypeEnum.Warning, string.Format(ToolkitConstants.MsgCompareProjectSubscriptionExpiring, ToolkitConstants.MsgSpanTag, mSubscriptionInfo.SerialNumberNeededDaysLeft));
			}
		}


		/// <summary>
		/// Add a message to the header message container.
		/// </summary>
		/// <remarks>
		/// This is done to hide the button that dismisses a message in CMSPage.AddMessage().
		/// </remarks>
		/// <param name="type">MessageTypeEnum</param>
		/// <param name="text">Content.</param>
		private void AddHeaderMessageUI(MessageTypeEnum type, string text)
		{
			var page = (CMSUIPage) Control.Page;
			var header = page.Header;
			string messageClass = string.Empty;
			string messageType = string.Empty;
			// The mapping moves each type up one level: Information gets the OK style,
			// Confirmation the warning style and Warning the error style.
			switch (type)
			{
				case MessageTypeEnum.Information:
					messageClass = ToolkitConstants.OkMessageClass;
					messageType = ToolkitConstants.InfoMessageHtmlBrief;
					break;
				case MessageTypeEnum.Confirmation:
					messageClass = ToolkitConstants.WarningMessageClass;
					messageType = ToolkitConstants.WarningMessageHtmlBrief;
					break;
				case MessageTypeEnum.Warning:
					messageClass = ToolkitConstants.ErrorMessageClass;
					messageType = ToolkitConstants.ErrorMessageHtmlBrief;
					break;
				default:
					messageClass = ToolkitConstants.DefaultMessageClass;
					messageType = ToolkitConstants.DefaultMessageHtmlBrief;
					break;
			}

			var messageControl = new System.Web.UI.LiteralControl(@"<div class=""" + messageClass + @""">" +
			                                               @"<span class=""" + messageType + @"""></span>" + text + @"</div>");
			if (type == MessageTypeEnum.Confirmation)
			{
				// A Confirmation message removes every header action, including buttons, and stays
				// as the only child.
				page.HeaderActions.Controls.Clear();
				page.HeaderActions.Controls.Add(messageControl); 
				}
			else
			{
				// Other types are put in front of the existing header actions, so the most
				// recently added message shows first.
				page.HeaderActions.Controls.AddAt(0, messageControl);
			}
		}


		/// <summary>
		/// Handles the actions of the UniGrid.
		/// </summary>
		/// <param name="actionName">Action name.</param>
		/// <param name="actionArgument">Action argument.</param>
		private void Control_OnAction(string actionName, object actionArgument)
		{
			SetLatestSubscriptionInfo();
			// Show subscription messages if there is no active subscription
			if (!mSubscriptionInfo.GetToolkitAddOns)
			{
				// Without an active subscription every action, the run action included, ends here
				// with a message and no redirect.
				string msg = ToolkitConstants.MsgCompareProjectsDeletedSubscriptionScheduled;
				if (mSubscriptionInfo.UpdateRequired)
				{
					msg = ToolkitConstants.MsgCompareProjectsSubscriptionFailed;
				}
				AddMessageToScreen(MessageTypeEnum.Confirmation, string.Format(ToolkitConstants.MsgCompareProjectsDeleted, msg, ToolkitConstants.MsgSpanTag));
			}
			else if (actionName == ToolkitConstants.RunCompareProjectActionName) // Tranform run action to use run_compare url
			{
				// The run action leaves the page; the argument is passed on unchanged to build the
				// compare URL.
				URLHelper.Redirect(ToolkitHelper.GetUrlForRunCompare(actionArgument));
			}
		}


		/// <summary>
		/// Transform DB data to displayable data in the UniGrid.
		/// </summary>
		/// <param name="sender">Sender control.</param>
		/// <param name="sourceName">Source name.</param>
		/// <param name="parameter">Parameter.</param>
		/// <returns></returns>
		private object Control_OnExternalDatabound(object sender, string sourceName, object parameter)
		{
			switch (sourceName)
			{
				case ToolkitConstants.ToolkitSiteId:
					try
					{
						// Tranform siteID into siteName
						var columnSite = ToolkitSiteInfoProvider.GetToolkitSiteInfo(ValidationHelper.GetGuid(parameter, Guid.Empty));
						// A missing site, or any other error in the lookup or the formatting,
						// falls through to the catch and shows a fallback text.
						return string.Format(ToolkitConstants.UrlLinkMakerHelper, columnSite.ToolkitSiteDisplayName, columnSite.ToolkitSiteUrl);
					}
					catch (Exception)
					{
						// The fallback text is followed by the raw value, so the unresolved ID
						// stays visible in the grid.
						return ToolkitConstants.MsgCompareProjectsGridBlankValueSite + ValidationHelper.GetString(parameter, string.Empty);
					}
				case ToolkitConstants.ToolkitGroupId:
					// parameter.ToString() throws if the value is null; only an empty string gets
					// the default group name.
					if (string.IsNullOrEmpty(parameter.ToString()))
					{
						// If no group has been set, display 'default group' text instead
						return ToolkitConstants.DefaultGridGroupNameColumn;
					}
					try
					{
						// A group that cannot be found throws here and is shown with the fallback
						// text and the raw ID.
						return ToolkitGroupInfoProvider.GetToolkitGroupInfo(ValidationHelper.GetGuid(parameter, Guid.Empty)).ToolkitGroupName;
					}
					catch (Exception)
					{
						return ToolkitConstants.MsgCompareProjectsGridBlankValueGroup + ValidationHelper.GetString(parameter, string.Empty);
					}
			}
			
			// Columns other than site and group are handed to the shared column handling.
			return ToolkitUIHelper.ProcessCommonColumns(sourceName, parameter);
		}

		#endregion
	}
}
