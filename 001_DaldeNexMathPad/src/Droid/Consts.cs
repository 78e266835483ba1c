namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Defines constants.
    /// </summary>
    internal static class Consts
    {
        public const string BaseUrl = "https://service.example";

        /// <summary>
        /// Token endpoint for username and password login.
        /// </summary>
        public static readonly string EduTokenUrl = BaseUrl + "/token";

        /// <summary>
        /// Format string; {0} is the provider name passed in by the external login activity.
        /// </summary>
        public static readonly string EduExternalLogin = BaseUrl + "/api/account/externallogin?provider={0}&response_type=token&client_id=self&redirect_uri=http%3A%2F%2Fdev.service.example%2F";

        public static readonly string EduExternalLoginUrl = BaseUrl + "/api/account/externallogin";

        public static readonly string EduApiUrl = BaseUrl + "/api/";
    }
}
