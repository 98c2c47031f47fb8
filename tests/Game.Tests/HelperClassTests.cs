using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The crash report of the last run, read at the boot.
public class HelperClassTests
{
	[Fact]
	public void CrashReportOfTheLastRunIsPostedAtBoot()
	{
		World.Fresh();
		Directory.CreateDirectory(Application.persistentDataPath);
		string report = Path.Combine(Application.persistentDataPath, "crash_report.txt");
		File.WriteAllText(report, "System.NullReferenceException at BattleCtrl2.Update");
		World.Boot();
		Assert.False(File.Exists(report));
		var log = GameServer.State["logs"].AsArray().Single();
		Assert.Equal("crash", log["tag"].ToString());
		Assert.Equal("System.NullReferenceException at BattleCtrl2.Update", log["text"].ToString());
	}
}
