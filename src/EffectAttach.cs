/*
 * Spawns a named effect through BishamonMan.EffectOn and keeps it going, driven each frame by
 * Update comparing the requested flag m_play with the actual flag m_playing. Play and PlayGroup
 * only record the request and link options, so the spawn happens on the next Update rather than in
 * the call. A Loop effect re-spawns every m_loopFrame/30 seconds, while a OneShot clears both
 * flags after one spawn. The static helpers apply Play or Stop to every EffectAttach under a
 * GameObject, filtered by group when the group is zero or more.
 */
using UnityEngine;

public class EffectAttach : MonoBehaviour
{
    public enum PlayType
    {
        OneShot,
        Loop,
    }
    [SerializeField]
    private string m_effectName;
    [SerializeField]
    private PlayType m_playType;
    /// <summary>
    /// Loop interval counted at 30 per second, so 60 re-spawns every 2 seconds.
    /// </summary>
    [SerializeField]
    private int m_loopFrame;
    [SerializeField]
    private int m_playGroup;

    private bool m_noLink;
    private GameObject m_noLinkParent;

    [SerializeField]
    private bool m_play;        // inspector 用
    /// <summary>
    /// Stays true only while a Loop effect is running, so it differs from m_play exactly when
    /// Update must start or stop.
    /// </summary>
    private bool m_playing;
    private float m_loopTime;
    /// <summary>
    /// Offsets for the spawned effect, set to an identity transform in Awake.
    /// </summary>
    private Vector3 m_orgPos;
    private Quaternion m_orgRot;
    private Vector3 m_orgScale;

    void OnDestroy()
    {
        m_noLinkParent = null;
    }

    void Awake()
    {
        m_orgPos = Vector3.zero;
        m_orgRot = Quaternion.identity;
        m_orgScale = Vector3.one;
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Play sets m_playing false, so this mismatch makes the next frame spawn even when a loop
        // is already running.
        if (m_play != m_playing)
        {
            if (m_play)
            {
                _Play();
            }
            else
            {
                Stop();
            }
        }
        if (m_playType == PlayType.Loop && m_playing)
        {
            m_loopTime += Time.deltaTime;
            // With m_loopFrame 15 this fires once 0.5 s has built up, and _Play sets the timer
            // back to zero; a value of 0 or less re-spawns every frame.
            if (m_loopTime >= (float)m_loopFrame / 30.0f)
            {
                _Play();
            }
        }
    }
    private void _Play()
    {
        // The flags are left unchanged, so while m_play is set Update calls this again on the next
        // frame.
        if (string.IsNullOrEmpty(m_effectName))
        {
            return;
        }
        GameObject go = BishamonMan.EffectOn(m_effectName, gameObject, m_noLink);
        if (go == null)
        {
            Stop();
            return;
        }
        // Only the scale is set on this path, so position and rotation stay where EffectOn put
        // them.
        if (m_noLink && m_noLinkParent != null)
        {
            go.transform.parent = m_noLinkParent.transform;
            go.transform.localScale = BUtil.Clone(m_orgScale);
        }
        else
        {
            go.transform.localPosition = BUtil.Clone(m_orgPos);
            go.transform.localRotation = BUtil.Clone(m_orgRot);
            go.transform.localScale = BUtil.Clone(m_orgScale);
        }

        if (go == null)
        {
            Stop();
            return;
        }
        m_loopTime = 0.0f;
        // Loop keeps both flags true so Update keeps timing; OneShot makes them equal and false,
        // so Update does nothing more.
        if (m_playType == PlayType.Loop)
        {
            m_play = m_playing = true;
        }
        else
        {
            m_play = m_playing = false;
        }
    }

    public void Play(bool nolink = false, GameObject nolinkParent = null)
    {
        m_play = true;
        m_playing = false;
        m_noLink = nolink;
        m_noLinkParent = nolinkParent;
    }
    public void PlayGroup(int group, bool nolink, GameObject nolinkParent)
    {
        if (group != m_playGroup)
        {
            return;
        }
        Play(nolink, nolinkParent);
    }
    public void Stop()
    {
        m_play = m_playing = false;
    }
    public void StopGroup(int group)
    {
        if (group != m_playGroup)
        {
            return;
        }
        Stop();
    }
	/// <summary>
	/// Also true for a request that has not spawned yet.
	/// </summary>
	public bool IsPlaying() {
		return m_play || m_playing;
	}

    static public void PlayInChildren(GameObject go, int group,bool nolink = false,GameObject nolinkParent = null)
    {
        EffectAttach[] effs = go.GetComponentsInChildren<EffectAttach>();
        if (effs != null)
        {
            foreach (EffectAttach i in effs)
            {
                // A negative group ignores m_playGroup and plays every component found.
                if (group >= 0)
                {
                    i.PlayGroup(group,nolink,nolinkParent);
                }
                else
                {
                    i.Play(nolink,nolinkParent);
                }
            }
        }
    }

    static public void StopInChildren(GameObject go, int group = -1)
    {
        EffectAttach[] effs = go.GetComponentsInChildren<EffectAttach>();
        if (effs != null)
        {
            foreach (EffectAttach i in effs)
            {
                if (group >= 0)
                {
                    i.StopGroup(group);
                }
                else
                {
                    i.Stop();
                }
            }
        }
    }

}
