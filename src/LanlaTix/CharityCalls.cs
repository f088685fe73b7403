/*
 * Holds two charity requests. GetActiveCharity asks for charities with status 1; only code 0
 * passes data to OnCallSucceed, and every other outcome calls OnCallFailed, with true only for no
 * internet. UpdateUserCharity sends the chosen charity name and the access token. On success it
 * shows a charity popup instead of calling OnCallSucceed. Both popup buttons save the charity ID
 * to PlayerProfile and the lowercased name to PlayerPrefs, then open game selection; the share
 * button also posts to Facebook first.
 */
using MiniJSON;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using TALNETRO;

namespace LanlaTix
{
    public class GetActiveCharity : NetworkRequest
    {
        public GetActiveCharity(TALNETRO.REST restType,
                               string url,
                               bool needToken = true) : base(restType, url, needToken)
        {

        }

        protected override void Initialize()
        {
            // The only field sent; no token is added to this request.
            AddField("status", "1");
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
                if (OnCallFailed != null)
                {
                    OnCallFailed(_restType, false);
                }
            }
        }

        protected override void ResponseStatus412()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        protected override void ResponseStatusNoInternet()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
        }
    }

    public class UpdateUserCharity : NetworkRequest
    {
        private string _charityName;
        /// <summary>
        /// The charity ID is not sent with the request. It is saved locally only when a popup
        /// button is pressed.
        /// </summary>
        private string _charityID;

        public UpdateUserCharity(TALNETRO.REST restType,
                               string url,
                               string charityName,
                               string charityID,
                               bool needToken = true) : base(restType, url, needToken)
        {
            _charityName = charityName;
            _charityID = charityID;
        }

        protected override void Initialize()
        {
            AddField("charityName", _charityName);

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
                string newName = string.Empty;

                //New Char Donation name, we need name up to the '|' so we need to split it
                string[] nameAr = _charityName.Split('|');

                // When a '|' is present, only the trimmed part before the first one is kept. For
                // example, "Name | extra" becomes "Name", while a name without '|' is used
                // unchanged.
                if (nameAr.Length > 1)
                {
                    newName = nameAr[0].Trim();
                }
                else
                {
                    newName = _charityName;
                }

                // The shortened name fills the popup text, while the full name, lowercased, is
                // what gets saved.
                TALNETRO.ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.CHARITY, Constants.GetSpecialInfo("charity_support"), null, new string[] { newName },
                    (string donate) =>
                    {
                        PlayerProfile.CharityID = _charityID;
                        PlayerPrefs.SetString("BigTimeCharitySupport", _charityName.ToLower());
                        PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
                    }, (string share) =>
                    {
                        PlayerProfile.CharityID = _charityID;
                        PlayerPrefs.SetString("BigTimeCharitySupport", _charityName.ToLower());
                        // The share message uses the shortened name, not the stored full one.
                        string friends_fb_post_message = "I just helped support " + newName + " by playing free games! Help make a difference and win some money by downloading Big Time!";
                        TALNETRO.FacebookManager.Instance.ShareUsOnFacebook("https://www.games.example/s/img/game_BT.jpg", friends_fb_post_message, "Big Time - Play. Earn. Win!", "https://www.games.example/share/charity");
                        PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
                    });
            }
            else
            {
                if (OnCallFailed != null)
                {
                    OnCallFailed(_restType, false);
                }
            }

        }

        protected override void ResponseStatus412()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }

        /// <summary>
        /// Transport failure shows a generic problem popup before reporting failure, whereas a 412
        /// reports at once.
        /// </summary>
        protected override void ResponseStatusFailed()
        {
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetSimpleInfo("err_problem"), null, null,
                (string a) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
        }

        protected override void ResponseStatusNoInternet()
        {
            // No-internet handling is left to the base class.
            base.ResponseStatusNoInternet();
        }
    }
}
