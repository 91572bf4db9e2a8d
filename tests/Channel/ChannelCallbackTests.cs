using System.IO;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

public class ChannelCallbackTests : LuaTest
{
    bool LoggedAfter(string text)
    {
        return Engine.RunUntil(() => Logged(text), 3000);
    }

    [Fact]
    public void AnSdkAnswerReachesLuaThroughTheQueuedGamePlatform()
    {
        // The rest of this test assumes this channel's GamePlatform object, so the config must
        // select FNAndroidPlatform here.
        Assert.IsType<FNAndroidPlatform>(PlatformInterface.InitSharedInstanceByConfigFile());
        string json = "{\"uid\":\"u1\",\"token\":\"t1\"}";

        GameObject.Find("GamePlatform").SendMessage("OnLogin", json);

        Assert.True(LoggedAfter("gameplatform.OnLogin " + json));
    }

    [Fact]
    public void AnSdkAnswerQueuedWhileLuaIsDownReachesItOnceLuaIsBack()
    {
        // Destroying the old GamePlatform first makes sure the object found below is the one
        // created for this channel.
        Object.DestroyImmediate(GameObject.Find("GamePlatform"));
        PlatformInterface.InitSharedInstance("SJ", "Vivo", "Android");
        // Lua is released before the answer arrives and stays down for 40 frames; only the
        // GetInstance call brings it back, after which the held answer must still be logged.
        LuaProxy.GetInstance().Release();

        GameObject.Find("GamePlatform").SendMessage("OnInitSDK", "0");
        Engine.RunFrames(40);
        LuaProxy.GetInstance();

        Assert.True(LoggedAfter("gameplatform.OnInitSDK 0"));
    }

    [Fact]
    public void MeldarixWindowsRegistersAndLogsInAtTheAccountServer()
    {
        using (StandInServer server = new StandInServer("AccountServer"))
        {
            // Requests to the account host are sent to the local server's port instead.
            WWW.HostMap["login.platform.example"] = "127.0.0.1:" + server.Port;
            try
            {
                Object.DestroyImmediate(GameObject.Find("GamePlatform"));
                PlatformInterface p = PlatformInterface.InitSharedInstance("SJ", "Meldarix", "Windows");
                p.PlatformInitSDK();

                // Registering alone must produce both OnLogin 0 and OnReg 0, so a successful
                // register also logs the account in.
                MeldarixPlatform.Register("ann", "pw1", "", "");
                Assert.True(LoggedAfter("gameplatform.OnLogin 0"), server.Log);
                Assert.True(Logged("gameplatform.OnReg 0"));
                JSONObject login = PlatformInterface.GetLoginJSON();
                Assert.Equal(new[] { "meldarix", "windows", "ann", "10001", MeldarixPlatform.GetToken() },
                    new[] { login["platform"].Str, login["os"].Str, login["user_name"].Str, login["user_id"].Str, login["token"].Str });
                // The token handed to Lua is 32 characters long and matches
                // MeldarixPlatform.GetToken.
                Assert.Equal(32, login["token"].Str.Length);

                p.Logout();
                // After logout, a wrong password must give OnLoginError 4, fire OnLogout and leave
                // IsLogined false.
                MeldarixPlatform.Login("ann", "wrong");
                Assert.True(LoggedAfter("gameplatform.OnLoginError 4"));
                Assert.True(Logged("gameplatform.OnLogout "));
                Assert.False(p.IsLogined());

                // The account saved at the first login logs in again with its stored password.
                MeldarixPlatform.LoginWithAcc("ann");
                Assert.True(Engine.RunUntil(() => p.IsLogined(), 3000), server.Log);
            }
            finally
            {
                WWW.HostMap.Remove("login.platform.example");
                File.Delete(m_Dir + "sj_plat");
            }
        }
    }
}
