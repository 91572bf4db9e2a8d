/*
 * Downloads a URL on a lowest-priority background thread and unpacks the received bytes with
 * GZip.UnZip before writing them to the save path. The download is throttled to a chunk budget per
 * second derived from RuntimeBundle.m_Speed, and a successful write feeds the measured speed back
 * through RuntimeBundle.SetSpeed. Status, received byte count and content length are shared with
 * the calling thread. Callers poll GetStatus and GetProgress. StopDownload only changes the
 * status, which the read loop and the write loop check before each round.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using UnityEngine;

public class HttpHelper
{
    #region 下载状态
    /// <summary>
    /// Positive codes mean the job is still running or has ended normally; negative codes are
    /// failures.
    /// </summary>
    private const int HTTP_DOWNLOADING = 1;
    private const int HTTP_OK = 2;
    private const int HTTP_STOP = 3;
    private const int HTTP_ERROR = -1;
    private const int HTTP_ZIP_ERROR = -2;
    private const int HTTP_WRITE_ERROR = -5; // 写文件失败

    // The statuses as RuntimeBundle names them.
    public static class HTTP_STATUS
    {
        public const int HTTP_STATUS_DOWLOADING = HTTP_DOWNLOADING;
        public const int HTTP_STATUS_FINISHED = HTTP_OK;
        public const int HTTP_STATUS_CANCELED = HTTP_STOP;
        public const int HTTP_STATUS_SAVEFAILED = HTTP_WRITE_ERROR;
    }
    #endregion

    /// <summary>
    /// These three are written by the download thread and read by pollers; status and content
    /// length go through m_Locker.
    /// </summary>
    public int m_Status;                  // 第2个线程会修改此值
    public int m_TolBytes;                // 第2个线程会修改此值
    public long m_ContentLength;           // 第2个线程会修改此值
    public object m_Locker = new object(); // 同步锁

    // 不会被两个线程修改
    public string m_Url = string.Empty;
    public string m_SavePath = string.Empty;

    public void SetStatus(int iStatus)
    {
        lock(m_Locker)
        {
            m_Status = iStatus;
        }
    }
    public int GetStatus()
    {
        int iStatus;
        lock (m_Locker)
        {
            iStatus = m_Status;
        }
        return iStatus;
    }


    public void StopDownload()
    {
        SetStatus(HTTP_STOP);
    }
    public void StartDownload(string url, string savepath)
    {
        SetStatus(HTTP_DOWNLOADING);
        m_Url = url;
        m_SavePath = savepath;
        // Captured once on the calling thread, so a speed change made during this download affects
        // only the next one.
        long iSpeed = RuntimeBundle.m_Speed;

        Thread thread = new Thread(delegate()
        {
            // 全部下载内容
            List<byte> bytes = new List<byte>();
            double sendTime = 0;

            try
            {
                HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
                using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
                {
                    lock (m_Locker)
                    {
                        m_ContentLength = rsp.ContentLength;
                    }
                    DateTime start = DateTime.Now;

                    using (Stream sr = rsp.GetResponseStream())
                    {
                        byte[] dataReceive = new byte[1024];
                        int iLen = 0;
                        m_TolBytes = 0;

                        // Each round ends when the stream is exhausted, or early when StopDownload
                        // changes the status away from HTTP_DOWNLOADING.
                        while (GetStatus() == HTTP_DOWNLOADING)
                        {
                            // 是否读完
                            bool bOver = false;
                            // Number of 1 KB reads per one-second round. For example, m_Speed
                            // 51200 gives 50 reads, then a one second sleep, about 50 KB/s. Any
                            // speed under 1024 still gives one read.
                            long iRestTime = iSpeed / 1024;
                            if (iRestTime < 1) iRestTime = 1;

                            /* 更加精细的控制速度 */
                            for (int i = 0; i < iRestTime; i++)
                            {
                                // Read may return fewer bytes than the buffer holds, so only iLen
                                // bytes are counted and copied.
                                iLen = sr.Read(dataReceive, 0, dataReceive.Length);

                                // 读完出
                                if (iLen <= 0)
                                {
                                    bOver = true;
                                    break;
                                }

                                m_TolBytes += iLen;

                                byte[] tmpBuffer = new byte[iLen];
                                Array.Copy(dataReceive, 0, tmpBuffer, 0, iLen);
                                bytes.AddRange(tmpBuffer);
                            }

                            if (bOver)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }
                    }
                    DateTime end = DateTime.Now;
                    // Time spent reading, including the throttling sleeps; it is the divisor for
                    // the speed measurement below.
                    sendTime = (end - start).TotalSeconds;
                }
            }
            catch (Exception e)
            {
                // Because HTTP_ERROR is neither HTTP_DOWNLOADING nor HTTP_WRITE_ERROR, the write
                // loop below exits at once and nothing is written.
                SetStatus(HTTP_ERROR);
                RuntimeBundle.LogException(e);
            }

            // 解压缩并写文件，写文件失败时重试
            while (true)
            {
                // A stopped download also exits here with HTTP_STOP, discarding whatever was
                // received.
                int iStatus = GetStatus();
                if (iStatus != HTTP_DOWNLOADING
                    && iStatus != HTTP_WRITE_ERROR) // 文件创建异常允许重试
                { 
                    break;
                }

                byte[] outBuf = null;
                byte[] data = bytes.ToArray();
                try
                {
                    // An unpack failure is final: the status becomes HTTP_ZIP_ERROR and there is
                    // no retry, unlike a write failure.
                    outBuf = GZip.UnZip(data, 0, -1);
                }
                catch (Exception e)
                {
                    SetStatus(HTTP_ZIP_ERROR);
                    RuntimeBundle.LogException(e);
                    break;
                }
                
                try
                {
                    // Any previous file is removed and the missing directory created before
                    // writing the whole unpacked buffer at once.
                    if (File.Exists(m_SavePath))
                    {
                        File.Delete(m_SavePath);
                    }
                    string sDir = Path.GetDirectoryName(m_SavePath);
                    if (!Directory.Exists(sDir))
                    {
                        Directory.CreateDirectory(sDir);
                    }

                    File.WriteAllBytes(m_SavePath, outBuf);

                    // 更新下载速率
                    try
                    {
                        // 下载耗时和速度
                        long speed = (long)(data.Length / sendTime + 0.5);
                        // byte
                        if (speed != RuntimeBundle.m_Speed)
                        {
                            RuntimeBundle.SetSpeed(speed);
                        }
                    }
                    catch (Exception e)
                    {
                        RuntimeBundle.LogException(e);
                    }
                    
                    // HTTP_OK is set only after the file is on disk, so a poller seeing it can
                    // read the file.
                    SetStatus(HTTP_OK);
                    break;
                }
                catch (Exception e)
                {
                    // The status now allows the loop to run again. After five seconds the unpack
                    // and write are retried, unless StopDownload changed the status meanwhile.
                    SetStatus(HTTP_WRITE_ERROR);
                    RuntimeBundle.LogException(e);
                    Thread.Sleep(5000);
                }
            }
        });
        thread.Priority = System.Threading.ThreadPriority.Lowest;
        thread.Start();
    }
    public float GetProgress()
    {
        lock (m_Locker)
        {
            // ContentLength is -1 when the response gives no length, so progress stays 0 until a
            // length is known.
            if (m_ContentLength <= 0) return 0;

            float fProgress = m_TolBytes * 1.0f / m_ContentLength;
            // Clamped so more bytes than announced still reports at most 1. For example, 1500 of
            // 1000 gives 1.
            if (fProgress > 1)
            {
                return 1;
            }
            else
            {
                return fProgress;
            }
        }
    }

}
