/*
 * Keeps loaded assets by path in m_ResRef and their reference counts in m_ResCnt, forwarding every
 * count change to ResourceLoader's asset bundle counts. A reference taken on behalf of a game
 * object is recorded on a ResRef component of that object through LinkRefObj. CheckReleaseRes
 * drops cached assets whose count is gone. Assets are loaded at once through
 * ResourceLoader.LoadImmediate or queued through ResourceLoader.AddLoader with callbacks, and
 * several callbacks report back to Lua through LuaProxy. Instantiated prefabs get their UI
 * atlases, fonts, textures and popup fonts bound from a Dependence component, with each bound
 * asset counted against the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ResourceManager : MonoBehaviour
{
	
	/// <summary>
	/// When true, BindDependencies writes a label's mTrueTypeFont and mFont fields directly instead
	/// of going through the trueTypeFont and bitmapFont properties.
	/// </summary>
	public static bool m_FastBind = true;
	
	
	/// <summary>
	/// An entry can outlive its count; it is removed only by CheckReleaseRes or CleanUp.
	/// </summary>
	public static Dictionary<string, object> m_ResRef = new Dictionary<string, object>(1024);
	/// <summary>
	/// An entry is removed by SubRef as soon as it drops to zero or below, so a missing key means a
	/// count of 0.
	/// </summary>
	public static Dictionary<string, int> m_ResCnt = new Dictionary<string, int>(1024);
	
	/// <summary>
	/// 当前资源的引用数量
	/// </summary>
	/// <param name="sName"></param>
	/// <returns></returns>
	public static int RefCount(string sName)
	{
		if (!m_ResCnt.ContainsKey(sName))
			return 0;

		return m_ResCnt[sName];
	}
	
	/// <summary>
	/// After reparenting, the child's local position, rotation and scale are reset, so it sits
	/// exactly at the parent's origin.
	/// </summary>
	public static void AddChild(GameObject parent, GameObject child) 
	{
        Transform childTrans = child.transform;
		
	    childTrans.parent = parent.transform;
		
		childTrans.localPosition = Vector3.zero;
		childTrans.localRotation = Quaternion.identity;
		childTrans.localScale = Vector3.one;
	}
	
	/// <summary>
	/// 所有对prefab资源的引用都绑定到其实例化的游戏物体上，这样可以随游戏物体销毁而释放资源占用
	/// 防止内存泄露
	/// </summary>
	/// <param name="sResource"></param>
	public static void LinkRefObj(string sResource, GameObject refObj)
	{
		// An existing ResRef is reused, so a single component on an object collects all references
		// linked to it.
		ResRef rr = refObj.GetComponent<ResRef>();
		if(rr == null)
		{
			rr = refObj.AddComponent<ResRef>();
		}
		
		rr.AddRef(sResource, 1);
	}
	
	/// <summary>
	/// Returns null for a null or empty path and for anything not yet cached.
	/// </summary>
	private static object HasResource(string sResource)
	{
		if (string.IsNullOrEmpty(sResource))
			return null;
		
		if (m_ResRef.ContainsKey(sResource))
		{
			return m_ResRef[sResource];
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the cached asset or loads it at once. Only a UnityEngine.Object result is cached,
	/// counted and linked to refObj. Any other result is returned uncounted. If refObj is already
	/// destroyed, null is returned and nothing is counted, even when a load just happened.
	/// </summary>
	public static object GetResource(string sResource, GameObject refObj)
	{
		object res = HasResource(sResource);
		bool needAddRef = false;
		if (res == null)
		{
			res = ResourceLoader.LoadImmediate(sResource);
			needAddRef = true;
		}
		
		if(res != null && (res is UnityEngine.Object))
		{
			if(refObj == null){
				// 控件被销毁了
				return null;
			}
			
			m_ResRef[sResource] = res;
			AddRef(sResource, 1);
			LinkRefObj(sResource, refObj);
		}
		
		return res;
	}
	
	public static int GetRef(string sName)
	{
		int cnt = 0;
		
		if (m_ResCnt.ContainsKey(sName))
			cnt = m_ResCnt[sName];

		return cnt;
	}
	
	/// <summary>
	/// Creates or increments the count and returns the new value. For example, two calls with 1 on
	/// a new name return 1, then 2.
	/// </summary>
	public static int AddRef(string sName, int iAdd)
	{
		if (!m_ResCnt.ContainsKey(sName))
			m_ResCnt[sName] = iAdd;
		else
			m_ResCnt[sName] += iAdd;
		
		int cnt = m_ResCnt[sName];
		
		ResourceLoader.AddAssetBundleRef(sName, iAdd);

		return cnt;
	}
	
	/// <summary>
	/// An unknown name returns 0 without touching the asset bundle counts.
	/// </summary>
	public static int SubRef(string sName, int iSub)
	{
		if (!m_ResCnt.ContainsKey(sName))
			return 0;
		
		if(m_ResRef.ContainsKey(sName))
		{
			object resource = m_ResRef[sName];
			// An audio clip that is not ready only produces a log line; the release still goes
			// ahead.
			if(resource is AudioClip)
			{
				AudioClip clip = resource as AudioClip;
				if(clip != null && !clip.isReadyToPlay)
				{
					Debug.Log(sName + " no ready to release");
				}
			}
		}
		
		// For example, a count of 1 minus 1 gives 0, so the count entry is removed below while the
		// cached asset stays until CheckReleaseRes.
		int cnt = m_ResCnt[sName] -= iSub;

		ResourceLoader.SubAssetBundleRef(sName, iSub);

		if (cnt <= 0)
		{
			m_ResCnt.Remove(sName);
		}

		return cnt;
	}
	
	/// <summary>
	/// 移除引用计数已为零的资源缓存
	/// </summary>
	/// <returns></returns>
	public static int CheckReleaseRes()
	{
		int count = 0;
		
		// The keys are copied first because removing from a dictionary while enumerating it would
		// throw.
		List<string> keys = new List<string>(m_ResRef.Keys);
		foreach(string key in keys)
		{	
			if(!m_ResCnt.ContainsKey(key) || m_ResCnt[key] < 1)
			{
				m_ResRef.Remove(key);
				count++;
			}
		}
		
		return count;
	}
	
	/// <summary>
	/// Loads and caches the template when needed; the cache entry itself gets no count. Then clones
	/// it, counts one reference linked to the clone, and binds its dependencies. A failed load or
	/// clone returns null.
	/// </summary>
	public static UnityEngine.Object InstantiateObject(string sResource, string sName, bool bNeedResetPos = true)
	{
		GameObject template = HasResource(sResource) as GameObject;
		if (template == null)
		{
			template = ResourceLoader.LoadImmediate(sResource) as GameObject;
			if (template == null)
				return null;

			m_ResRef[sResource] = template;
		}

		if (template == null)
			return null;

		GameObject instance = Instantiate(template) as GameObject;
		if (instance == null)
		{
			return null;
		}
		
		// 先增引用计数，再绑定到实例化的物体上
		AddRef(sResource, 1);
		LinkRefObj(sResource, instance);

		// 实例化依赖所需要的东西
		Dependence dependencies = instance.GetComponent<Dependence>();
		if (dependencies != null)
		{
			// Runs after the clone's own reference is linked, so its dependency references are
			// counted against the same object.
			BindDependencies(dependencies);
		}

		if(!string.IsNullOrEmpty(sName))
			instance.name = sName;
		
		// 是否强制把物体归位
		if(bNeedResetPos)
		{
			// The clone gets the template's local transform, not whatever Instantiate produced.
			Transform instanceTrans = instance.transform;
			Transform tempTrans = template.transform;
			instanceTrans.localPosition = tempTrans.localPosition;
			instanceTrans.localEulerAngles = tempTrans.localEulerAngles;
			instanceTrans.localScale = tempTrans.localScale;
		}
		
		template = null;

		return instance;
	}
	
	public static bool HasLoadedResource(string sResource)
	{
		return HasResource(sResource) != null;
	}
	
	/// <summary>
	/// A cached asset runs the callback right away on this thread; otherwise the callback runs when
	/// the queued load finishes.
	/// </summary>
	public static void AsyncGetResource(string sResource)
	{
		// 这里不会进入绑定给物体
		object existing = HasResource(sResource);

		ResourceLoader.OnFinishCallback callback = new ResourceLoader.OnFinishCallback(delegate(string sResPath, object res)
		{
			if(!LuaProxy.HasInstance())
			{
				// 程序正在关闭
				return;
			}
			
			LuaProxy proxy = LuaProxy.GetInstance();
			
			// A temporary reference is held around the Lua notification and given back in finally,
			// so the asset stays counted while Lua takes its own references; the net count after
			// the callback is unchanged.
			m_ResRef[sResource] = res;

			// 加载成功，引用++
			AddRef(sResource, 1);

			// 通知lua来绑定
			try
			{
				proxy.CallFunction1("libs.resmgr.OnAsyncGetResource", sResource);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				SubRef(sResource, 1);
			}
		});
		
		ResourceLoader.OnFailedCallback failedCallback = new ResourceLoader.OnFailedCallback(delegate(String sResPath, String sError)
		 {
			if(!LuaProxy.HasInstance())
			{
				// 程序正在关闭
				return;
			}
			
			LuaProxy proxy = LuaProxy.GetInstance();
			try
			{
				// A failure is reported to Lua with the requested path; the error text is not
				// passed on.
				proxy.CallFunction1("libs.resmgr.OnAsyncGetResourceFailed", sResource);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		 });
		
		if (existing == null)
		{
			ResourceLoader.AddLoader(sResource, callback, failedCallback);
		}
		else
		{
			callback(sResource, existing);
		}
	}

	/// <summary>
	/// 缓存常驻模型
	/// </summary>
	public static void CacheResource(string sResource)
	{
		object obj = HasResource(sResource);
		if (obj != null)
		{
			return;
		}

		ResourceLoader.OnFinishCallback callback = new ResourceLoader.OnFinishCallback(delegate(string sResPath, object res)
		{
			m_ResRef[sResource] = res;

			// 加载成功，引用++
			AddRef(sResource, 1);
		});
		
		
		// A failed load is silently ignored.
		ResourceLoader.AddLoader(sResource, callback, delegate(String sResPath, String sError) { });
	}
	
	/// <summary>
	/// Instantiates without resetting, reparents with AddChild, which zeroes the local transform,
	/// and then copies the template's local transform back.
	/// </summary>
	public static GameObject CreatePrefabClone(string sResource, string sObjectName, GameObject parent)
	{
		GameObject obj = InstantiateObject(sResource, sObjectName, false) as GameObject;
		if (null == obj)
		{
			return null;
		}
		
		if(null != parent)
		{
			ResourceManager.AddChild(parent, obj);
			
			// The template is found here because InstantiateObject has just cached it.
			GameObject temp = HasResource(sResource) as GameObject;
			Transform objTrans = obj.transform;
			Transform tempTrans = temp.transform;
			objTrans.localPosition = tempTrans.localPosition;
			objTrans.localEulerAngles = tempTrans.localEulerAngles;
			objTrans.localScale = tempTrans.localScale;
		}

		return obj;
	}

	public static void DestroyCurrentSceneObjects()
	{
		// Only root objects are destroyed; their children go with them. Objects named MapCamera or
		// LuaProxyReset survive at the root.
		GameObject[] objects = (GameObject[])FindObjectsOfType(typeof(GameObject));
		
		foreach(GameObject go in objects)
		{
			bool isMapCamera = go.name == "MapCamera";
			if(go.transform.parent == null && !isMapCamera && go.name != "LuaProxyReset")	
			{
				Destroy(go);
			}
			else if(isMapCamera)
			{
				// 因为Destory之后摄像机有可能在渲染问题
				go.camera.backgroundColor = Color.black;
			}
		}
	}
	
	public static void LoadLevel(string sName, int idx, bool bAsync)
	{
		RealLoadLevel(sName, idx, bAsync);
	}

	/// <summary>
	/// A bare name gets the scene directory prefix, for example "town" becomes Config.SCENE_DIR +
	/// "/town". An async request, or a scene whose current version is not available, goes through
	/// the loader queue. Otherwise the scene is loaded at once and Lua is told synchronously, with
	/// a null asset.
	/// </summary>
	private static void RealLoadLevel(string sName, int idx, bool bAsync)
	{
		if (!sName.StartsWith(Config.SCENE_DIR))
		{
			sName = Config.SCENE_DIR + "/" + sName;
		}

		// Copies captured by the callback, which reports the prefixed name to Lua.
		String sSceneName = sName;
		int iLoadIdx = idx;
		bool bIsAsync = bAsync;

		ResourceLoader.OnFinishCallback callback = new ResourceLoader.OnFinishCallback(delegate(string sResPath, object res)
		{
			if(!LuaProxy.HasInstance())
			{
				// 程序正在关闭
				return;
			}
			
			LuaProxy proxy = LuaProxy.GetInstance();
			proxy.Require("libs.resmgr");
			proxy.CallFunction3("libs.resmgr.OnMyLevelLoad",
			                    sSceneName, iLoadIdx, bIsAsync);
		});

		if (bAsync || !ResourceLoader.IsCurrentVersion(sName))
		{
			ResourceLoader.AddLoader(sName, callback, delegate(String sResPath, String sError) { });
		}
		else
		{
			ResourceLoader.LoadImmediate(sName);
			callback(sName, null);
		}
	}
	
	public static void CancelAsyncLoadLevel(string sName)
	{
		// The same prefix rule as RealLoadLevel, so the name matches the queued loader.
		if (!sName.StartsWith(Config.SCENE_DIR))
		{
			sName = Config.SCENE_DIR + "/" + sName;
		}

		ResourceLoader.CancelLoader(sName);
	}
	
	public static void CancelAsyncLoad(string sName)
	{
		ResourceLoader.CancelLoader(sName);
	}
	
	/// <summary>
	/// Both tables are cleared without calling SubRef, so ResourceLoader's asset bundle counts are
	/// not changed here.
	/// </summary>
	public static void CleanUp()
	{
        m_ResRef.Clear();
        m_ResCnt.Clear();

		UnloadUnusedAssets();
	}
	
	public static void UnloadUnusedAssets()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Queues an async bind for every clip name listed on the object's ModelAniPath.
	/// </summary>
	public static void BindAllAni(GameObject refObj)
	{
		// 先绑定Ani
		ModelAniPath ani = refObj.GetComponent<ModelAniPath>();
		if(ani == null)
			return;
		
		Animation aniComponent = refObj.animation;
		
		foreach(string clipName in ani.m_AniName)
		{
			BindAni(aniComponent, clipName, true);
		}
	}

	/// <summary>
	/// Nothing happens for an empty name, a clip the Animation already has, an object without
	/// ModelAniPath, or a name without a path.
	/// </summary>
	public static void BindAni(Animation ani, string sAniName, bool bAsync)
	{
		if (string.IsNullOrEmpty(sAniName))
			return;

		if (ani[sAniName] != null)
			return;
		
		GameObject refObj = ani.gameObject;
		
		ModelAniPath ap = refObj.GetComponent<ModelAniPath>();
		if(ap == null)
			return;
		
		string sAniPath = ap.GetAniPath(sAniName);
		if(string.IsNullOrEmpty(sAniPath))
			return;
		
		string prefix = ResourceLoader.InPack(sAniPath);
		if (string.IsNullOrEmpty(prefix))
		{
			prefix = sAniPath;
		}

		ResourceLoader.OnFinishCallback callback = new ResourceLoader.OnFinishCallback(delegate(string sResPath, object res)
		{
			// The callback counts the asset under the path it was loaded by. A loaded GameObject
			// supplies its only clip, or else the clip of the requested name; any other asset must
			// itself be an AnimationClip.
			m_ResRef[sResPath] = res;

			// 加载成功，引用++
			// 一定要进来加载的，不管你加载的资源有没有被控件绑定，
			// 没有绑定的话，没有物体可以走到DestoryImmediate(true)相关，是不会减引用计数的
			AddRef(sResPath, 1);

			try
			{
				AnimationClip clip = null;
				if(res is GameObject)
				{
			    	GameObject go = res as GameObject;
			    	Animation anim = go.animation;
			    	// With exactly one clip, that clip is used whatever its name.
			    	if(anim.GetClipCount() == 1)
			    	{
			    	    clip = anim.clip;
			    	}
			    	else
			    	{
						clip = anim.GetClip(sAniName);
			    	}
				}
				else
				{
					clip = res as AnimationClip;
				}

				// 加入到控件中
				if(ani.GetClip(clip.name) == null)
					ani.AddClip(clip, clip.name);

				// 这里绑定的物体销毁会导致引用自动减一
				LinkRefObj(sResPath, refObj);
			}
			catch (Exception)
			{
				// When finding or adding the clip, or linking, throws, the reference taken above is
				// given back; the link is made last, so no link holds a reference given back here.
				SubRef(sResPath, 1);
			}
		});

		// 这里不会进入绑定给物体
		object loaded = HasResource(sAniPath);
		// A cached asset still goes through the callback, so this object gets its own counted and
		// linked reference.
		if (loaded != null) // 如果资源已经存在直接绑定
		{
			// 资源存在了也要做绑定的操作，避免出现物体可能会被摧毁，但是动画控制器没有清楚引用计数
			callback.Invoke(sAniPath, loaded);
		}
		else
		{
			// A synchronous request falls back to the loader queue when the immediate load returns
			// null.
			if (!bAsync)
			{
				loaded = ResourceLoader.LoadImmediate(sAniPath);
				if(loaded != null)
				{
					callback.Invoke(sAniPath, loaded);
				}
				else
				{
					ResourceLoader.AddLoader(sAniPath, callback, delegate(String sResPath, String sError) { });
				}
			}
			else
			{
				ResourceLoader.AddLoader(sAniPath, callback, delegate(String sResPath, String sError) { });
			}
		}
	}
	
	/// <summary>
	/// 控件等的依赖绑定
	/// </summary>
	public static void BindDependencies(Dependence dependencies)
	{
		// UIAtlas
		List<UIAtlas> atlasList = dependencies.m_AtlasList;
		List<string> atlasStrList = dependencies.m_AtlasStrList;
		
		// UITexture
		List<UITexture> textureList = dependencies.m_TextureList;
		List<string> textureStrList = dependencies.m_TextureStrList;
		
		// UILabel
		List<UILabel> labelList = dependencies.m_LabelList;
		List<string> labelStrList = dependencies.m_LabelStrList;
		
		// Popup
		List<UIPopupList> popupList = dependencies.m_PopupList;
		List<string> popupStrList = dependencies.m_PopupStrList;

		// 资源引用绑定到这个物体上
		GameObject refObj = dependencies.gameObject;
		
		if (atlasStrList != null && atlasList != null)
		{
			for(int i = 0; i < atlasStrList.Count; i ++)
			{
				string sStr = atlasStrList[i];
				if (string.IsNullOrEmpty(sStr))
					continue;

				UIAtlas atlas = atlasList[i];
				
				GameObject goAtlas = GetResource(sStr, refObj) as GameObject;
				if (goAtlas == null)
					continue;
				UIAtlas tempAtlas = goAtlas.GetComponent<UIAtlas>();

				// Material and sprite list are copied from the loaded atlas only when the material
				// differs.
				if(atlas.spriteMaterial != tempAtlas.spriteMaterial)
				{
					atlas.spriteMaterial = tempAtlas.spriteMaterial;
					atlas.spriteList = tempAtlas.spriteList;
				}
			}
		}

		// 设置字体，TrueType和位图字体
		if (labelStrList != null && labelList != null)
		{
			for(int i = 0; i < labelStrList.Count; i ++)
			{
				string sStr = labelStrList[i];
				if (string.IsNullOrEmpty(sStr))
				 	continue;

				UILabel label = labelList[i];

				// A Font result binds a TrueType font; a GameObject carrying UIFont binds a bitmap
				// font.
				object fontRes = GetResource(sStr, refObj);
				if(fontRes != null)
				{
					Font font = fontRes as Font;
					if(font != null)
					{
						if(label.trueTypeFont != font)
						{
							if(m_FastBind)
							{
								label.mTrueTypeFont = font;
							}
							else
							{
								label.trueTypeFont = font;
							}
						}
					}
					else
					{
						GameObject go = fontRes as GameObject;
						if(go != null)
						{
							UIFont tempFont = go.GetComponent<UIFont>();
							if(tempFont != null)
							{
								if(label.bitmapFont != tempFont)
								{
									if(m_FastBind)
									{
										label.mFont = tempFont;
									}
									else
									{
										label.bitmapFont = tempFont;
									}
								}
							}
						}
					}
				}
			}
		}
		
		
		if (textureStrList != null && textureList != null)
		{
			for(int i = 0; i < textureStrList.Count; i ++)
			{
				string sPath = textureStrList[i];
				if (string.IsNullOrEmpty(sPath))
					continue;
				
				// GetResource already loads at once when the texture is not cached, so null here
				// means that load gave no Texture and it is queued below instead.
				Texture tex = GetResource(sPath, refObj) as Texture;
				
				UITexture uitex = textureList[i];
				
				// Holds a temporary reference while GetResource takes the one linked to refObj,
				// and gives it back in finally. A texture is assigned only when the UITexture has
				// none, so one already set is never replaced.
				ResourceLoader.OnFinishCallback callback = new ResourceLoader.OnFinishCallback(delegate(string sResPath, object res)
				{
					tex = res as Texture;
					if(null == tex)
					{
						return;
					}
					
					m_ResRef[sPath] = tex;
					// 加载回调期间先持有一次引用
					AddRef(sPath, 1);

					try
					{
						// Unity's overloaded comparison makes a destroyed refObj equal null, so no
						// reference is linked to it.
						if(refObj != null)
						{
							tex = GetResource(sPath, refObj) as Texture;
							
							try
							{
								if(null == uitex.mainTexture)
									uitex.mainTexture = tex;
							}
							catch (Exception e)
							{
								Debug.LogException(e);
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					finally
					{
						SubRef(sPath, 1);
					}
				});

				if (uitex != null)
				{
					if(tex == null)
					{
						GameObject goUI = uitex.gameObject;
						
						ActiveToLoad.WaitActiveToLoad waitToLoad = delegate()
						{
							string loaderIdx = ResourceLoader.AddLoader(sPath, callback, delegate(String sResPath, String sError) { });
							dependencies.AddLoaderIndex(sPath, loaderIdx);
						};

						// An inactive UI object defers the queued load until ActiveToLoad's Start
						// runs; the loader index is recorded on the Dependence component.
						if(NGUITools.GetActive(goUI))
						{
							waitToLoad();
						}
						else
						{
							goUI.AddComponent<ActiveToLoad>().toload = waitToLoad;
						}
					}
					else
					{
						//如果资源已经存在直接绑定
						callback(sPath, tex);
					}
				}
			}
		}

		// Popup设置字库
		if (popupStrList != null && popupList != null)
		{
			for(int i = 0; i < popupStrList.Count; i ++)
			{
				string sStr = popupStrList[i];
				if (string.IsNullOrEmpty(sStr))
					continue;
				
				UIPopupList popup = popupList[i];

				// The string has the form "truetype;bitmap", and either part may be empty; for
				// example "fontA;" binds only a TrueType font. It must contain a ';', since
				// sArray[1] is read unconditionally.
				string[] sArray = sStr.Split(';');
				string trueTypeName = sArray[0];
				string bitmapName = sArray[1];

				if(!string.IsNullOrEmpty(trueTypeName))
				{
					Font font = GetResource(trueTypeName, refObj) as Font;
					if(font != null)
					{
						if(popup.trueTypeFont != font)
						{
							popup.trueTypeFont = font;
						}
					}
				}
				
				if(!string.IsNullOrEmpty(bitmapName))
				{
					GameObject go = GetResource(bitmapName, refObj) as GameObject;
					if(go != null)
					{
						UIFont tempFont = go.GetComponent<UIFont>();
						if(tempFont != null)
						{
							if(popup.bitmapFont != tempFont)
							{
								popup.bitmapFont = tempFont;
							}
						}
					}
				}
			}
		}
	}
	
	private delegate void OnBindModelCheck();
}
