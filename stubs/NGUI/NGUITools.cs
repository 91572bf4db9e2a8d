// Small replacement for the NGUI plug-in: NGUITools and NGUIMath, written from the project's callers.
using UnityEngine;

public static class NGUITools
{
    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    // A copy of the prefab under the parent, at its origin and on its layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    // The main camera if it draws the layer, else the first camera that does.
    public static Camera FindCameraForLayer(int layer)
    {
        // NGUI first searches the cameras that carry a UICamera for one that draws the layer; this
        // stub skips that step and starts from the main camera.
        int layerMask = 1 << layer;
        Camera cam = Camera.main;
        if (cam != null && (cam.cullingMask & layerMask) != 0)
        {
            return cam;
        }
        foreach (Camera c in Object.FindObjectsOfType<Camera>())
        {
            if ((c.cullingMask & layerMask) != 0)
            {
                return c;
            }
        }
        return null;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    // Fits the box collider of the object to its widget, or to the widgets below it.
    public static void UpdateWidgetCollider(GameObject go)
    {
        // A null object throws here, where NGUI returns without change; an object with only a
        // BoxCollider2D is left as it is, while NGUI fits that collider too.
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null)
        {
            return;
        }
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null)
        {
            Vector3[] corners = w.localCorners;
            box.center = (corners[0] + corners[2]) * 0.5f;
            box.size = corners[2] - corners[0];
        }
        else
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
            box.center = b.center;
            box.size = new Vector3(b.size.x, b.size.y, 0f);
        }
    }
}

public static class NGUIMath
{
    // The world-space bounds of the widgets below trans.
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        Bounds b;
        return Enclose(trans, null, false, out b) ? b : new Bounds(trans.position, Vector3.zero);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, false);
    }

    // The bounds of the widgets below trans, in trans's own space.
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        Bounds b;
        return Enclose(trans, trans, considerInactive, out b) ? b : new Bounds(Vector3.zero, Vector3.zero);
    }

    static bool Enclose(Transform content, Transform relativeTo, bool considerInactive, out Bounds bounds)
    {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>(considerInactive))
        {
            if (!considerInactive && !w.enabled)
            {
                continue;
            }
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 v = relativeTo != null ? relativeTo.InverseTransformPoint(corner) : corner;
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
                any = true;
            }
        }
        bounds = new Bounds((min + max) * 0.5f, max - min);
        return any;
    }
}
