/*
 * Two bank requests, deposit and withdrawal, that send an amount using the same field layout. Each
 * decrypts the encrypted amount string with fixed password and salt values. It then signs the
 * request with a key hashed from the event name, the given salt, the user ID, the word Bank and
 * the decrypted amount, in that order. Only code 0 under status 200 reaches OnCallSucceed.
 * Non-zero codes, 412 and transport failure show a request-error popup and then call OnCallFailed
 * with false. Neither class overrides the no-internet handler, so the inherited one applies.
 */
using TALNETRO;

namespace LanlaTix
{
    public class BankDeposit : NetworkRequest
    {
        private string _md5Salt;
        /// <summary>
        /// Encrypted amount; it is decrypted only inside Initialize.
        /// </summary>
        private string _amount;
        public BankDeposit(TALNETRO.REST restType,
                           string url,
                           string amount,
                           string md5Salt,
                           bool needToken = true) : base(restType, url, needToken)
        {
            _amount = amount;
            _md5Salt = md5Salt;
        }

        protected override void Initialize()
        {
            // The decrypted value is converted to a string once and reused for both the amount
            // field and the key, so the two always agree.
            string decryptedAmount = Encryption.DecryptLong("ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _amount).ToString();
            // The event name in this hash input must match the eventName field below, and the
            // amount must match the amount field.
            string key = MD5Core.GetHashString("Bank_Deposit" + _md5Salt + NetworkID.UserID + "Bank" + decryptedAmount).ToLower();

            // An empty token is only recorded; the field is still sent.
            if (string.IsNullOrEmpty(TALNETRO.NetworkID.UserAccessToken))
            {
                TALNETRO.NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }
            AddField("token", TALNETRO.NetworkID.UserAccessToken);
            AddField("amount", decryptedAmount);
            AddField("eventName", "Bank_Deposit");
            AddField("productName", "PRODUCT_ID_PLACEHOLDER");
            AddField("gameName", "Bank");
            AddField("deviceName", Constants.OS);
            AddField("key", key);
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
                BankFailed();
            }
        }

        protected override void ResponseStatus412()
        {
            BankFailed();
        }

        protected override void ResponseStatusFailed()
        {
            BankFailed();
        }

        /// <summary>
        /// Dismissing the popup reports failure with false; no retry is offered.
        /// </summary>
        private void BankFailed()
        {
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetSimpleInfo("err_request"), null, null,
                (string a) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
        }
    }

    public class BankWithDraw : NetworkRequest
    {
        private string _amount;
        private string _md5Salt;
        public BankWithDraw(TALNETRO.REST restType,
                            string url,
                            string amount,
                            string md5Salt,
                            bool needToken = true) : base(restType, url, needToken)
        {
            _amount = amount;
            _md5Salt = md5Salt;
        }

        protected override void Initialize()
        {
            // Same layout as the deposit, with Bank_Withdraw as the event name in both the hash
            // and the eventName field.
            string decryptedAmount = Encryption.DecryptLong("ENCRYPTION_PASSWORD_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER", _amount).ToString();
            string key = MD5Core.GetHashString("Bank_Withdraw" + _md5Salt + NetworkID.UserID + "Bank" + decryptedAmount).ToLower();

            if (string.IsNullOrEmpty(TALNETRO.NetworkID.UserAccessToken))
            {
                TALNETRO.NetworkID.RecordAnyIncorrectEmptyKey(_restType.ToString());
            }
            AddField("token", TALNETRO.NetworkID.UserAccessToken);
            AddField("amount", decryptedAmount);
            AddField("eventName", "Bank_Withdraw");
            AddField("productName", "PRODUCT_ID_PLACEHOLDER");
            AddField("gameName", "Bank");
            AddField("deviceName", Constants.OS);
            AddField("key", key);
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
                BankFailed();
            }
        }

        protected override void ResponseStatus412()
        {
            BankFailed();
        }

        protected override void ResponseStatusFailed()
        {
            BankFailed();
        }

        /// <summary>
        /// Same popup-then-report failure path as the deposit.
        /// </summary>
        private void BankFailed()
        {
            TALNETRO.ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG,
                TALNETRO.Constants.GetSimpleInfo("err_request"), null, null,
                (string a) =>
                {
                    if (OnCallFailed != null)
                    {
                        OnCallFailed(_restType, false);
                    }
                });
        }
    }
}
