/*
 * Checks credentials against a remote access endpoint and turns the reply into a stream of
 * AMemberItem values; the parameterless overload uses the credentials held by AmemberAuthData. The
 * request is an HTTP GET through ObservableWWW. Its body is parsed with MiniJSON, and then either
 * every subscription is emitted followed by completion, or the stream fails with
 * CheckAccessException or InvalidResponseException. The store and the auth controller subscribe to
 * the returned observable both to collect products and to learn when the check ends.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UniRx;

namespace Torsatra.AmemberProduct
{
    public class AmemberAuthManager
    {
        private const string SERVER_URL  = "https://members.example/in/";
        private const string CHECK_ROUTE = "api/check-access/by-login-pass-ip";
        private const string KEY         = "YOUR_API_KEY";

        public static IObservable<AMemberItem> ProductAsObservable()
        {
            return ProductAsObservable(AmemberAuthData.Singleton.Login, AmemberAuthData.Singleton.Password);
        }

        public static IObservable<AMemberItem> ProductAsObservable(string login, string password)
        {
            // Empty credentials skip the request entirely. The empty observable completes at once
            // without items, which the store treats as an empty product list.
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                return Observable.Empty<AMemberItem>();
            }

            // SERVER_URL ends with a slash, so combining it with the relative route appends the
            // route below that path instead of replacing the last segment.
            var siteUri   = new Uri(SERVER_URL);
            var authUri   = new Uri(CHECK_ROUTE, UriKind.Relative);
            // Login and password are escaped with EscapeDataString; for example, a login of "a b"
            // is sent as "a%20b".
            var uriString = $"_key={KEY}&login={Uri.EscapeDataString(login)}&pass={Uri.EscapeDataString(password)}";

            // Setting Query on the builder replaces any query the combined URI had.
            var builder = new UriBuilder(new Uri(siteUri, authUri)) {Query = uriString};
            // SelectMany maps the single response body to the items parsed from it; an HTTP
            // failure arrives as an error from ObservableWWW before any parsing.
            return ObservableWWW.Get(builder.Uri.AbsoluteUri)
                                .SelectMany(data => Observable.Create<AMemberItem>(observer =>
                                                                                   {
                                                                                       // The body must be a JSON object; this cast and the
                                                                                       // "ok" lookup below assume that shape.
                                                                                       var results =
                                                                                               (Dictionary<string,
                                                                                                    object>)MiniJSON.
                                                                                               Json.Deserialize(data);
                                                                                       // "ok" must be a JSON boolean for this cast.
                                                                                       if ((bool)results["ok"])
                                                                                       {
                                                                                           var dic =
                                                                                                   (Dictionary<string,
                                                                                                        object>)results
                                                                                               ["subscriptions"];

                                                                                           // Each entry maps a product key string to a date
                                                                                           // string. AMemberItem parses the key to an int, and
                                                                                           // DateTime.Parse reads the value; for example, an
                                                                                           // entry under "446" becomes an item with Key 446.
                                                                                           foreach (var pair in dic)
                                                                                           {
                                                                                               observer.OnNext(
                                                                                                       new
                                                                                                               AMemberItem(pair
                                                                                                                          .Key,
                                                                                                                           DateTime
                                                                                                                          .Parse(pair
                                                                                                                          .Value.ToString())));
                                                                                           }

                                                                                           observer.OnCompleted();
                                                                                       }
                                                                                       else if (results.ContainsKey("message"))
                                                                                       {
                                                                                           observer.OnError(new
                                                                                                CheckAccessException((string)results
                                                                                                [
                                                                                                        "message"]));
                                                                                       }
                                                                                       else if (results.ContainsKey("msg"))
                                                                                       {
                                                                                           observer.OnError(new
                                                                                                CheckAccessException((string)results
                                                                                                [
                                                                                                        "msg"]));
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           // With neither field present, the whole raw body
                                                                                           // goes into the error message.
                                                                                           observer.OnError(new
                                                                                                InvalidResponseException(data));
                                                                                       }

                                                                                       // All emission happens synchronously above, so there
                                                                                       // is nothing to cancel on dispose.
                                                                                       return Disposable.Empty;
                                                                                   }));
        }

        #region Nested type: CheckAccessException

        /// <summary>
        /// Carries the server-supplied error text as its message, which the auth controller shows
        /// in its error dialog.
        /// </summary>
        public class CheckAccessException : Exception
        {
            public CheckAccessException(string message) : base(message)
            {
            }
        }

        #endregion

        #region Nested type: InvalidResponseException

        public class InvalidResponseException : Exception
        {
            /// <summary>
            /// Wraps the raw response in quotes after "Invalid response".
            /// </summary>
            public InvalidResponseException(string response) : base($"Invalid response \"{response}\"")
            {
            }
        }

        #endregion
    }
}
