/// <summary>
/// SimpleAssetContainer
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SimpleAssetContainer : MonoBehaviour
{
    public string	m_name	= null;				//!<	名称
    public GameObject m_go	= null;				//!< ロードアセット
    /// <summary>
    /// Count of reservations taken through Reserve and consumed by later loads or unloads.
    /// </summary>
    public int		m_reserve = 0;				//!< reserve
    /// <summary>
    /// Count of loads holding this container; Unload keeps it while this or m_reserve is above
    /// zero.
    /// </summary>
    public int		m_sema = 0;					//!< セマフォ

    void OnDestroy()
    {
        // Destroying the container also destroys the instance it loaded.
        if (m_go != null)
        {
            Object.Destroy(m_go);
            m_go = null;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

}

/// <summary>
/// SimpleAssetManager
/// </summary>
public class SimpleAssetManager : MonoBehaviour
{
    public Dictionary<string, SimpleAssetContainer> m_files;	//!< 管理アセット群
    public GameObject		m_assetContainerPrefab = null;	//!< ロード用プレハブ

    void OnDestroy()
    {
        m_files.Clear();
        m_files = null;

        m_assetContainerPrefab = null;  //prefabはここで解放してはいけない
    }

    void Awake()
    {
        m_files = new Dictionary<string, SimpleAssetContainer>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public SimpleAssetContainer Find(string key)
    {
        SimpleAssetContainer p = null;
        if (m_files.TryGetValue(key, out p))
        {
            return p;
        }
        return null;
    }

    /// <summary>
    /// Each call drops one load, or one reservation when no loads remain; e.g. m_sema 2 and
    /// m_reserve 1 become m_sema 1 and the container stays. At zero for both, or with force, it is
    /// removed and destroyed; otherwise passing its own instance renames it back to m_name and
    /// returns false. A missing key returns true.
    /// </summary>
    public bool Unload(string key, GameObject go, bool force = false)
    {
        bool bRet = true;
        SimpleAssetContainer p = Find(key);
        if (p != null)
        {
            if (p.m_sema > 0)
            {
                p.m_sema--;
            }
            else if (p.m_reserve > 0)
            {
                p.m_reserve--;
            }

            if (force || (p.m_sema <= 0 && p.m_reserve <= 0))
            {
                m_files.Remove(key);
                // Destroying the container's GameObject runs its OnDestroy, which destroys the
                // loaded instance.
                DestroyImmediate(p.gameObject);
                p = null;
            }
            else if (p.m_go == go)
            {
                p.m_go.name = p.m_name;
                bRet = false;
            }
        }
        return bRet;
    }

    /// <summary>
    /// Unknown keys are ignored, so a reservation only counts once the asset is registered.
    /// </summary>
    public void Reserve(string key)
    {
        SimpleAssetContainer mp = Find(key);
        if (mp != null)
        {
            mp.m_reserve++;
        }
    }

    SimpleAssetContainer CreateContainer()
    {
        GameObject go = Instantiate(m_assetContainerPrefab) as GameObject;
        BUtil.Nest(gameObject, go);

        SimpleAssetContainer p = go.GetComponent<SimpleAssetContainer>();
        // Starts at 1 for the load that creates it.
        p.m_sema = 1;
        p.m_reserve = 0;
        return p;
    }

    /// <summary>
    /// Coroutine that loads the bundle through SceneLoader only when the key is unknown. It then
    /// either counts one more load on the existing container or instantiates SceneLoader's loaded
    /// asset into a new one. Two loads of one key give m_sema 2, so two Unload calls remove it.
    /// </summary>
    public IEnumerator LoadAssetBundle2(string assetBundleName)
    {
        TimeKeeper2.BeginSample("LoadAssetBundle:" + assetBundleName);
        SimpleAssetContainer p = Find(assetBundleName);
        if (p == null)
        {
            yield return (StartCoroutine(SceneLoader.s_inst.LoadAsset<GameObject>(assetBundleName, null)));
            // Another load of the same key may have registered it while this one waited.
            p = Find(assetBundleName);
        }
        if (p != null)
        {
            // A repeated load takes over one outstanding reservation.
            p.m_sema++;
            if (p.m_reserve > 0)
            {
                p.m_reserve--;
            }
        }
        else
        {
            Battle.Log(Battle.LogLevel.INFO, "BattleCtrl2.LoadAssetBundle:" + assetBundleName);
            p = CreateContainer();
            p.m_name = assetBundleName;
            p.m_go = Instantiate(SceneLoader.s_inst.loadedAsset) as GameObject;
            p.m_go.name = assetBundleName;
            m_files.Add(assetBundleName, p);
            Battle.Log(Battle.LogLevel.INFO, "SimpleAssetManager.LoadAssetBundle:" + p.m_name);
        }
        TimeKeeper2.EndSample("LoadAssetBundle:" + assetBundleName);
    }
}
