/*
 * BMManager links Unity assets to a per-platform native effect plugin and owns the caches that let
 * effects share loaded data. CreatePlugin picks a plugin for the running platform and initializes
 * it. LoadBinary reads a bmb asset, registers its textures, model textures and models with the
 * plugin by name, and instantiates any referenced bmsln prefabs. CreateEffect then asks the plugin
 * for a native effect handle. Binaries, textures and models are cached by name and counted with
 * Retain/Release, and ReleaseEffect and ReleaseBinary undo the registrations. Every path that
 * touches Plugin needs CreatePlugin to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Fenvarex.bm3core.resource;
using UnityBishamon;

public class BMManager : BMObject, IBMSystem {

    /// <summary>
    /// Passed by CreatePlugin to InitializeSystem as the plugin's generation scale.
    /// </summary>
    const float MaxGenerateScale = 1.0f;
    /// <summary>
    /// Set by Terminate and cleared at the end of CreatePlugin. While it is set, CreatePlugin
    /// initializes again and ReleaseEffect skips the native release call.
    /// </summary>
    bool isTerminatedSystem = false;

    /// <summary>
    /// Gets the singleton instance of the BMManager.
    /// </summary>
    private static BMManager instance = new BMManager();
    /// <summary>
    /// The instance is built when the class loads. The constructor is public, but CreatePlugin
    /// checks and initializes Instance, not the object it is called on.
    /// </summary>
    public  static BMManager Instance { get { return instance; } }

    /// <summary>
    /// Assigned only in Initialize and null before it. Loading, creating or releasing effects
    /// before CreatePlugin would dereference null.
    /// </summary>
    BMPlugin plugin;
	public string DatabaseName = "BishamonData";
    public BMPlugin Plugin { get { return plugin; } }

    public BMManager()
	{

	}

    #region Binaries
    /// <summary>
    /// Keyed by the bmb asset name, so a second load of the same asset retains the cached binary
    /// instead of reading it again.
    /// </summary>
    private Dictionary<string, BMBinary> binaries = new Dictionary<string, BMBinary>();
    /// <summary>
    /// Shared across all binaries and keyed by the texture name in the bmb. Two effects naming the
    /// same texture get whichever texture was registered first.
    /// </summary>
    private Dictionary<string, BMTexture> textures = new Dictionary<string, BMTexture>();
    private Dictionary<string, BMModel> models = new Dictionary<string, BMModel>();
    #endregion

    /// <summary>
    /// Clones the prefab and returns the BishamonEffect found in its children, or null. SelfPrefab
    /// records the clone root so DestroyEffect can remove the whole clone, and startOnOnce becomes
    /// IsActivation.
    /// </summary>
    public IBMEffect CreateEffect(GameObject bmPrefab, GameObject parent, bool startOnOnce = true)
    {
        // Create Clone.
        GameObject prefab = null;
        if (parent == null)
        {
            prefab = UnityEngine.Object.Instantiate(bmPrefab) as GameObject;
        }
        else
        {
            // Spawns at the parent's world pose before parenting, so the clone ends up with zero
            // local position and identity local rotation under the parent.
            prefab = UnityEngine.Object.Instantiate(bmPrefab, parent.transform.position, parent.transform.rotation) as GameObject;
        }

        if(prefab != null)
        {
            if (parent != null)
            {
                prefab.transform.parent = parent.transform;
            }

            // Find BishamonEffect
            IBMEffect effect = prefab.GetComponentInChildren<BishamonEffect>();
            if(effect != null)
            {
                effect.SelfPrefab = prefab;
                effect.IsActivation = startOnOnce;
            }

            // May be null when the clone has no BishamonEffect. The clone is still left in the
            // scene.
            return effect;
        }

        return null;
    }

    /// <summary>
    /// Destroys the recorded clone root immediately, not at the end of the frame. Nothing happens
    /// if the effect or its SelfPrefab is null.
    /// </summary>
    public void DestroyEffect(IBMEffect effect)
    {
        if (effect != null && effect.SelfPrefab != null)
        {
            // Destroy
            UnityEngine.Object.DestroyImmediate(effect.SelfPrefab);
        }
    }

	public void CreatePlugin()
	{
		// The plugin is initialized once, and again after Terminate. A false result, including a failed InitializeSystem
		// on a listed platform, is logged as an unsupported platform.
		if (Instance.Plugin == null || isTerminatedSystem)
		{
			float maxGenerateScale = MaxGenerateScale;
			// 8 * 1024 * 1024 = 8,388,608.
			int maxVertexBufferSize = 8 * 1024 * 1024; // 8M

			bool isSuccess = false;
            // Any platform not listed leaves isSuccess false and the plugin unassigned, which logs
            // the unsupported-platform error.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    isSuccess = Instance.Initialize(maxGenerateScale, maxVertexBufferSize, new BMPluginAndroid());
                    break;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WindowsEditor:
                    isSuccess = Instance.Initialize(maxGenerateScale, maxVertexBufferSize, new BMPluginWIN());
                    break;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXWebPlayer:
                    isSuccess = Instance.Initialize(maxGenerateScale, maxVertexBufferSize, new BMPluginOSX());
                    break;
                default:
                    break;
            }

			if (!isSuccess)
			{
				Debug.LogError("ERROR : BISHAMON : Unsupported platform!! " + Application.platform.ToString());
			}
		}

        // Cleared even when initialization failed or was skipped.
        isTerminatedSystem = false;
    }

    public bool Initialize(float maxGenerateScale, int maxVertexBufferSize, BMPlugin plugin)
    {
        // The plugin is stored before InitializeSystem runs, so it stays set even on failure. A
        // later CreatePlugin then skips re-initialization unless Terminate ran.
        this.plugin = plugin;
        return Plugin.InitializeSystem(maxGenerateScale, maxVertexBufferSize);
    }

    /// <summary>
    /// Does nothing without a plugin. It does not empty the binary, texture or model caches.
    /// </summary>
    public void Terminate()
    {
        if (Plugin != null)
        {
            Plugin.FinalizeSystem();
            isTerminatedSystem = true;
        }
    }

    public void ReleaseAll()
    {
    }

    /// <summary>
    /// Create the effect.
    /// </summary>
    public BMEffect CreateEffect(BMBinary binary)
    {
        BMEffect effect = new BMEffect();
        // Create Effect
        System.IntPtr handle = Plugin.CreateEffect(binary.Handle);
        // Returns null if the plugin gives no handle. The new BMEffect is simply dropped.
        if (handle == System.IntPtr.Zero) return null;
        // Setup
        effect.OnCreate(binary, handle, binary.BinaryName);
        return effect;
    }

    /// <summary>
    /// LoadBinary either loads the binary or retains a cached one, and the overload above creates
    /// the effect from it.
    /// </summary>
    public BMEffect CreateEffect(GameObject effectObj, TextAsset bmbAsset,
        IList<Texture2D> listTexture, IList<TextAsset> listModel, IList<GameObject> listBmsln)
    {
        // Read Binary
        BMBinary binary = LoadBinary(effectObj, bmbAsset, listTexture, listModel, listBmsln);
        if (binary == null) return null;


        return CreateEffect(binary);
    }

    /// <summary>
    /// Destroy the effect.
    /// </summary>
    public void ReleaseEffect(BMEffect effect)
    {
        // Binary and handle are read before OnDestroy and Release run on the effect.
        BMBinary binary = effect.Binary;

        // Effect
        System.IntPtr handle = effect.Handle;
        effect.OnDestroy();
        effect.Release();

        // After Terminate the native system is finalized, so only the managed side is released.
        // The binary is still released from the caches.
        if (!isTerminatedSystem)
        {
            Plugin.ReleaseEffect(handle);
        }
        
        // Release Binary
        ReleaseBinary(binary);
    }

    public BMBinary LoadBinary(GameObject effectObj)
    {
        if (effectObj != null)
        {
            BishamonEffect effect = effectObj.GetComponentInChildren<BishamonEffect>();
            if (effect != null)
            {
                return LoadBinary(effectObj, effect.BmbAsset, effect.Textures, effect.Models, effect.Bmslns);
            }
            else
            {
                Debug.LogWarning("ERROR:Couldn't load : " + effectObj.name);
            }
        }

        return null;
    }

    /// <summary>
    /// On a cache hit the binary is retained and the passed lists are ignored.
    /// </summary>
    public BMBinary LoadBinary(GameObject effectObj, TextAsset bmbAsset,
        IList<Texture2D> listTexture, IList<TextAsset> listModel, IList<GameObject> listBmsln)
    {
        string bmb = bmbAsset.name;
        if (binaries.ContainsKey(bmb))
        {
            binaries[bmb].Retain();
            return binaries[bmb];
        }

        // -----------------------------------------
        // Create binary data
        BMBinary binary = new BMBinary();
        binary.Load(bmbAsset);
        // If the image cannot be read, the method returns null and nothing is cached or
        // registered.
        if (binary.Image == null) return null;

        // -----------------------------------------
        // Register texture and model resources
        // Register texture resource
        BmbRoot root = BmbRoot.Create(binary.Image);
        int textureCount = root.TextureCount;
        // listTexture is read in the same order as the bmb's texture names. A missing or short
        // list only logs a warning per name and loading continues.
        for (int i = 0; i < textureCount; ++i)
        {
            string name = root.TextureNameFromIndex(i);
            BMTexture bmTexture = null;
            if (listTexture != null && i < listTexture.Count)
            {
                Texture2D texture = listTexture[i];
                bmTexture = RegisterTexture(name, texture);
            }
            if (bmTexture != null)
            {
                Plugin.ResourceRegisterTexture(name, bmTexture.Handle);
            }
            else
            {
                Debug.LogWarning("ERROR:Couldn't read model texture : " + name);
            }
        }

        int modelTextureCount = root.ModelTextureCount;
        for (int i = 0; i < modelTextureCount; ++i)
        {
            string name = root.ModelTextureNameFromIndex(i);
            // Model textures follow the plain textures in the same list. For example, with
            // TextureCount 3, model texture i = 1 reads listTexture[4].
            int ti = i + root.TextureCount;
            BMTexture bmTexture = null;
            if (listTexture != null && ti < listTexture.Count)
            {
                Texture2D texture = listTexture[ti];
                bmTexture = RegisterTexture(name, texture);
            }
            if (bmTexture != null)
            {
                Plugin.ResourceRegisterTexture(name, bmTexture.Handle);
            }
            else
            {
                Debug.LogWarning("ERROR:Couldn't read model texture : " + name);
            }            
        }

        // Register model resource
        int modelCount = root.ModelCount;
        for (int i = 0; i < modelCount; ++i)
        {
            string name = root.ModelNameFromIndex(i);
            BMModel bmModel = null;
            if (listModel != null && i < listModel.Count)
            {
                TextAsset modelAsset = listModel[i];
                bmModel = RegisterModel(name, modelAsset);
            }
            if (bmModel != null)
            {
                Plugin.ResourceRegisterModel(name, bmModel.Handle);
            }
            else
            {
                Debug.LogWarning("ERROR:Couldn't read model : " + name);
            }
        }

        // Register reference bmsln
        int bmslnCount = root.BmslnCount;
        // Each referenced bmsln prefab is cloned as a child of effectObj and started at once. The
        // returned effect is not kept.
        for (int i = 0; i < bmslnCount; ++i)
        {
            string name = root.BmslnNameFromIndex(i);
            IBMEffect effect = null;
            if (listBmsln != null && i < listBmsln.Count)
            {
                effect = CreateEffect(listBmsln[i], effectObj);
            }
            if(effect == null)
            {
                Debug.LogWarning("ERROR:Couldn't read referenced bmsln : " + name);
            }
        }

        // register and return
        binaries.Add(bmb, binary);
        return binary;
    }

    /// <summary>
    /// A cache hit retains the existing texture. Otherwise the new entry is cached before Load, so
    /// the result is never null and the caller's warning fires only when the list lacks the index.
    /// </summary>
    private BMTexture RegisterTexture(string name, Texture2D texture_obj)
    {
        if (textures.ContainsKey(name))
        {
            textures[name].Retain();
            return textures[name];
        }

        BMTexture bmTexture = new BMTexture();
        textures.Add(name, bmTexture);
        bmTexture.Load(texture_obj);

        return bmTexture;
    }

    private BMModel RegisterModel(string name, TextAsset modelAsset)
    {
        if (models.ContainsKey(name))
        {
            models[name].Retain();
            return models[name];
        }

        BMModel bmModel = new BMModel();
        models.Add(name, bmModel);
        bmModel.Load(modelAsset);

        return bmModel;
    }

    /// <summary>
    /// Looks the binary up by the bmb asset name of the prefab's BishamonEffect. It does nothing if
    /// that binary is not cached.
    /// </summary>
    public void ReleaseBinary(GameObject prefab)
    {
        if (prefab != null)
        {
            BishamonEffect effect = prefab.GetComponentInChildren<BishamonEffect>();
            if (effect != null)
            {
                // Find for bmb
                string bmb = effect.BmbAsset.name;
                if (binaries.ContainsKey(bmb))
                {
                    ReleaseBinary(binaries[bmb]);
                }
            }
        }
    }

    /// <summary>
    /// Releases the binary on memory.
    /// </summary>
    public void ReleaseBinary(BMBinary binary)
    {
        if (binary == null) return;

        // See if there is more than one users
        if (binary.RetainCount() > 1)
        {
            binary.Release();
            return;
        }

        // Release resource used by this effect
        // Release textures
        BmbRoot root = BmbRoot.Create(binary.Image);
        int textureCount = root.TextureCount;
        for (int i = 0; i < textureCount; ++i)
        {
            string name = root.TextureNameFromIndex(i);
            if (textures.ContainsKey(name))
            {
                BMTexture bmTexture = textures[name];
                if (bmTexture != null)
                {
                    // Unregistered and removed from the cache only for the last holder. For
                    // example, a texture shared by two binaries (count 2) is just released to 1
                    // here and stays registered.
                    if (bmTexture.RetainCount() == 1)
                    {
                        Plugin.ResourceUnregisterTexture(name);
                        textures.Remove(name);
                    }
                    bmTexture.Release();
                }
            }
        }

        // The same rule applied to the model texture names.
        textureCount = root.ModelTextureCount;
        for (int i = 0; i < textureCount; ++i)
        {
            string name = root.ModelTextureNameFromIndex(i);
            if (textures.ContainsKey(name))
            {
                BMTexture bmTexture = textures[name];
                if (bmTexture != null)
                {
                    if (bmTexture.RetainCount() == 1)
                    {
                        Plugin.ResourceUnregisterTexture(name);
                        textures.Remove(name);
                    }
                    bmTexture.Release();
                }
            }
        }

        // Release model
        int modelCount = root.ModelCount;
        for (int i = 0; i < modelCount; ++i)
        {
            string name = root.ModelNameFromIndex(i);
            if (models.ContainsKey(name))
            {
                BMModel bmModel = models[name];
                if (bmModel != null)
                {
                    if (bmModel.RetainCount() == 1)
                    {
                        Plugin.ResourceUnregisterModel(name);
                        models.Remove(name);
                    }
                    bmModel.Release();
                }
            }
        }

        // Release bmb
        binaries.Remove(binary.BinaryName);
        binary.Release();
    }

}
