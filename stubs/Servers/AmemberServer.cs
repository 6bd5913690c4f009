// Stand-in for the aMember check-access API (api/check-access/by-login-pass-ip): it signs anyone
// in and answers unpaid, with no subscriptions. Only a test's own call to GiveProducts registers a
// user with a password and products; that user is then refused with another password.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Stubs.Servers
{
    public static class AmemberServer
    {
        private static readonly ConcurrentDictionary<string, (string password, IDictionary<string, string> products)> users =
            new ConcurrentDictionary<string, (string, IDictionary<string, string>)>();

        /// <summary>For a test: the user signs in with this password and has these products (id → expiry date "yyyy-MM-dd").</summary>
        public static void GiveProducts(string login, string password, IDictionary<string, string> products)
        {
            users[login] = (password, products);
        }

        public static string Answer(NameValueCollection query)
        {
            string login = query["login"] ?? string.Empty;
            if (login.Length == 0 || string.IsNullOrEmpty(query["pass"]))
            {
                return "{\"ok\":false,\"code\":-1,\"msg\":\"Login and password are required\"}";
            }

            var products = new Dictionary<string, string>();
            if (users.TryGetValue(login, out var user))
            {
                if (user.password != query["pass"])
                {
                    return "{\"ok\":false,\"code\":-2,\"msg\":\"The user name or password is incorrect\"}";
                }
                products = new Dictionary<string, string>(user.products);
            }

            string subscriptions = string.Join(",", products.Select(p => "\"" + p.Key + "\":\"" + p.Value + "\""));
            return "{\"ok\":true,\"name\":\"" + login.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"access\":" + (products.Count > 0 ? "true" : "false")
                + ",\"subscriptions\":{" + subscriptions + "}}";
        }
    }
}
