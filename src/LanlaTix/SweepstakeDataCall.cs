/*
 * Two sweepstake data requests. GetAvgTickets sends the current pot's ID, or void-pot when it has
 * none. It parses the response as a number, rounds it and stores it in Pots.Instance.AvgTicket
 * before passing the raw data on. GetCountdown sends no fields and passes its response data
 * straight to OnCallSucceed. Both retry at once, with no popup, on a non-zero 200 code or any 412.
 * On transport failure or no internet, GetAvgTickets reports false and GetCountdown reports true.
 */
using UnityEngine;
using MiniJSON;
using TALNETRO;

namespace LanlaTix
{
    public class GetAvgTickets : NetworkRequest
    {
        public GetAvgTickets(TALNETRO.REST restType,
                             string url,
                             bool needToken = true) : base(restType, url, needToken)
        {

        }

        protected override void Initialize()
        {
            // A null or empty pot ID falls back to the fixed name void-pot.
            if (Pots.Instance.CurrentPot.PotId == null || Pots.Instance.CurrentPot.PotId == string.Empty)
            {
                AddField("potName", "void-pot");
            }
            else
            {
                AddField("potName", Pots.Instance.CurrentPot.PotId);
            }
        }

        protected override void ResponseStatus200()
        {
            if (_responseCode == 0)
            {
                // The response text is parsed with the invariant culture, so a '.' decimal point
                // works in any locale, then rounded to the nearest integer; for example, "12.6"
                // becomes 13.
                long responseNum = Mathf.RoundToInt(float.Parse(_responseData, System.Globalization.CultureInfo.InvariantCulture));

                // Stored before OnCallSucceed runs, so callbacks see the updated average.
                Pots.Instance.AvgTicket = responseNum;
                if (OnCallSucceed != null)
                {
                    OnCallSucceed(_restType, _responseData);
                }
            }
            else
            {
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusNoInternet()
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
    }

    public class GetCountdown : NetworkRequest
    {
        public GetCountdown(TALNETRO.REST restType,
                            string url,
                            bool needToken = true) : base(restType, url, needToken)
        {

        }

        /// <summary>
        /// The countdown request carries no fields.
        /// </summary>
        protected override void Initialize()
        {
            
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
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            RetryCall();
        }

        protected override void ResponseStatusFailed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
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
}
