/*
 * Starts the shop through ShopInfo.LoadShopTop, naming ReturnCallbackFromShop as the method to
 * call back, and plays the BGM for where the shop was entered from. On leaving, it goes to
 * MyPageV2Kicker when the mv2kNext preference exists, and otherwise back to s_ShopLoaderFrom.
 * After the fade-out ends, Update destroys the shop object and jumps or loads the scene.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class ShopLoader : MonoBehaviour
{
    private bool isReturnOK = false;

    /// <summary>
    /// Shop sets this to "shortcut", which makes Update jump through ShortCutCtrl instead of
    /// loading a scene.
    /// </summary>
    public static string s_ShopLoaderFrom = string.Empty;

    private string sname;
    private GameObject destroyGo = null;

    public string m_BGMDataStr;

    void Start()
    {
        ShopInfo.s_inst.LoadShopTop(gameObject, "ReturnCallbackFromShop");

        switch (s_ShopLoaderFrom)
        {
        case "MyPageV2Kicker":
            SEADMan.PlayBGMDirect("sounds/bgm/mypage");
            break;
        case "GachaTop3":
            SEADMan.PlayBGMDirect("sounds/bgm/gacha");
            break;
        }
    }

    void Update()
    {
        if (isReturnOK && !SceneLoader.s_inst.IsFadeExec())
        {
            isReturnOK = false;
            if (destroyGo != null)
            {
                Destroy(destroyGo);
            }
            if (sname == "MyPageV2Kicker")
            {
                SceneLoader.s_inst.SceneName = null;
                SceneLoader.s_inst.AssetBundleNames = null;
                SceneLoader.s_inst.AdditionBuiltinScene = null;
                SceneLoader.s_inst.KickoffBuiltinScene = "MyPageV2Kicker";
                SceneLoader.s_inst.Go(true);
            }
            else if (sname == "shortcut")
            {
                ShortCutCtrl.Jump();
            }
            else
            {
                Application.LoadLevel(sname);
            }
        }
    }

    public void ReturnCallbackFromShop(GameObject go)
    {
        destroyGo = go;

        if (PlayerPrefs.HasKey("mv2kNext"))
        {
            sname = "MyPageV2Kicker";
        }
        else
        {
            sname = s_ShopLoaderFrom;
        }
        isReturnOK = true;
        SceneLoader.s_inst.FadeOut(0.2f);
    }

    public void OnClickReturn()
    {
        if (PlayerPrefs.HasKey("mv2kNext"))
        {
            sname = "MyPageV2Kicker";
        }
        else
        {
            sname = s_ShopLoaderFrom;
        }
        isReturnOK = true;
        SceneLoader.s_inst.FadeOut(0.2f);
    }
}
