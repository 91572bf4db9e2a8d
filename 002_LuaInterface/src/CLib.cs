/*
 * Static Unity helpers called from game code and from Lua. They cover shader lookup with a name
 * cache, platform and network checks, layer and culling-mask edits over whole hierarchies, and
 * GBK-style text length and truncation. They also build lightmap arrays, cast rays straight down,
 * swap materials on skinned meshes (handing some steps to Lua functions through LuaProxy), make
 * square thumbnails and build "ghost" copies of a model. The downward-raycast methods write into
 * the shared static hit fields, so a reader such as GetCastHitY only makes sense after a Hit* call
 * that returned true. MakeGhost decides which parts of the copy stay visible from the tags that
 * MarkOriginalWarrior sets, so those tags must be applied to the source first.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public class CLib
{
    /// <summary>
    /// Shared output of HitJiuGuan, HitJiuGuanRoad and HitByLayerName. Each of these overwrites it,
    /// so it holds the result of whichever ran last.
    /// </summary>
    static public RaycastHit casthit = new RaycastHit();
    /// <summary>
    /// Written only by HitNav.
    /// </summary>
    static public RaycastHit hit = new RaycastHit();
    /// <summary>
    /// Written by CloseNav's NavMesh.SamplePosition call and holds the nearest navmesh point it
    /// found.
    /// </summary>
    static public NavMeshHit hit2 = new NavMeshHit();

    /// <summary>
    /// Layer indices are resolved once, when the class is first initialised, and then reused as bit
    /// shifts in the raycast masks.
    /// </summary>
    static public int mapLayer = LayerMask.NameToLayer("MapRoad");
    static public int jiuguanLayer = LayerMask.NameToLayer("JiuGuan");
    static public int jiuguanRoadLayer = LayerMask.NameToLayer("JiuGuanRoad");

    static private Dictionary<string, SkinnedMeshRenderer[]> saveSkinnedMeshRenderer = new Dictionary<string, SkinnedMeshRenderer[]>();

    /// <summary>
    /// Cache keyed by shader name and filled lazily by ShaderFind.
    /// </summary>
    static public Dictionary<string, Shader> m_ShaderList = new Dictionary<string,Shader>();
    /// <summary>
    /// Returns the cached shader if it is still alive. Otherwise it falls back to Shader.Find and
    /// caches only non-null results, so a name that is not found is searched again on every call.
    /// Unity's == treats a destroyed shader as null, so a stale cache entry is looked up again and
    /// replaced.
    /// </summary>
    public static Shader ShaderFind(string sName)
    {
        Shader shader = null;
        if (m_ShaderList.ContainsKey(sName))
            shader = m_ShaderList[sName];
        if (shader == null)
        {
            shader = Shader.Find(sName);
            if (shader != null)
                m_ShaderList[sName] = shader;
        }
        return shader;
    }

    static public bool IsMetaFile(string sName)
    {
        return sName.EndsWith(".meta");
    }

    /// <summary>
    /// Adds a new GoGC component on every call, so calling this twice on the same object leaves two
    /// components.
    /// </summary>
    public static void AddGoGC(GameObject go, int idx)
    {
        GoGC gogc = go.AddComponent<GoGC>();
        gogc.SetIdx(idx);
    }

    /// <summary>
    /// Keeps only the text after the last '/'. "a/b/c.png" gives "c.png", a path with no '/' comes
    /// back unchanged, and "a/b/" gives an empty string. Backslashes are not treated as separators.
    /// </summary>
    static public string GetNameFromDir(string sPath)
    {
        int idx = sPath.LastIndexOf("/");
        if (idx >= 0)
        {
            sPath = sPath.Substring(idx + 1);
        }
        return sPath;
    }

    static public bool IsAndroid()
    {
        if (Application.platform == RuntimePlatform.Android)
            return true;
        return false;
    }

    static public bool IsIPhone()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return true;
        return false;
    }

    /// <summary>
    /// True for the Android and iPhone players only, so running in the editor returns false even
    /// when the build target is mobile.
    /// </summary>
    static public bool IsMobile()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return true;

        if (Application.platform == RuntimePlatform.Android)
            return true;

        return false;
    }

    /// <summary>
    /// Checks the Windows player only; the editor running on Windows returns false.
    /// </summary>
    static public bool IsWindow()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer)
            return true;
        return false;
    }

    static public void SetObjLayer(GameObject ob, string name)
    {
        int layerId = LayerMask.NameToLayer(name);
        ob.layer = layerId;
        ChangeLayer(ob.transform, layerId);
    }

    /// <summary>
    /// Depth-first recursion over the whole subtree. Enumerating a Transform yields its direct
    /// children whether they are active or not, so inactive branches are relabelled too.
    /// </summary>
    static public void ChangeLayer(Transform ts, int layerID)
    {
        ts.gameObject.layer = layerID;
        foreach (Transform child in ts)
        {
            child.gameObject.layer = layerID;
            ChangeLayer(child, layerID);
        }
    }

    /// <summary>
    /// Same walk as SetObjLayer, except that any object already on the excluded layer keeps it. Its
    /// children are still visited, so they can change even when the parent stays excluded.
    /// </summary>
    static public void SetObjLayerEx(GameObject ob, string name, string excludeName)
    {
        int layerId = LayerMask.NameToLayer(name);
        int excludeId = LayerMask.NameToLayer(excludeName);

        if (ob.layer != excludeId)
            ob.layer = layerId;

        ChangeLayerEx(ob.transform, layerId, excludeId);
    }

    static public void ChangeLayerEx(Transform ts, int layerID, int excludeLayerID)
    {
        GameObject tsOb = ts.gameObject;
        if (tsOb.layer != excludeLayerID)
            tsOb.layer = layerID;

        foreach (Transform child in ts)
        {
            GameObject tsChild = child.gameObject;

            if (tsChild.layer != excludeLayerID)
                tsChild.layer = layerID;

            ChangeLayerEx(child, layerID, excludeLayerID);
        }
    }

    /// <summary>
    /// Replaces the whole mask with a single bit. For a layer with index 8 the mask becomes 256,
    /// and every other layer stops rendering.
    /// </summary>
    static public void SetCamCull(Camera cam, string name)
    {
        int cullLayer = LayerMask.NameToLayer(name);
        cam.cullingMask = (1 << cullLayer);
    }

    /// <summary>
    /// ORs the layer's bit into the existing mask, keeping every layer that was already visible.
    /// </summary>
    static public void AddCamCull(Camera cam, string name)
    {
        int cullLayer = LayerMask.NameToLayer(name);
        cam.cullingMask |= (1 << cullLayer);
    }

    /// <summary>
    /// Clears only this layer's bit and leaves the other bits unchanged.
    /// </summary>
    static public void ClearOneLayer(Camera cam, string name)
    {
        int cullLayer = LayerMask.NameToLayer(name);
        cam.cullingMask &= ~(1 << cullLayer);
    }

    /// <summary>
    /// Counts chars below 128 as 1 and chars from 192 up as 2; chars from 128 to 191 add nothing.
    /// For example, "ab中" gives 1 + 1 + 2 = 4.
    /// </summary>
    static public int GBKLen(string st)
    {
        if (st.Length == 0)
            return 0;

        int len = 0;
        foreach (char c in st.ToCharArray())
        {
            if (c < 128)
                len++;
            else if (c >= 192) //双字节(alt#0128)和三字节(alt#2978)不计算
                len += 2;
        }
        return len;
    }

    /// <summary>
    /// Returns the longest prefix whose running GBK length, weighted as in GBKLen, stays within
    /// num. It stops at the first char that would exceed num. For "ab中文" with num 3, 'a' reaches 1
    /// and 'b' reaches 2, but '中' would reach 4, so the result is "ab". Chars weighted 0 are always
    /// kept, and num 0 keeps only those.
    /// </summary>
    static public string StringGBKCut(string st, int num)
    {

        if (st.Length == 0)
            return st;

        int len = 0;
        char[] cs = st.ToCharArray();
        StringBuilder sb = new StringBuilder(st.Length);

        for (int i = 0; i < cs.Length; i++)
        {
            char c = cs[i];
            if (c < 128)
                len++;
            else if (c >= 192) //双字节(alt#0128)和三字节(alt#2978)不计算
                len += 2;

            if (len <= num)
                sb.Append(c);
            else
                return sb.ToString();
        }
        return sb.ToString();
    }

    /// <summary>
    /// Passing true includes components on inactive children; the same holds for the renderer
    /// getters below.
    /// </summary>
    static public UIPanel[] GetUIPanelsInChildren(GameObject go)
    {
        UIPanel[] uipanels = go.GetComponentsInChildren<UIPanel>(true);
        return uipanels;
    }

    static public UIFollowTarget[] GetUIFollowTargetsInChildren(GameObject go)
    {
        UIFollowTarget[] uips = go.GetComponentsInChildren<UIFollowTarget>(true);
        return uips;
    }

    static public SkinnedMeshRenderer[] GetSkinnedMeshRenderersInChildren(GameObject go)
    {
        SkinnedMeshRenderer[] sk = go.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        return sk;
    }

    /// <summary>
    /// Toggles each SkinnedMeshRenderer in the subtree, including those on inactive objects.
    /// </summary>
    static public void SetSkinnedMeshRenderersEnableInChildren(GameObject go, bool bEnable)
    {
        SkinnedMeshRenderer[] shmEnableArray = GetSkinnedMeshRenderersInChildren(go);
        foreach (SkinnedMeshRenderer shm in shmEnableArray)
        {
            shm.enabled = bEnable;
        }
    }

    /// <summary>
    /// Looks only at components on go itself, not on its children.
    /// </summary>
    static public AudioSource[] GetAudioSources(GameObject go)
    {
        AudioSource[] ass = go.GetComponents<AudioSource>();
        return ass;
    }

    static public Renderer[] GetRendersInChildren(GameObject go)
    {
        Renderer[] rs = go.GetComponentsInChildren<Renderer>(true);
        return rs;
    }

    /// <summary>
    /// Replaces the whole lightmap array with num entries loaded from Scenes/{name}/LightmapFar-0
    /// through LightmapFar-{num-1}. A resource that is missing or is not a Texture2D leaves that
    /// entry's lightmapFar null. A num of 0 clears all lightmaps.
    /// </summary>
    static public void SetLightMap(string name, int num, GameObject refObj)
    {
        LightmapData[] datas = new LightmapData[num];
        for (int i = 0; i < num; i++)
        {
            LightmapData lightmapData = new LightmapData();
            string asset = string.Format("Scenes/{0}/LightmapFar-{1}", name, i);
            lightmapData.lightmapFar = ResourceManager.GetResource(asset, refObj) as Texture2D;
            datas[i] = lightmapData;
        }

        LightmapSettings.lightmaps = datas;
    }

    //返回之前的lightmap数量
    static public int AddLightMap(string name, int num, GameObject refObj)
    {
        // Appends rather than replaces. Existing entries keep their indices, so renderers already
        // using them are unaffected, and the returned old length is the index where the new set
        // begins. For example, with 3 existing lightmaps and num 2, the array grows to 5, slots 3
        // and 4 load LightmapFar-0 and LightmapFar-1, and the method returns 3.
        LightmapData[] oldDatas = LightmapSettings.lightmaps;

        int nCurLen = oldDatas.Length;
        LightmapData[] datas = new LightmapData[num + nCurLen];

        for (int i = 0; i < nCurLen; i++)
        {
            datas[i] = oldDatas[i];
        }

        for (int i = nCurLen; i < num + nCurLen; i++)
        {
            LightmapData lightmapData = new LightmapData();
            string asset = string.Format("Scenes/{0}/LightmapFar-{1}", name, i - nCurLen);
            lightmapData.lightmapFar = ResourceManager.GetResource(asset, refObj) as Texture2D;
            datas[i] = lightmapData;
        }

        LightmapSettings.lightmaps = datas;

        return nCurLen;
    }

    /// <summary>
    /// Builds one array from two sets: name1's num1 maps at indices 0 to num1-1, and name2's maps
    /// at num1 onwards. Any lightmap entries already set are replaced.
    /// </summary>
    static public void SetMozhenLightMap(string name1, string name2, int num1, int num2, GameObject refObj)
    {
        LightmapData[] datas = new LightmapData[num1 + num2];
        for (int i = 0; i < num1; i++)
        {
            LightmapData lightmapData = new LightmapData();
            string asset = string.Format("MoZhen_Lightmap/{0}/LightmapFar-{1}", name1, i);
            Texture2D tmpTextMain = ResourceManager.GetResource(asset, refObj) as Texture2D;
            lightmapData.lightmapFar = tmpTextMain;
            datas[i] = lightmapData;
        }

        for (int i = 0; i < num2; i++)
        {
            LightmapData lightmapData = new LightmapData();
            string asset = string.Format("MoZhen_Lightmap/{0}/LightmapFar-{1}", name2, i);
            Texture2D tmpTextMain = ResourceManager.GetResource(asset, refObj) as Texture2D;
            // Only the second set has a fallback: a missing name2 texture is loaded from the fmd
            // folder at the same index. The first set is left null when a texture is missing.
            if (tmpTextMain == null)
            {
                tmpTextMain = ResourceManager.GetResource(string.Format("MoZhen_Lightmap/fmd/LightmapFar-{0}", i), refObj) as Texture2D;
            }
            lightmapData.lightmapFar = tmpTextMain;
            datas[num1 + i] = lightmapData;
        }

        LightmapSettings.lightmaps = datas;
    }

    /// <summary>
    /// Stopping and then playing restarts the system from its start. The ParticleSystem must be on
    /// go itself, not on a child.
    /// </summary>
    static public void ResetEffect(GameObject go)
    {
        ParticleSystem ps = go.particleSystem;
        ps.Stop();
        ps.Play();
    }

    /// <summary>
    /// Casts from height 30 straight down for 10000 units against the MapRoad layer only. Ground
    /// above y 30 is never hit because the ray starts below it. The result goes into hit.
    /// </summary>
    public static bool HitNav(float x, float z)
    {
        bool bHit = Physics.Raycast(new Vector3(x, 30.0f, z), new Vector3(0, -1, 0), out hit, 10000, 1 << mapLayer);
        return bHit;
    }

    /// <summary>
    /// Like HitNav, but the caller picks the start height h and the result goes into casthit.
    /// </summary>
    public static bool HitJiuGuan(float x, float z, float h)
    {
        bool bHit = Physics.Raycast(new Vector3(x, h, z), new Vector3(0, -1, 0), out casthit, 10000, 1 << jiuguanLayer);
        return bHit;
    }

    public static bool HitJiuGuanRoad(float x, float z, float h)
    {
        bool bHit = Physics.Raycast(new Vector3(x, h, z), new Vector3(0, -1, 0), out casthit, 10000, 1 << jiuguanRoadLayer);
        return bHit;
    }

    /// <summary>
    /// Reads the most recent casthit. This is only meaningful right after a casthit raycast that
    /// returned true.
    /// </summary>
    public static float GetCastHitY()
    {
        return casthit.point.y;
    }

    /// <summary>
    /// Resolves the layer name on every call instead of using the cached indices above.
    /// </summary>
    public static bool HitByLayerName(float x, float z, float h, string nameLayer)
    {
        int layer = LayerMask.NameToLayer(nameLayer);
        bool bHit = Physics.Raycast(new Vector3(x, h, z), new Vector3(0, -1, 0), out casthit, 10000, 1 << layer);
        return bHit;
    }

    /// <summary>
    /// First snaps the point to MapRoad ground with a ray from y 30 that reaches down to y -70. If
    /// that ray misses, the given (x, y, z) is used as is. The point is then sampled against every
    /// navmesh area within 100 units, and the nearest navmesh point is stored in hit2.
    /// </summary>
    public static bool CloseNav(float x, float y, float z)
    {
        RaycastHit hitter;

        Vector3 vPos = new Vector3(x, y, z);

        if (Physics.Raycast(new Vector3(x, 30.0f, z), new Vector3(0, -1, 0), out hitter, 100.0f, 1 << mapLayer))
        {
            vPos = hitter.point;
        }

        bool bNav = NavMesh.SamplePosition(vPos, out hit2, 100.0f, -1);

        return bNav;
    }

    /// <summary>
    /// Enumerating an Animation yields each of its AnimationStates, so every clip is set back to
    /// normal speed.
    /// </summary>
    public static void ResetAniSpeed(Animation ani)
    {
        foreach (AnimationState ast in ani)
        {
            ast.speed = 1.0f;
        }
    }

    /// <summary>
    /// Builds a new array of the same length and then assigns it as a whole. Slots whose shader
    /// name ends in TrueColor or TrueColorPack get their own copy of mat with the old main texture.
    /// Other slots keep the original material, and null slots stay null. Copying per slot means
    /// later edits do not touch the mat asset.
    /// </summary>
    public static void ChangeWeaponSkinnedMesh(SkinnedMeshRenderer smr, Material mat)
    {
        Material _mainMat = mat;
        if(_mainMat == null)
        {
            return;
        }

        Material[] mats = new Material[smr.sharedMaterials.Length];

        for (int i = 0; i < smr.sharedMaterials.Length; i++)
        {
            Material _m = smr.sharedMaterials[i];
            if (_m == null)
                continue;

            if(_m.shader.name.EndsWith("TrueColor") || _m.shader.name.EndsWith("TrueColorPack"))
            {
                Texture _mainTex = _m.mainTexture;
                mats[i] = MonoBehaviour.Instantiate(_mainMat) as Material;
                mats[i].mainTexture = _mainTex;
            }
            else
            {
                mats[i] = _m;
            }
        }

        smr.sharedMaterials = mats;
    }

    public static void ChangeModelMatrial(GameObject go, string strMaterial, bool bAll, int sid)
    {
        if (go == null)
        {
            return;
        }

        // Only the main material is required; _weaponMat may be null and is passed to Lua as it
        // is.
        Material _mainMat = ResourceManager.GetResource(strMaterial, go) as Material;
        Material _weaponMat = ResourceManager.GetResource("Materials/Model_Weapon", go) as Material;

        if (_mainMat == null)
        {
            return;
        }

        // Passing false skips renderers on inactive objects.
        SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        foreach (SkinnedMeshRenderer smr in smrs)
        {
            string sName = smr.gameObject.name;
            // The \d* part can match zero digits, so any object name containing "_W" takes this
            // branch. Such renderers are not changed in C# at all; everything for them is left to
            // the Lua ReplaceWeaponMat function. When no LuaProxy instance exists, they are
            // skipped untouched.
            if (Regex.IsMatch(sName, ".*_W\\d*"))
            {
                if (!LuaProxy.HasInstance())
                    continue;
                LuaProxy proxy = LuaProxy.GetInstance();
                proxy.Require("libs.modelmat");
                proxy.CallFunction("libs.modelmat.ReplaceWeaponMat", new object[] { go.name, smr, _mainMat, _weaponMat, sid });
            }
            else
            {
                Material[] mats = new Material[smr.sharedMaterials.Length];

                for (int i = 0; i < smr.sharedMaterials.Length; i++)
                {
                    Material _m = smr.sharedMaterials[i];
                    if (_m == null)
                        continue;

                    // With bAll every non-null slot is replaced. Otherwise only slots whose shader
                    // name ends in one of the four TrueColor suffixes are replaced, each by a copy
                    // of _mainMat that keeps its old main texture.
                    if (bAll || _m.shader.name.EndsWith("TrueColor") || _m.shader.name.EndsWith("TrueColorPack") || _m.shader.name.EndsWith("TrueColorCutOut") || _m.shader.name.EndsWith("TrueColorAlpha"))
                    {
                        Texture _mainTex = _m.mainTexture;
                        mats[i] = MonoBehaviour.Instantiate(_mainMat) as Material;
                        mats[i].mainTexture = _mainTex;

                        // This continue only skips the Lua call. The replaced material stays in
                        // mats and is still assigned below.
                        if (!LuaProxy.HasInstance())
                            continue;
                        LuaProxy lproxy = LuaProxy.GetInstance();
                        lproxy.Require("libs.modelmat");
                        lproxy.CallFunction("libs.modelmat.SettingBodyMat", new object[] { mats[i], sid, _m.shader.name, sName });
                    }
                    else
                    {
                        mats[i] = _m;
                    }
                }

                smr.sharedMaterials = mats;
            }
        }
    }

    /// <summary>
    /// Ignores the existing materials. Slot 0 gets a copy of material1 and every later slot a copy
    /// of material2, and the old textures are dropped. A renderer with 3 slots ends up with [m1
    /// copy, m2 copy, m2 copy]. Nothing changes if either material fails to load.
    /// </summary>
    public static void ModelChangeMatrial(GameObject go, string strMaterial1, string strMaterial2)
    {
        Material _material1 = ResourceManager.GetResource(strMaterial1, go) as Material;
        if (_material1 == null)
        {
            return;
        }
        Material _material2 = ResourceManager.GetResource(strMaterial2, go) as Material;
        if (_material2 == null)
        {
            return;
        }

        SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        foreach (SkinnedMeshRenderer smr in smrs)
        {
            Material[] mats = new Material[smr.sharedMaterials.Length];

            for(int i = 0; i < smr.sharedMaterials.Length; i++)
            {
                if (i == 0)
                    mats[i] = MonoBehaviour.Instantiate(_material1) as Material;        
                else
                    mats[i] = MonoBehaviour.Instantiate(_material2) as Material;      
            }
            smr.sharedMaterials = mats;
        }
    }

    public static void ChangeMatrialByStandard(GameObject go, int sid)
    {
        ChangeModelMatrial(go, "Materials/Model_High", false, sid);
    }

    /// <summary>
    /// Changes only renderers whose object name matches the weapon pattern; all others are left as
    /// they are. Each non-null slot becomes a copy of Model_Weapon that keeps its old main texture,
    /// and then Lua SettingWeaponMat adjusts it. Null slots stay null in the new array.
    /// </summary>
    public static void ChangeMatrialBySelectHero(GameObject go, int sid)
    {
        Material _mainMat = ResourceManager.GetResource("Materials/Model_High", go) as Material;
        Material _weaponMat = ResourceManager.GetResource("Materials/Model_Weapon", go) as Material;
        SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        foreach (SkinnedMeshRenderer smr in smrs)
        {
            string sName = smr.gameObject.name;
            if (Regex.IsMatch(sName, ".*_W\\d*"))
            {
                Material[] mats = new Material[smr.sharedMaterials.Length];
                for (int i = 0; i < smr.sharedMaterials.Length; i++)
                {
                    Material _m = smr.sharedMaterials[i];
                    if (_m == null)
                        continue;

                    Texture _mainTex = _m.mainTexture;
                    mats[i] = MonoBehaviour.Instantiate(_weaponMat) as Material;
                    mats[i].mainTexture = _mainTex;

                    if (!LuaProxy.HasInstance())
                        continue;
                    LuaProxy proxy = LuaProxy.GetInstance();
                    proxy.Require("libs.modelmat");
                    proxy.CallFunction("libs.modelmat.SettingWeaponMat", new object[] { mats[i], sid, _m.shader.name, sName });
                }
                smr.sharedMaterials = mats;
            }
        }
    }

    /// <summary>
    /// Each call lowers the alpha of every shared material by 0.01, for example from 0.5 to 0.49.
    /// It returns false as soon as a material's alpha drops below 0.02, leaving the materials
    /// visited earlier already lowered. Because these are shared materials, every object that uses
    /// them fades as well.
    /// </summary>
    public static bool SetDiffuseAlpha(GameObject go)
    {
        SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        foreach (SkinnedMeshRenderer smr in smrs)
        {
            for (int i = 0; i < smr.sharedMaterials.Length; i++)
            {
                Material _m = smr.sharedMaterials[i];
                if (_m == null) continue;
                Color color = _m.color;
                if (color.a - 0.02f < 0f)
                {
                    return false;
                }
                _m.color = new Color(color.r, color.g, color.b, color.a - 0.01f);
            }           
        }
        return true;
    }

    /// <summary>
    /// 获取相机看到物体的位置，仅视点在屏幕中心的情况下有效
    /// </summary>
    /// <param name="cam"></param>
    /// <param name="b">y轴坐标</param>
    /// <returns></returns>
    public static Vector3 GetCamLookAtPoint(Camera cam, float b)
    {
        // 从屏幕中心发出一条射线
        Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        // 射线的端点坐标就是相机坐标
        Vector3 startPos = ray.origin;
        // 射线的方向向量
        Vector3 direction = ray.direction;

        //t表示参数方程的参数： 由y轴的坐标值按照直线方程的参数方程求出t，直接带入求出x,z 
        float t = (b - 1f * startPos.y) / direction.y;
        // Example: with the camera at y 10, direction.y -0.5 and b 0, t = (0 - 10) / -0.5 = 20, so
        // x and z are taken 20 units along the ray.
        float x = startPos.x + direction.x * t;
        float z = startPos.z + direction.z * t;
        // The returned y is always 0, whatever value of b was used to find t.
        return new Vector3(x, 0, z);
    }

    public static bool IsPlaying(Animation ani)
    {
        return ani.isPlaying;
    }

    /// <summary>
    /// Names come out in the Animation's enumeration order, one per AnimationState.
    /// </summary>
    public static List<string> AnimationNames(Animation ani)
    {
        List<string> aniList = new List<string>();
        foreach (AnimationState ast in ani)
        {
            string aniName = ast.name;
            aniList.Add(aniName);
        }
        return aniList;
    }

    /// <summary>
    /// Writes the main color with alpha forced to 1; the Vector4 converts implicitly to a Color.
    /// Only active SkinnedMeshRenderers are affected, but because sharedMaterials are edited, other
    /// objects that share those materials change too.
    /// </summary>
    public static void ChangeModelDiffuse(GameObject go, float r, float g, float b)
    {
        if (go == null)
        {
            return;
        }
	
		SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        if(smrs == null)
        {
            return;
        }

        foreach(SkinnedMeshRenderer smr in smrs)
        {
            Material[] mats = smr.sharedMaterials;
            if (mats == null)
            {
                continue;
            }

            for (int i = 0; i < mats.Length; i++)
            {
                Material _m = mats[i];
                if (_m == null)
                {
                    continue;
                }

                _m.color = new Vector4(r, g, b, 1);
            }
        }
    }

    /// <summary>
    /// Same walk as ChangeModelDiffuse, but it sets the _ShanColor shader property instead of the
    /// main color.
    /// </summary>
    public static void SetShaderColor(GameObject go, float r, float g, float b)
    {
        if (go == null)
        {
            return;
        }

        SkinnedMeshRenderer[] smrs = go.GetComponentsInChildren<SkinnedMeshRenderer>(false);
        if (smrs == null)
        {
            return;
        }

        foreach (SkinnedMeshRenderer smr in smrs)
        {
            Material[] mats = smr.sharedMaterials;
            if (mats == null)
            {
                continue;
            }

            for (int i = 0; i < mats.Length; i++)
            {
                Material _m = mats[i];
                if (_m == null)
                {
                    continue;
                }

                _m.SetColor("_ShanColor", new Vector4(r, g, b, 1));
            }
        }
    }

	/// <summary>
	/// Sums localPosition from ts upwards, stopping before the object named "UI Root". Parent
	/// rotation and scale are ignored. For example, a child at (10,0,0) under a panel at (100,50,0)
	/// under UI Root gives (110,50,0). Without a UI Root ancestor, the sum runs up to the scene
	/// root.
	/// </summary>
	public static Vector3 GetScreenPos(Transform ts)
    {
        Vector3 offPos = Vector3.zero;
		
        for (Transform t = ts; t && t.gameObject.name != "UI Root"; t = t.parent)
        {
            offPos += t.localPosition;
        }

        return offPos;
    }

    /// <summary>
    /// Works on go's own renderer and needs at least two material slots. Slot 0 becomes a copy of
    /// the loaded material carrying the old main texture, and slot 1 is carried over as it was.
    /// </summary>
    public static void ChangeMaoxianMatrial(GameObject go, string sResource)
    {
        Renderer r = go.renderer;
        Material[] mats = new Material[r.sharedMaterials.Length];
        Material _maoxianMat = ResourceManager.GetResource(sResource, go) as Material;

        Material curMaterial = r.sharedMaterials[0];
        Texture _mainTex = curMaterial.mainTexture;
        mats[0] = MonoBehaviour.Instantiate(_maoxianMat) as Material;
        mats[0].mainTexture = _mainTex;

        mats[1] = r.sharedMaterials[1];

        r.sharedMaterials = mats;
    }

    public static Vector2 GetBoundsSize(Transform trans)
    {
        // The bounds cover the widgets under trans, measured relative to trans, so the size is in
        // trans's local units.
        Bounds drawBounds = NGUIMath.CalculateRelativeWidgetBounds(trans, false);
        return drawBounds.size;
    }

    // 利用new方式创建的物体不被packer托管，此时他的material在切换场景后变为null。通过此方式重新new一个material并
    // 拷贝原来material的属性,可解决切换场景后原对象不见的问题。
    public static Material NewMatrial(Material oldmat)
    {
        // The new material starts from the cached "Diffuse" shader before the old material's
        // properties are copied onto it.
        Material tempMat = new Material(ShaderFind("Diffuse"));
        tempMat.CopyPropertiesFromMaterial(oldmat);
        return tempMat;
    }

    /// <summary>
    /// Unity's overloaded == means a destroyed object also counts as null here, even though the
    /// reference itself is not null.
    /// </summary>
    public static bool IsNull(UnityEngine.Object obj)
    {
        if (obj == null)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Maps reachability to 0 (none), 1 (carrier data) or 2 (local area network). Any other value
    /// also gives 0.
    /// </summary>
    public static int NetState()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //媒体连接错误
            return 0;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            //Send Data By 3G
            return 1;
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            //Send Data By Wifi
            return 2;
        }

        return 0;
    }

    //判断对象是否已经Destroy
    public static bool IsDestroyObject(System.Object obj)
    {
        // Because obj is typed System.Object, the == null test here is a plain reference check and
        // does not catch destroyed Unity objects. Reading transform or gameObject on a destroyed
        // object throws, and the catch turns that into true. Other UnityEngine.Object types are
        // reported alive without any probe. A non-null object that is not a Unity object is
        // reported destroyed.
        bool bIsDestroy = false;
        try
        {
            if (obj == null)
            {
                bIsDestroy = true;
            }
            else if (obj is GameObject)
            {
                Transform t = (obj as GameObject).transform;
            }
            else if (obj is Transform)
            {
                GameObject gameObj = (obj as Transform).gameObject;
            }
            else if (obj is Component)
            {
                GameObject gameObj = (obj as Component).gameObject;
            }
            else if (obj is Object)
            {
            }
            else
                bIsDestroy = true;
        }
        catch (Exception e)
        {
            bIsDestroy = true;
        }
        return bIsDestroy;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects. Objects without a renderer throw when their
    /// materials are read, and that throw is swallowed, so such objects are just skipped. A
    /// renderer is disabled if any of its materials uses a shader whose name contains
    /// "Projector/Light".
    /// </summary>
    public static void DisableShadow()
    {
        GameObject[] aGos = UnityEngine.GameObject.FindObjectsOfType<GameObject>();
        GameObject go;
        for (int i = 0; i < aGos.Length; ++i)
        {
            go = aGos[i];
            try
            {
                Renderer r = go.renderer;
                Material[] mats = r.sharedMaterials;
                if (mats == null)
                {
                    break;
                }
                for (int j = 0; j < mats.Length; j++)
                {
                    Material _m = mats[j];
                    if (_m == null)
                    {
                        continue;
                    }

                    if (_m.shader.name.IndexOf("Projector/Light") >= 0)//阴影
                    {
                        r.enabled = false;
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
    }

    /// <summary>
    /// Sets _Color with a fixed alpha of 0.5 on the shared materials of active MeshRenderers.
    /// Because the materials are shared, the change reaches every object that uses them.
    /// </summary>
    public static void SetFurnitureColor(GameObject go, float r, float g, float b)
    {
        if (go == null)
        {
            return;
        }

        MeshRenderer[] arMRs = go.GetComponentsInChildren<MeshRenderer>(false);
        if (arMRs == null)
        {
            return;
        }

        foreach (MeshRenderer smr in arMRs)
        {
            Material[] mats = smr.sharedMaterials;
            foreach (Material _m in mats)
            {
                if (_m == null)
                {
                    continue;
                }

                _m.SetColor("_Color", new Vector4(r, g, b, 0.5f));
            }
        }
    }

    /// <summary>
    /// Includes inactive systems. Each one is switched off by deactivating its GameObject, so a
    /// system on go itself deactivates go and everything under it.
    /// </summary>
    public static void CloseParticleSystems(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        ParticleSystem[] arPs = go.GetComponentsInChildren<ParticleSystem>(true);
        if (arPs == null)
        {
            return;
        }

        foreach(ParticleSystem ps in arPs)
        {
            if(ps == null)
            {
                continue;
            }

            ps.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Center-crops a square whose side is the shorter texture edge and samples it into a size by
    /// size texture. The source must be readable for GetPixelBilinear.
    /// </summary>
    public static Texture2D GenThumbnail2D(Texture2D sourceTex, int size, int wrapFactor)
    {
        int width = size;
        int height = size;
        int textureWidth = sourceTex.width;
        int textureHeight = sourceTex.height;
        int xOffset = 0;
        int yOffset = 0;
        int maxLen = textureWidth;
        if (textureWidth > textureHeight)
        {
            maxLen = textureHeight;
            xOffset = (textureWidth - maxLen) / 2;
        }
        else
        {
            maxLen = textureWidth;
            yOffset = (textureHeight - maxLen) / 2;
        }
        // Example: for a 200x100 source and size 50, maxLen is 100, xOffset is 50 and multiplier
        // is 2. Output x 10 then reads source x 70, which is u = 0.35.
        float multiplier = (float)maxLen / size;
        Texture2D tex2D = new Texture2D(width, height);
        Color[] clrs = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                float _x = Mathf.Floor(xOffset + x * multiplier);
                float _y = Mathf.Floor(yOffset + y * multiplier);
                float _u = _x * 1.0f / textureWidth;
                float _v = _y * 1.0f / textureHeight;
                // A wrapFactor of 1 keeps the plain crop. Higher powers pull the coordinates
                // towards 0; with factor 2, u 0.35 becomes 0.1225, which stretches the lower-left
                // area.
                float u = Mathf.Pow(_u, wrapFactor);
                float v = Mathf.Pow(_v, wrapFactor);
                clrs[y * tex2D.width + x] = sourceTex.GetPixelBilinear(u, v);
            }
        }
        tex2D.SetPixels(clrs);
        tex2D.anisoLevel = 2;
        tex2D.filterMode = FilterMode.Bilinear;
        tex2D.Apply();
        return tex2D;

    }

    /// <summary>
    /// Same center crop as GenThumbnail2D, but it blends the four neighbouring source pixels by
    /// hand instead of calling GetPixelBilinear.
    /// </summary>
    public static Texture2D GenThumbnail2DBilinear(Texture2D sourceTex, int size)
    {
        Texture2D tex2D = new Texture2D(size, size);
        int width = sourceTex.width;
        int height = sourceTex.height;
        int xOffset = 0;
        int yOffset = 0;
        int maxLen = width;
        if (width > height)
        {
            maxLen = height;
            xOffset = (width - maxLen) / 2;
        }
        else
        {
            maxLen = width;
            yOffset = (height - maxLen) / 2;
        }
        float multiplier = (float)maxLen / size;
        Color[] clrs = new Color[size * size];
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                float _x = xOffset + j * multiplier;
                float _y = yOffset + i * multiplier;

                float x1 = Mathf.Floor(_x);
                // When _x is a whole number, floor and ceil are equal and rx is 0, so only one
                // column contributes.
                float x2 = Mathf.Ceil(_x);
                float y1 = Mathf.Floor(_y);
                float y2 = Mathf.Ceil(_y);

                float rx = _x - x1;
                float ry = _y - y1;

                Color pixel00 = sourceTex.GetPixel((int)x1, (int)y1);
                Color pixel01 = sourceTex.GetPixel((int)x1, (int)y2);
                Color pixel10 = sourceTex.GetPixel((int)x2, (int)y1);
                Color pixel11 = sourceTex.GetPixel((int)x2, (int)y2);

                // Standard bilinear weights. For example, _x 70.5 gives rx 0.5, so columns 70 and
                // 71 count equally.
                Color c = (1f - rx) * ((1f - ry) * pixel00 + ry * pixel01) + (rx) * ((1f - ry) * pixel10 + ry * pixel11);

                clrs[i * tex2D.width + j] = c;
            }
        }
        tex2D.SetPixels(clrs);
        tex2D.anisoLevel = 2;
        tex2D.filterMode = FilterMode.Bilinear;
        tex2D.Apply();
        return tex2D;
    }

    //获取是否重叠
    public static bool GetOverlapObj(GameObject go)
    {
        // Tests the collider's axis-aligned world bounds, not its real shape, against the main
        // camera's ray through the mouse. A rotated collider can therefore report hits near its
        // corners. go must have a collider.
        Bounds bound = go.transform.collider.bounds;
        Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);
        if (bound.IntersectRay(ray))
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Returns the current Android activity through UnityPlayer.currentActivity; this works only on
    /// an Android device.
    /// </summary>
    public static AndroidJavaObject GetMainActivivty()
    {
        AndroidJavaClass _jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject _jo = _jc.GetStatic<AndroidJavaObject>("currentActivity");

        return _jo;
    }
    
    public static void AndroidCopyTextToClipboard(string str)
    {
        AndroidJavaClass _jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject _jo = _jc.GetStatic<AndroidJavaObject>("currentActivity");

        // Calls a Java method named CopyTextToClipboard, which the activity class must provide.
        _jo.Call("CopyTextToClipboard", str);
    }

    /// <summary>
    /// Looks each shader up again by its current name through the ShaderFind cache and assigns it
    /// back. A failure on one material is swallowed so the remaining materials are still processed.
    /// The outer catch covers an object with no renderer.
    /// </summary>
    public static void ResetShader(GameObject go)
    {
        if (go == null)
            return;
        try
        {
            Material[] mats = go.renderer.sharedMaterials;
            if (mats == null)
                return;

            for (int i = 0; i < mats.Length; i++)
            {
                try
                {
                    Material _m = mats[i];
                    if (_m == null)
                    {
                        continue;
                    }

                    string shaderName = _m.shader.name;
                    _m.shader = ShaderFind(shaderName);
                    if (_m.shader == null)
                    {
                        Debug.LogError("can not reset shader " + shaderName + " " + go);
                    }
                }catch(Exception e) { }
            }
        }
        catch (Exception e)
        { }
    }

    /// <summary>
    /// Visits only the direct children of go, not go itself or deeper levels. It uses Shader.Find
    /// directly, so the ShaderFind cache is neither read nor filled.
    /// </summary>
    public static void ResetChildShader(GameObject go)
    {
        if (go == null)
            return;

        foreach (Transform t in go.transform)
        {
            try
            {
                Material[] mats = t.renderer.sharedMaterials;
                if (mats == null)
                    continue;

                for (int i = 0; i < mats.Length; i++)
                {
                    try
                    {
                        Material _m = mats[i];
                        if (_m == null)
                        {
                            continue;
                        }

                        string shaderName = _m.shader.name;
                        _m.shader = Shader.Find(shaderName);
                        if (_m.shader == null)
                        {
                            Debug.LogError("can not reset shader " + shaderName + " " + go);
                        }
                    }catch(Exception e) { }
                }
            }
            catch (Exception e){ }
        }
    }

    /// <summary>
    /// Breadth-first walk with the list used as a queue, so ResetShader runs on go and every
    /// descendant.
    /// </summary>
    public static void ResetAllShader(GameObject go)
    {
        if (go == null)
            return;

        List<Transform> tRoot = new List<Transform>();
        tRoot.Add(go.transform);

        while(tRoot.Count > 0)
        {
            Transform t = tRoot[0];
            tRoot.RemoveAt(0);

            ResetShader(t.gameObject);

            foreach (Transform _t in t)
            {
                tRoot.Add(_t);
            }
        }
    }

    public static bool IsBaseWarriorTag(string tag)
    {
        if (tag == "BaseWarrior")
            return true;
        if (tag == "BaseEffect")
            return true;

        return false;
    }

    /// <summary>
    /// Tags only children and grandchildren of go; go itself and deeper levels keep their tags. Any
    /// existing tag on those objects, including BaseEffect, is overwritten. Tags are copied by
    /// Instantiate, which is what MakeGhost's filtering relies on.
    /// </summary>
    public static void MarkOriginalWarrior(GameObject go)
    {
        foreach (Transform t in go.transform)
        {
            t.gameObject.tag = "BaseWarrior";
            foreach (Transform _t in t)
            {
                _t.gameObject.tag = "BaseWarrior";
            }
        }
    }
   
    public static GameObject MakeGhost(GameObject wobj, Color col, float iTime, float delayTime)
    {
        //禁止ani  复制克隆体 再打开ani
        wobj.animation.enabled = false;

        //拷贝副本完成后 取消关闭标记
        Transform t = wobj.transform;
        // The source's position, rotation and local scale are captured and then written onto the
        // clone's transform.
        Vector3 v = t.position;
        Vector3 r = t.eulerAngles;
        Vector3 s = t.localScale;
        GameObject oGhost = MonoBehaviour.Instantiate(wobj) as GameObject;

        // The clone keeps the disabled Animation copied at Instantiate, and only the source is
        // re-enabled, so the ghost stays still.
        wobj.animation.enabled = true;

        oGhost.name = "ghost";
        Transform ghost = oGhost.transform;

        ghost.position = v;
        ghost.eulerAngles = r;
        ghost.localScale = s;

        // Found directly instead of through ShaderFind.
        Shader shader = Shader.Find("SJShader/MyGhost");

        List<Material> matList = new List<Material>();
        // Children not tagged BaseWarrior or BaseEffect are deactivated along with their whole
        // subtrees. Tagged children get the ghost material, and their untagged grandchildren are
        // hidden. Deeper levels are reached only through a BaseEffect object's renderers.
        foreach (Transform t1 in ghost)
        {
            GameObject go1 = t1.gameObject;
            if (CLib.IsBaseWarriorTag(go1.tag))
            {
                ChangeMaterial(go1, shader, col, matList);

                foreach (Transform t2 in t1)
                {
                    GameObject go2 = t2.gameObject;
                    if (!CLib.IsBaseWarriorTag(go2.tag))
                    {
                        go2.SetActive(false);
                        continue;
                    }
                    ChangeMaterial(go2, shader, col, matList);
                }
            }
            else
            {
                go1.SetActive(false);
                continue;
            }
        }

        AddMatsCurvehangeMaterial(oGhost, iTime, matList);

        // Delays below 0.005 are treated as no delay, and no DelayShow is added.
        if (delayTime >= 0.005f)
        {
            DelayShow aDes = oGhost.AddComponent<DelayShow>();
            aDes.SetDalayTime(delayTime);
        }

        return oGhost;
    }

    /// <summary>
    /// Every material it changes is added to matList so that the caller can drive them together
    /// afterwards.
    /// </summary>
    public static void ChangeMaterial(GameObject go, Shader sha, Color col, List<Material> matList)
    {
        //取消 可能的拖尾
        WarTrailCtrl wtc = go.GetComponent<WarTrailCtrl>();
        if (wtc != null)
        {
            WeaponTrail wt = wtc.m_WeaponTrail;
            if (wt != null)
            {
                wt.gameObject.SetActive(false);
            }
        }

        Renderer[] ArArr = null;

        // A BaseEffect object takes every active renderer in its subtree; any other object takes
        // only its own renderer and returns early if it has none.
        if (go.tag == "BaseEffect")
        {
            ArArr = go.GetComponentsInChildren<Renderer>();
            if (ArArr == null)
                return;
        }
        else
        {
            Renderer _ren = go.GetComponent<Renderer>();
            if (_ren == null)
                return;
            ArArr = new Renderer[1];
            ArArr[0] = _ren;
        }

        foreach (Renderer _ren in ArArr)
        {
            // Reading materials gives this renderer its own material copies, so the shader and
            // tint change only this object.
            Material[] mats = _ren.materials;
            foreach (Material _m in mats)
            {
                matList.Add(_m);
                _m.shader = sha;
                _m.SetColor("_TintColor", col);
            }
        }
    }

    public static void AddMatsCurvehangeMaterial(GameObject go, float iTime, List<Material> matList)
    {
        // Sets the curve component to go from 1 to 0 over iTime seconds on the _Rate property of
        // the collected materials, using a linear 0 to 1 curve.
        ShaderMatsFloatCurve rateCurve = go.AddComponent<ShaderMatsFloatCurve>();
        rateCurve.m_Form = 1f;
        rateCurve.m_To = 0f;
        rateCurve.m_Duration = iTime;

        rateCurve.m_FieldName = "_Rate";
        rateCurve.m_Curve = AnimationCurve.Linear(0, 0, 1, 1);

        rateCurve.m_MatList = matList;
    }
}
