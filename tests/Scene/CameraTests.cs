/*
 * Drives camera components frame by frame through the test engine and checks their effect on
 * transforms, UI labels, textures and blit counts. Each test builds its objects in code, often
 * leaving a GameObject inactive until its fields are set, so the component wakes with them in
 * place. Input comes either from the fake Input tables or from messages sent straight to the
 * object, and Engine.RunFrames advances the scene between assertions. Static state, such as
 * ModelAnimationCamera.index, is read as a count of live instances.
 */
using UnityEngine;
using Xunit;

// Cameras: touch input and gestures move them; image effects run as the cameras draw.
public class CameraTests : EngineTest
{
    [Fact]
    public void CameraRotateOrbitsItsTargetOnADragAndAPinchZoomsNoFurtherThanMaxDistance()
    {
        Transform target = new GameObject("Target").transform;
        GameObject cam = new GameObject("Camera");
        // Adding the component to an inactive object holds back its Awake and OnEnable until
        // SetActive(true), so targetObject is already set when the orbit first runs.
        cam.SetActive(false);
        cam.transform.position = new Vector3(0f, 0f, -5f);
        CameraRotate orbit = cam.AddComponent<CameraRotate>();
        orbit.targetObject = target;
        cam.SetActive(true);

        // A moved touch plus a Mouse X axis of 1 is the drag the orbit reads; clearing the touches
        // afterwards stops further rotation before the pinch.
        Input.Touches.Add(new Touch { phase = TouchPhase.Moved });
        Input.Axes["Mouse X"] = 1f;
        Engine.RunFrames(60);
        Input.Touches.Clear();

        // 4 degrees of yaw a frame asked, the camera following a tenth of the way each frame.
        Assert.InRange(cam.transform.eulerAngles.y, 180f, 240f);
        // The orbit keeps the starting radius of 5 (camera at z -5, target at the origin) and
        // keeps looking straight at the target, a dot product of 1 with the direction to it.
        Assert.Equal(5f, Vector3.Distance(cam.transform.position, target.position), 3);
        Assert.Equal(1f, Vector3.Dot(cam.transform.forward, (target.position - cam.transform.position).normalized), 3);

        // The pinch arrives as three messages, Started, Updated and Ended; a Delta of -300 asks to
        // zoom far out, and the range below expects the distance stopped at 20 however far that
        // asks.
        cam.SendMessage("OnPinch", new PinchGesture { Phase = ContinuousGesturePhase.Started });
        cam.SendMessage("OnPinch", new PinchGesture { Phase = ContinuousGesturePhase.Updated, Delta = -300f });
        cam.SendMessage("OnPinch", new PinchGesture { Phase = ContinuousGesturePhase.Ended });
        Engine.RunFrames(60);

        Assert.InRange(Vector3.Distance(cam.transform.position, target.position), 19.9f, 20.001f);
    }

    [Fact]
    public void CameraRotateWritesItsPlaceOnTheInfoPanelWhileItIsShown()
    {
        GameObject info = new GameObject("info");
        // The panel is found under a MoZhenCamInfo parent and starts hidden; ShowCamInfo(true) is
        // what turns on the writing.
        info.transform.parent = new GameObject("MoZhenCamInfo").transform;
        info.SetActive(false);
        UILabel[] labels = new UILabel[3];
        string[] names = { "CameraPos", "CameraRot", "CameraDis" };
        for (int i = 0; i < 3; i++)
        {
            labels[i] = new GameObject(names[i], typeof(UILabel)).GetComponent<UILabel>();
            labels[i].transform.parent = info.transform;
        }
        CameraRotate orbit = new GameObject("Camera", typeof(CameraRotate)).GetComponent<CameraRotate>();
        // One frame lets the new camera start before the panel is shown.
        Engine.RunFrames(1);
        orbit.ShowCamInfo(true);
        Engine.RunFrames(20);

        // A camera left at the origin gives an all-zero position; the rotation label is not
        // checked here.
        Assert.Equal("position    x:0.0   y:0.0   z:0.0", labels[0].text);
        Assert.Equal("distance   5.0", labels[2].text);
    }

