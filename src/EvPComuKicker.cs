/*
 * Routes from the event data on its first frame: the first point_community entry with point 0 sets
 * the ADV script and opens CommuMain with skip disabled, returning to Mission_Top3 afterwards;
 * otherwise it loads Mission_Top3 directly. Either path clears the event data.
 */
using UnityEngine;
using Boomlagoon.JSON;
using UnityEngine.SceneManagement;

public class EvPComuKicker : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		JSONArray ja;
		if (Mission_Top2.s_eventJSON.TryGetArray ("point_community", out ja)) {
			foreach(JSONValue jv in ja){
				int p = (int)jv.Obj.GetNumber("point");
				if (p != 0) {
					continue;
				}
				ADVCtrl.SetUrl (jv.Obj.GetString ("script"));
				Mission_Top2.saveTabNo(Mission_Top2.loadTabNo(Mission_Top2.ListMode.LM_NONE));
				ADVCtrl.nextScene = "Mission_Top3";
				ADVCtrl.skip_btn_on = false;	//初回で譲るためスキップ不可(2016/07/11)
				
				Mission_Top2.s_eventJSON.Clear ();	//ポイントなしイベント終了指示
				Mission_Top2.s_eventJSON = null;	//ポイントなしイベント終了指示
				SceneManager.LoadScene ("CommuMain");
				return;
			}
		}
		//ポイントなしイベント終了指示
		Mission_Top2.s_eventJSON.Clear ();	//ポイントなしイベント終了指示
		Mission_Top2.s_eventJSON = null;	//ポイントなしイベント終了指示
		Mission_Top2.saveTabNo (Mission_Top2.loadTabNo (Mission_Top2.ListMode.LM_NONE));
		SceneManager.LoadScene ("Mission_Top3");
	}
}
