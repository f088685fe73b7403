/*
 * Sends the free-stuff ID list from TalnetroFreeStuffManager and returns the response data to
 * OnCallSucceed on code 0. Any other server result, and transport failure, calls RetryCall at once
 * with no popup. Only a missing connection ends in OnCallFailed with false.
 */
using MiniJSON;
using TALNETRO;

namespace LanlaTix
{
    public class GetFreeStuff : NetworkRequest
    {
        public GetFreeStuff(TALNETRO.REST restType,
                            string url,
                            bool needToken = true) : base(restType, url, needToken) { }

        protected override void Initialize()
        {
            AddField("fsIds", TalnetroFreeStuffManager.Instance.GetIdsStringList());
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
                // Non-zero codes retry without showing anything to the user.
                RetryCall();
            }
        }

        protected override void ResponseStatus412()
        {
            //CALL FAILED
            RetryCall();
        }

        protected override void ResponseStatusFailed()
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
    }
}
