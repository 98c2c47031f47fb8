/*
 * Routes the exit from a battle through the "BtlNext" scene. Exec saves where to go next in static
 * fields, which outlast the scene load, and loads that scene. Start in the new scene releases
 * unused UI draw calls and assets, then sets up SceneLoader and starts it.
 */
using UnityEngine;

public class BtlNextSc : MonoBehaviour {
	public static bool m_fromCommu = false;
	public static string m_backToSceneName;

	public static void Exec( BattleInfo2 inf ) {
		Exec( new ExecParam() {
			m_fromCommu = inf.fromCommu
			,m_backToSceneName = inf.backToSceneName
		});
	}

	public static void Exec( ExecParam param ) {
		m_fromCommu = param.m_fromCommu;
		m_backToSceneName = param.m_backToSceneName;
		Application.LoadLevel( "BtlNext" );
	}

	// Use this for initialization
	public void Start () {
		UIDrawCall.ReleaseInactive();
		Resources.UnloadUnusedAssets();

		// The commu path opens CommuSelect with an extra built-in scene; otherwise it returns to
		// the saved scene name.
		if ( m_fromCommu ) {
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= "UseScriptsInAssetBundle";
			SceneLoader.s_inst.KickoffBuiltinScene		= "CommuSelect";
			SceneLoader.s_inst.Go();
		}
		else {
			SceneLoader.s_inst.SceneName				= null;
			SceneLoader.s_inst.AssetBundleNames			= null;
			SceneLoader.s_inst.AdditionBuiltinScene		= null;
			SceneLoader.s_inst.KickoffBuiltinScene		= m_backToSceneName;
			SceneLoader.s_inst.Go();
		}
	}

	public class ExecParam {
		public bool m_fromCommu;
		public string m_backToSceneName;
	}
}
