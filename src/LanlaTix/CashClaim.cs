/*
 * Requests a cash claim of the given amount to the given email. The request is signed with a key
 * hashed from user ID, salt, a fixed product string, email and amount, joined in that order. Only
 * code 0 under status 200 calls OnCallSucceed. Every other outcome, including no internet, goes
 * through Failed, which calls OnCallFailed with false and shows no popup.
 */
using System;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
    public class CashClaim : NetworkRequest
    {
        private string _cashemail;
        /// <summary>
        /// The amount stays a string and is used unchanged in both the amount field and the key.
        /// </summary>
        private string _amount;
        private string _md5Salt;

        public CashClaim(TALNETRO.REST restType,
                         string url,
                         string cashEmail,
                         string md5Salt,
                         string amount,
                         bool needToken = true) : base(restType, url, needToken)
        {
            _md5Salt = md5Salt;
            _cashemail = cashEmail;
            _amount = amount;
        }

        protected override void Initialize()
        {
            if (string.IsNullOrEmpty(TALNETRO.NetworkID.UserAccessToken))
            {
                TALNETRO.NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }
            AddField("token", TALNETRO.NetworkID.UserAccessToken);
            AddField("cashemail", _cashemail);
            AddField("amount", _amount);

            // The literal product string appears both in the hash input and in the productName
            // field, so the two must be changed together.
            string key = MD5Core.GetHashString(NetworkID.UserID + _md5Salt + "PRODUCT_ID_PLACEHOLDER" + _cashemail + _amount).ToLower();
            AddField("key", key);
            AddField("productName", "PRODUCT_ID_PLACEHOLDER");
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
                Failed();
            }
        }

        protected override void ResponseStatus412()
        {
            Failed();
        }

        protected override void ResponseStatusFailed()
        {
            Failed();
        }

        protected override void ResponseStatusNoInternet()
        {
            Failed();
        }

        private void Failed()
        {
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, false);
            }
        }
    }
}
