/*
 * Plays a gacha result sequence as a per-frame state machine driven by ph. Start hides the card
 * display and starts a coroutine that sets up parameters, fetches gacha data, parses it as JSON
 * and initializes ADVGacha, whose callback sets ph to 39. Update then plays a cut-in, whitens back
 * in, and shows the dropped card loopCount times, waiting for each tween and a background click.
 * It finally runs the gacha script and resets ph to 0. Callbacks from ADVGacha and the card
 * coroutine move ph forward while Update idles in its waiting phases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class CardGetNGUI : MonoBehaviour {
	public string gachaID;
	public string dropname;
	public bool isNew = false;
	public CardGetDisp m_carddisp;

	private bool isADVGachaInitDone = false;

	public int loopCount = 1;
	public int ph = -1;
	private int dropFXcount = -1;
	
	private IEnumerator _init_EndPoints(){
		yield return StartCoroutine(ParamWatcher.s_inst._SetUpCor(true));
		yield return StartCoroutine(EndPoints.s_inst.gachas(-1));
		string jsontext = EndPoints.s_inst.text;			//  string out text.
		Debug.Log(jsontext);
		// If no text came back, ph stays at -1 and Update never starts the sequence.
		if (jsontext != null) {
			SceneLoader.s_inst.LoadingGUIOff(false);
			JSONObject jsonObj = JSONObject.Parse(jsontext);
			ADVGacha.s_inst.Init(jsonObj, false, ()=>{
				isADVGachaInitDone = true;
				ph= 39;
			});
		}
	}
	private IEnumerator _init(){
		yield return StartCoroutine(_init_EndPoints());
		yield return true;
	}
	public void init(){
		StartCoroutine(_init());
	}
	// Use this for initialization
	void Start () {
		m_carddisp.gameObject.SetActive(false);
		init();
		return;
	}
	private IEnumerator _GachaCard(string dropname,bool isNew,System.Action act){
		yield return StartCoroutine(m_carddisp.InitSync(dropname,isNew,null));
		act();
	}
	// Update is called once per frame
	void Update () {
		switch(ph){
		case 39:
			if(isADVGachaInitDone){
				ph++;
			}
			break;
		case 40:
			ph = 48;
			break;
		case 48:
			ADVGacha.s_inst.PlayCutIn(gachaID,string.Empty,()=>{
				ph= 50;
			});
			// ph becomes 49, which no case handles, so Update idles until the cut-in callback sets
			// ph to 50.
			ph++;
			break;
		case 50:
			ADVGacha.s_inst.DestCutIn();
			ADVGacha.s_inst.WhiteOut(0.0001f);
			m_carddisp.gameObject.SetActive(true);
			ph++;
			break;
		case 51:
			ph++;
			break;
		case 52:
			ADVGacha.s_inst.WhiteIn(1f);
			ph++;
			break;
		case 53:
			if (!ADVGacha.s_inst.IsExecWipe()){
				ph++;
			}
			break;
		case 54:
			dropFXcount = 0;
			ph++;
			break;
		case 55:
			// With loopCount 1, the first pass has count 0 and shows the card, case 61 raises it
			// to 1, and the next pass jumps to 62.
			if(dropFXcount >= loopCount){
				ph = 62;
			}else if(!string.IsNullOrEmpty(dropname)){
				StartCoroutine(_GachaCard(dropname,isNew,()=>{
					ph = 57;
				}));
				// ph becomes 56, which no case handles, until the card finishes loading and the
				// callback sets 57.
				ph++;
			}
			break;
		case 57:
			m_carddisp.In();
			ph++;
			break;
		case 58:
			if(!m_carddisp.IsExecTween()){
				ph++;
			}
			break;
		case 59:
			if(m_carddisp.isClickBG){
				m_carddisp.isClickBG = false;
				ph++;
			}
			break;
		case 60:
			m_carddisp.Out();
			ph++;
			break;
		case 61:
			if(!m_carddisp.IsExecTween()){
				m_carddisp.Off();
				dropFXcount++;
				ph = 55;
			}
			break;
		case 62:
			ADVGacha.s_inst.StartGachaScript(true,()=>{
				ph = 64;
			});
			ph++;
			break;
		case 63:
			// 終了まで制御掌握できない.
			break;
		case 64:
			ADVGacha.s_inst.DestGachaScript();
			ph = 0;
			break;
		case 65:
			// 終了.
			break;
		case 67:
			break;
		}
	}
}
