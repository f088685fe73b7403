/*
 * Posts a single "action" field, taken from the constructor's issue string, with no token. Code 0
 * on a 200 calls OnCallSucceed, and a nonzero code or a 412 calls RetryCall. A general failure or
 * no internet calls OnCallFailed with false without any popup.
 */
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class RestBackup : NetworkRequest
	{
		private string _issue;

		public RestBackup( REST restType, string url, string issue, bool needToken = true ) : base( restType, url, needToken )
		{
			_issue = issue;
		}

		protected override void Initialize()
		{
			AddField( "action", _issue );
		}
		#region implemented abstract members of NetworkRequest

		protected override void ResponseStatus200()
		{
			if ( _responseCode == 0 )
			{
				if ( OnCallSucceed != null )
					OnCallSucceed( _restType, _responseData );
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
			if ( OnCallFailed != null )
				OnCallFailed( _restType, false );
		}
		protected override void ResponseStatusNoInternet()
		{
			if ( OnCallFailed != null )
				OnCallFailed( _restType, false );
		}

		#endregion
	}
}
