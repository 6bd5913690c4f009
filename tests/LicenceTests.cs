/*
 * Drives the licence gate that the gallery scene shows at load, and the legacy licence window,
 * against a licence server reached through the STUBS_SERVER environment variable, which refuses
 * the test key. Licence state lives in PlayerPrefs and in two private statics, the cached licence
 * data and the legacy window's showOnce flag, which ResetLicence clears by reflection before and
 * after each test. Tests seed a stored licence with StoreLicence or StoreLegacyLicence. To force
 * the offline rules they point STUBS_SERVER at ClosedPort, and they restore Server.Url in a
 * finally block so later tests can reach the server again. Popup reads the title and message of
 * whichever MessageWindow or DialogWindow is open.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Torsatra.License;
using Torsatra.License.LicenseWindow;
using Torsatra.UI;
using Torsatra.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class LicenceTests : SceneTest, IDisposable
{
    public LicenceTests()
    {
        ResetLicence();
    }

    /// <summary>The cached licence data and the legacy window's once-flag would outlive the test.</summary>
    public new void Dispose()
    {
        // The scene is torn down first, and the statics are cleared afterwards for the next test.
        base.Dispose();
        ResetLicence();
    }

    private static void ResetLicence()
    {
        // If either field is renamed, GetField returns null and SetValue throws a
        // NullReferenceException, which fails every test in the class.
        typeof(LicenseMigrationController).GetField("licenseData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(LicenceWindow).GetField("showOnce", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    [Fact]
    public void AgreementCancelQuits()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);

        // Cancelling the agreement requests a quit, and no agreement status is stored: the read
        // falls back to its default of 0.
        Object.FindObjectOfType<AgreementWnd>().OnCancelClick();

        Assert.True(Host.QuitRequested);
        Assert.Equal(0, PlayerPrefs.GetInt("NegotioationStatus", 0));
    }

    [Fact]
    public void EmptyKeyIsRefusedWithItsMessage()
    {
        // The agreement is accepted first so the scene goes on to the key window.
        AcceptAgreement();
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);

        // Clicking Next with the key field still empty is refused with a popup.
        Object.FindObjectOfType<InputKeyWnd>().OnNextClick();

        Assert.True(Host.RunUntil(() => Popup() != null));
        Assert.Equal(("License", "Please enter a license key."), Popup().Value);
        Assert.False(LicenseInfo.IsLicenseValidAndActive());
    }

    [Fact]
    public void StoredKeyRefusedAtStartIsCleared()
    {
        AcceptAgreement();
        // The stored key was checked a day ago. The start-up check asks the server again, and the
        // server does not find it.
        StoreLicence(DateTime.UtcNow.AddDays(-1), "2099-01-01 00:00:00");
        Host.LoadScene(Constants.PROJECT_GALERY);

        Assert.True(Host.RunUntil(() => Popup() != null));
        Assert.Equal(("License", "The license key was not found."), Popup().Value);
        // The default "none" tells a missing entry apart from one set to an empty string. The key
        // is kept as an empty string, not deleted.
        Assert.Equal(string.Empty, PlayerPrefs.GetString("Torsatra_LicenseKey", "none"));
    }

    /// <summary>A stored licence whose check can't reach the server: the offline rules, in their order.</summary>
    [Theory]
    [InlineData(1, -1, "2099-01-01 00:00:00", "Warning", true)]              // the clock was turned back
    [InlineData(-1, -1, "2020-01-01 00:00:00", "Your License Has Expired", false)]
    [InlineData(-1, -1, "01/01/2099", "License", true)]                     // a date that can't be read
    [InlineData(-8, -8, "2099-01-01 00:00:00", "License Checking", true)]  // 7 days without a check
    public void OfflineRulesWhenTheServerCantBeReached(int lastCheckDays, int validatedDays, string expires, string title, bool keyKept)
    {
        AcceptAgreement();
        // LastCheck is moved by lastCheckDays: +1 puts the last check in the future, and -8 puts
        // it eight days back, past the 7-day limit.
        StoreLicence(DateTime.UtcNow.AddDays(lastCheckDays), expires);
        // The validation day is stored as a Unix timestamp string, unlike LastCheck, which is
        // stored in ticks.
        PlayerPrefs.SetString("FVSL_DayOfValidation", TimeUtils.DateTimeToUnixTimestamp(DateTime.UtcNow.AddDays(validatedDays)).ToString());
        Environment.SetEnvironmentVariable("STUBS_SERVER", ClosedPort());
        try
        {
            Host.LoadScene(Constants.PROJECT_GALERY);
            Assert.True(Host.RunUntil(() => Popup() != null));
        }
        finally
        {
            // Restored even when the wait fails, because the variable is process-wide and every
            // later test depends on it.
            Environment.SetEnvironmentVariable("STUBS_SERVER", Server.Url);
        }

        Assert.Equal(title, Popup().Value.title);
        // The key counts as kept when the stored key still equals the seeded one. Only the expired
        // row clears it.
        Assert.Equal(keyKept, LicenseInfo.LicenseKey == "ABCD-1234");
        // The modal image stays enabled behind the popup in every offline case.
        Assert.True(Scenes.Get<Image>(Object.FindObjectOfType<LicenseController>(), "modalImage").enabled);
    }

    [Fact]
    public void DeactivationIsRefusedAndTheLicenceKept()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);
        // The licence is stored after the scene has started, so the start-up check runs without it
        // and only deactivation meets the server.
        StoreLicence(DateTime.UtcNow.AddDays(-1), "2099-01-01 00:00:00");

        Object.FindObjectOfType<DeactivateLicenseController>().ShowDeactivateRequest();
        var confirm = Object.FindObjectOfType<DialogWindow>();
        Assert.Equal("Do you want to deactivate?", Scenes.Get<Text>(confirm, "messageText").text);
        // The first button confirms the deactivation, which the server refuses.
        confirm.OnFirstButtonClick();
        Host.RunFrames(1);
        Assert.True(Host.RunUntil(() => Popup() != null));
        Assert.Equal(("Deactivation Failed", "Please repeat the operation later."), Popup().Value);
        Object.FindObjectOfType<MessageWindow>().OnOkButtonClick();
        Host.RunFrames(1);

        // The second route goes through the licence controller's button. It shows a message that
        // has to be dismissed with OK before the request is made.
        Object.FindObjectOfType<LicenseController>().DeactivateLicenseButtonClick();
        Object.FindObjectOfType<MessageWindow>().OnOkButtonClick();
        Host.RunFrames(1);
        Assert.True(Host.RunUntil(() => Popup() != null));
        Assert.Equal(("Deactivation Failed", "Please repeat the operation later."), Popup().Value);
        // Both refusals leave the stored key in place.
        Assert.Equal("ABCD-1234", PlayerPrefs.GetString("Torsatra_LicenseKey"));
    }

    [Fact]
    public void LegacyWindowKeyIsRefused()
    {
        var window = Scenes.BuildLegacyLicenceWindow(new GameObject("Canvas"));
        var info = Scenes.Get<GameObject>(window, "licenceInfoWindow");
        // The legacy window opens on its info panel. AcceptLicence then moves it on to the key
        // panel.
        Assert.True(Host.RunUntil(() => info.activeSelf));

        window.AcceptLicence();
        var keyWindow = Scenes.Get<GameObject>(window, "licenceWindow");
        var message = Scenes.Get<Text>(window, "messageText");
        Assert.True(keyWindow.activeSelf);
        // Checking with the key field empty shows the empty-code message without contacting the
        // server.
        window.OnCheckButton();
        Assert.Equal(Constants.LICENCE_WINDOW_ERROR_EMPTY_LICENCE_CODE, message.text);

        Scenes.Get<InputField>(window, "licenceInputField").text = "ABCD-1234";
        window.OnCheckButton();
        // While the key is being checked, the key panel is hidden. It comes back with the server's
        // refusal, and both the licence state and the key are reset.
        Assert.False(keyWindow.activeSelf);
        Assert.True(Host.RunUntil(() => keyWindow.activeSelf));
        Assert.Equal("The license key was not found.", message.text);
        Assert.Equal(LicenseState.INVALID, LicenceInfo.GetLicenceState());
        Assert.Equal(string.Empty, LicenceInfo.GetLicenceKey());
    }

    /// <summary>A stored legacy licence: the check and the deactivation are refused; offline after 7 days it is cleared.</summary>
    [Fact]
    public void LegacyStoredLicenceIsRefusedOnlineAndClearedOfflineAfterSevenDays()
    {
        StoreLegacyLicence(DateTime.UtcNow.AddDays(-1));
        var window = Scenes.BuildLegacyLicenceWindow(new GameObject("Canvas"));
        var keyWindow = Scenes.Get<GameObject>(window, "licenceWindow");
        var message = Scenes.Get<Text>(window, "messageText");
        Assert.True(Host.RunUntil(() => keyWindow.activeSelf));
        Assert.Equal("The license key was not found.", message.text);
        Assert.Equal(LicenseState.INVALID, LicenceInfo.GetLicenceState());

        // Deactivating the stored legacy licence is also refused, and the message starts with
        // "Deactivation refused".
        window.OnDeactivateButton();
        Assert.True(Host.RunUntil(() => message.text.StartsWith("Deactivation refused")));

        // Host.Reset and the cleared showOnce flag let a second legacy window be built and shown
        // within the same test.
        Host.Reset();
        typeof(LicenceWindow).GetField("showOnce", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Eight days since the last check, with the server out of reach, the licence is dropped:
        // the state becomes NO_LICENCE and the info panel shows the no-internet message.
        StoreLegacyLicence(DateTime.UtcNow.AddDays(-8));
        Environment.SetEnvironmentVariable("STUBS_SERVER", ClosedPort());
        try
        {
            window = Scenes.BuildLegacyLicenceWindow(new GameObject("Canvas"));
            var info = Scenes.Get<GameObject>(window, "licenceInfoWindow");
            Assert.True(Host.RunUntil(() => info.activeSelf));
        }
        finally
        {
            Environment.SetEnvironmentVariable("STUBS_SERVER", Server.Url);
        }

        Assert.Equal(Constants.LICENCE_WINDOW_MESSAGE_NO_INTERNET_CONNECTION_MESSAGE, Scenes.Get<Text>(window, "messageText").text);
        Assert.Equal(LicenseState.NO_LICENCE, LicenceInfo.GetLicenceState());
        Assert.False(Scenes.Get<GameObject>(window, "licenceWindow").activeSelf);
    }

    /// <summary>A licence as LicenseMigrationController.SaveLicenseData stores it after an earlier check.</summary>
    private static void StoreLicence(DateTime lastCheck, string expires)
    {
        // LastCheck is stored as DateTime ticks.
        LicenseMigrationController.SaveLicenseData(new LicenseData { LicenseKey = "ABCD-1234", LastCheck = lastCheck.Ticks, ExpiresDate = expires });
    }

    /// <summary>A legacy licence as LicenceInfo kept it after a check on that day.</summary>
    private static void StoreLegacyLicence(DateTime lastCheck)
    {
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_LICENCE_KEY, "ABCD-1234");
        PlayerPrefs.SetInt(Constants.LICENCE_INFO_PP_LICENCE_STATE, (int)LicenseState.VALID);
        // The legacy last-check time is stored as a Unix timestamp string.
        PlayerPrefs.SetString(Constants.LICENCE_INFO_PP_LAST_CHECK, TimeUtils.DateTimeToUnixTimestamp(lastCheck).ToString());
    }

    private static string ClosedPort()
    {
        // Port 0 lets the OS choose a free port. The listener is stopped right away, so nothing
        // listens there and a connection to it is refused.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port;
    }

    /// <summary>The open popup's title and message, if one is open.</summary>
    private static (string title, string message)? Popup()
    {
        // MessageWindow is looked for first, so if both kinds are open, its text is the one
        // returned.
        Component popup = Object.FindObjectOfType<MessageWindow>();
        if (popup == null)
        {
            popup = Object.FindObjectOfType<DialogWindow>();
        }
        // Returns null when no popup is open, which lets RunUntil poll for one to appear.
        return popup == null ? null : (Scenes.Get<Text>(popup, "titleText").text, Scenes.Get<Text>(popup, "messageText").text);
    }
}
