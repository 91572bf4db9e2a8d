using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DeviceServiceTests : EngineTest
{
    const string Notifier = "com.griffin.android.gameplugins.helper.AndroidNotificationManager";

    [Fact]
    public void NotificationsAreScheduledOnPause_AtTheNextTimeOfEachWeekday_AndCancelledOnResume()
    {
        DateTime now = DateTime.Now;
        // Weekdays are numbered 1 to 7 with Monday as 1 and Sunday as 7; tomorrow wraps, so 7
        // gives 1.
        int today = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
        int tomorrow = today % 7 + 1;
        // Entries end with ";", and "," splits the day from the time; day 8 carries a full date.
        // Today at 0:00 has already passed, tomorrow at 12:30 has not, 2000 is past and 2099 is
        // ahead.
        NotifyManager.AddNotification(4101, "energy full", today + ",0:00:00;" + tomorrow + ",12:30:00;8,2000-01-01 10:00:00;8,2099-01-01 10:00:00;");
        GameObject go = GameObject.Find("NotifyManager");
        // Clearing the calls here leaves only those made by the pause.
        AndroidJavaObject.Calls.Clear();

        go.SendMessage("OnApplicationPause", true);

        List<AndroidJavaCall> sent = AndroidJavaObject.Calls.FindAll(c => c.ClassName == Notifier && c.Method == "Send" && (int)c.Args[0] == 4101);
        // Today's 0:00 has passed, so it moves a week on to now.Date + 7 days; tomorrow's 12:30 is
        // now.Date + 1 day + 12.5 hours; the 2000 date is dropped and 2099 kept, giving three Send
        // calls.
        Assert.Equal(new[] { now.Date.AddDays(7).ToString("yyyy-MM-dd H:mm:ss"), now.Date.AddDays(1).AddHours(12.5).ToString("yyyy-MM-dd H:mm:ss"), "2099-01-01 10:00:00" },
            sent.ConvertAll(c => (string)c.Args[2]));
        Assert.All(sent, c => Assert.Equal("energy full", c.Args[1]));

        go.SendMessage("OnApplicationPause", false);
        Assert.Equal("CancelAll", AndroidJavaObject.Calls[AndroidJavaObject.Calls.Count - 1].Method);
    }

    [Fact]
    public void MicrophoneAnswerReachesEveryDelegate_EvenAfterOneFails()
    {
        MicrophoneAuthorty m = new GameObject("MicrophoneAuthorty").AddComponent<MicrophoneAuthorty>();
        List<bool> got = new List<bool>();
        // The first delegate throws, and the second must still receive the answer.
        m.m_Callback.Add(b => { throw new InvalidOperationException("first listener fails"); });
        m.m_Callback.Add(b => got.Add(b));

        // The string "TRUE" must reach the delegates as true, and after one frame the object is
        // destroyed.
        m.gameObject.SendMessage("OnMicrophoneAuthorty", "TRUE");
        Engine.RunFrames(1);

        Assert.Equal(new[] { true }, got);
        Assert.Null(GameObject.Find("MicrophoneAuthorty"));
    }

    [Fact]
    public void GpsWaitsForTheUserToEnableLocation_ThenKeepsThePosition()
    {
        LocationService location = Input.location;
        // Zeroing the stored coordinates keeps a value from an earlier run from passing the
        // checks.
        GPS.N = GPS.E = 0;
        location.isEnabledByUser = false;
        location.lastData = new LocationInfo { latitude = 31.25f, longitude = 121.5f };
        try
        {
            GPS.GPSInit();
            // While location is disabled, 60 frames pass without GPS running or taking a position.
            Engine.RunFrames(60);
            Assert.False(GPS.IsRunning());
            Assert.Equal(0f, GPS.N);

            location.isEnabledByUser = true;
            Engine.RunFrames(40);
            Assert.True(GPS.IsRunning());
            Assert.Equal(31.25f, GPS.N);
            Assert.Equal(121.5f, GPS.E);
        }
        finally
        {
            // Input.location is shared, so it is re-enabled and stopped for the tests that follow.
            location.isEnabledByUser = true;
            location.Stop();
        }
    }

    [Fact]
    public void IPLocationKeepsTheLookupsJson_AndStaysEmptyWhenTheLookupFails()
    {
        using (StandInServer lookup = new StandInServer("IPLookup"))
        {
            WWW.HostMap["int.dpool.sina.com.cn"] = "127.0.0.1:" + lookup.Port;
            try
            {
                IPLocation found = new GameObject("ip").AddComponent<IPLocation>();
                IPLocation failed = new GameObject("bad ip").AddComponent<IPLocation>();
                found.GetIPLocation("192.168.1.20");
                failed.GetIPLocation("no-such-ip");

                // This waits until the good lookup has stored JSON and the server has seen the bad
                // request; the 40 extra frames give the failed answer time to be handled.
                Assert.True(Engine.RunUntil(() => found.GetJSON() != "{}" && lookup.Log.Contains("ip=no-such-ip"), 3000), lookup.Log);
                Engine.RunFrames(40);

                Boomlagoon.JSON.JSONObject json = Boomlagoon.JSON.JSONObject.Parse(found.GetJSON());
                Assert.Equal("192.168.1.20", json["ip"].Str);
                Assert.Equal(1.0, json["ret"].Number);
                // A failed lookup leaves the JSON at "{}".
                Assert.Equal("{}", failed.GetJSON());
            }
            finally
            {
                WWW.HostMap.Remove("int.dpool.sina.com.cn");
            }
        }
    }

    [Fact]
    public void AnEventIsStampedInMillisecondsSince1970_OnADeviceOutsideUtc()
    {
        string zone = Environment.GetEnvironmentVariable("TZ");
        // Asia/Shanghai is 8 hours ahead of UTC; clearing TimeZoneInfo's cache makes .NET read the
        // new TZ, so a stamp taken in local time would be hours off.
        Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
        TimeZoneInfo.ClearCachedData();
        using (StandInServer log = new StandInServer("PatchServer", "--out", m_Dir + "/patch"))
        {
            WWW.HostMap["eventlog.example"] = "127.0.0.1:" + log.Port;
            try
            {
                GameDataCollect.SendEvent("101", "0", string.Empty);
                Assert.True(Engine.RunUntil(() => log.Log.Contains("eventslog?t="), 3000), log.Log);
                long t = long.Parse(System.Text.RegularExpressions.Regex.Match(log.Log, @"eventslog\?t=(\d+)").Groups[1].Value);
                // The stamp the server received must be no later than now and at most 60000 ms
                // earlier.
                Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - t, 0, 60000);
            }
            finally
            {
                WWW.HostMap.Remove("eventlog.example");
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
