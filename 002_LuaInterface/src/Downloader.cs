/*
 * Downloads every bundle named in VersionChecker.m_NeedDownload one after another, reporting
 * overall progress and adding each finished name to m_DownloadOK. Each download tries the base
 * URLs in Config.PATCH_URL_LIST in turn, gunzips non-script bundles and writes the result through
 * SaveBundle. When the URL list runs out, m_VersionError is set, which stops the loop. The
 * component then destroys its own game object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine.UI;

public class Downloader : MonoBehaviour
{
	public IEnumerator Start()
	{
		foreach (string sBundle in VersionChecker.m_NeedDownload)
		{
			// Progress here counts finished bundles only; for example, 2 of 5 done gives 0.4.
			float fProgress = VersionChecker.m_DownloadOK.Count * 1f / VersionChecker.m_NeedDownload.Count;
			VersionChecker.SetProgress("下载资源", fProgress);

			yield return StartCoroutine(DownloadAssetBundle(this, sBundle));

			if (VersionChecker.m_VersionError)
			{
				break;
			}

			VersionChecker.m_DownloadOK.Add(sBundle);
		}

		Destroy(gameObject);
	}

	public static IEnumerator DownloadAssetBundle(Downloader downloader, string sBundle)
	{
		while (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// 显示无网络状态
			UIAlertView.ShowAlert("提示", "无法连接服务器，请检查设备的网络");
			yield return new WaitForSeconds(2F);
		}

		WWW www = null;
		var arylst = Config.PATCH_URL_LIST;
		int ii = 0;
        int iBaseUrlTryTimes = 0;
		while (true)
		{
			var sBaseUrl = arylst[ii];
            // With the backup check on, a base URL with three or more recorded failures is passed
            // over. The inner loop has no break, so it settles on the last later URL under three
            // failures.
            if (VersionChecker.m_EnableCDNBakCheck && VersionChecker.GetUrlFailedTimes(sBaseUrl) >= 3)
            {
                for (int jj = ii + 1; jj < arylst.Length; ++jj)
                {
                    var sNextBaseUrl = arylst[jj];
                    if (VersionChecker.GetUrlFailedTimes(sNextBaseUrl) < 3)
                    {
                        ii = jj;
                        sBaseUrl = sNextBaseUrl;
                    }
                }
            }

			string sUrl = sBaseUrl + VersionChecker.GetSaveName(sBundle);
			// Files whose names contain script_data or script_info are fetched as they are. All
			// other files get ".gz" appended and are decompressed below.
			if (sBundle.IndexOf("script_data") < 0 && sBundle.IndexOf("script_info") < 0)
			{
				sUrl += ".gz";
			}

			www = VersionChecker.NewWWW(sUrl);
			if (OpenCGCtrl.IsRunningCG())
			{
				www.threadPriority = ThreadPriority.Low;
			}
			else
			{
				www.threadPriority = ThreadPriority.High;
			}

			float t0 = Time.realtimeSinceStartup;
			int progress = 0;
			string sError = string.Empty;
			while (www != null && !www.isDone)
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					break;
				}

				if (VersionChecker.m_NeedDownload.Count > 0)
				{
					float fProgress = (VersionChecker.m_DownloadOK.Count + www.progress) * 1f/ VersionChecker.m_NeedDownload.Count;
					VersionChecker.SetProgress("下载资源", fProgress);
				}

				yield return null;
			}

			if (string.IsNullOrEmpty(sError)) sError = www.error;

			if (!string.IsNullOrEmpty(sError))
			{
				// With the backup check on, the first error retries the same URL. Each later error
				// moves to the next URL and records a failure against the old one.
				if (VersionChecker.m_EnableCDNBakCheck)
				{
					iBaseUrlTryTimes++;
					if (iBaseUrlTryTimes > 1)
					{
						ii++;
						VersionChecker.AddUrlFailedTimes(sBaseUrl, 1);
					}
				}
				else
				{
		            ii++;
				}

				Debug.LogError(sUrl + " " + sError);

				www.Dispose();
				// Once every base URL has been used up, the code waits two seconds, flags a
				// version error and abandons this bundle.
				if (ii >= arylst.Length)
				{
					yield return new WaitForSeconds(2F);
					VersionChecker.m_VersionError = true;
					break;
				}
			}
			else
			{
				UIAlertView.Close();

				byte[] input = www.bytes;
				byte[] bytes = null;
				if (sBundle.IndexOf("script_data") >= 0 || sBundle.IndexOf("script_info") >= 0)
				{
					bytes = input;
				}
				else if (OpenCGCtrl.IsRunningCG())
				{
					// The callback assigns bytes before this yield resumes.
					yield return downloader.StartCoroutine(GZip.AsyncUnZip(obj => bytes = obj, input, 0, 0, -1));
				}
				else
				{
					bytes = GZip.UnZip(input, 0, -1);
				}

				www.Dispose();
				www = null;

				string sPath = VersionChecker.GetSavePath(sBundle);
				yield return downloader.StartCoroutine(SaveBundle(sPath, bytes));
				bytes = null;
				input = null;

				break;
			}
		}
	}

	public static IEnumerator SaveBundle(string sPath, byte[] bytes)
	{
		// Keeps retrying with no limit, showing an alert and waiting two seconds after each failed
		// write.
		while (true)
		{
			bool bSaved = false;
			try
			{
				string sDir = Path.GetDirectoryName(sPath);
				if (!Directory.Exists(sDir))
				{
					Directory.CreateDirectory(sDir);
				}

				if (File.Exists(sPath))
				{
					File.Delete(sPath);
				}

				File.WriteAllBytes(sPath, bytes);
				bytes = null;
				// Script archives are extracted with Config.ZIP_PWD only after the file has been
				// written.
				if (sPath.ToLower().IndexOf("script_data") >= 0 || sPath.ToLower().IndexOf("script_info") >= 0)
				{
					LuaPatch.Unzip(sPath, Config.ZIP_PWD);
				}
				UIAlertView.Close();
				bSaved = true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}

			if (bSaved)
			{
				break;
			}

			UIAlertView.ShowAlert("提示", "由于存储空间不足或权限不足， " + sPath + " 不能成功保存，请再试一次。");
			yield return new WaitForSeconds(2F);
		}
	}
}
