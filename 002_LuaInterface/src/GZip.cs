/*
 * Compresses and decompresses GZip data in memory with SharpZipLib. The async versions are
 * coroutines that read in 4096-byte chunks and yield a frame after every few chunks. AsyncUnZip
 * hands the result to a callback. AsyncUnZipToFile writes to a temporary file and only replaces
 * the target once all the data is written.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

public class GZip
{
	/// <summary>
	/// This is the number of chunks read between frame yields in the async methods.
	/// </summary>
	public static int m_SleepFlag=15;
	public static byte[] Zip(byte[] input)
    {
        MemoryStream memoryStream = new MemoryStream();
		GZipOutputStream gZipOutputStream = new GZipOutputStream(memoryStream);
        gZipOutputStream.Write(input, 0, input.Length);
        // Closing the GZip stream flushes the GZip trailer, which is why ToArray comes after it.
        gZipOutputStream.Close();
        return memoryStream.ToArray();
    }

    /// <summary>
    /// A negative iLen means the whole buffer from offset to its end is used.
    /// </summary>
    public static byte[] UnZip(byte[] input, int offset=0, int iLen=-1)
    {
        if(iLen < 0) iLen = input.Length - offset;

		GZipInputStream gzip=new GZipInputStream(new MemoryStream(input, offset, iLen));
        MemoryStream ms = new MemoryStream();
        int count = 0;
        byte[] data = new byte[4096];
        while ((count=gzip.Read(data, 0, data.Length)) != 0)
        {
            ms.Write(data, 0, count);
        }
		byte[] output = ms.ToArray();
        ms.Dispose();
		gzip.Dispose();
		return output;
    }
	
	public static IEnumerator AsyncUnZip(Action<byte[]> callback, byte[] input, int speedflag=0, int offset=0, int iLen=-1)
    {
        if(iLen < 0) iLen = input.Length - offset;
		
		GZipInputStream gzip=new GZipInputStream(new MemoryStream(input, offset, iLen));
        MemoryStream ms = new MemoryStream();
        int count = 0;
		int t=0;
        byte[] data = new byte[4096];
		int sleepFlag=m_SleepFlag;
		// The pause interval is divided by speedflag. With speedflag 2 it becomes 15/2 = 7 chunks.
		// Any speedflag above 15 gives 0, and then the method never yields.
		if(speedflag>0) sleepFlag /= speedflag;
		
        while ((count=gzip.Read(data, 0, data.Length)) != 0)
        {
            ms.Write(data, 0, count);
			if(sleepFlag > 0 && (++t)%sleepFlag==0) yield return null;
        }
		
		byte[] output=ms.ToArray();
        ms.Dispose();
		gzip.Dispose();
		// The callback runs only after the whole stream is decompressed.
		callback(output);
    }
	
	public static IEnumerator AsyncUnZipToFile(string sPath, byte[] input, int speedflag=0, int offset=0, int iLen=-1)
    {
        if(iLen < 0) iLen = input.Length - offset;
		
		string sDir=Path.GetDirectoryName(sPath);
		// The millisecond suffix gives the temporary file its own name, so an earlier half-written
		// file is not reused.
		string sTmpPath=sPath+"_tmp_"+DateTime.Now.Millisecond;
		if (!Directory.Exists(sDir))
			Directory.CreateDirectory(sDir);
		if (File.Exists(sTmpPath))
        	File.Delete(sTmpPath);
		
		FileStream fs=File.Create(sTmpPath);
		
		GZipInputStream gzip=new GZipInputStream(new MemoryStream(input, offset, iLen));
        int count = 0;
		int t=0;
        byte[] data = new byte[4096];
		int sleepFlag=m_SleepFlag;
		if(speedflag>0) sleepFlag /= speedflag;
		
        while ((count=gzip.Read(data, 0, data.Length)) != 0)
        {
            fs.Write(data, 0, count);
			if(sleepFlag > 0 && (++t)%sleepFlag==0) yield return null;
        }
		fs.Dispose();
		gzip.Dispose();
		
		// The target is deleted before the move, because File.Move fails when the destination
		// already exists.
		if (File.Exists(sPath))
        	File.Delete(sPath);
		
        File.Move(sTmpPath, sPath);
    }
}
