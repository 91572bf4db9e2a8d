/*
 * Checks that BarcodeCam.SetUrl draws a QR code into the UITexture on its object, by reading the
 * texture back and decoding it with ZXing. Pixels are copied into an RGB24 byte array, three bytes
 * per pixel, for RGBLuminanceSource. The second case uses a widget that is wider than it is tall.
 */
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

public class BarcodeCamTests : EngineTest
{
    [Theory]
    [InlineData(200, 200)]
    [InlineData(200, 120)]
    public void SetUrlDrawsAQrCodeIntoTheWidgetsTexture_ThatDecodesToTheSameText(int width, int height)
    {
        GameObject go = new GameObject("InviteCode");
        UITexture widget = go.AddComponent<UITexture>();
        widget.width = width;
        widget.height = height;
        // The query string and the non-ASCII name must both survive encoding and decoding
        // unchanged.
        string url = "http://invite.example/?code=7&name=流星";

        go.AddComponent<BarcodeCam>().SetUrl(url);

        Texture2D tex = (Texture2D)widget.mainTexture;
        // Only the width has to equal the widget's; the height is not checked, so the 200 by 120
        // case may get a taller texture.
        Assert.Equal(width, tex.width);
        Color32[] pixels = tex.GetPixels32();
        byte[] rgb = new byte[pixels.Length * 3];
        for (int i = 0; i < pixels.Length; i++)
        {
            rgb[i * 3] = pixels[i].r;
            rgb[i * 3 + 1] = pixels[i].g;
            rgb[i * 3 + 2] = pixels[i].b;
        }
        LuminanceSource source = new RGBLuminanceSource(rgb, tex.width, tex.height, RGBLuminanceSource.BitmapFormat.RGB24);
        Result result = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)));

        Assert.NotNull(result);
        Assert.Equal(url, result.Text);
    }
}
