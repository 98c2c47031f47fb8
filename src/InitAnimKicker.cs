/*
 * Replays a named clip on the assigned Animation once the watched rigidbodies settle. SetInvoke
 * disables the component and schedules EnabledOn 60 seconds later, so Update only runs after that
 * delay. Update then checks every frame until each awake body is slow enough, blends the clip, and
 * disarms itself again.
 */
using UnityEngine;

public class InitAnimKicker : MonoBehaviour
{
	public Rigidbody[] watchRigidbodys = null;
	public Animation	anime = null;				// 繰り返しアニメ
	public string anime_str = null;

	/// <summary>
	/// Compared against squared speeds, so 0.5 allows a linear speed of about 0.707, and the same
	/// limit applies to angular velocity.
	/// </summary>
	float sqrMagnitude_limit = 0.5f;

	private void Awake( )
	{
		if( this.anime == null || string.IsNullOrEmpty( this.anime_str ) )
		{
			this.enabled = false;
			return;
		}

		this.anime.cullingType = AnimationCullingType.AlwaysAnimate;
		this.SetInvoke();
	}

	void SetInvoke()
	{
		this.enabled = false;
		Invoke( "EnabledOn" , 60.0f );
	}

	void EnabledOn()
	{
		this.enabled = true;
	}

	private void Update( )
	{
		if( this.watchRigidbodys != null )
		{
			foreach( Rigidbody r in this.watchRigidbodys )
			{
				if( r.IsSleeping() )	continue;
				if( r.velocity.sqrMagnitude > this.sqrMagnitude_limit )	return;
				if( r.angularVelocity.sqrMagnitude > this.sqrMagnitude_limit )	return;
			}
		}

		anime.Blend(this.anime_str, 0.5f);

		this.SetInvoke();
	}

	public void InitAnimKicker_StartExec()
	{
		this.anime.cullingType = AnimationCullingType.AlwaysAnimate;
		this.anime.Blend(this.anime_str, 0.5f);
	}

	public void InitAnimKicker_EndExec()
	{
		this.anime.cullingType = AnimationCullingType.BasedOnRenderers;
	}
}
