/*
 * Groups string constants used for licensing checks: product identifiers, key names for stored
 * authentication values, and the pieces of request paths.
 */
namespace Torsatra.AmemberProduct
{
    public static class Constants
    {
        /// <summary>
        /// Torsatra
        /// </summary>
        public const string TORSATRA = "444";
        /// <summary>
        /// Torsatra Y
        /// </summary>
        public const string TORSATRA_Y = "445";
        /// <summary>
        /// Torsatra Pro
        /// </summary>
        public const string TORSATRA_PRO = "446";
        /// <summary>
        /// Torsatra Agency
        /// </summary>
        public const string TORSATRA_AGENCY = "447";

        public const string AGENCY_PRODUCT_PROPERTY_NAME = "AgencyProductTime";

        public const string AMEMBER_AUTH_STATE_KEY = "AmemberAuthState";
        public const string AMEMBER_AUTH_LOGIN_KEY = "UserAmemberAuthLogin";
        public const string AMEMBER_AUTH_PASS_KEY = "UserAmemberAuthPass";

        /// <summary>
        /// Composite format string: placeholders 0, 1 and 2 take the API key, login and password in
        /// that order, so callers must pass the arguments in that order.
        /// </summary>
        public const string REQUEST_URL_FORM = "https://account.licensing.example/in/api/check-access/by-login-pass-ip?_key={0}&login={1}&pass={2}";
        public const string APIKEY = "YOUR_API_KEY";

        /// <summary>
        /// Ends with a slash so a relative endpoint such as the check-access path can be appended
        /// directly.
        /// </summary>
        public const string AMEMBER_API_PATH = "https://account.licensing.example/in/";
        public const string A_MEMBER_API_CHECK_ACCESS_BY_LOGIN_PASS_IP = "api/check-access/by-login-pass-ip";

        public const string A_MEMBER_API_PATH = "https://account.licensing.example/in/";
    }
}
