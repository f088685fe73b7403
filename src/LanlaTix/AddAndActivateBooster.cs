/*
 * Builds a request that adds and activates one booster of the given type for the current user,
 * then turns the server's answer into callbacks or popups. Initialize sends the booster name, two
 * identical hashes of user ID plus booster type, the internal store name, a fixed amount of one,
 * and the access token. A 200 status with code 0 or 2 counts as success. Any other 200 code, and
 * any 412, shows a popup whose callback repeats the request through RetryCall. Transport failure
 * and no internet both report failure with true.
 */
using MiniJSON;
using System;
using UnityEngine;

namespace LanlaTix
{
    public class AddAndActivateBooster : NetworkRequest
    {
        /// <summary>
        /// Booster type given to the constructor; it is sent as boosterName and also goes into both
        /// hash fields.
        /// </summary>
        private string _boosterType = string.Empty;

        public AddAndActivateBooster(TALNETRO.REST restType,
                              string url,
                              string boosterType,
                              bool needToken = true) : base(restType, url, needToken)
        {
            _boosterType = boosterType;
        }

        protected override void Initialize()
        {
            AddField("boosterName", _boosterType);
            // User ID joined with the booster type, hashed through MD5Core and lowercased. The
            // same value is sent again as purchaseAppId, so the two fields change together
            // whenever either input changes.
            AddField("purchaseData", MD5Core.GetHashString(TALNETRO.NetworkID.UserID + _boosterType).ToLower());
            AddField("purchaseAppId", MD5Core.GetHashString(TALNETRO.NetworkID.UserID + _boosterType).ToLower());
            AddField("storeName", TALNETRO.STORE_TYPE.InternalStore.ToString());
            AddField("amount", "1");

            // An empty token is only recorded under the request type's name. The token field is
            // still added with whatever value it holds.
            if (string.IsNullOrEmpty(TALNETRO.NetworkID.UserAccessToken))
            {
                TALNETRO.NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }
            AddField("token", TALNETRO.NetworkID.UserAccessToken);
        }

        protected override void ResponseStatus200()
        {
            // Codes 0 and 2 both pass the raw response data to the success callback.
            if (_responseCode == 0 || _responseCode == 2)
            {
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else 
            {
                TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetSimpleInfo("err_booster_act"), null, null,
                (string type) =>
                {
                    RetryCall();
                });
            }
        }

        protected override void ResponseStatus412()
        {
            // Code 5 shows a localized invalid-purchase message, and any other 412 code shows the
            // generic request error. Both retry once dismissed.
            if (_responseCode == 5)
            {
                string desc = SmartLocalization.LanguageManager.Instance.GetTextValue("TALNETRO.Text.PurchaseNotValid");
                TALNETRO.ForegroundManager.Instance.OpenPopup1Btn(TALNETRO.POPUP.SIMPLE_DIALOG, desc, "Info", "Ok",
                            (string type) =>
                            {
                                RetryCall();
                            });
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

        protected override void ResponseStatusFailed()
        {
            // Unlike the status handlers, dismissing this popup reports failure instead of
            // retrying.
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
