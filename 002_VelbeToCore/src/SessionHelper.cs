/*
 * Keeps compare profiles in the ASP.NET session as JSON under "bsttoolkit" plus an id; SetProfile
 * returns the id that GetProfile needs to read the profile back.
 */
using System;
using System.Web;

namespace VelbeTo.Core
{
    public static class SessionHelper
    {
        public static string SetProfile(CompareProfile Profile, string ProfileID = "")
        {
            if(string.IsNullOrEmpty(ProfileID))
            {
                // Without an id, one from 0 to 9999 is drawn.
                ProfileID = new Random().Next(0, 10000).ToString();
            }

            HttpContext.Current.Session["bsttoolkit" + ProfileID] = Profile.ToJsonString();
            return ProfileID;
        }

        public static CompareProfile GetProfile(string ProfileID)
        {
            // A missing or empty session entry yields a fresh default profile rather than null.
            CompareProfile Profile = new CompareProfile();

            object SessionObject = HttpContext.Current.Session["bsttoolkit" + ProfileID];
            string SessionData = (SessionObject == null ? string.Empty : (string)SessionObject);

            if (!String.IsNullOrEmpty(SessionData))
            {
                Profile = Utils.GetCompareProfileFromJson(SessionData);
            }

            return Profile;
        }
    }
}
