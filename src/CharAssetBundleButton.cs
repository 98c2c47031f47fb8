/*
 * Forwards UI button and input-field events to a CharAssetBundleLoaderPro. Each handler calls the
 * matching method on pro and does nothing when pro is unassigned. It holds no state of its own, so
 * rules such as ignoring navigation during a load are kept by pro.
 */
using UnityEngine;

public class CharAssetBundleButton : MonoBehaviour
{
	// PROクラス
	public CharAssetBundleLoaderPro	pro;
	
	/// <summary>
	/// 再読み込み
	/// </summary>
	public void OnUpdateClick()
	{
		if ( pro != null )
		{
			pro.OnUpdateData();
		}
	}
	
	/// <summary>
	/// キャラ選択
	/// </summary>
	public void OnNextClick()
	{
		if ( pro != null )
		{
			pro.OnNextData();
		}
	}
	
	/// <summary>
	/// pro wraps the index, so pressing this on the first model moves to the last.
	/// </summary>
	public void OnPrevClick()
	{
		if ( pro != null )
		{
			pro.OnPrevData();
		}
	}
	
	/// <summary>
	/// モーション番号
	/// </summary>
	public void OnPoseChanged()
	{
		if ( pro != null )
		{
			pro.OnPoseChanged();
		}
	}
	
	/// <summary>
	/// Only raises the number in the motion field; the pose reaches the model when OnPoseChanged or
	/// OnPlayClick runs.
	/// </summary>
	public void OnNextPoseClick()
	{
		if ( pro != null )
		{
			pro.OnNextPose();
		}
	}
	
	public void OnPrevPoseClick()
	{
		if ( pro != null )
		{
			pro.OnPrevPose();
		}
	}
	
	/// <summary>
	/// 表情番号
	/// </summary>
	public void OnFaceChanged()
	{
		if ( pro != null )
		{
			pro.OnFaceChanged();
		}
	}
	
	public void OnNextFaceClick()
	{
		if ( pro != null )
		{
			pro.OnNextFace();
		}
	}
	
	public void OnPrevFaceClick()
	{
		if ( pro != null )
		{
			pro.OnPrevFace();
		}
	}
	
	public void OnPlayClick()
	{
		if ( pro != null )
		{
			pro.OnPlay();
		}
	}
	
	/// <summary>
	/// 性別
	/// </summary>
	public void OnFemaleClick()
	{
		if ( pro != null )
		{
			pro.OnFemale();
		}
	}
	
	public void OnMaleClick()
	{
		if ( pro != null )
		{
			pro.OnMale();
		}
	}
	
	/// <summary>
	/// MAGIC
	/// </summary>
	public void OnCutInNextClick()
	{
		if ( pro != null )
		{
			pro.OnCutInNext();
		}
	}
	
	public void OnCutInPrevClick()
	{
		if ( pro != null )
		{
			pro.OnCutInPrev();
		}
	}
	
	/// <summary>
	/// pro ignores this while a cut-in is already playing.
	/// </summary>
	public void OnCutInClick()
	{
		if ( pro != null )
		{
			pro.OnCutInPlay();
		}
	}
	
	/// <summary>
	/// 表示切り替え
	/// </summary>
	public void OnDisplayClick()
	{
		if ( pro != null )
		{
			pro.OnDisplay();
		}
	}

	/// <summary>
	/// 一時停止
	/// </summary>
	public void OnPauseClick()
	{
		if ( pro != null )
		{
			pro.OnPause();
		}
	}

	/// <summary>
	/// コマ送り
	/// </summary>
	public void OnFrameClick()
	{
		// Has an effect only while paused: time runs briefly, then freezes again.
		if ( pro != null )
		{
			pro.OnFrame();
		}
	}
}
