/*
 * On Awake, calls SceneLoader.s_inst.GoCommentInpSelect, so this object only redirects.
 */
using UnityEngine;

public class CommentSelCtrl : MonoBehaviour
{

	void Awake ()
	{

		SceneLoader.s_inst.GoCommentInpSelect();

	}
}
