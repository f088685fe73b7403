/*
 * Checks each REST request class: the form fields it posts, the Result it records, and what each
 * failure status and code shows. Result is OK followed by the server's data, or FAILED followed by
 * a flag. Each case is set up with Server.Answer for the path, then Send, then checks on Form,
 * Result, Popup and Logs, and Click for popups. FailsWithPopup and FailsQuietly wrap the two
 * failure patterns, and URLs built on ClosedUrl show the no-internet case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Facebook.Unity;
using LanlaTix;
using TALNETRO;
using UnityEngine;
using Xunit;

public class RestCallTests : RestTest
{
    /// <summary>
    /// Key pair used with Encryption to build the encrypted bank amount and to read back the
    /// encrypted ttup pref.
    /// </summary>
    const string PASSWORD = "ENCRYPTION_PASSWORD_PLACEHOLDER", SALT = "ENCRYPTION_SALT_PLACEHOLDER";

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 bytes, matching the hashed fields the requests post.
    /// </summary>
    static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));

    /// <summary>
    /// Sets a current Facebook access token with token fbtok, user fb1 and three permissions, for
    /// the Facebook-based requests.
    /// </summary>
    void SignInFacebook() => AccessToken.CurrentAccessToken = new AccessToken("fbtok", "fb1", new[] { "public_profile", "email", "user_friends" });

    // Answers the path with status/code, sends the call, checks the popup's text and clicks OK.
    void FailsWithPopup(Func<NetworkRequest> call, string path, int status, int code, string text, string result)
    {
        Server.Answer(path, status, code);
        Send(call());
        Click(text);
        Assert.Equal(result, Result);
    }

    /// <summary>
    /// Every quiet failure is answered with status 412 and code 3 and must finish with no popup.
    /// Most calls report FAILED False, and others pass their own expected result.
    /// </summary>
    void FailsQuietly(Func<NetworkRequest> call, string path, string result = "FAILED False")
    {
        Server.Answer(path, 412, 3);
        Send(call());
        Assert.Equal(result, Result);
        Assert.Null(Popup);
    }

    [Fact]
    public void LoginEmailSendsTheHashedPasswordAndEachFailureHasItsPopup()
    {
        Send(new LoginEmail(REST.LOGIN_EMAIL, U("email"), "Pa55"));
        Assert.StartsWith("OK {", Result);
        // The password is posted as its MD5 hash, with secure set to 1.
        Assert.Equal(Md5("Pa55"), Form("email")["password"]);
        Assert.Equal("1", Form("email")["secure"]);

        foreach (var (code, key) in new[] { (1, "email_invalid"), (6, "err_email_used_by_facebook"), (9, "email_failed") })
        {
            // UserID is set before each failure, so the test sees that each of the three codes
            // clears it.
            NetworkID.UserID = "user1";
            FailsWithPopup(() => new LoginEmail(REST.LOGIN_EMAIL, U("email"), "Pa55"), "email", 412, code, Text(key), "FAILED False");
            Assert.Equal("", NetworkID.UserID);
        }
    }

    [Fact]
    public void LoginFBSendsTheTokenAndPermissionsAndAnExpiredTokenSignsOut()
    {
        SignInFacebook();
        Send(new LoginFB(REST.LOGIN_FB, U("fb"), "g7"));
        Assert.StartsWith("OK {", Result);
        var form = Form("fb");
        Assert.Equal("fbtok", form["fbUserAccessToken"]);
        Assert.Equal("g7", form["gid"]);
        // Besides the token and gid, the request asks for first_name and email and names the
        // platform as android.
        Assert.Equal("first_name,email", form["fbFields"]);
        Assert.Equal("android", form["platform"]);
        // The permissions are logged in alphabetical order, not in the order the token was given
        // them.
        Assert.Contains("Analytics: Facebook User Permissions {Permissions=email,public_profile,user_friends}", Logs);
        Assert.Contains("Analytics: Facebook User Login Status {Status=Success}", Logs);

        // The failing calls use a null gid. Code 3 shows the facebook_failed special text and logs
        // a failed login.
        FailsWithPopup(() => new LoginFB(REST.LOGIN_FB, U("fb"), null), "fb", 412, 3, Constants.GetSpecialInfo("facebook_failed"), "FAILED False");
        Assert.Contains("Analytics: Facebook User Login Status {Status=Failed}", Logs);

        // Code 1 signs the player out. The login-choice panel opens, and both the Facebook token
        // and the saved user token are cleared.
        Server.Answer("fb", 412, 1);
        Send(new LoginFB(REST.LOGIN_FB, U("fb"), null), () => PanelManager.Instance.type == PANEL.LOGIN_CHOICE);
        Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
        Assert.Null(AccessToken.CurrentAccessToken);
        Assert.Equal("", NetworkID.UserAccessToken);
    }

    [Fact]
    public void LoginGuestSendsTheDeviceAndFailsWithAPopup()
    {
        Send(new LoginGuest(REST.LOGIN_GUEST, U("guest")));
        Assert.StartsWith("OK {", Result);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Form("guest")["deviceId"]);
        Assert.Equal("android", Form("guest")["platform"]);
        FailsWithPopup(() => new LoginGuest(REST.LOGIN_GUEST, U("guest")), "guest", 412, 3, Text("err_request"), "FAILED False");
    }

    [Fact]
    public void LogoutAndTutorialSendTheTokenAndFailQuietly()
    {
        var calls = new (Func<NetworkRequest>, string)[]
        {
            (() => new Logout(REST.LOGOUT, U("logout")), "logout"),
            (() => new TutorialSaw(REST.TUTORIAL_SAW, U("tutorial")), "tutorial"),
        };
        foreach (var (call, path) in calls)
        {
            // The flag is still false at the start of both passes, so only TutorialSaw sets it,
            // and its quiet failure afterwards does not clear it.
            Assert.False(PlayerProfile.IsTutorialViewed);
            Send(call());
            Assert.StartsWith("OK {", Result);
            Assert.Equal("tok1", Form(path)["token"]);
            FailsQuietly(call, path);
        }
        Assert.True(PlayerProfile.IsTutorialViewed);
    }

    [Fact]
    public void EarnedListsSendTheTokenAndFailWithAPopup()
    {
        foreach (Func<NetworkRequest> call in new Func<NetworkRequest>[] {
            () => new GetEarnedLists(REST.GET_EARNED_LISTS, U("earned")), () => new GetRefEarnedLists(REST.GET_REF_EARNED_LISTS, U("earned")) })
        {
            // Both requests use the earned path. A JSON string given as data comes back unquoted
            // in the Result.
            Server.Answer("earned", 200, 0, "\"list\"");
            Send(call());
            Assert.Equal("OK list", Result);
            Assert.Equal("tok1", Form("earned")["token"]);
            FailsWithPopup(call, "earned", 412, 3, Text("err_request"), "FAILED False");
        }
    }

    [Fact]
    public void CashClaimSendsTheHashedKeyAndFailsQuietly()
    {
        Func<NetworkRequest> call = () => new CashClaim(REST.CASH_CLAIM, U("cash"), "a@b.c", "salt", "500");
        Send(call());
        Assert.StartsWith("OK {", Result);
        var form = Form("cash");
        Assert.Equal(("tok1", "a@b.c", "500", "PRODUCT_ID_PLACEHOLDER"), (form["token"], form["cashemail"], form["amount"], form["productName"]));
        // The key hashes the user id, salt argument, product name, cash email and amount, joined
        // in that order.
        Assert.Equal(Md5("user1saltPRODUCT_ID_PLACEHOLDERa@b.c500"), form["key"]);
        FailsQuietly(call, "cash");
    }

    [Fact]
    public void DailyBonusAlreadyUsedStillSucceeds()
    {
        Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")));
        Assert.StartsWith("OK {", Result);
        Assert.Equal("tok1", Form("bonus")["token"]);

        // Code 2 still counts as success and reports DAILY_USED. Code 5 is a real failure with the
        // err_problem popup.
        Server.Answer("bonus", 412, 2);
        Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")));
        Assert.Equal("OK DAILY_USED", Result);
        FailsWithPopup(() => new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")), "bonus", 412, 5, Text("err_problem"), "FAILED False");
    }

    [Fact]
    public void AgreementAgreesToTermsReportsTheAgeAndRejectsTheTooYoung()
    {
        Constants.IS_SEND_CACHE_DATA = true;
        Send(new AgreementRest(REST.AGREEMENT, U("agree"), "2000-05-01"));
        Assert.StartsWith("OK {", Result);
        Assert.Equal(("tok1", "2000-05-01", "1"), (Form("agree")["token"], Form("agree")["birthDate"], Form("agree")["termsFlag"]));
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimePlayerHasAgreedToTerms", 0));
        // A successful agreement stores the terms flag, clears IS_SEND_CACHE_DATA and moves to the
        // game scene.
        Assert.False(Constants.IS_SEND_CACHE_DATA);
        Assert.Equal(SCENE.GAME, PlatformPanelManager.Instance.currentScene); // tutorial not seen yet
        // The expected age is the current year minus 2000, taken from the years alone.
        Assert.Contains("Analytics: Verify Age {Age=" + (DateTime.Now.Year - 2000) + "}", Logs);

        // A 2015 birth date with code 4 shows the age-limit text, returns to login choice and
        // clears the user token. Codes 1 and 7 show their own popups.
        FailsWithPopup(() => new AgreementRest(REST.AGREEMENT, U("agree"), "2015-01-01"), "agree", 412, 4, Lang("TALNETRO.Text.AgeLimit"), "FAILED False");
        Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
        Assert.Equal("", NetworkID.UserAccessToken);
        FailsWithPopup(() => new AgreementRest(REST.AGREEMENT, U("agree"), ""), "agree", 412, 1, Text("birthday_failed"), "FAILED False");
        FailsWithPopup(() => new AgreementRest(REST.AGREEMENT, U("agree"), ""), "agree", 412, 7, Text("err_problem"), "FAILED False");
    }

    [Fact]
    public void ActiveCharityAsksForActiveOnesAndFailsQuietly()
    {
        Func<NetworkRequest> call = () => new GetActiveCharity(REST.GET_ACTIVE_CHARITY, U("charity"));
        Send(call());
        Assert.StartsWith("OK {", Result);
        Assert.Equal("1", Form("charity")["status"]);
        FailsQuietly(call, "charity");
    }

    [Fact]
    public void UpdateCharityThanksThenStoresAndSharesTheCharity()
    {
        Send(new UpdateUserCharity(REST.UPDATE_USER_CHARITY, U("upcharity"), "Red Cross | Relief", "c7"));
        Assert.Equal(("Red Cross | Relief", "tok1"), (Form("upcharity")["charityName"], Form("upcharity")["token"]));
        // The thanks popup and the share log use only the part of the name before " | ". The
        // stored support name is the whole name in lower case.
        Click("Thank you for supporting Red Cross!", ok: false);
        Assert.Equal("c7", PlayerProfile.CharityID);
        Assert.Equal("red cross | relief", PlayerPrefs.GetString("BigTimeCharitySupport", ""));
        Assert.Contains(Logs, l => l.StartsWith("Facebook: share https://www.games.example/share/charity") && l.Contains("support Red Cross by"));
        Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
        // Success leaves Result null and opens game selection.
        Assert.Null(Result);

        FailsQuietly(() => new UpdateUserCharity(REST.UPDATE_USER_CHARITY, U("upcharity"), "X", "c8"), "upcharity");
        // A failed update keeps the charity id already stored.
        Assert.Equal("c7", PlayerProfile.CharityID);
    }

    [Fact]
    public void BankDepositAndWithdrawSendTheDecryptedAmountWithTheirKey()
    {
        // The amount is handed to the request encrypted and must reach the server decrypted, as
        // 250.
        string amount = Encryption.Encrypt(PASSWORD, SALT, "250");
        var calls = new (Func<NetworkRequest>, string)[]
        {
            (() => new BankDeposit(REST.BANK_DEPOSIT, U("bank"), amount, "s"), "Bank_Deposit"),
            (() => new BankWithDraw(REST.BANK_WITHDRAW, U("bank"), amount, "s"), "Bank_Withdraw"),
        };
        foreach (var (call, eventName) in calls)
        {
            Server.Answer("bank", 200, 0);
            Send(call());
            Assert.StartsWith("OK {", Result);
            var form = Form("bank");
            Assert.Equal(("tok1", "250", eventName, "Bank", "Android"), (form["token"], form["amount"], form["eventName"], form["gameName"], form["deviceName"]));
            // Worked key for the deposit: MD5 of Bank_Deposit, s, user1, Bank and 250 joined, that
            // is event name, salt, user id, game name, amount.
            Assert.Equal(Md5(eventName + "suser1Bank250"), form["key"]);
            FailsWithPopup(call, "bank", 412, 3, Text("err_request"), "FAILED False");
        }
    }

    [Fact]
    public void BoosterSendsItsHashedPurchaseAndEachFailureEndsAfterItsPopup()
    {
        Func<NetworkRequest> call = () => new AddAndActivateBooster(REST.ADD_AND_ACTIVATE_BOOSTER, U("booster"), "x2");
        // Status 200 with code 2 still counts as a successful booster purchase.
        Server.Answer("booster", 200, 2);
        Send(call());
        Assert.StartsWith("OK {", Result);
        var form = Form("booster");
        Assert.Equal(("x2", "InternalStore", "1", "tok1"), (form["boosterName"], form["storeName"], form["amount"], form["token"]));
        // purchaseData and purchaseAppId carry the same hash of the user id followed by the
        // booster name.
        Assert.Equal(Md5("user1x2"), form["purchaseData"]);
        Assert.Equal(Md5("user1x2"), form["purchaseAppId"]);

        // Every booster failure ends as FAILED True after its popup, whether it is 412 with code 5
        // or 3, or 200 with code 1.
        FailsWithPopup(call, "booster", 412, 5, Lang("TALNETRO.Text.PurchaseNotValid"), "FAILED True");
        FailsWithPopup(call, "booster", 200, 1, Text("err_booster_act"), "FAILED True");
        FailsWithPopup(call, "booster", 412, 3, Text("err_request"), "FAILED True");
    }

    [Fact]
    public void BoosterSumFailsAfterItsPopup()
    {
        Send(new GetBoosterSumm(REST.GET_BOOSTER_SUMM, U("summ")));
        Assert.StartsWith("OK {", Result);
        Assert.Equal("tok1", Form("summ")["token"]);
        FailsWithPopup(() => new GetBoosterSumm(REST.GET_BOOSTER_SUMM, U("summ")), "summ", 412, 3, Text("err_request"), "FAILED True");
    }

    [Fact]
    public void PendingReferralThanksAndOpensTheInviteStatus()
    {
        Send(new AddPendingRef(REST.ADD_PENDING_REF, U("pending"), "Ann Lee"));
        Assert.Equal(("tok1", "Ann Lee"), (Form("pending")["token"], Form("pending")["nameLastNames"]));
        // Once the thanks popup is clicked with ok: false, Result is OK and the invite-status
        // panel is open.
        Click(Lang("TALNETRO.Text.RefThanks"), ok: false);
        Assert.StartsWith("OK {", Result);
        Assert.Equal(PANEL.INVITE_STATUS, PanelManager.Instance.type);
        FailsWithPopup(() => new AddPendingRef(REST.ADD_PENDING_REF, U("pending"), "Ann Lee"), "pending", 412, 3, Text("err_request"), "FAILED False");
    }

    [Fact]
    public void ReferralCodeSendsBonusOrReferralAndEachErrorHasItsPopup()
    {
        Send(new EnterReferralCode(REST.ENTER_REFERRAL_CODE, U("ref"), "GIFT!", null));
        Assert.StartsWith("OK {", Result);
        var form = Form("ref");
        // Without a Facebook id the call is a user_bonus for the Bonus game, uses the void-pot pot
        // name and posts no fbid.
        Assert.Equal(("GIFT!", "tok1", "talnetro-games-47", "user_bonus", "Bonus", "Android", "void-pot"),
            (form["refCode"], form["token"], form["productName"], form["eventName"], form["gameName"], form["deviceName"], form["potName"]));
        Assert.False(form.ContainsKey("fbid"));

        // With a pot id and a Facebook id set, the call switches to user_referral and Referral and
        // posts fb1 and pot5.
        Pots.Instance.CurrentPot.PotId = "pot5";
        Send(new EnterReferralCode(REST.ENTER_REFERRAL_CODE, U("ref"), "abc", "fb1"));
        form = Form("ref");
        Assert.Equal(("fb1", "user_referral", "Referral", "pot5"), (form["fbid"], form["eventName"], form["gameName"], form["potName"]));

        // Codes 2 and 4 share the ref_already_used text, and a 200 answer with code 1 is treated
        // as an invalid code, not a success.
        foreach (var (status, code, key) in new[] { (412, 2, "ref_already_used"), (412, 4, "ref_already_used"), (412, 3, "ref_self"), (412, 9, "ref_blank_code"), (200, 1, "ref_invalid_code") })
            FailsWithPopup(() => new EnterReferralCode(REST.ENTER_REFERRAL_CODE, U("ref"), "abc", null), "ref", status, code, Text(key), "FAILED False");
        FailsQuietly(() => new EnterReferralCode(REST.ENTER_REFERRAL_CODE, U("ref"), "abc", "fb1"), "ref");

        // An unreachable server shows no_internet and ends FAILED True, where the reset and
        // transfer calls below end FAILED False.
        Send(new EnterReferralCode(REST.ENTER_REFERRAL_CODE, ClosedUrl() + "ref", "abc", null));
        Click(Text("no_internet"));
        Assert.Equal("FAILED True", Result);
    }

    [Fact]
    public void ProductInfoSetsTtupAndItsVersionPopupsOpenTheStore()
    {
        string store = "OpenURL https://play.google.com/store/apps/details?id=BUNDLE_ID_PLACEHOLDER";
        Send(new GetProductInfo(REST.GET_PRODUCT_INFO, U("product")));
        Assert.StartsWith("OK {", Result);
        Assert.Equal(("talnetro-games-47", "android"), (Form("product")["productName"], Form("product")["platform"]));
        // ttup is stored encrypted. It holds 0 after a plain success and 1.0.0 after the 412 code
        // 2 answer.
        Assert.Equal("0", Encryption.Decrypt(PASSWORD, SALT, PlayerPrefs.GetString("ttup", "")));

        // Code 1 offers a newer version. Clicking with ok: false opens the store page, clears
        // UserID and leaves Result null.
        Server.Answer("product", 200, 1);
        Send(new GetProductInfo(REST.GET_PRODUCT_INFO, U("product")));
        Click(Constants.GetSpecialInfo("version_available"), ok: false);
        Assert.Contains(store, Logs);
        Assert.Equal("", NetworkID.UserID);
        Assert.Null(Result);

        Logs.Clear();
        // With code 2 the popup's OK opens the store page.
        Server.Answer("product", 412, 2);
        Send(new GetProductInfo(REST.GET_PRODUCT_INFO, U("product")));
        Assert.Equal("1.0.0", Encryption.Decrypt(PASSWORD, SALT, PlayerPrefs.GetString("ttup", "")));
        Click(Constants.GetSpecialInfo("version_need"));
        Assert.Contains(store, Logs);
    }

    [Fact]
    public void AssetBundleVersionPopupsContinueOrOpenTheStore()
    {
        Server.Answer("bundle", 200, 1);
        Send(new GetAssetBundle(REST.GET_ASSET_BUNDLE, U("bundle")));
        // cv is posted as 0 along with the platform. On code 1 the version-available OK lets the
        // call go on to succeed. Code 2's version-need popup opens the store, clears UserID and
        // leaves Result null.
        Assert.Equal(("0", "android"), (Form("bundle")["cv"], Form("bundle")["platform"]));
        Click(Constants.GetSpecialInfo("version_available"));
        Assert.StartsWith("OK {", Result);

        Server.Answer("bundle", 412, 2);
        Send(new GetAssetBundle(REST.GET_ASSET_BUNDLE, U("bundle")));
        Click(Constants.GetSpecialInfo("version_need"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME", Logs);
        Assert.Equal("", NetworkID.UserID);
        Assert.Null(Result);
    }

    [Fact]
    public void AssetBundleLoadedIsRemembered()
    {
        Send(new AssetBundleLoaded(REST.ASSET_BUNDLE_LOADED, U("loaded")));
        Assert.StartsWith("OK {", Result);
        Assert.Equal(1, PlayerPrefs.GetInt("BigTimeBundleLoaded", 0));
        FailsQuietly(() => new AssetBundleLoaded(REST.ASSET_BUNDLE_LOADED, U("loaded")), "loaded");
    }

    [Fact]
    public void FreeStuffAndAdsSendTheIdsKnownOnTheDevice()
    {
        TalnetroFreeStuffManager.Instance.Ids = new List<string> { "f1", "f2" };
        TalnetroAdsManager.Instance.AdIds = new List<string> { "a3" };
        var calls = new (Func<NetworkRequest>, string, string, string)[]
        {
            (() => new GetFreeStuff(REST.GET_FREE_STUFF, U("free")), "free", "fsIds", "f1,f2"),
            (() => new GetTalnetroAds(REST.GET_TALNETRO_ADS, U("ads")), "ads", "talnetroAdIds", "a3"),
        };
        foreach (var (call, path, field, ids) in calls)
        {
            Send(call());
            Assert.StartsWith("OK {", Result);
            // The known ids are posted joined by commas. Besides the quiet 412 failure, a 200
            // answer with code 3 also fails.
            Assert.Equal(ids, Form(path)[field]);
            FailsQuietly(call, path);
            Server.Answer(path, 200, 3);
            Send(call());
            Assert.Equal("FAILED False", Result);
        }
        // The id lists are emptied again because the manager instances are shared with later
        // tests.
        TalnetroFreeStuffManager.Instance.Ids = new List<string>();
        TalnetroAdsManager.Instance.AdIds = new List<string>();
    }

    [Fact]
    public void AverageTicketsAreRoundedIntoThePot()
    {
        Pots.Instance.CurrentPot.PotId = "pot5";
        Server.Answer("avg", 200, 0, "41.6");
        Send(new GetAvgTickets(REST.GET_AVG_TICKETS, U("avg")));
        Assert.Equal("OK 41.6", Result);
        // 41.6 is rounded to 42 for AvgTicket.
        Assert.Equal(42, Pots.Instance.AvgTicket);
        Assert.Equal("pot5", Form("avg")["potName"]);
        FailsQuietly(() => new GetAvgTickets(REST.GET_AVG_TICKETS, U("avg")), "avg");

        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Under de-DE, where the decimal separator is a comma, both the bare number and the
            // JSON string 41.6 must still parse as 41.6 and round to 42. The finally block
            // restores the culture.
            foreach (string number in new[] { "41.6", "\"41.6\"" })
            {
                Server.Answer("avg", 200, 0, number);
                Send(new GetAvgTickets(REST.GET_AVG_TICKETS, U("avg")));
                Assert.Equal("OK 41.6", Result);
                Assert.Equal(42, Pots.Instance.AvgTicket);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void CountdownGivesTheServersDataAndFailsAsNoInternet()
    {
        Server.Answer("countdown", 200, 0, "120");
        Send(new GetCountdown(REST.GET_CURRENT_COUNTDOWN, U("countdown")));
        Assert.Equal("OK 120", Result);
        // A quiet countdown failure reports FAILED True, not the default FAILED False.
        FailsQuietly(() => new GetCountdown(REST.GET_CURRENT_COUNTDOWN, U("countdown")), "countdown", "FAILED True");
    }

    [Fact]
    public void SocialTextSetsTheTextsAndItsMessagesCreditTicketsAndOpenLinks()
    {
        // dtext entries are matched by name in any letter case. The first popup shown is the
        // reward, which credits 1,500 tickets. The next popup takes its subject as title and opens
        // its buttonLink when its message is clicked.
        Server.Answer("social", 200, 0, "{\"dtext\":[{\"name\":\"Facebook\",\"text\":\"fb says\"},{\"name\":\"TWITTER\",\"text\":\"tw says\"}]," +
            "\"umessages\":[{\"popup\":false,\"message\":\"not a popup\"},{\"popup\":true,\"reward\":1500},{\"popup\":true,\"reward\":0,\"message\":\"Hi\",\"subject\":\"News\",\"buttonLink\":\"https://x.example/\"}]}");
        Send(new SocialText(REST.SOCIAL_TEXT, U("social")));
        Assert.Equal("user1", Form("social")["userId"]);
        Assert.Equal(("fb says", "tw says"), (Constants.FACEBOOK_TEXT, Constants.TWITTER_TEXT));
        Assert.StartsWith("OK {", Result);
        Click("You earned 1,500 tickets!");
        Assert.Equal(1500, ScoreManager.Instance.Tickets);
        // The strip shows the new total with a thousands separator.
        Assert.Equal("1,500", ForegroundManager.Instance.stripPanel.Online.ticketSize.text);
        Assert.Equal("News", Popup.title);
        Click("Hi");
        Assert.Contains("OpenURL https://x.example/", Logs);
        Assert.Null(Popup);

        // A bare dtext array is accepted as well as the object form, and an object without
        // umessages still succeeds.
        Server.Answer("social", 200, 0, "[{\"name\":\"facebook\",\"text\":\"plain\"}]");
        Send(new SocialText(REST.SOCIAL_TEXT, U("social")));
        Assert.Equal("plain", Constants.FACEBOOK_TEXT);
        Server.Answer("social", 200, 0, "{\"dtext\":[{\"name\":\"facebook\",\"text\":\"no messages\"}]}");
        Send(new SocialText(REST.SOCIAL_TEXT, U("social")));
        Assert.StartsWith("OK {", Result);
        Assert.Equal("no messages", Constants.FACEBOOK_TEXT);
        FailsQuietly(() => new SocialText(REST.SOCIAL_TEXT, U("social")), "social");
    }

    [Fact]
    public void ResetPasswordConfirmsAndEachFailureHasItsPopup()
    {
        Send(new ResetPassword(REST.RESET_PASSWORD, U("reset"), "a@b.c"));
        Assert.Equal("a@b.c", Form("reset")["email"]);
        // Result stays null until the success popup is clicked.
        Assert.Null(Result);
        Click(Text("success_reset_pass"));
        Assert.StartsWith("OK {", Result);

        // Code 6 shows err_email_used_by_facebook and code 3 shows err_cant_find_email. An
        // unreachable server shows no_internet and ends FAILED False.
        FailsWithPopup(() => new ResetPassword(REST.RESET_PASSWORD, U("reset"), "a@b.c"), "reset", 412, 6, Text("err_email_used_by_facebook"), "FAILED False");
        FailsWithPopup(() => new ResetPassword(REST.RESET_PASSWORD, U("reset"), "a@b.c"), "reset", 412, 3, Text("err_cant_find_email"), "FAILED False");
        Send(new ResetPassword(REST.RESET_PASSWORD, ClosedUrl() + "reset", "a@b.c"));
        Click(Text("no_internet"));
        Assert.Equal("FAILED False", Result);
    }

    [Fact]
    public void PushNotificationSendsTheDeviceAndItsToken()
    {
        PlayerProfile.notificationString = "push1";
        Send(new SubmitPushNotification(REST.SUBMIT_PUSH_NOTIFICATION, U("push")));
        Assert.StartsWith("OK {", Result);
        var form = Form("push");
        // The notification token posted is PlayerProfile.notificationString.
        Assert.Equal(("android", SystemInfo.deviceUniqueIdentifier, "tok1", "push1"), (form["platform"], form["deviceId"], form["token"], form["notificationToken"]));
        FailsQuietly(() => new SubmitPushNotification(REST.SUBMIT_PUSH_NOTIFICATION, U("push")), "push");
    }

    [Fact]
    public void SwitchToFacebookSendsTheFacebookIdsAndHandlesATakenAccountOrExpiredToken()
    {
        SignInFacebook();
        Func<NetworkRequest> call = () => new SwitchToFacebook(REST.SWITCH_TO_FACEBOOK, U("switch"), "a@b.c");
        Send(call());
        Assert.StartsWith("OK {", Result);
        var form = Form("switch");
        // The Facebook id and token come from the access token set by SignInFacebook.
        Assert.Equal(("a@b.c", "tok1", "fb1", "fbtok"), (form["email"], form["token"], form["facebookId"], form["fbUserAccessToken"]));

        FailsWithPopup(call, "switch", 412, 7, Text("err_facebook_already_existed"), "FAILED False");
        FailsWithPopup(call, "switch", 412, 3, Text("err_problem"), "FAILED False");
        // Code 1 signs the player out: once the login-choice panel opens, the Facebook token and
        // UserID are cleared.
        Server.Answer("switch", 412, 1);
        Send(call(), () => PanelManager.Instance.type == PANEL.LOGIN_CHOICE);
        Assert.Null(AccessToken.CurrentAccessToken);
        Assert.Equal("", NetworkID.UserID);
    }

    [Fact]
    public void TransferTicketSendsTheHashedKeyAndFailsWithAPopup()
    {
        Send(new TransferTicket(REST.TRANSFER_TICKET, U("transfer"), "salt", "300"));
        Assert.StartsWith("OK {", Result);
        var form = Form("transfer");
        Assert.Equal(("tok1", "300", "talnetro-games-47", "android", "void-pot"), (form["token"], form["amount"], form["productName"], form["platform"], form["potName"]));
        // The key hashes the user id, salt, product name, the literal app1 and the amount, in that
        // order.
        Assert.Equal(Md5("user1salttalnetro-games-47app1300"), form["key"]);
        FailsWithPopup(() => new TransferTicket(REST.TRANSFER_TICKET, U("transfer"), "salt", "300"), "transfer", 412, 3, Text("err_problem"), "FAILED False");
        Send(new TransferTicket(REST.TRANSFER_TICKET, ClosedUrl() + "transfer", "salt", "300"));
        Click(Constants.GetSpecialInfo("no_internet"));
        Assert.Equal("FAILED False", Result);
    }
}
