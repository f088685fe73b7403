/*
 * Sends the user's acceptance of the terms, with a birth date when one is given, and handles the
 * outcome. On success it stores a terms-agreed flag in PlayerPrefs and clears
 * Constants.IS_SEND_CACHE_DATA. It then runs the first-time tutorial check on either
 * PlatformPanelManager or SceneManager, logs an age analytics event and calls OnCallSucceed. Each
 * failure handled here deletes the stored user ID and access token, then calls OnCallFailed with
 * false. No internet is the exception: it goes to the base handler.
 */
using MiniJSON;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System.Linq;
using TALNETRO;

namespace LanlaTix
{
    public class AgreementRest : NetworkRequest
    {
        /// <summary>
        /// Birth date string. The birthDate field is left out only when this is exactly
        /// string.Empty. The success handler splits it on '-' and reads the first part as the year.
        /// </summary>
        private string _birthday;

        public AgreementRest(TALNETRO.REST restType,
                           string url,
                           string birthday,
                           bool needToken = true) : base(restType, url, needToken)
        {
            _birthday = birthday;
        }

        protected override void Initialize()
        {
            if (string.IsNullOrEmpty(TALNETRO.NetworkID.UserAccessToken))
            {
                TALNETRO.NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }
            AddField("token", TALNETRO.NetworkID.UserAccessToken);
            if(_birthday != string.Empty)
            {
                AddField("birthDate", _birthday);
            }
            AddField("termsFlag", "1");
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                PlayerPrefs.SetInt("BigTimePlayerHasAgreedToTerms", 1);
                Constants.IS_SEND_CACHE_DATA = false;
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    PlatformPanelManager.Instance.CheckFirstTimeTutorial();
                }
                else
                {
                    SceneManager.Instance.CheckFirstTimeTutorial();
                }

                // Age is the current year minus the first '-'-separated part, comparing whole
                // years only, so month and day are ignored. For example, a first part of "1990"
                // with a current year of 2020 gives 30.
                int age = 0;
                string[] dob = _birthday.Split('-');
                string birthyear = dob.First();
                int currentyear = System.DateTime.Now.Year;
                int year;
                // If the first part does not parse as an integer, no age event is sent, but the
                // success callback still runs.
                if (int.TryParse(birthyear, out year))
                {
                    age = currentyear - year;
                    Analytics.CustomEvent("Verify Age", new Dictionary<string, object>
                    {
                        { "Age", age }
                    });
                }

                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                // A non-zero code under status 200 clears the stored user ID and token at once,
                // without a popup.
                NetworkID.DeleteID("BigTimeUserID");
                NetworkID.DeleteID("BigTimeUserAccessToken");

                if (OnCallFailed != null)
                {
                    OnCallFailed(_restType, false);
                }
            }
        }

        protected override void ResponseStatus412()
        {
            switch (_responseCode)
            {
                // Codes 1 and 2 are handled the same way, through the birthday failure popup.
                case 1:
                    BirthdayFailed();
                    break;
                case 2:
                    BirthdayFailed();
                    break;
                case 4:
                    // Code 4 shows the localized age-limit text. Once dismissed, it clears
                    // credentials, opens the login choice panel and then reports failure.
                    string desc = SmartLocalization.LanguageManager.Instance.GetTextValue("TALNETRO.Text.AgeLimit");
                    TALNETRO.ForegroundManager.Instance.OpenPopup1Btn(TALNETRO.POPUP.SIMPLE_DIALOG, desc, "Info", "Ok",
                        (string a) =>
                        {
                            NetworkID.DeleteID("BigTimeUserID");
                            NetworkID.DeleteID("BigTimeUserAccessToken");
                            PanelManager.Instance.OpenPanel(PANEL.LOGIN_CHOICE);

                            if (OnCallFailed != null)
                            {
                                OnCallFailed(_restType, false);
                            }
                        });
                    break;
                default:
                    TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                    TALNETRO.Constants.GetSimpleInfo("err_problem"), null, null,
                    (string a) =>
                    {
                        NetworkID.DeleteID("BigTimeUserID");
                        NetworkID.DeleteID("BigTimeUserAccessToken");

                        if (OnCallFailed != null)
                        {
                            OnCallFailed(_restType, false);
                        }
                    });
                    break;
            }
        }

        protected override void ResponseStatusFailed()
        {
            BirthdayFailed();
        }

        protected override void ResponseStatusNoInternet()
        {
            // No-internet handling is left to the base class, so this class does not clear
            // credentials on that path.
            base.ResponseStatusNoInternet();
        }

        /// <summary>
        /// Shared popup for birthday rejection and transport failure. Credentials are removed only
        /// when the popup callback fires, and failure is then reported with false.
        /// </summary>
        private void BirthdayFailed()
        {
            ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("birthday_failed"), null, null,
                (string a) =>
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
}
