// Small replacement for the HUD Text plug-in: UIFollowTarget, written from the project's callers. It keeps a
// UI object over a target in the scene, shows its children only while the target is on screen, and
// then calls OnUpdate, which subclasses extend.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
    public bool disableIfInvisible = true;

    bool mIsVisible;

    void Start()
    {
        if (target != null)
        {
            if (gameCamera == null)
            {
                gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
            }
            if (uiCamera == null)
            {
                uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
            }
            SetVisible(false);
        }
        else
        {
            Debug.LogError("Expected to have 'target' set to a valid transform");
            enabled = false;
        }
    }

    void SetVisible(bool val)
    {
        mIsVisible = val;
        for (int i = 0; i < transform.childCount; i++)
        {
            NGUITools.SetActive(transform.GetChild(i).gameObject, val);
        }
    }

    void Update()
    {
        if (target == null || gameCamera == null || uiCamera == null)
        {
            return;
        }
        Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
        bool isVisible = (gameCamera.orthographic || pos.z > 0f) && (!disableIfInvisible || (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f));
        if (mIsVisible != isVisible)
        {
            SetVisible(isVisible);
        }
        if (isVisible)
        {
            transform.position = uiCamera.ViewportToWorldPoint(pos);
            pos = transform.localPosition;
            pos.x = Mathf.Floor(pos.x);
            pos.y = Mathf.Floor(pos.y);
            pos.z = 0f;
            transform.localPosition = pos;
        }
        OnUpdate(isVisible);
    }

    protected virtual void OnUpdate(bool isVisible)
    {
    }
}
