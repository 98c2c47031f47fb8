/*
 * Pauses and resumes every Animation under this object when bStop changes, and while running feeds
 * elapsed time to shaders through the global _SDBGTime vector. bStop_w holds the last applied
 * state, so the toggle work runs once per change, not every frame. saveParam remembers which
 * states were playing, so only those are re-enabled.
 */
using UnityEngine;
using System.Collections.Generic;
public class SDBGCtrl : MonoBehaviour {
	
	Animation[] anims;
	public bool bStop;
	private bool bStop_w;
	private float bgtc;
	
	private Dictionary<Animation, HashSet<string>> saveParam = new Dictionary<Animation, HashSet<string>>();

	void OnDestroy()
	{
		anims = null;
		foreach(var param in saveParam)
		{
			param.Value.Clear();
		}
		saveParam.Clear();
		saveParam = null;
	}

	void Awake() {
		
	}

	// Use this for initialization
	void Start () {
		anims = this.gameObject.GetComponentsInChildren<Animation>();
		bgtc = 0;
	}

	// Update is called once per frame
	void Update () {
		if( bStop_w != bStop )
		{
			if(bStop)
			{
				//アニメOFF
				foreach( Animation anim in anims )
				{
					HashSet<string> hash = new HashSet<string>();
					foreach( AnimationState state in anim )
					{
						if( state.enabled == true )
						{
							hash.Add( state.name );
							state.enabled = false;
						}
					}
					saveParam.Add(anim, hash);
				}
			}
			else
			{
				//アニメON
				foreach( Animation anim in anims )
				{
					HashSet<string> hash = new HashSet<string>();
					if( saveParam.TryGetValue( anim, out hash ) )
					{
						foreach(var key in hash)
						{
							//enabledでは再生ポイントが初期化されるらしい
							anim[key].enabled = true;
						}
					}
				}
				
				foreach(var param in saveParam)
				{
					param.Value.Clear();
				}
				
				saveParam.Clear();
			}
			
			bStop_w = bStop;
		}
		
		if(bStop_w == false)
		{
			bgtc += Time.deltaTime;
			// All four components come from one counter at different rates; at 10 seconds the
			// vector is (0.5, 10, 20, 30). The counter does not advance while paused, so shader
			// time resumes where it stopped.
			Vector4 now = new Vector4( bgtc / 20, bgtc , bgtc * 2 , bgtc * 3 );
			Shader.SetGlobalVector( "_SDBGTime" , now );
		}
	}
}
