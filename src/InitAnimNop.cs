/*
 * Makes this object's Animation keep animating off-screen, and ignores InitAnime requests.
 */
using UnityEngine;

public class InitAnimNop : MonoBehaviour
{
	private Animation	anime;				// 繰り返しアニメ

	private void Awake( )
	{
		anime = this.gameObject.GetComponent("Animation") as Animation;
		anime.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	private void InitAnime( string anime_str )
	{
	}
}
