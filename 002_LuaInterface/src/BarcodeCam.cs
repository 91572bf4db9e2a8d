/*
 * Draws a QR code for a given string into the UITexture on the same object. SetUrl passes the
 * string to Init. Init encodes it at the widget's pixel size, paints each module black or white
 * into a new texture, uploads it and sets it as the widget's main texture.
 */
using System.Collections.Generic;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
public class BarcodeCam : MonoBehaviour
{
	public Texture2D encoded;
	public string url = "Hello word";
	private void Start()
	{
	}
	private void Update()
	{
	}
	/// <summary>
	/// Returns without changes when the object has no UITexture, so url keeps its old value.
	/// </summary>
	private void Init(string url)
	{
		UITexture uit = base.gameObject.GetComponent<UITexture>();
		if (uit == null)
		{
			return;
		}
		this.url = url;
		this.encoded = new Texture2D(uit.width, uit.height, TextureFormat.ARGB32, false, false);
		this.encoded.anisoLevel = 2;
		BitMatrix bitMatrix = new BitMatrix(uit.width, uit.height);
		Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
		hints.Add(EncodeHintType.MARGIN, 1);
		hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
		// A margin of 1 keeps a one-module quiet zone, and level H is ZXing's highest error
		// correction setting.
		hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
		bitMatrix = new MultiFormatWriter().encode(url, BarcodeFormat.QR_CODE, uit.width, uit.height, hints);
		// The matrix takes the widget's size, which need not be square.
		int height = bitMatrix.Height;
		int width = bitMatrix.Width;
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if (bitMatrix[x, height - 1 - y])
				{
					// The matrix is indexed [x, y] with rows top-down; the texture's rows run bottom-up.
					this.encoded.SetPixel(x, y, Color.black);
				}
				else
				{
					this.encoded.SetPixel(x, y, Color.white);
				}
			}
		}
		this.encoded.Apply();
		uit.mainTexture = this.encoded;
	}
	public void SetUrl(string url)
	{
		this.Init(url);
	}
}
