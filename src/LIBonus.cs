/*
 * Runs the login-bonus scene as a phase machine in Update while pushing the shared SceneLoader
 * progress bar toward 100. adv.Init's callback moves phase 0 to 1. InitCor0 attaches the shuriken
 * effect set and runs each sound set's entry coroutine, then sets phase 5. Phase 6 reports ADVCore
 * loading until its fade control reports 1. The script's end action sets phase 10, which hands off
 * to MyPageV2Kicker.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LIBonus : MonoBehaviour
{
	public GameObject	loading_root;
	public string		bgm;
	public ADVLIBonus   adv;
	private int 		ph;

	[HideInInspector] public EffectSetForShuriken	shurikenSet;

	private int			progOrg;
	private int			progCur;
	private int			progTS_c0;
	private int			progTS_c = 0;
	private int			progTS_t = 7;

	void OnDestroy()
	{
		SceneLoader.s_inst.FadeOut(0.0f);
		loading_root = null;
		bgm = null;
		adv = null;
		shurikenSet = null;
		ParamWatcher.loginBonus.Clear();
	}

	void Awake()
	{
		SceneLoader.s_inst.FadeIn(0.0f);
		ADVCore.LoadWatchOn();
		
		adv.Init(()=>{
			ph = 1;
		});

		// Init Load プログレスのためにタイムスケール作る
		progOrg = SceneLoader.s_inst.GetProgressPersent();
		progCur = progOrg;
		progTS_c = 1;
		progTS_t = 7;
		UpdateLoadProgress();
		LoadingTC.s_inst.BeginTC(delegate {SceneLoader.s_inst.LoadingGUIOn(true);});

	}

	void Update()
	{
		switch(ph){
		case 0:
			progTS_c = 1 + adv.loadCnt;
			UpdateLoadProgress();
			break;

		case 1:
			// Advancing first keeps InitCor0 from starting again next frame; phase 2 has no case
			// and just waits for the coroutine.
			ph++;
			StartCoroutine(InitCor0(delegate{
				ph = 5;
			}));
			break;

		case 5:
			adv.setNextFunc = CBSetNext;
			StartScript(()=>{
				ph = 10;
			});
			ph++;
			break;

		case 6:
			if ( adv.fadeCtrl.plyGN == 1 )
			{
				SceneLoader.s_inst.UpdateProgress(100);
				ph++;
			}
			else
			{
				// The +4 offsets ADVCore's counts onto the same step scale as progTS_c; while
				// counting, the total only grows beyond the initial 7.
				progTS_c = ADVCore.s_inst.loadCnt + 4;
				if ( !ADVCore.s_inst.bLoadCount ) {
					progTS_t = ADVCore.s_inst.loadMax + 4;
				} else if ( ADVCore.s_inst.loadMax + 4 > 7 ) {
					progTS_t = ADVCore.s_inst.loadMax + 4;
				}
				UpdateLoadProgress(!ADVCore.s_inst.bLoadCount);
			}
			break;

		case 10:
			MyPageV2Kicker.GoToNext();
			break;
		}
		
	}

	private IEnumerator InitCor0(System.Action func)
	{
		yield return StartCoroutine(SceneLoader.s_inst.LoadAsset<GameObject>("LogInBonusShurikenEffects"));
		GameObject go = GameObject.Instantiate(SceneLoader.s_inst.loadedAsset) as GameObject;
		if ( go != null )
		{
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			shurikenSet = go.GetComponent<EffectSetForShuriken>();
		}
		progTS_c++;
		UpdateLoadProgress();

		SoundPRIDELORTypeSet[] sss = FindObjectsOfType<SoundPRIDELORTypeSet>();
		foreach ( SoundPRIDELORTypeSet ss in sss )
		{
			yield return StartCoroutine(ss.EntryCor());
		}
		func();
	}
	
	private void CBSetNext(string str)
	{
	}

	public void StartScript(System.Action endact)
	{
		adv.endAct = endact;
		ADVCore.TOWatch(true);

		if ( ADVCore.cur_mode != ADVCore.Mode.TOP ) {
			ADVCore.cur_mode = ADVCore.Mode.TOP;
		}
		ADVCore.ChangeMode(ADVCore.Mode.LOGIN_BONUS,delegate{});		
	}

	/// <summary>
	/// Moves progCur toward 100 by the share of remaining steps done since the last call, scaled by
	/// 0.9 unless fl is set, then makes progTS_c the new baseline. Example: progCur 40, progTS_c0
	/// 1, progTS_c 2, progTS_t 5 gives n 1 and 60*0.25*0.9 = 13.5, truncated to 13, so progCur
	/// becomes 53.
	/// </summary>
	private void UpdateLoadProgress(bool fl=false)
	{	
		int n = progTS_c-progTS_c0;
		if ( n == 0 ) {
			return;
		}
		if (fl)
		{
		progCur += (int)((100-progCur)*(n*1.0f/(progTS_t-progTS_c0)));
		}else
		{
		progCur += (int)((100-progCur)*(n*1.0f/(progTS_t-progTS_c0))*0.9f);
		}
		
		SceneLoader.s_inst.UpdateProgress(progCur);
		progTS_c0 = progTS_c;
	}
}
