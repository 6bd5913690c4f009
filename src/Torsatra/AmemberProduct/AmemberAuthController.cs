/*
 * Drives the login and logout buttons and the auth window. Start refreshes products with the saved
 * credentials, passing the request to AmemberStore.UpdateProducts, and keeps the buttons
 * non-interactable until the request ends, whether by error or completion. OnEnable mirrors
 * AmemberAuthState.IsLoggedIn into which button is shown. The auth button validates the typed
 * credentials and sends a fresh request through the store; on success it hides the window, saves
 * the credentials and sets the logged-in state, which in turn swaps the buttons. Logging out
 * clears the credentials, the state and the cached subscriptions.
 */
using System;
using Torsatra.AmemberProduct;
using Torsatra.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.AmemberProduct
{
    public class AmemberAuthController : MonoBehaviour
    {
#pragma warning disable CS0649
        [Header("Auth Window Panel")]
        [SerializeField] private Image modalBackground;
        [SerializeField] private GameObject authWindow;
        [SerializeField] private GameObject loader;
        [SerializeField] private InputField loginInputField;
        [SerializeField] private InputField passwordInputField;
        [Header("Top Panel Buttons")]
        [SerializeField] private GameObject loginButton;
        [SerializeField] private GameObject logoutButton;
#pragma warning restore CS0649

        private AmemberAuthManager signInRequest;

        protected void Start()
        {
            // The buttons stay locked while the startup check runs; both the error handler and the
            // completion handler below unlock them.
            SetInteractable(false);
            // With no saved login or password this is an empty observable, so it completes at once
            // and the buttons unlock immediately.
            var observable = AmemberAuthManager.ProductAsObservable();

            AmemberStore.Singleton.UpdateProducts(observable);

            observable.TakeUntilDestroy(this).Subscribe(
                _ => { },
                _ => SetInteractable(true),
                () => SetInteractable(true));
        }

        private void OnEnable()
        {
            EnableLogin(!AmemberAuthState.Singleton.IsLoggedIn);

            // The subscription ends on disable. Each distinct logged-in value re-runs EnableLogin
            // through the property-changed handler, which receives the IsLoggedIn property name so
            // that handler's name check passes.
            AmemberAuthState.Singleton.AsObservable()
                            .TakeUntilDisable(this)
                            .DistinctUntilChanged()
                            .Subscribe(value => OnAmemberAuthStateChanged(AmemberAuthState.Singleton,
                                                                          new
                                                                              System.
                                                                              ComponentModel.
                                                                              PropertyChangedEventArgs(nameof(AmemberAuthState.IsLoggedIn))));

            AmemberStore.Singleton.ProductAsObservable()
                        .TakeUntilDisable(this)
                        .Where(product => product.KeyString.Equals("447"));

            AmemberStore.Singleton.Touch("447");
        }

        /// <summary>
        /// Reacts only when the args name IsLoggedIn, and reads the current value from the
        /// singleton rather than from the event.
        /// </summary>
        private void OnAmemberAuthStateChanged(object property, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(AmemberAuthState.IsLoggedIn))
            {
                EnableLogin(!AmemberAuthState.Singleton.IsLoggedIn);
            }
        }

        /// <summary>
        /// Both button objects must carry a Button component; otherwise GetComponent returns null
        /// and the assignment throws.
        /// </summary>
        private void SetInteractable(bool value)
        {
            loginButton.GetComponent<Button>().interactable = value;
            logoutButton.GetComponent<Button>().interactable = value;
        }

        /// <summary>
        /// Exactly one of the two buttons is active at any time.
        /// </summary>
        private void EnableLogin(bool enable)
        {
            loginButton.SetActive(enable);
            logoutButton.SetActive(!enable);
        }

        private void Authenticate()
        {
            // Surrounding whitespace is dropped, so a field holding only spaces fails validation.
            var login    = loginInputField.text.Trim();
            var password = passwordInputField.text.Trim();

            if (!ValidateAuthData(login, password))
            {
                return;
            }

            // The loader stays visible and the buttons stay locked until the request errors or
            // completes.
            loader.SetActive(true);
            SetInteractable(false);

            var observable = AmemberAuthManager.ProductAsObservable(login, password);
            AmemberStore.Singleton.UpdateProducts(observable);

            observable
                .Subscribe(
                    _ => { },
                    exception =>
                    {
                        // For web errors the WWW error text is shown; any other exception, such as
                        // a CheckAccessException carrying the server message, shows its own
                        // message.
                        var exceptionData = exception is WWWErrorException
                                                ? ((WWWErrorException) exception).WWW.error
                                                : exception.Message;

                        loader.SetActive(false);

                        PopupMessageDialog.ConstructOneButtonDialogWindow()
                                          .SetButtonData("OK")
                                          .SetTitle("Auth error")
                                          .SetMessage(exceptionData)
                                          .Show();
                        SetInteractable(true);
                    },
                    () =>
                    {
                        loader.SetActive(false);
                        authWindow.SetActive(false);
                        modalBackground.enabled = false;

                        // Re-allows hot keys, which were blocked while the auth window was open.
                        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
                        // Reads the input fields again; they still hold the values that just
                        // passed validation.
                        SaveAuthData();
                        // Setting the state pushes through AmemberAuthState's stream to the
                        // OnEnable subscription, which swaps the login button for the logout
                        // button.
                        AmemberAuthState.Singleton.IsLoggedIn = true;
                        SetInteractable(true);
                    }
                );
        }

        /// <summary>
        /// Shows a warning dialog for the first empty field and returns false; the login is checked
        /// before the password.
        /// </summary>
        private bool ValidateAuthData(string login, string password)
        {
            if (string.IsNullOrEmpty(login))
            {
                PopupMessageDialog.ConstructOneButtonDialogWindow()
                                  .SetButtonData("OK")
                                  .SetTitle("Warning")
                                  .SetMessage("Login field can't be empty")
                                  .Show();
                return false;
            }

            if (string.IsNullOrEmpty(password))
            {
                PopupMessageDialog.ConstructOneButtonDialogWindow()
                                  .SetButtonData("OK")
                                  .SetTitle("Warning")
                                  .SetMessage("Password field can't be empty")
                                  .Show();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order: stored credentials are cleared, the state is set to logged out (swapping the
        /// buttons through the state stream), then every known product is removed and re-emitted as
        /// expired.
        /// </summary>
        private void LogOut()
        {
            AmemberAuthData.Singleton.RemoveAuthData();
            AmemberAuthState.Singleton.IsLoggedIn = false;
            AmemberStore.Singleton.RemoveAmemberSubscriptions();
        }

        private void SaveAuthData()
        {
            var login    = loginInputField.text.Trim();
            var password = passwordInputField.text.Trim();

            // Nothing is written if either value is empty after trimming.
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                return;
            }

            AmemberAuthData.Singleton.Login    = login;
            AmemberAuthData.Singleton.Password = password;

            AmemberAuthData.Singleton.SaveAuthData();
        }

        /// <summary>
        /// Blocks hot keys while the auth window is open. Cancel and a successful auth lift the
        /// block again; a failed attempt leaves it set while the window stays open.
        /// </summary>
        public void OnLogInButtonClick()
        {
            WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
            modalBackground.enabled                      = true;
            authWindow.SetActive(true);
        }

        public void OnLogOutButtonClick()
        {
            LogOut();
        }

        public void OnAuthButtonClick()
        {
            Authenticate();
        }

        public void OnCancelButtonClick()
        {
            modalBackground.enabled = false;
            authWindow.SetActive(false);
            WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
        }
    }
}
