using System;
using System.Collections.Generic;
using System.IO;
using TALNETRO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetworkIDTests
{
    [Fact]
    public void BlankedTokenIsReportedWithWhereItCameFrom()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "bigtime-tests-" + Guid.NewGuid() + ".json");
        var logs = new List<string>();
        Application.LogCallback collect = (message, stackTrace, type) => logs.Add(message);
        Application.logMessageReceived += collect;
        try
        {
            NetworkID.UserAccessToken = "token";
            NetworkID.RecordAnyIncorrectEmptyKey("LOGOUT");
            Assert.DoesNotContain(logs, l => l.StartsWith("Analytics: BigTimeUserAccessToken-EmptyNull"));

            NetworkID.UserAccessToken = string.Empty;
            NetworkID.RecordAnyIncorrectEmptyKey("LOGOUT");

            string report = logs.Find(l => l.StartsWith("Analytics: BigTimeUserAccessToken-EmptyNull"));
            Assert.NotNull(report);
            Assert.Contains("From_Function=" + nameof(BlankedTokenIsReportedWithWhereItCameFrom), report);
            Assert.Contains("NetworkCall=LOGOUT", report);
            Assert.Equal(string.Empty, PlayerPrefs.GetString("BigTimeUserAccessToken", "unset"));
        }
        finally
        {
            Application.logMessageReceived -= collect;
            NetworkID.UserAccessToken = "token";
        }
    }

    [Fact]
    public void IdsAreKeptInThePlayerPrefsFile()
    {
        string file = Path.Combine(Path.GetTempPath(), "bigtime-tests-" + Guid.NewGuid() + ".json");
        PlayerPrefs.FilePath = file;
        NetworkID.AppID = "app";
        NetworkID.AppToken = "apptok";
        NetworkID.UserID = "user";
        NetworkID.UserAccessToken = "tok";

        PlayerPrefs.FilePath = file + ".other";
        Assert.Equal("", NetworkID.UserID);
        PlayerPrefs.FilePath = file; // reloads the file
        Assert.Equal(("app", "apptok", "user", "tok"), (NetworkID.AppID, NetworkID.AppToken, NetworkID.UserID, NetworkID.UserAccessToken));
        File.Delete(file);
    }
}
