/*
 * Exercises signing in to the membership server stub from the project gallery scene: signing in
 * and out, a refused or failed sign-in, stored credentials at start-up, and the features gated by
 * product "446". Each test loads the gallery, clicks the auth controller's buttons and fills its
 * input fields, then polls Host.RunUntil until the server's reply has been applied. It asserts the
 * poll's result, so a reply that never comes fails the test. The sign-in state is read from
 * AmemberAuthState.Singleton and from PlayerPrefs, which hold the login and each product's date.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Stubs.Servers;
using Torsatra;
using Torsatra.AmemberProduct;
using Torsatra.Pixabay;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class AccountTests : SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test signs in under its own random login
    /// and accounts given to the server stub never carry over between tests.
    /// </summary>
    private readonly string login = "user-" + Guid.NewGuid().ToString("N");

    [Fact]
    public void SignInIsUnpaidAndSignOutForgetsIt()
    {
        var auth = LoadScene();
        SignIn(auth, "secret");

        // Sign-in completes over several frames; once it has, the auth window is closed, the
        // log-out button shows and hot keys are usable again.
        Assert.True(Host.RunUntil(() => AmemberAuthState.Singleton.IsLoggedIn));
        Assert.False(Scenes.Get<GameObject>(auth, "authWindow").activeSelf);
        Assert.True(Scenes.Get<GameObject>(auth, "logoutButton").activeSelf);
        Assert.False(WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS);
        Assert.Equal(login, PlayerPrefs.GetString("UserAmemberAuthLogin"));
        // No products were given to this login, so neither product key is stored: signed in, but
        // unpaid.
        Assert.False(PlayerPrefs.HasKey("446") || PlayerPrefs.HasKey("447"));

        // Sign-out takes effect within the call: state, buttons and the stored login are checked
        // with no frames run.
        Click(auth.transform.parent.gameObject, "LogOut");
        Assert.False(AmemberAuthState.Singleton.IsLoggedIn);
        Assert.True(Scenes.Get<GameObject>(auth, "loginButton").activeSelf);
        Assert.False(PlayerPrefs.HasKey("UserAmemberAuthLogin"));
    }

    /// <summary>The server refuses a wrong password; a server that can't be reached fails; both show "Auth error".</summary>
    [Theory]
    [InlineData(false, "The user name or password is incorrect")]
    [InlineData(true, null)]
    public void RefusedOrFailedSignInShowsAuthError(bool unreachable, string message)
    {
        // The account's password is "right", so the "wrong" password below is refused whenever the
        // server is reached.
        AmemberServer.GiveProducts(login, "right", new Dictionary<string, string>());
        var auth = LoadScene();
        if (unreachable)
        {
            // Points the server address at port 1 on the loopback address, where the test expects
            // no server to answer.
            Environment.SetEnvironmentVariable("STUBS_SERVER", "http://127.0.0.1:1");
        }

        try
        {
            SignIn(auth, "wrong");
            Assert.True(Host.RunUntil(() => Object.FindObjectOfType<MessageWindow>() != null));
        }
        finally
        {
            // Restored in finally, so a failed wait cannot leave later tests pointing at the
            // unreachable address.
            Environment.SetEnvironmentVariable("STUBS_SERVER", Server.Url);
        }

        var popup = Object.FindObjectOfType<MessageWindow>();
        Assert.Equal("Auth error", Scenes.Get<Text>(popup, "titleText").text);
        // In the unreachable case the message is null, so Contains("") always passes and only the
        // next check, that some text is shown, applies.
        Assert.Contains(message ?? "", Scenes.Get<Text>(popup, "messageText").text);
        Assert.NotEmpty(Scenes.Get<Text>(popup, "messageText").text);
        Assert.False(AmemberAuthState.Singleton.IsLoggedIn);
        Assert.False(PlayerPrefs.HasKey("UserAmemberAuthLogin"));
    }

    [Fact]
    public void StoredSignInLoadsProductsWithTheirDatesAtStart()
    {
        // One product is dated far ahead and one is already past; both are expected to be stored
        // with their dates.
        AmemberServer.GiveProducts(login, "secret", new Dictionary<string, string> { { "446", "2099-12-31" }, { "447", "2020-01-01" } });
        PlayerPrefs.SetString("UserAmemberAuthLogin", login);
        PlayerPrefs.SetString("UserAmemberAuthPass", "secret");
        // A stale "445" entry that the start-up sign-in is expected to remove.
        PlayerPrefs.SetString("445", new DateTime(2099, 1, 1).ToString());

        LoadScene();

        // No button is clicked: the stored login and password trigger the sign-in at start, and
        // the wait ends once the product list has been written.
        Assert.True(Host.RunUntil(() => PlayerPrefs.HasKey("446") && !PlayerPrefs.HasKey("445")));
        Assert.Equal(new DateTime(2099, 12, 31), DateTime.Parse(PlayerPrefs.GetString("446")));
        Assert.Equal(new DateTime(2020, 1, 1), DateTime.Parse(PlayerPrefs.GetString("447")));
    }

    /// <summary>"446" unlocks reverse mode, more than 10 points and the Pixabay buttons; unpaid or expired, they stay locked.</summary>
    [Theory]
    [InlineData(null, false)]
    [InlineData("2020-01-01", false)]
    [InlineData("2099-12-31", true)]
    public void ProProductGates(string expires, bool unlocked)
    {
        var products = new Dictionary<string, string>();
        if (expires != null)
        {
            products["446"] = expires;
        }
        AmemberServer.GiveProducts(login, "secret", products);
        var auth = LoadScene();
        SignIn(auth, "secret");
        // An expired "446" is still stored, so in that case the lock has to come from its date,
        // not from a missing key.
        Assert.True(Host.RunUntil(() => AmemberAuthState.Singleton.IsLoggedIn && PlayerPrefs.HasKey("446") == (expires != null)));

        var gates = new GameObject("Gates");
        // Components added to an inactive object only start when it is activated, after the
        // reverse toggle has been switched on; a locked gate must then switch it back off.
        gates.SetActive(false);
        var reverse = gates.AddComponent<ReverseModeUnlock>();
        var pixabay = gates.AddComponent<PixabayDeluxeUnlock>();
        var reverseToggle = Scenes.Get<Toggle>(reverse, "reverseModeToggle");
        reverseToggle.isOn = true;
        gates.SetActive(true);

        // Ten points are added; one more is allowed only when unlocked.
        for (int i = 0; i < 10; i++)
        {
            AnimationPointsLimit.Singleton.IncreaseActivePointsCount();
        }
        Assert.Equal(unlocked, AnimationPointsLimit.Singleton.CanAddNewPointsToVideo());
        Assert.Equal(unlocked, reverseToggle.interactable);
        Assert.Equal(unlocked, reverseToggle.isOn);
        Assert.Equal(unlocked, Scenes.Get<GameObject>(pixabay, "pixabayButtonGroup").activeSelf);
    }

    private static AmemberAuthController LoadScene()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        // Two frames let the scene's start-up code run before the auth controller is looked up.
        Host.RunFrames(2);
        return Object.FindObjectOfType<AmemberAuthController>();
    }

    /// <summary>Opens the sign-in window with the top panel's button and signs in with its own.</summary>
    private void SignIn(AmemberAuthController auth, string password)
    {
        // The LogIn button sits on the controller's parent, the top panel, while SignIn belongs to
        // the auth window.
        Click(auth.transform.parent.gameObject, "LogIn");
        Assert.True(Scenes.Get<GameObject>(auth, "authWindow").activeSelf);
        Scenes.Get<InputField>(auth, "loginInputField").text = login;
        Scenes.Get<InputField>(auth, "passwordInputField").text = password;
        Click(Scenes.Get<GameObject>(auth, "authWindow"), "SignIn");
    }
}