    [Fact]
    public void BillboardBaseTurnsOnlyAboutItsUprightToFaceTheCamera()
    {
        GameObject cam = new GameObject("Camera");
        cam.transform.position = new Vector3(3f, 5f, -4f);
        GameObject board = new GameObject("Board");
        board.AddComponent<BillboardBase>().cameraToLookAt = cam;
        Engine.RunFrames(1);

        // The camera lies at (3, 5, -4) from the board; dropping the height leaves (3, 0, -4),
        // which normalised is (0.6, 0, -0.8), so forward has no vertical part.
        Assert.Equal(0.6f, board.transform.forward.x, 3);
        Assert.Equal(0f, board.transform.forward.y, 3);
        Assert.Equal(-0.8f, board.transform.forward.z, 3);
    }

    [Fact]
    public void ModelAnimationCameraDrawsIntoATextureItsParentShowsUntilItIsDestroyed()
    {
        UITexture view = new GameObject("ModelView", typeof(UITexture)).GetComponent<UITexture>();
        GameObject cam = new GameObject("ModelCamera", typeof(Camera));
        // Inactive while parented and set up, so the component first runs with the orthographic
        // camera under the UITexture and with texture_width 256.
        cam.SetActive(false);
        cam.transform.parent = view.transform;
        cam.GetComponent<Camera>().orthographic = true;
        cam.AddComponent<ModelAnimationCamera>().texture_width = 256;
        cam.SetActive(true);
        Engine.RunFrames(1);

        Assert.Same(cam.GetComponent<Camera>().targetTexture, view.mainTexture);
        Assert.Equal(256, view.mainTexture.width);
        // The static index counts live instances: 1 while this camera exists, 0 after it is
        // destroyed, when the parent's texture is cleared too.
        Assert.Equal(1, ModelAnimationCamera.index);

        Object.Destroy(cam);
        Engine.RunFrames(1);
        Assert.Null(view.mainTexture);
        Assert.Equal(0, ModelAnimationCamera.index);
    }

    [Fact]
    public void DistortionEffectDrawsWithTheForceOfTheLivingDistortionObjAlongItsCurve()
    {
        GameObject camObj = new GameObject("CamObj", typeof(DistortionMgr));
        GameObject effectCam = new GameObject("EffectCamera", typeof(Camera));
        effectCam.transform.parent = camObj.transform;
        DistortionEffect effect = effectCam.AddComponent<DistortionEffect>();
        effect.shader = Shader.Find("Custom/Distortion");
        Engine.RunFrames(1);
        // With no DistortionObj alive the effect stays disabled.
        Assert.False(effect.enabled);

        GameObject hit = new GameObject("Hit");
        hit.SetActive(false);
        DistortionObj wave = hit.AddComponent<DistortionObj>();
        wave.m_Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        wave.m_Form = 0.1f;
        wave.m_To = 0f;
        wave.m_Duration = 1f;
        hit.SetActive(true);
        int blits = Graphics.BlitCount;
        Engine.RunFrames(16);

        Assert.True(effect.enabled);
        // While the wave lives the effect blits once a frame, 16 blits in 16 frames; 0.05 is
        // halfway from m_Form 0.1 to m_To 0 along the linear curve.
        Assert.Equal(blits + 16, Graphics.BlitCount);
        Assert.Equal(0.05f, wave.GetForceValue(), 3);

        Object.Destroy(hit);
        Engine.RunFrames(1);
        // Destroying the last DistortionObj turns the effect off, and the next two frames add no
        // blits.
        Assert.False(effect.enabled);
        blits = Graphics.BlitCount;
        Engine.RunFrames(2);
        Assert.Equal(blits, Graphics.BlitCount);
    }
}
