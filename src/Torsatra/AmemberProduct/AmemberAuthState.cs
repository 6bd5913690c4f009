/*
 * Keeps the logged-in flag as a reactive property backed by a PlayerPrefs int, 1 for true and 0
 * for false. Subscribers to AsObservable get the current value on subscribe and every later
 * change.
 */
using System;
using UniRx;
using UnityEngine;

namespace Torsatra.AmemberProduct
{
    public class AmemberAuthState
    {
        private static AmemberAuthState instance;
        private readonly ReactiveProperty<bool> isLoggedIn;

        private AmemberAuthState()
        {
            // Any stored value other than 0 counts as logged in.
            var value = PlayerPrefs.GetInt("AmemberAuthState", 0) == 0 ? false : true;
            isLoggedIn = new ReactiveProperty<bool>(value);
        }

        /// <summary>
        /// Синглтон
        /// </summary>
        public static AmemberAuthState Singleton => instance ?? (instance = new AmemberAuthState());

        public bool IsLoggedIn
        {
            get { return isLoggedIn.Value; }
            set
            {
                // ReactiveProperty notifies only when the value actually changes.
                isLoggedIn.Value = value;
                // The persisted value is rewritten on every set, even when the value is unchanged.
                PlayerPrefs.SetInt("AmemberAuthState", value ? 1 : 0);
            }
        }

        public IObservable<bool> AsObservable()
        {
            return isLoggedIn;
        }
    }
}
