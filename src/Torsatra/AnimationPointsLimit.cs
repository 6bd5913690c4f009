/*
 * Tracks how many animation points are active and decides whether another one may be added. The
 * limit is 10, and it does not apply while product 446 is unexpired. The singleton's constructor
 * subscribes to the store's product stream for key 446 and keeps deluxeModeActive equal to "not
 * expired". CanAddNewPointsToVideo asks the store to re-emit 446 before it reads that flag.
 * Callers keep the counter in step through the increase, decrease and reset methods.
 */
using Torsatra.AmemberProduct;
using Torsatra.UI;
using uCPf;
using UniRx;

/// <summary>
/// Класс, в котором содержатся параметры и возможные операции с лимитом эффектов, позволяющих
/// порешать с активными анимационными метками (не более 10 в бесплатной версии)
/// </summary>
namespace Torsatra
{
    public class AnimationPointsLimit
    {
        #region fields

        private const string ALERT_BOX_TITLE   = "Attention";
        private const string ALERT_BOX_MESSAGE = "Please upgrade to Deluxe version to unlock unlimited number of effects";
        private const int    MAX_ACTIVE_FILTERS = 10;

        private int activeFiltersCount;
        /// <summary>
        /// False until the store emits a state for 446.
        /// </summary>
        private bool deluxeModeActive;
        private static AnimationPointsLimit instance;

        #endregion

        #region constructors

        /// <summary>
        /// Конструктор класса
        /// </summary>
        private AnimationPointsLimit()
        {
            // изменение состояния у поинтов
            AmemberStore.Singleton.ProductAsObservable()
                        .Where(product => product.KeyString.Equals("446"))
                        .Select(product => product.IsExpired)
                        .Subscribe(value => deluxeModeActive = !value);
        }
        #endregion

        #region properties

        /// <summary>
        /// класс Синглтон
        /// </summary>
        public static AnimationPointsLimit Singleton => instance ?? (instance = new AnimationPointsLimit());

        #endregion

        #region methods member

        /// <summary>
        /// увеличивает счетчик количества активных анимациоонных меток
        /// </summary>
        public void IncreaseActivePointsCount()
        {
            activeFiltersCount++;
        }

        /// <summary>
        /// уменьшает счетчик количества активных анимациоонных меток
        /// </summary>
        public void DecreaseActivePointsCount()
        {
            activeFiltersCount--;
        }

        /// <summary>
        /// сбрасывает счетчик количества активных анимациоонных меток
        /// </summary>
        public void ResetActivePointsCount()
        {
            activeFiltersCount = 0;
        }

        public bool CanAddNewPointsToVideo()
        {
            AmemberStore.Singleton.Touch("446");
            // Example: without an unexpired 446, this returns true with 9 active points and false
            // with 10.
            return deluxeModeActive || activeFiltersCount < MAX_ACTIVE_FILTERS;
        }

        /// <summary>
        /// Shows the upgrade dialog only; it does not check the limit itself.
        /// </summary>
        public void ShowAlertMessage()
        {
            PopupMessageDialog.ConstructOneButtonDialogWindow()
                              .SetTitle(ALERT_BOX_TITLE).SetMessage(ALERT_BOX_MESSAGE).Show();
        }

        #endregion

    }
}
