/*
 * Checks that the channel platforms turn the game's JSON requests into the right calls on the
 * Android side, by reading the calls that AndroidJavaObject records. Each test builds a channel
 * with PlatformInterface.InitSharedInstance from game, channel and OS names, sends JSON requests,
 * then compares a recorded call's argument array with the expected values in order. One test sets
 * a comma-decimal culture to check that money strings are read with a dot. The last one receives
 * the posted APM report on a local HTTP listener and checks its form fields.
 */
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;
using UnityEngine;
using Xunit;

public class ChannelActionTests : EngineTest
{
    /// <summary>
    /// Returns the newest recorded call with this method name, so earlier calls made while the
    /// channel was set up don't match; Last throws when there is none, which fails the test.
    /// </summary>
    static AndroidJavaCall LastCall(string method)
    {
        return AndroidJavaObject.Calls.Last(c => c.Method == method);
    }

    [Fact]
    public void VivoPayPassesTheOrderInCentsWithTheChannelAppId()
    {
        PlatformInterface p = PlatformInterface.InitSharedInstance("SJ", "Vivo", "Android");

        p.Pay("{\"p_order_no\":\"p1\",\"p_access_key\":\"k1\",\"order_no\":\"o1\",\"money\":\"1.05\",\"good_name\":\"gems\"," +
            "\"desc\":\"60 gems\",\"balance\":\"30\",\"vip\":\"2\",\"player_grade\":\"12\",\"player_name\":\"Ann\"," +
            "\"guildname\":\"G\",\"server_name\":\"S1\",\"player_id\":\"77\"}");

        // The money "1.05" arrives as the integer 105 and player_grade "12" as the int 12, while
        // balance and vip stay strings; VIVO_APP_ID is not in the JSON but is put third, between
        // the access key and the order number.
        Assert.Equal(new object[] { "p1", "k1", "VIVO_APP_ID", "o1", 105, "gems", "60 gems", "30", "2", 12, "77", "Ann", "G", "S1" },
            LastCall("pay").Args);
    }

    [Fact]
    public void PayReadsTheDottedMoneyOnADeviceWithACommaLocale()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // In de-DE the comma is the decimal separator, so a culture-dependent parse would misread
        // "19.99"; the finally block puts the old culture back so later tests run under it.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            PlatformInterface.InitSharedInstance("SJ", "HTC", "Android").Pay("{\"order_no\":\"o1\",\"product_id\":\"p1\"," +
                "\"good_name\":\"gems\",\"desc\":\"60 gems\",\"notify_url\":\"u\",\"money\":\"19.99\"}");
            PlatformInterface.InitSharedInstance("SJ", "Downjoy", "Android").Pay("{\"order_no\":\"o2\",\"good_name\":\"gems\"," +
                "\"desc\":\"60 gems\",\"player_id\":\"77\",\"money\":\"6.5\",\"server_name\":\"S1\",\"player_name\":\"Ann\",\"server_id\":\"1\"}");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        AndroidJavaCall[] pays = AndroidJavaObject.Calls.Where(c => c.Method == "pay").ToArray();
        // The first pay call's sixth argument must be 1999 (19.99 × 100) and the second's first
        // argument the float 6.5, so both channels read the dot as a decimal point.
        Assert.Equal(new object[] { 1999, 6.5f }, new[] { pays[0].Args[5], pays[1].Args[0] });
    }

    [Fact]
    public void GuoPanReportsEveryRoleEventThroughSubmitPlayerInfo()
    {
        PlatformInterface p = PlatformInterface.InitSharedInstance("SJ", "GuoPan", "Android");
        string role = "\"server_id\":\"1\",\"server_name\":\"S1\",\"player_name\":\"Ann\",\"player_grade\":\"3\"," +
            "\"balance\":\"0\",\"vip\":\"0\",\"guild_name\":\"G\",\"player_id\":\"77\"}";

        p.NotifyAfterCreateRole("{\"type\":\"createrole\"," + role);
        p.NotifyAfterRoleInfoChange("{\"type\":\"levelup\"," + role);

        Assert.Equal(new[] { "createrole", "levelup" },
            AndroidJavaObject.Calls.Where(c => c.Method == "SubmitPlayerInfo").Select(c => (string)c.Args[0]));
        Assert.Equal(new object[] { "levelup", "1", "S1", "77", "Ann", "3", "0", "0", "G" }, LastCall("SubmitPlayerInfo").Args);
    }

    [Fact]
    public void FNPostsAnApmReport()
    {
        NameValueCollection form = null;
        // The handler runs on the listener's thread and only stores the posted body parsed as a
        // form, so the test below waits for form to be set.
        using (LocalHttp http = new LocalHttp((req, resp) =>
        {
            form = HttpUtility.ParseQueryString(new System.IO.StreamReader(req.InputStream).ReadToEnd());
            return "ok";
        }))
        {
            PlatformInterface p = PlatformInterface.InitSharedInstance("LQ", "FN", "Android");

            p.APMSubmit("{\"apiUrl\":\"" + http.Url + "apm\",\"code\":\"3\",\"server_id\":\"5\",\"uid\":\"u1\",\"code_msg\":\"slow\"}");

            Assert.True(Engine.RunUntil(() => form != null, 3000));
            // os, net_type and ex are not in the request JSON, so the channel code must add
            // "Android", "wifi" and "fn" itself.
            Assert.Equal(new[] { "3", "5", "u1", "slow", "Android", "wifi", "fn" },
                new[] { form["code"], form["server_id"], form["uid"], form["code_msg"], form["os"], form["net_type"], form["ex"] });
        }
    }
}
