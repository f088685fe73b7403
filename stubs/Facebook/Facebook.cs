// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service: not the real SDK.
// Nobody is signed in until a caller sets AccessToken.CurrentAccessToken; sharing and logging out are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; set; }

        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(IEnumerable<string> list)
        {
            return list == null ? string.Empty : string.Join(",", list);
        }
    }

    public static class FB
    {
        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("Facebook: logged out");
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, Action<object> callback = null)
        {
            // Nothing is shared and any callback gets null at once, unlike the Facebook SDK, which
            // opens a share dialog and later passes a share result.
            Debug.Log("Facebook: share " + contentURL + " \"" + contentTitle + "\" " + contentDescription);
            if (callback != null)
                callback(null);
        }
    }
}
