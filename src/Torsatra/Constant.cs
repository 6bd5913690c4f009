namespace Torsatra
{
    public static class Constant
    {
        public const string SCHEME_ID_STD = "50";  // Amember's scheme ID

        /// <summary>
        /// All four endpoints share one API base. Change the host in all of them together.
        /// </summary>
        public const string ACTIVATE_URL =              "https://account.licensing.example/in/softsale/api/activate";
        public const string CHECK_ACTIVATION_URL =      "https://account.licensing.example/in/softsale/api/check-activation";
        public const string CHECK_LICENSE_URL =         "https://account.licensing.example/in/softsale/api/check-license";
        public const string DEACTIVATE_URL =            "https://account.licensing.example/in/softsale/api/deactivate";

        /// <summary>
        /// These are key names for stored values. Renaming one orphans anything saved under the old
        /// name. The first two lack the Torsatra_ prefix.
        /// </summary>
        public const string AGREEMENT_STATUS_KEY = "NegotioationStatus";
        public const string DAY_OF_VALIDATION = "FVSL_DayOfValidation";
        public const string ACTIVATION_CODE_KEY = "Torsatra_ActivationCode";
        public const string HARDWARE_ID_KEY = "Torsatra_HardwareId";
        public const string LAST_CHECK_KEY = "Torsatra_LastCheck";
        public const string LICENSE_KEY = "Torsatra_License";
        public const string LICENSE_KEY_KEY = "Torsatra_LicenseKey";
        public const string NEXT_CHECK_KEY = "Torsatra_NextCheck";
        public const string SCHEME_ID_KEY = "Torsatra_SchemeId";
        public const string EXPIRE_DATE_KEY = "Torsatra_Expires";
    }
}
