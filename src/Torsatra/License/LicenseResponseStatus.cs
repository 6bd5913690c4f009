/*
 * Result codes for license responses, from OK through network and format failures.
 */
namespace Torsatra.License
{
    public enum LicenseResponseStatus
    {
        /// <summary>
        /// Explicit values keep each code fixed when statuses are cast from integers.
        /// </summary>
        OK = 0,
        LICENSE_EMPTY = 1,
        LICENSE_NOT_FOUND = 2,
        LICENSE_DISABLED = 3,
        LICENSE_EXPIRED = 4,
        ACTIVATION_SERVER_ERROR = 5,
        INVALID_INPUT = 6,
        NO_SPARE_ACTIVATIONS = 7,
        NO_ACTIVATION_FOUND = 8,
        NO_REACTIVATION_ALLOWED = 9,
        OTHER_ERROR = 10,
        NETWORK_ERROR = 11,
        UNKNOWN_FORMAT = 12
    }
}
