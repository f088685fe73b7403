/*
 * Checks that NetworkID's app and user ids and tokens are stored in the PlayerPrefs file. Pointing
 * FilePath at another file hides them, and pointing it back reloads all four. Parallel test runs
 * are disabled for the assembly, since tests share static state such as PlayerPrefs and NetworkID.
 */
using System;
using System.IO;
using TALNETRO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetworkIDTests
{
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
