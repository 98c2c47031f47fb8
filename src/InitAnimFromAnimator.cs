/*
 * Makes this object's Animation keep animating off-screen, and InitAnime blends in the named clip
 * over half a second.
 */
using UnityEngine;

public class InitAnimFromAnimator : MonoBehaviour
{
	private Animation	anime;				// 繰り返しアニメ

	private void Awake( )
	{
		anime = this.gameObject.GetComponent("Animation") as Animation;
		anime.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	private void InitAnime( string anime_str )
	{
		anime.Blend(anime_str, 0.5f);
	}
}
