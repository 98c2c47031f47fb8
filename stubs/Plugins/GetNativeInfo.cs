// Stand-in for the native GetNativeInfo plug-in interface: the app version, from env GAME_APP_VERSION (default "1.0.0").
using System;

public static class GetNativeInfo
{
	public static string getFlurryAgentVersion()
	{
		string version = Environment.GetEnvironmentVariable("GAME_APP_VERSION");
		return string.IsNullOrEmpty(version) ? "1.0.0" : version;
	}
}
