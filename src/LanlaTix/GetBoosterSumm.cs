/*
 * Fetches a booster summary for the current user, sending only the access token. Code 0 under
 * status 200 passes the response data to OnCallSucceed. Other 200 codes and any 412 show a
 * request-error popup that repeats the call through RetryCall when dismissed, so those cases never
 * reach OnCallFailed. Transport failure reports failure with true after its popup, and no internet
 * reports true at once.
 */
using UnityEngine;
using MiniJSON;
using TALNETRO;

namespace LanlaTix
{
    public class GetBoosterSumm : NetworkRequest
    {
        public GetBoosterSumm(TALNETRO.REST restType,
                    string url,
                    bool needToken = true) : base(restType, url, needToken) { }

        protected override void Initialize()
        {
            // An empty token is recorded by request type but still sent.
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
                TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetInfo("err_request"), null, null,
                (string type) =>
                {
                    RetryCall();
                });
            }
        }

        protected override void ResponseStatus412()
        {
            //Failed, retry
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetInfo("err_request"), null, null,
                (string type) =>
                {
                    RetryCall();
                });
        }

        protected override void ResponseStatusFailed()
        {
            // This popup ends the attempt instead of retrying as the status handlers do.
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetInfo("err_request"), null, null,
                (string type) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, true);
                    }
                });
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
        }
    }
}
