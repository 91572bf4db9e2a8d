/*
 * Checks the bridge between Lua, the C# device wrappers and the Android side. Calls made from Lua
 * are read from AndroidJavaObject.Calls, canned values put in AndroidJavaObject.Answers come back
 * to Lua as getter results, and device answers sent with SendMessage must reach Lua handlers, seen
 * as lines in m_Log. Args finds a method's call and fails with that method's name when none was
 * made. Device stands for a message from the Android side to a named object.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DeviceBridgeTests : LuaTest
{
    static object[] Args(string method)
    {
        // Find returns the first matching call, so a method called more than once is checked by
        // its first call.
        AndroidJavaCall call = AndroidJavaObject.Calls.Find(c => c.Method == method);
        Assert.True(call != null, method + " did not reach the device");
        return call.Args;
    }

    // What the device does with UnitySendMessage: a message to a named object.
    static void Device(string objectName, string method, string arg)
    {
        GameObject.Find(objectName).SendMessage(method, arg);
    }

    [Fact]
    public void CallsFromLuaReachTheDevice_WithTheArgumentsTheCodeComputes()
    {
        LuaProxy.GetInstance().DoString(@"
            luanet.import_type('Permission').RequestPermissions('android.permission.CAMERA,android.permission.RECORD_AUDIO', 7)
            luanet.import_type('SelectPhoto').DoSelect(2, 0, 0)
            luanet.import_type('SelectPhoto').DoSelectOnCamera(3)
            luanet.import_type('SelectPhoto').DoSelect(4, 128, 96)
            luanet.import_type('PushService').SetConfig('http://push.example/', 'lq', 'p-7')
            luanet.import_type('KeyboardHook').SetCloseOnLoadLevel(true)
            luanet.import_type('ShareAPI').ShareToWeChat('title', 'text', 'http://share.example/', true, 1)
            luanet.import_type('Create2DCode').DoCreate('http://invite.example/7')
            luanet.import_type('Scan2dCode').StartScan()
            luanet.import_type('SchemeHelper').GetSchemeHost(false)
            luanet.import_type('DeviceInfo').SetBrightness(0.5)");

        // The comma-separated permission string reaches the device split into a string array, and
        // the request code 7 as an int.
        Assert.Equal(new[] { "android.permission.CAMERA", "android.permission.RECORD_AUDIO" }, (string[])Args("RequestPermissions")[0]);
        Assert.Equal(7, Args("RequestPermissions")[1]);
        // The second argument is false for DoSelect(2, 0, 0) and for DoSelectOnCamera(3), whose
        // size is 0 by 0, and true for DoSelect(4, 128, 96), which passes its size on.
        Assert.Equal(new object[][] { new object[] { 2, false, 0, 0 }, new object[] { 3, false, 0, 0 }, new object[] { 4, true, 128, 96 } },
            AndroidJavaObject.Calls.FindAll(c => c.Method == "StartSelect").ConvertAll(c => c.Args));
        // SetConfig's three strings are followed by SystemInfo.deviceUniqueIdentifier, added on
        // the C# side.
        Assert.Equal(new object[] { "http://push.example/", "lq", "p-7", SystemInfo.deviceUniqueIdentifier }, Args("SetPushServiceConfig"));
        Assert.Equal(new object[] { true }, Args("SetCloseKeyboardOnLoadLevel"));
        Assert.Equal(new object[] { "title", "text", "http://share.example/", true, 1 }, Args("ShareToWeChat"));
        Assert.Equal(new object[] { "http://invite.example/7" }, Args("Create2DCode"));
        Assert.Empty(Args("StartScan"));
        // GetSchemeHost(false) sends no arguments to the device.
        Assert.Empty(Args("getSchemeHost"));
        // The Lua number 0.5 reaches setBrightness as the float 0.5f.
        Assert.Equal(new object[] { 0.5f }, Args("setBrightness"));
    }

    [Fact]
    public void DeviceInfosGettersHandLuaWhatTheDeviceAnswered()
    {
        AndroidJavaObject.Answers["InternalGetAndroidID"] = "a-17";
        AndroidJavaObject.Answers["InternalGetImei"] = "865000";
        // The battery level is given as a double and the brightness as a float; Lua has to print
        // both as plain decimals.
        AndroidJavaObject.Answers["getBatteryLevel"] = 0.75;
        AndroidJavaObject.Answers["isBatteryUnplugged"] = true;
        AndroidJavaObject.Answers["getBrightness"] = 0.5f;
        AndroidJavaObject.Answers["getSafeInsetTop"] = 44;
        LuaProxy.GetInstance().DoString(@"
            local d = luanet.import_type('DeviceInfo')
            print('device', d.GetAndroidID(), d.GetImei(), d.GetBatteryLevel(), d.IsBatteryUnplugged(), d.GetBrightness(), d.GetSafeInsetTop())");

        // Lua's print separates values with tabs; the whole log is the failure message.
        Assert.True(Logged("device\ta-17\t865000\t0.75\ttrue\t0.5\t44"), string.Join("\n", m_Log));
    }

    [Fact]
    public void AnswersThatTheDeviceSendsBackReachTheirLuaFunctions()
    {
        string photo = Path.Combine(m_Dir, "photo.jpg");
        File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
        string code = Path.Combine(m_Dir, "code.png");
        File.WriteAllBytes(code, new byte[] { 9, 8, 7, 6, 5 });
        LuaProxy.GetInstance().DoString(@"
            luanet.import_type('Permission').RequestPermissions('android.permission.CAMERA', 7)
            luanet.import_type('ShareAPI').CreateMessageObject()
            luanet.import_type('SelectPhoto').DoSelect(4, 0, 0)
            luanet.import_type('Create2DCode').DoCreate('http://invite.example/7')
            luanet.import_type('Scan2dCode').StartScan()
            luanet.import_type('ScreenCapture').Capture(5)");

        Device("Permission", "OnGranted", "7");
        // Code 9 was never requested, yet the rejection must still be forwarded to Lua.
        Device("Permission", "OnRejected", "9");
        Device("ShareAPI", "OnShare", "ok");
        Device("SelectPhoto", "OnSelectPhotoAndroid", photo);
        Device("Create2DCode", "OnCreate2DCodeAndroid", code);
        Device("Scan2dCode", "OnScanEnd", "http://invite.example/7");
        // Two frames let answers that are handed on later reach Lua before the log is checked.
        Engine.RunFrames(2);

        Assert.True(Logged("libs.permission.OnGranted 7"));
        Assert.True(Logged("libs.permission.OnRejected 9"));
        Assert.True(Logged("shareapi.OnShare ok"));
        // The handler gets the file's contents: photo.jpg holds 3 bytes, and the code image 5
        // bytes as a ByteArray.
        Assert.True(Logged("libs.resmgr.OnSelectPhoto 4 photo.jpg 3 bytes"));
        Assert.True(Logged("libs.resmgr.OnCreate2dCodeEnd http://invite.example/7 code.png 5 bytes ByteArray"));
        Assert.True(Logged("libs.resmgr.OnScanEnd http://invite.example/7"));
        Assert.True(Logged("screencapture.OnScreenCapture 5 " + Screen.width + "x" + Screen.height));
        // The ScreenCapture component is gone after the capture, while its object remains.
        Assert.Null(GameObject.Find("ScreenCapture").GetComponent<ScreenCapture>());
    }
}
