/*
 * Three login requests: email with password, Facebook, and guest by device ID. Each passes
 * response data to OnCallSucceed only for code 0 under status 200. The email and Facebook failure
 * paths delete the stored user ID and access token, then call OnCallFailed with false, mostly
 * after a popup is dismissed. Facebook's 412 code 1 instead clears credentials and hands off to
 * FacebookManager.FBTokenExpiration without calling OnCallFailed. Guest login failures only show a
 * request-error popup before reporting and leave stored credentials alone.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using Facebook.Unity;
using TALNETRO;

namespace LanlaTix
{
    public partial class LoginEmail : NetworkRequest
    {
        /// <summary>
        /// The plain password is kept only until Initialize, where it is hashed through MD5Core and
        /// lowercased. The plain value is never added as a field.
        /// </summary>
        private string _password;

        public LoginEmail(TALNETRO.REST restType,
                               string url,
                               string password,
                               bool needToken = true) : base(restType, url, needToken)
        {
            _password = password;
        }

        protected override void Initialize()
        {
            AddField("password", MD5Core.GetHashString(_password).ToLower());
            AddField("secure", "1");
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else 
            {
                // A non-zero code shows the email failure popup, and credentials are cleared only
                // when it is dismissed.
                TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
                    (string data) =>
                    {
                        NetworkID.DeleteID("BigTimeUserID");
                        NetworkID.DeleteID("BigTimeUserAccessToken");
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    });
            }
        }

        protected override void ResponseStatus412()
        {
            // A 412 goes to LoginEmailFailed rather than the popup used by the other email failure
            // paths.
            LoginEmailFailed();
        }

        protected override void ResponseStatusFailed()
        {
            TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.EMAIL_FAIL, Constants.GetSpecialInfo("email_failed"), null, null,
                    (string data) =>
                    {
                        NetworkID.DeleteID("BigTimeUserID");
                        NetworkID.DeleteID("BigTimeUserAccessToken");
                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    });
        }

        protected override void ResponseStatusNoInternet()
        {
            #region WITHOUT_RECOVERY
            // With no internet, stored credentials are cleared right away, before the base handler
            // runs.
            NetworkID.DeleteID("BigTimeUserID");
            NetworkID.DeleteID("BigTimeUserAccessToken");
            base.ResponseStatusNoInternet();
            #endregion
        }
    }

    public class LoginFB : NetworkRequest
    {
        /// <summary>
        /// Optional guest ID, sent as gid only when it is neither null nor empty.
        /// </summary>
        private string _guestId;
        public LoginFB(TALNETRO.REST restType,
                       string url,
                       string guestId,
                       bool needToken = true) : base(restType, url, needToken)
        {
            _guestId = guestId;
        }

        protected override void Initialize()
        {
            AddField("platform", Constants.PLATFORM);
            // Reads the current Facebook SDK access token, so the SDK must already hold a token
            // when Initialize runs.
            AddField("fbUserAccessToken", AccessToken.CurrentAccessToken.TokenString);
            if (_guestId != null && _guestId != string.Empty)
            {
                AddField("gid", _guestId);
            }

            // Granted permissions are joined into a comma list here and split again for the loop
            // below.
            string fbPermissions = Facebook.Unity.Utilities.ToCommaSeparateList(AccessToken.CurrentAccessToken.Permissions);
            if (fbPermissions.Length > 0)
            {
                string[] fbParams = fbPermissions.Split(',');
                string field = string.Empty;
                List<string> listFBParams = new List<string>();

                if (fbParams.Length > 0)
                {
                    // Each permission is recorded for analytics, but only email and public_profile
                    // also add to fbFields, mapped to email and first_name. For example,
                    // permissions public_profile,email,user_friends give fbFields
                    // "first_name,email", and all three are logged.
                    for (int i = 0; i < fbParams.Length; i++)
                    {
                        if (fbParams[i] == "email" || fbParams[i] == "public_profile")
                        {
                            // A comma is added only when field already has text, so the list never
                            // starts with a comma.
                            if (!string.IsNullOrEmpty(field))
                            {
                                field += ",";
                            }

                            if (fbParams[i] == "email")
                            {
                                field += "email";
                            }
                            else if (fbParams[i] == "public_profile")
                            {
                                field += "first_name";
                            }
                        }
                        //Record user permissions
                        listFBParams.Add(fbParams[i]);
                    }
                }

                // fbFields is left out when neither mapped permission was granted.
                if (!string.IsNullOrEmpty(field))
                {
                    AddField("fbFields", field);
                }

                //Analytics to log facebook user permissions
                if (listFBParams.Count > 0)
                {
                    // Sorting makes the logged permission string the same whatever order the
                    // grants come in; the example above logs "email,public_profile,user_friends".
                    listFBParams.Sort();
                    Analytics.CustomEvent("Facebook User Permissions", new Dictionary<string, object>
                    {
                        { "Permissions", Facebook.Unity.Utilities.ToCommaSeparateList(listFBParams) }
                    });
                }
            }
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                Analytics.CustomEvent("Facebook User Login Status", new Dictionary<string, object>
                {
                    { "Status", "Success" }
                });

                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                FBFailed();
            }
        }

        protected override void ResponseStatus412()
        {
            // Code 1 clears credentials and passes control to FBTokenExpiration; OnCallFailed is
            // not called on this path.
            if (_responseCode == 1)
            {
                NetworkID.DeleteID("BigTimeUserID");
                NetworkID.DeleteID("BigTimeUserAccessToken");
                FacebookManager.Instance.FBTokenExpiration();
            }
            else
            {
                FBFailed();
            }
        }

        protected override void ResponseStatusFailed()
        {
            FBFailed();
        }

        protected override void ResponseStatusNoInternet()
        {
            string fbPermissions = Facebook.Unity.Utilities.ToCommaSeparateList(AccessToken.CurrentAccessToken.Permissions);

            // If permissions are present and NetworkListener reports a usable connection, this
            // status is handled as an ordinary Facebook failure. Otherwise credentials are
            // cleared, the base handler runs and a No Internet status is logged.
            if (!string.IsNullOrEmpty(fbPermissions) && NetworkListener.Instance.AbleToConnectWithNetwork(false))
            {
                FBFailed();
            }
            else
            {
                NetworkID.DeleteID("BigTimeUserID");
                NetworkID.DeleteID("BigTimeUserAccessToken");
                base.ResponseStatusNoInternet();

                Analytics.CustomEvent("Facebook User Login Status", new Dictionary<string, object>
                {
                    { "Status", "No Internet" }
                });
            }
        }

        /// <summary>
        /// Logs a Failed status, then shows the Facebook failure popup. Both of its callbacks clear
        /// credentials and report failure with false, and the second then also opens the support
        /// page with Application.OpenURL.
        /// </summary>
        private void FBFailed()
        {
            Analytics.CustomEvent("Facebook User Login Status", new Dictionary<string, object>
            {
                { "Status", "Failed" }
            });

            TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.FB_FAILED, Constants.GetSpecialInfo("facebook_failed"), null, null,
                (string data) =>
                {
                    NetworkID.DeleteID("BigTimeUserID");
                    NetworkID.DeleteID("BigTimeUserAccessToken");
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                }, (string data) =>
                {
                    NetworkID.DeleteID("BigTimeUserID");
                    NetworkID.DeleteID("BigTimeUserAccessToken");
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                    Application.OpenURL("https://www.games.example/home#anchor-support");
                });
        }
    }

    public class LoginGuest : NetworkRequest
    {
        public LoginGuest(TALNETRO.REST restType,
                          string url,
                          bool needToken = true) : base(restType, url, needToken)
        {

        }

        protected override void Initialize()
        {
            // The guest's identity is the device identifier from NetworkCommunication, sent with
            // the platform name.
            AddField("deviceId", NetworkCommunication.Instance.GetUniqueIdentifier());
            AddField("platform", Constants.PLATFORM);
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }                
            }
            else
            {
                LoginGuestFailed();
            }
        }

        protected override void ResponseStatus412()
        {
            LoginGuestFailed();
        }

        protected override void ResponseStatusFailed()
        {
            LoginGuestFailed();
        }

        protected override void ResponseStatusNoInternet()
        {
            #region WITHOUT_RECOVERY
            base.ResponseStatusNoInternet();
            #endregion
        }

        /// <summary>
        /// Shared failure path for non-zero codes, 412 and transport failure. It reports failure
        /// with false after the popup and never touches stored credentials.
        /// </summary>
        private void LoginGuestFailed()
        {
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetSimpleInfo("err_request"), null, null,
                (string data) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
        }
    }
}
