namespace DaldeNex.MathPad.Droid
{
    /// <summary>
    /// Defines constants.
    /// </summary>
    internal static class Consts
    {
        public const string BaseUrl = "https://service.example";

        /// <summary>
        /// BaseUrl, or the environment variable EDU_BASE_URL when set (a server on this machine).
        /// </summary>
        static readonly string Base = System.Environment.GetEnvironmentVariable("EDU_BASE_URL")?.TrimEnd('/') ?? BaseUrl;

        /// <summary>
        /// Token endpoint for username and password login.
        /// </summary>
        public static readonly string EduTokenUrl = Base + "/token";

        /// <summary>
        /// Format string; {0} is the provider name passed in by the external login activity.
        /// </summary>
        public static readonly string EduExternalLogin = Base + "/api/account/externallogin?provider={0}&response_type=token&client_id=self&redirect_uri=http%3A%2F%2Fdev.service.example%2F";

        public static readonly string EduExternalLoginUrl = Base + "/api/account/externallogin";

        public static readonly string EduApiUrl = Base + "/api/";
    }
}
