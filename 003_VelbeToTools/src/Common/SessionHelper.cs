using System;
using System.Web;
using VelbeTo.Core;

namespace VelbeTo.Tools.Common
{
    public static class SessionHelper
    {
        // Manage user session with CompareProfile so that the user can leave the page
        // and come back later.

        public static string SetProfile(CompareProfile Profile, string ProfileID = "")
        {
            // ID is for differentiating various user's search profiles 

            if (string.IsNullOrEmpty(ProfileID)) { ProfileID = new Random().Next(0, 10000).ToString(); }
            // The session key is Utils.SessionName followed by the ID, so two saves with the same
            // ID overwrite each other. A made-up ID is a number from 0 to 9999 and can repeat.
            HttpContext.Current.Session[Utils.SessionName + ProfileID] = Profile.ToJsonString();
            // Callers must keep the returned ID to load this profile again.
            return ProfileID;
        }

        public static CompareProfile GetProfile(string ProfileID)
        {
            var result = new CompareProfile();
            var sessionValue = HttpContext.Current.Session[Utils.SessionName + ProfileID];
            var sessionProfile = sessionValue == null ? string.Empty : (string)sessionValue;
            // A missing or empty session value gives a new empty CompareProfile instead of null.
            if (!string.IsNullOrEmpty(sessionProfile)) { result = Utils.GetCompareProfileFromJson(sessionProfile); }
            return result;
        }
    }
}
