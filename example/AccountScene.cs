// The first scene's account parts beside the licence gate: the licence deactivation and the aMember
// sign-in with its window and top panel buttons. The older LicenceWindow is in no scene (the
// LicenseController gate replaced it); BuildLegacyLicenceWindow wires it as it was, for its tries.
using Torsatra.AmemberProduct;
using Torsatra.License;
using Torsatra.License.LicenseWindow;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildAccount(GameObject canvas)
    {
        var account = Child(canvas, "Account", false);

        var deactivate = Child(account, "DeactivateLicense").AddComponent<DeactivateLicenseController>();
        Button(account, "Deactivate", deactivate.ShowDeactivateRequest);
        Button(account, "DeactivateLicense", Object.FindObjectOfType<LicenseController>().DeactivateLicenseButtonClick);

        var auth = Child(account, "Amember").AddComponent<AmemberAuthController>();
        var authWindow = Get<GameObject>(auth, "authWindow");
        authWindow.SetActive(false);
        Get<GameObject>(auth, "loader").SetActive(false);
        Label(authWindow, "Title", "Sign in");
        Button(authWindow, "SignIn", auth.OnAuthButtonClick);
        Button(authWindow, "Cancel", auth.OnCancelButtonClick);
        Set(auth, "loginButton", Button(account, "LogIn", auth.OnLogInButtonClick).gameObject);
        Set(auth, "logoutButton", Button(account, "LogOut", auth.OnLogOutButtonClick).gameObject);

        account.SetActive(true);
    }

    /// <summary>The older licence window: the licence info (agreement) window, the key window with its buttons, the progress panel.</summary>
    public static LicenceWindow BuildLegacyLicenceWindow(GameObject canvas)
    {
        var root = Child(canvas, "LicenceWindow", false);
        var window = root.AddComponent<LicenceWindow>();
        var keyWindow = Get<GameObject>(window, "licenceWindow");
        var infoWindow = Get<GameObject>(window, "licenceInfoWindow");
        keyWindow.SetActive(false);
        infoWindow.SetActive(false);
        Get<GameObject>(window, "licenceProgressWindow").SetActive(false);
        Get<Text>(window, "messageText").gameObject.SetActive(false);

        Button(infoWindow, "Accept", window.AcceptLicence);
        Button(infoWindow, "Decline", window.DeclineLicence);
        Set(window, "okButton", Button(keyWindow, "OK", () => keyWindow.SetActive(false)).gameObject);
        Set(window, "checkButton", Button(keyWindow, "Check", window.OnCheckButton).gameObject);
        Set(window, "deactivateButton", Button(keyWindow, "Deactivate", window.OnDeactivateButton).gameObject);
        Set(window, "closeButton", Button(keyWindow, "Close", window.OnCancelButton).gameObject);

        root.SetActive(true);
        return window;
    }
}
