/*
 * Claims the daily bonus using the access token. Code 0 under status 200 passes the response data
 * to OnCallSucceed. Code 2 under status 412 also counts as success, but passes the literal
 * "DAILY_USED" in place of data, so callers can tell the two apart only by that string. Other
 * codes and transport failure show a problem popup and then report failure with false; no internet
 * is left to the base class.
 */
using UnityEngine;
using MiniJSON;
using TALNETRO;
using SmartLocalization;

namespace LanlaTix
{
    public class GetDailyBonus : NetworkRequest
    {
        public GetDailyBonus(TALNETRO.REST restType,
                              string url,
                              bool needToken = true) : base(restType, url, needToken)
        {

        }

        protected override void Initialize()
        {
            if (string.IsNullOrEmpty(TALNETRO.NetworkID.UserAccessToken))
            {
                TALNETRO.NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }
            AddField("token", TALNETRO.NetworkID.UserAccessToken);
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
                FailedRequest();
            }
        }

        protected override void ResponseStatus412()
        {
            if (_responseCode == 2)
            {
                if (OnCallSucceed != null) //updated today
                {
                    OnCallSucceed(_restType, "DAILY_USED");
                }
            }
            else
            {
                FailedRequest();
            }
        }

        protected override void ResponseStatusFailed()
        {
            FailedRequest();
        }

        protected override void ResponseStatusNoInternet()
        {
            base.ResponseStatusNoInternet();
        }

        /// <summary>
        /// Shared failure path: OnCallFailed fires only after the popup is dismissed.
        /// </summary>
        private void FailedRequest()
        {
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetSimpleInfo("err_problem"), null, null,
                (string type) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
        }
    }
}
