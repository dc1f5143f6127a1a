/*
 * Logs a user in by putting the escaped user name and password in the query of an asynchronous
 * HTTP GET, then maps the outcome to a LoginResult and passes it to the caller's callback, along
 * with the trimmed response body as the user link when login succeeds. DoLogin starts the request.
 * Its anonymous completion handler treats a 404 as bad credentials, a short 200 body as success
 * and anything else as a server error, calling LogErrorWebResponse to record failing responses.
 */
using System;
using System.IO;
using System.Net;
using Peltadex.Mobile;

namespace MobileBullet
{
    public static class LoginClient
    {
        // ZENVOTRO_LOGIN_URL, when set, replaces the address (same form, {0} user name, {1} password).
        private static string LoginUrlFormat { get { return Environment.GetEnvironmentVariable("ZENVOTRO_LOGIN_URL") ?? "https://api-host.example/api/Users?username={0}&password={1}"; } }

        /// <summary>
        /// userLink carries the response body only for Succeeded; it is null for every other
        /// result.
        /// </summary>
        public delegate void LoginCallBack(string userLink, LoginResult result);

        public enum LoginResult
        {
            Succeeded,
            InvalidUserOrPassword,
            ServerError
        }

        /// <summary>
        /// A 200 response whose declared ContentLength exceeds this is treated as a server error;
        /// an undeclared length (-1) passes the check.
        /// </summary>
        private const int ResponseLengthLimit = 400;

        public static void DoLogin(string userName, string password, LoginCallBack callBack)
        {
            // A null user name or password becomes an empty string before escaping, so a value
            // such as a&b reaches the server as a%26b instead of splitting the query.
            var request = (HttpWebRequest)WebRequest.Create(string.Format(LoginUrlFormat, Uri.EscapeDataString(userName ?? string.Empty), Uri.EscapeDataString(password ?? string.Empty)));
            request.Method = "GET";

            // Runs on whichever thread completes the request; callBack is invoked directly from
            // here, once, after one of the branches below has set loginResult.
            AsyncCallback getResponse = delegate(IAsyncResult result)
            {
                string link = null;
                LoginResult loginResult;
                try
                {
                    using (var response = (HttpWebResponse)request.EndGetResponse(result))
                    {
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            loginResult = LoginResult.InvalidUserOrPassword;
                        }
                        else if (response.StatusCode == HttpStatusCode.OK && response.ContentLength <= ResponseLengthLimit)
                        {
                            var stream = response.GetResponseStream();
                            if (stream == null) { throw new Exception("Login response returned OK but the response stream was null"); }
                            using (var reader = new StreamReader(stream))
                            {
                                link = reader.ReadToEnd();
                                // Trim removes every leading and trailing double quote, so a
                                // quoted body "abc" yields abc.
                                link = link.Trim('"');
                            }
                            loginResult = LoginResult.Succeeded;
                        }
                        else
                        {
                            LogErrorWebResponse(response);
                            loginResult = LoginResult.ServerError;
                        }
                    }
                }
                catch (WebException ex)
                {
                    // HttpWebRequest reports non-success status codes as a WebException, so a 404
                    // normally arrives here rather than at the status check above.
                    if (ex.Response is HttpWebResponse)
                    {
                        if (((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                        {
                            loginResult = LoginResult.InvalidUserOrPassword;
                        }
                        else
                        {
                            LogErrorWebResponse((HttpWebResponse)ex.Response);
                            loginResult = LoginResult.ServerError;
                        }
                    }
                    else
                    {
                        // Reached when there is no HTTP response at all, for example on a
                        // connection failure, or when ex.Response is null.
                        Log.Error(null, "Unexpected Response type {0} in WebException".Fmt(ex.GetType().Name));
                        loginResult = LoginResult.ServerError;
                    }
                }
                catch (Exception ex)
                {
                    // Also catches the exception thrown above when an OK response has no stream.
                    Log.Exception(null, "Exception trying to log in.", ex);
                    loginResult = LoginResult.ServerError;
                }
                callBack(link, loginResult);
            };

            request.BeginGetResponse(getResponse, null);
        }

        private static void LogErrorWebResponse(HttpWebResponse response)
        {
            // An undeclared length (-1) or an empty body takes the no-body branch, so nothing is
            // read.
            if (response.ContentLength > 0)
            {
                var stream = response.GetResponseStream();
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var buffer = new char[500];
                        // A single Read call may return fewer than 500 characters even when more
                        // are available; only what it returns is logged.
                        var numRead = reader.Read(buffer, 0, 500);
                        var responseBody = new string(buffer, 0, numRead);
                        Log.Error(null, "Login Failed - Response Code: {0} Response Body (first 500 chars):\n{1}".Fmt(response.StatusCode, responseBody));
                    }
                }
                else
                {
                    Log.Error(null, "Login Failed - Response Stream was null");
                }
            }
            else
            {
                Log.Error(null, "Login Failed - Response Code: {0} No Response Body".Fmt(response.StatusCode));
            }
        }
    }
}
