// Stand-in for the licence server (softsale API, current and legacy paths): it knows no key,
// so it refuses every check, activation and deactivation; an empty key is refused as empty.
using System.Web;

namespace Stubs.Servers
{
    public static class LicenceServer
    {
        public static string Answer(string path, string body)
        {
            if (path.EndsWith("/deactivate"))
            {
                return "{\"code\":\"other_error\",\"message\":\"Deactivation refused: no activation of this key is known.\"}";
            }

            if (string.IsNullOrEmpty(HttpUtility.ParseQueryString(body)["key"]))
            {
                return "{\"code\":\"license_empty\",\"message\":\"Please enter a license key.\"}";
            }

            return "{\"code\":\"license_not_found\",\"message\":\"The license key was not found.\"}";
        }
    }
}
