/*
 * Acts as a routing scene: it reloads team data from the server and forwards to the card screen
 * chosen by the static mode, or, in a return mode, fades out and sends the player back. Callers
 * set s_characterTopDumyMode, and optionally s_returnSceneName, before this scene starts, and
 * Start picks the route. On the forward path, _init_EndPointsCard loads the deck, rebuilds
 * personas and characters, and makes sure a Character_CardSelect object exists; for depot modes it
 * also fills the depot list. Only then does _init switch on the mode. On return, Update waits for
 * the fade, then passes this object to Character_CardSelect's returnDestroy handler or calls
 * returnPage directly, which clears team info, resets the mode and leaves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Character_TopDumy : MonoBehaviour
{
	/// <summary>
	/// Scene loaded by returnPage. While it is non-null, the forwarded screens return to this scene
	/// instead of Character_Top. It is cleared after each return.
	/// </summary>
	public static string s_returnSceneName;
	/// <summary>
	/// Set by Start in the return modes so that Update runs the return step once, after the fade
	/// has finished.
	/// </summary>
	private bool isReturnOK = false;

	public enum CharacterTopDumyMode
	{
		CTD_NONE = 0,
		CTD_DECKEDIT = 1,	//チームエディット
		CTD_POWERUP = 2,	//カード強化
		CTD_TOKUSEIUP = 3,	//カード特性強化
		CTD_SALE = 4,	//カード売却
		CTD_CADEDIT = 5,	//カード整頓
		CTD_DEPOTIN = 6,	//倉庫入れ
		CTD_DEPOTOUT = 7,	//倉庫出し

		/// <summary>
		/// Return modes make Start skip the reload. CTD_RETURN_SC (value 11) leaves through
		/// ShortCutCtrl.Jump instead of loading s_returnSceneName.
		/// </summary>
		CTD_RETURN = 10,
		CTD_RETURN_SC,
	}

	/// <summary>
	/// Set by the caller before this scene loads, and reset to CTD_NONE by returnPage.
	/// </summary>
	public static CharacterTopDumyMode s_characterTopDumyMode = CharacterTopDumyMode.CTD_NONE;

	void OnDestroy()
	{
	}

	IEnumerator _init_EndPointsCard()
	{
		TeamInfo.s_inst.TeamInfoInit();

		int st = 0; string txt = string.Empty;
		// ExCall runs the deckload request and reports a status and the response text through the
		// callback; a nonzero status is handled as an error below.
		yield return StartCoroutine(EndPoints.s_inst.ExCall(EndPoints.s_inst.deckload(),
			(int _st, string _txt) => {
				st = _st;
				txt = _txt;
			}, true));
		// On a server error, the error dialog is shown and the game goes home; the reload and the
		// hand-off stop after this branch.
		if (0 != st)
		{
			yield return StartCoroutine(ErrDlg.OpenSAErr(st, true, null));
			SceneLoader.GoHomeWithLogin();
			StopAllCoroutines();
			yield break;
		}

		// The response text is stored before the persona and character rebuilds run, and those
		// rebuilds run in this order.
		TeamInfo.jsontext = txt;
		yield return StartCoroutine(TeamInfo.s_inst._init_personas());
		yield return StartCoroutine(TeamInfo.s_inst._init_charas());

		// The card-select scene is loaded additively only when no object of that name exists, so
		// an already present one is reused with the list mode reset.
		Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_RESET;
		GameObject csgo  = GameObject.Find("Character_CardSelect");
		if (csgo == null)
		{
			SceneManager.LoadScene("Character_CardSelect", LoadSceneMode.Additive);
		}

		if (s_characterTopDumyMode == CharacterTopDumyMode.CTD_DEPOTIN ||
			s_characterTopDumyMode == CharacterTopDumyMode.CTD_DEPOTOUT)
		{
			GameObject go = null;
			// The additive load does not finish in the same frame, so this polls once per frame
			// until the object can be found.
			while (go == null)
			{
				go = GameObject.Find("Character_CardSelect");
				yield return false;
			}

			CardDepotManager dm = go.GetComponent<CardDepotManager>();

			// 既に倉庫から読んでいる場合はスルー
			dm.deckCardCount = -1;
			// The callback sets this flag, and the loop below yields frames until InitDepotList
			// reports completion.
			bool isDepotList = false;
			dm.InitDepotList(() => {
				isDepotList = true;
			});
			while (!isDepotList)
			{
				yield return false;
			}
		}

		yield return true;
	}

	IEnumerator _init()
	{
		yield return StartCoroutine(_init_EndPointsCard());
		// Each mode sets where Character_Top returns to and where the target screen returns to,
		// then opens the target. The target returns here when s_returnSceneName is set, and to
		// Character_Top otherwise.
		switch (s_characterTopDumyMode)
		{
			case CharacterTopDumyMode.CTD_DECKEDIT:
				Mission_SupportSelect2.s_ListMode = Mission_SupportSelect2.ListMode.LM_DECK_FIRST;
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MyPageV2Kicker";
				if (s_returnSceneName != null)
				{
					Mission_SupportSelect2.s_returnSceneName = "Character_TopDumy";
				}
				else
				{
					Mission_SupportSelect2.s_returnSceneName = "Character_Top";
				}
				SceneManager.LoadScene("Mission_SupportSelect");
				break;
			case CharacterTopDumyMode.CTD_POWERUP:
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MyPageV2Kicker";
				if (s_returnSceneName != null)
				{
					CharacterCardPowUpGUI.s_returnSceneName = "Character_TopDumy";
				}
				else
				{
					CharacterCardPowUpGUI.s_returnSceneName = "Character_Top";
				}
				CharacterCardPowUpGUI.s_CardPowUpMode = CharacterCardPowUpGUI.CardPowUpMode.CPM_POWERUP;
				SceneManager.LoadScene("CharacterCardPowUp");
				break;
			case CharacterTopDumyMode.CTD_TOKUSEIUP:
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MyPageV2Kicker";
				if (s_returnSceneName != null)
				{
					CharacterCardPowUpGUI.s_returnSceneName = "Character_TopDumy";
				}
				else
				{
					CharacterCardPowUpGUI.s_returnSceneName = "Character_Top";
				}
				CharacterCardPowUpGUI.s_CardPowUpMode = CharacterCardPowUpGUI.CardPowUpMode.CPM_TOKUSEIUP;
				SceneManager.LoadScene("CharacterCardPowUp");
				break;
			case CharacterTopDumyMode.CTD_SALE:
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MyPageV2Kicker";
				if (s_returnSceneName != null)
				{
					CharacterCardSale.s_returnSceneName = "Character_TopDumy";
				}
				else
				{
					CharacterCardSale.s_returnSceneName = "Character_Top";
				}
				SceneManager.LoadScene("CharacterCardSale");
				break;
			case CharacterTopDumyMode.CTD_CADEDIT:
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MyPageV2Kicker";
				// Yields each frame until LoadingTC reports that it is running, then defers the
				// scene change into the EndTC callback.
				while (!LoadingTC.s_inst.IsExec())
				{
					yield return 0;
				}
				LoadingTC.s_inst.EndTC(() => {
					CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_CADEDIT;
					SceneManager.LoadScene("CardSort");
				});
				break;
			// Depot modes keep the additively loaded card-select scene. After the transition they
			// switch its list mode, turn on its camera, destroy this object and add the depot
			// editor scene. If the card-select object is missing, nothing is loaded.
			case CharacterTopDumyMode.CTD_DEPOTIN:
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MenuTop2";
				if (s_returnSceneName != null)
				{
					CharacterCardSale.s_returnSceneName = "Character_TopDumy";
				}
				else
				{
					CharacterCardSale.s_returnSceneName = "Character_Top";
				}

				while (!LoadingTC.s_inst.IsExec())
				{
					yield return 0;
				}
				LoadingTC.s_inst.EndTC(() => {
					GameObject cCSGO = GameObject.Find("Character_CardSelect");
					if (cCSGO != null)
					{
						ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Depot);
						Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_DEPOTIN;
						Character_CardSelect charselect = cCSGO.GetComponent<Character_CardSelect>();
						charselect.gameObject.SendMessage("NGUCameraON", Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
						Destroy(gameObject);
						SceneManager.LoadScene("Character_DepotEdit", LoadSceneMode.Additive);
					}
				});
				break;
			case CharacterTopDumyMode.CTD_DEPOTOUT:
				Character_Top.s_CharacterTopMode = Character_Top.CharacterTopMode.CTM_DECK;
				Character_Top.s_returnSceneName = "MenuTop2";
				if (s_returnSceneName != null)
				{
					CharacterCardSale.s_returnSceneName = "Character_TopDumy";
				}
				else
				{
					CharacterCardSale.s_returnSceneName = "Character_Top";
				}

				while (!LoadingTC.s_inst.IsExec())
				{
					yield return 0;
				}
				LoadingTC.s_inst.EndTC(() => {
					GameObject cCSGO = GameObject.Find("Character_CardSelect");
					if (cCSGO != null)
					{
						ShortCutCtrl.SetLocation(ShortCutCtrl.Location.Depot);
						Character_CardSelect.s_ListMode = Character_CardSelect.ListMode.LM_DEPOTOUT;
						Character_CardSelect charselect = cCSGO.GetComponent<Character_CardSelect>();
						charselect.gameObject.SendMessage("NGUCameraON", Character_CardDetail.CardDetailTutorialMode.CTM_NORMAL);
						Destroy(gameObject);
						SceneManager.LoadScene("Character_DepotEdit", LoadSceneMode.Additive);
					}
				});
				break;
		}
	}

	public void init()
	{
		StartCoroutine(this._init());
	}

	// Use this for initialization
	void Start ()
	{
		// Clears the saved support-select scroll position each time this scene starts.
		PlayerPrefs.DeleteKey("SupportSelectScroll");
		if (s_characterTopDumyMode != CharacterTopDumyMode.CTD_RETURN &&
			s_characterTopDumyMode != CharacterTopDumyMode.CTD_RETURN_SC)
		{
			// Forward modes discard any previous deck text before the reload.
			TeamInfo.jsontext = null;
			this.init();
		}
		else
		{
			isReturnOK = true;
			// Return modes skip the reload; the fade started here gates the return step in Update.
			SceneLoader.s_inst.FadeOut(0.2f);
		}
		GuideWin.DestWinChara(true);
	}

	// Update is called once per frame
	void Update ()
	{
		// The flag is cleared before dispatch, so the return step runs once and later frames do
		// nothing.
		if (isReturnOK && !SceneLoader.s_inst.IsFadeExec())
		{
			isReturnOK = false;
			GameObject go = GameObject.Find("Character_CardSelect");
			if (go != null)
				go.SendMessage("returnDestroy", gameObject);
			else returnPage(null);
		}
	}

	/// <summary>
	/// Destroys the given object if there is one and drops team info. It then leaves through
	/// ShortCutCtrl.Jump for CTD_RETURN_SC, or by loading s_returnSceneName in any other mode. The
	/// mode is reset to CTD_NONE in both branches.
	/// </summary>
	public void returnPage(GameObject go)
	{
		if(go != null)
			Destroy(go);

		TeamInfo.s_inst.TeamInfoDelete();
		if (s_characterTopDumyMode == CharacterTopDumyMode.CTD_RETURN_SC)
		{
			s_characterTopDumyMode = CharacterTopDumyMode.CTD_NONE;
			ShortCutCtrl.Jump();
		}
		else
		{
			s_characterTopDumyMode = CharacterTopDumyMode.CTD_NONE;
			SceneManager.LoadScene(s_returnSceneName);
		}
		// Cleared after use, so the next entry into this scene starts with no return target and
		// the forwarded screens return to Character_Top.
		s_returnSceneName = null;
	}
}
