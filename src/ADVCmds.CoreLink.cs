using UnityEngine;
using Boomlagoon.JSON;

public partial class ADVCmds
{
	#region CORE_LINK
	/// <summary>
	/// The command sets reach ADVCore's per-command state through these names: the wait of the
	/// running command, the reply written back with its callback, and the script watch.
	/// </summary>
	protected static ADVCore.WaitFunc waitFunc {
		get { return ADVCore.waitFunc; }
		set { ADVCore.waitFunc = value; }
	}

	protected static JSONObject writer2 {
		get { return ADVCore.writer2; }
	}

	public static void TOWatch(bool fl)
	{
		ADVCore.TOWatch(fl);
	}

	protected static void ExecJSCallBackFalse()
	{
		ADVCore.ExecJSCallBackFalse();
	}

	/// <summary>
	/// Reads a script transform: "pos" and "scale" as [x, y, z], "rot" as Euler angles [x, y, z]
	/// in degrees. A missing or short entry leaves that value as the caller set it. Example:
	/// {"pos":[1,0,2]} moves to (1, 0, 2) and keeps rotation and scale.
	/// </summary>
	public static void GetTrans(JSONObject jo, ref Vector3 pos, ref Quaternion rot, ref Vector3 scale)
	{
		JSONArray ja;
		if (jo.TryGetArray("pos", out ja) && ja.Length >= 3) {
			pos = new Vector3((float)ja[0].Number, (float)ja[1].Number, (float)ja[2].Number);
		}
		if (jo.TryGetArray("rot", out ja) && ja.Length >= 3) {
			rot = Quaternion.Euler((float)ja[0].Number, (float)ja[1].Number, (float)ja[2].Number);
		}
		if (jo.TryGetArray("scale", out ja) && ja.Length >= 3) {
			scale = new Vector3((float)ja[0].Number, (float)ja[1].Number, (float)ja[2].Number);
		}
	}
	#endregion
}
