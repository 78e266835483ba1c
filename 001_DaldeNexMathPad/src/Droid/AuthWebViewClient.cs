/*
 * Watches each page load in a login web view for an access token in the URL fragment. When one
 * appears, it stores the token with the shared API client, fetches the user's info and passes it
 * to the success callback. If any step on that path fails, it reports the exception, calls the
 * fail callback and stops the progress indicator. Progress starts on every page start and stops
 * when a page finishes.
 */
using System;
using Android.Graphics;
using Android.Net.Http;
using Android.Webkit;

namespace DaldeNex.MathPad.Droid
{
    using DaldeNex.ServiceContract;

    /// <summary>
    /// Intercepts Edu authentication redirect to extract auth token.
    /// </summary>
    internal class AuthWebViewClient : WebViewClient
    {
        private readonly Action<UserInfoDto> _successHandler;
        private readonly Action _failHandler;
        private readonly IProgress _progress;

        /// <summary>
        /// Initializes a new instance of the AuthWebViewClient class.
        /// </summary>
        public AuthWebViewClient(Action<UserInfoDto> successHandler, Action failHandler, IProgress progress)
        {
            _successHandler = successHandler;
            _failHandler = failHandler;
            _progress = progress;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            _progress?.Start();

            try
            {
                var uri = new Uri(url);
                // Uri.Fragment keeps its leading '#', which DecodeQueryParameters trims, so
                // "#access_token=abc&token_type=bearer" yields both keys; a missing token_type
                // throws at the indexer below and ends in the catch.
                var fragmentParameters = UriHelper.DecodeQueryParameters(uri.Fragment);
                if (fragmentParameters.ContainsKey("access_token"))
                {
                    Global.Api.SetToken(fragmentParameters["access_token"], fragmentParameters["token_type"]);
                    var user = Global.Api.GetUserInfo();
                    _successHandler(user);
                    // Returning here skips the base call for the page that carried the token.
                    return;
                }
            }
            catch (Exception ex)
            {
                Analytics.OnException("Unable to get access_token or user info", ex);
                _failHandler();
                _progress?.Stop();
                return;
            }

            base.OnPageStarted(view, url, favicon);
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            handler.Cancel();
        }

        public override void OnPageFinished(WebView view, string url)
        {
            _progress?.Stop();

            base.OnPageFinished(view, url);
        }
    }
}
