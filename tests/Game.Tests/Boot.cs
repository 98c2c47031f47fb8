using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	public BootTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
	}

	[Fact]
	public void EncryptedPrefReadsBackOnlyWithItsHash()
	{
		string hash;
		PlayerPrefsEnc.SetString("nkstrings", "battle:42", out hash);
		Assert.NotEqual("battle:42", PlayerPrefs.GetString("nkstrings"));
		Assert.Equal("battle:42", PlayerPrefsEnc.GetString("nkstrings", hash));
		Assert.Equal("none", PlayerPrefsEnc.GetString("nkstrings", PlayerPrefsEnc.Hash("other"), 0, "none"));
	}

	[Fact]
	public void DialogIdGivesItsText()
	{
		var data = MsgDlg.Find("shop_jewelsale_stop");
		Assert.Contains("販売を停止", data.m_message);
		Assert.Null(MsgDlg.Find("no_such_dialog"));
	}
}
