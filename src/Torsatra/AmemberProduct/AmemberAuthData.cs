/*
 * Holds the login and password in memory, loading them from PlayerPrefs once when the singleton is
 * first created. Changes to the properties stay in memory until SaveAuthData writes both keys;
 * RemoveAuthData clears memory and deletes the keys.
 */
using UnityEngine;

namespace Torsatra.AmemberProduct
{
    public class AmemberAuthData
    {
        private static AmemberAuthData instance;

        private AmemberAuthData()
        {
            // Missing keys load as empty strings, which IsAuthDataExist treats as no credentials.
            Login    = PlayerPrefs.GetString("UserAmemberAuthLogin", string.Empty);
            Password = PlayerPrefs.GetString("UserAmemberAuthPass", string.Empty);
        }

        public static AmemberAuthData Singleton => instance ?? (instance = new AmemberAuthData());

        public string Login { get; set; }
        public string Password { get; set; }

        public void SaveAuthData()
        {
            PlayerPrefs.SetString("UserAmemberAuthLogin", Login);
            // PlayerPrefs.Save is not called here, so the values reach disk whenever Unity next
            // saves preferences.
            PlayerPrefs.SetString("UserAmemberAuthPass", Password);
        }

        /// <summary>
        /// Очищает данные
        /// </summary>
        public void RemoveAuthData()
        {
            Login    = string.Empty;
            Password = string.Empty;
            PlayerPrefs.DeleteKey("UserAmemberAuthLogin");
            PlayerPrefs.DeleteKey("UserAmemberAuthPass");
        }

        public bool IsAuthDataExist()
        {
            return !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password);
        }
    }
}
