using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Facebook.Unity;
using LanlaTix;
using TALNETRO;
using UnityEngine;
using Xunit;

// Sends calls as their callers do, against the game-server stand-in.
public abstract class RestTest : SceneTest
{
    /// <summary>
    /// Send sets this back to null first, so null afterwards means neither callback ran.
    /// </summary>
    protected string Result; // what the caller got: "OK <data>" or "FAILED <noInternet>"

    /// <summary>
    /// NetworkID fields are static, and the 401 and session tests expect UserID to end up empty, so
    /// every test starts again from these values.
    /// </summary>
    protected RestTest()
    {
        NetworkID.AppID = "app1";
        NetworkID.AppToken = "apptok";
        NetworkID.UserID = "user1";
        NetworkID.UserAccessToken = "tok1";
        AccessToken.CurrentAccessToken = null;
        Pots.Instance.CurrentPot.PotId = null;
    }

    /// <summary>
    /// The same path is the key given to Server.Answer and Server.Posted.
    /// </summary>
    protected string U(string path) => Server.Url + path;
    protected Popup Popup => ForegroundManager.Instance.popup;
    /// <summary>
    /// Last throws if nothing was posted to that path yet.
    /// </summary>
    protected Dictionary<string, string> Form(string path) => Server.Posted(path).Last();

    protected void Send(NetworkRequest request, Func<bool> until = null, float max = 12f)
    {
        Result = null;
        request.OnCallSucceed = (rest, data) => Result = "OK " + data;
        request.OnCallFailed = (rest, noInternet) => Result = "FAILED " + noInternet;
        // Checked before Start; AnEmptyFieldMakesTheCheckTrueAndIsReported shows the check can
        // turn true only once Start has filled the fields.
        Assert.False(request.CheckNullAndEmpty());
        request.Start();
        // The wait is driven by the timer, so the frames run below are what let the request
        // finish.
        TimeManager.Instance.AddTimer(request.WaitForRequest());
        // The default stop covers both outcomes, because a popup can hold the callback back until
        // it is clicked, as the no-internet case shows.
        RunUntil(until ?? (() => Result != null || Popup != null), max);
    }

    // Closes the popup showing, checking its text first.
    protected void Click(string text, bool ok = true)
    {
        // With no popup the actual value is null, so the assertion fails rather than clicking
        // blind.
        Assert.Equal(text, Popup?.text);
        if (ok) ForegroundManager.Instance.ClickOk();
        else ForegroundManager.Instance.ClickCancel();
    }

    protected static string Text(string key) => Constants.GetSimpleInfo(key);
    protected static string Lang(string key) => SmartLocalization.LanguageManager.Instance.GetTextValue(key);

    /// <summary>
    /// Port 0 lets the system choose a free port; the listener is stopped at once, so requests to
    /// this URL find nothing listening.
    /// </summary>
    protected static string ClosedUrl()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }
}

public class RestCoreTests : RestTest
{
    [Fact]
    public void TheFormCarriesVersionAndAppTokenAndTheEnvelopeDataReachesTheCaller()
    {
        // The answer's data is a JSON string, and the caller gets it unquoted: "u9" becomes "OK
        // u9".
        Server.Answer("guest", 200, 0, "\"u9\"");
        Send(new LoginGuest(REST.LOGIN_GUEST, U("guest")));
        Assert.Equal("OK u9", Result);
        var form = Form("guest");
        Assert.Equal("3.2.6", form["fullversion"]);
        Assert.Equal("app1", form["appId"]);
        Assert.Equal("apptok", form["appToken"]);
        Assert.Equal("Mobile Talnetro-App Android", Server.UserAgent);

        // A false third argument leaves appId and appToken out of the form.
        Send(new LoginGuest(REST.LOGIN_GUEST, U("guest"), false));
        Assert.False(Form("guest").ContainsKey("appId"));
        Assert.False(Form("guest").ContainsKey("appToken"));
    }

    [Fact]
    public void A200WithANegativeCodeTakesThe412Rules()
    {
        // With status 200, code -2 succeeds with DAILY_USED, while code 2 shows the err_problem
        // popup and then fails.
        Server.Answer("bonus", 200, -2);
        Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")));
        Assert.Equal("OK DAILY_USED", Result);

        Server.Answer("bonus", 200, 2);
        Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")));
        Click(Text("err_problem"));
        Assert.Equal("FAILED False", Result);
    }

    [Fact]
    public void A401EndsTheFacebookSession()
    {
        AccessToken.CurrentAccessToken = new AccessToken("fbtok", "fb1", new[] { "email" });
        Server.Answer("bonus", 401, 0);
        // A 401 brings neither callback nor popup, so the wait stops on the panel change instead.
        Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")), () => PanelManager.Instance.type == PANEL.LOGIN_CHOICE);
        Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
        Assert.Null(AccessToken.CurrentAccessToken);
        Assert.Equal("", NetworkID.UserID);
        Assert.Contains("Facebook: logged out", Logs);
        Assert.Null(Result);
        Assert.Null(Popup);
    }

    [Fact]
    public void SessionCodesExpireTheSessionWithAPopupThenResetAndLoginChoice()
    {
        foreach (int code in new[] { 10, 11, 20, 30, 40, 50 })
        {
            PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
            // Cleared on each pass so that every code starts from a live session on the
            // game-selection panel.
            NetworkCommunication.Instance.isSessionExpired = false;
            NetworkID.UserID = "user1";
            Server.Answer("bonus", 412, code);
            Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")));
            // The reset waits for the click: UserID is still set while the popup is showing.
            Assert.Equal("user1", NetworkID.UserID);
            Click(Constants.GetSpecialInfo("session_expired"));
            Assert.Equal("", NetworkID.UserID);
            Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
            Assert.Null(Result);
        }
    }

