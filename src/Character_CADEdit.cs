/*
 * Loads the character detail scene on top of this one. When a card detail closes, it fades out and
 * goes to CardSort in CAD edit mode, or by shortcut to Character_TopDumy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Boomlagoon.JSON;

public class Character_CADEdit : MonoBehaviour
{

	void Start()
	{
		SceneManager.LoadScene("Character_CharaDetail3", LoadSceneMode.Additive);
	}

	void Update()
	{
	}

	/// <summary>
	/// Waits for the fade to finish. For "shortcut", it also waits for TeamInfoUpload, then loads
	/// Character_TopDumy in shortcut-return mode.
	/// </summary>
	IEnumerator GotoSceneWhthFade(string name)
	{
		SceneLoader.s_inst.FadeOut(0.2f);
		while (SceneLoader.s_inst.IsFadeExec())
		{
			yield return null;
		}

		if (name == "shortcut")
		{
			bool isEnd = false;
			TeamInfo.s_inst.TeamInfoUpload(() => { isEnd = true; });
			while (! isEnd)
			{
				yield return null;
			}
			Character_TopDumy.s_characterTopDumyMode = Character_TopDumy.CharacterTopDumyMode.CTD_RETURN_SC;
			name = "Character_TopDumy";
		}

		SceneManager.LoadScene(name);
		yield break;
	}

	void OnCloseCardDetail(GameObject go)
	{
		CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_CADEDIT;
		StartCoroutine(GotoSceneWhthFade("CardSort"));
	}


	void OnCloseCardDetailSC(GameObject go)
	{
		CardSort.s_CardSortMode = CardSort.CharaSelectMode.CM_CADEDIT;
		StartCoroutine(GotoSceneWhthFade("shortcut"));
	}


}
