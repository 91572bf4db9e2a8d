/*
 * Renders this camera into a temporary 512x512 texture shown by the parent's UITexture.
 * Orthographic cameras are offset on x by 10000 per live instance, using a static counter, so
 * separate model scenes do not overlap.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelAnimationCamera : MonoBehaviour
{
    private Camera _modelCamera;
    private List<string> _animationName;
    
    [Header("UI渲染宽度")]
    public int texture_width = 512;
    [Header("UI渲染高度")]
    public int texture_height = 512;

    private int depthBuffer = 24;

    public static int index = 0;
    private bool isAdd = false;

    public Camera modelCamera
    {
        get
        {
            if (_modelCamera == null)
            {
                _modelCamera = this.GetComponent<Camera>();
            }
            return _modelCamera;
        }
    }

    void Awake()
    {
        if (modelCamera != null && modelCamera.orthographic)
        {
            isAdd = true;
            index++;
            // Example: the third orthographic instance is placed at local x 30000.
            modelCamera.transform.localPosition = Vector3.right * index * 10000;
        }
        if (modelCamera.targetTexture == null)
        {
            // 24-bit depth, ARGB32 and 2x antialiasing; OnDestroy returns the texture with
            // ReleaseTemporary.
            RenderTexture renderTexture = RenderTexture.GetTemporary(texture_width, texture_height, depthBuffer, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 2);
            renderTexture.filterMode = FilterMode.Bilinear;
            modelCamera.clearFlags = CameraClearFlags.Color;
            modelCamera.targetTexture = renderTexture;
            modelCamera.pixelRect = new Rect(0, 0, texture_width, texture_height);
        }
    }

    void Start()
    {
        // The parent must have a UITexture; Awake has already assigned targetTexture.
        transform.parent.GetComponent<UITexture>().mainTexture = modelCamera.targetTexture;
    }

    void OnDestroy()
    {
        if (isAdd)
        {
            // Decrementing keeps index equal to the live orthographic count, but existing cameras
            // do not move.
            index--;
        }
        if (modelCamera.targetTexture != null)
        {
            RenderTexture.ReleaseTemporary(modelCamera.targetTexture);
        }
        transform.parent.GetComponent<UITexture>().mainTexture = null;
    }
}