    [Fact]
    public void SessionExpiresQuietlyWhileTheLoginPanelsAreOpen()
    {
        PanelManager.Instance.OpenPanel(PANEL.LOGIN_EMAIL);
        Server.Answer("bonus", 412, 10);
        // No popup comes on the login panels, so the wait stops once UserID has been cleared.
        Send(new GetDailyBonus(REST.GET_DAILY_BONUS, U("bonus")), () => NetworkID.UserID == "");
        Assert.Equal("", NetworkID.UserID);
        Assert.Null(Popup);
        Assert.False(NetworkCommunication.Instance.isSessionExpired);
        Assert.Equal(PANEL.LOGIN_EMAIL, PanelManager.Instance.type);
    }

    [Fact]
    public void Code12AndOtherStatusesSendABackupButABackupItselfFails()
    {
        Server.Answer("guest", 412, 12);
        Send(new LoginGuest(REST.LOGIN_GUEST, U("guest")), () => Server.Posted("backup").Count == 1);
        // The action field holds the called URL followed by pipe-separated fields.
        Assert.Contains(U("guest") + "|", Form("backup")["action"]);
        Assert.Contains("|statusCode=412|responseCode=12|platform=Android|", Form("backup")["action"]);

        Server.Answer("guest", 500, 0);
        Send(new LoginGuest(REST.LOGIN_GUEST, U("guest")), () => Server.Posted("backup").Count == 2);
        Assert.Contains("|statusCode=500|responseCode=0|", Form("backup")["action"]);
        Assert.Null(Result);
        Assert.Null(Popup);

        foreach (int status in new[] { 412, 500 })
        {
            int sent = Server.Posted("backup").Count;
            // When the backup call itself fails, no further backup is posted: the count rises by
            // one, for this request only.
            Server.Answer("backup", status, 12);
            Send(new RestBackup(REST.BACKUP, U("backup"), "issue"));
            // The extra half second gives any follow-up post time to arrive before the count is
            // checked.
            Run(0.5f);
            Assert.Equal("FAILED False", Result);
            Assert.Equal("issue", Form("backup")["action"]);
            Assert.Equal(sent + 1, Server.Posted("backup").Count);
        }
    }

    [Fact]
    public void NoAnswerShowsTheNoInternetPopupButTheCountdownFailsAtOnce()
    {
        string closed = ClosedUrl();
        Send(new LoginGuest(REST.LOGIN_GUEST, closed + "guest"));
        Assert.Null(Result);
        Click(Constants.GetSpecialInfo("no_internet"));
        Assert.Equal("FAILED True", Result);

        // the countdown's type fails at once, whatever the call's own no-internet rule
        Send(new LoginGuest(REST.GET_CURRENT_COUNTDOWN, closed + "guest"));
        // The request class is LoginGuest, yet the countdown's REST type alone makes it fail at
        // once, with no popup.
        Assert.Equal("FAILED True", Result);
        Assert.Null(Popup);
    }

    [Fact]
    public void OnTheGameOverPanelACallWaits3SecondsTheLeaderboard5Else10()
    {
        // Accepts connections and never answers.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/countdown";
        try
        {
            // Started before the game-over panel opens; it must still be waiting after the other
            // two calls have timed out.
            var menu = new GetCountdown(REST.GET_CURRENT_COUNTDOWN, url);
            bool menuFailed = false;
            menu.OnCallFailed = (rest, noInternet) => menuFailed = true;
            menu.Start();
            TimeManager.Instance.AddTimer(menu.WaitForRequest());

            PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);
            var leaderboard = new GetCountdown(REST.ADD_USER_SCORE_LB, url);
            bool leaderboardFailed = false;
            leaderboard.OnCallFailed = (rest, noInternet) => leaderboardFailed = true;
            leaderboard.Start();
            TimeManager.Instance.AddTimer(leaderboard.WaitForRequest());

            // The stop condition is never met, so this runs the whole 2.8 seconds, just short of
            // the 3-second limit.
            Send(new GetCountdown(REST.GET_CURRENT_COUNTDOWN, url), () => false, 2.8f);
            Assert.Null(Result);
            // The failure comes within the next 0.6 seconds, that is, near the 3-second mark.
            Assert.True(RunUntil(() => Result != null, 0.6f));
            Assert.Equal("FAILED True", Result);
            // About 4.2 to 4.8 seconds have passed by now, so the leaderboard call, with its
            // 5-second limit, fails in the next 0.6.
            Run(1.4f);
            Assert.False(leaderboardFailed);
            Assert.True(RunUntil(() => leaderboardFailed, 0.6f));
            Assert.False(menuFailed);
        }
        finally
        {
            silent.Stop();
        }
    }

    [Fact]
    public void AnEmptyFieldMakesTheCheckTrueAndIsReported()
    {
        NetworkID.UserAccessToken = "";
        var logout = new Logout(REST.LOGOUT, U("logout"));
        // Before Start the check is false even with an empty token; after Start it is true and an
        // analytics line names the call.
        Assert.False(logout.CheckNullAndEmpty());
        logout.Start();
        Assert.True(logout.CheckNullAndEmpty());
        Assert.Contains(Logs, l => l.StartsWith("Analytics: BigTimeUserAccessToken-EmptyNull") && l.Contains("NetworkCall=LOGOUT"));

        NetworkID.AppToken = "";
        // An empty AppToken makes the check true on a fresh request, without Start.
        Assert.True(new LoginGuest(REST.LOGIN_GUEST, U("guest")).CheckNullAndEmpty());
    }
}
