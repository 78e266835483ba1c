/*
 * Holds the one shared web API client, built from a constant URL, and the signed-in user, which
 * OnLoggedIn fetches and maps and OnLogout clears.
 */
using DaldeNex.WebApi.Client;

namespace DaldeNex
{
    static class Global
    {
        public static readonly EduApi Api = new EduApi(MathPad.Droid.Consts.EduApiUrl);

        public static MathPad.Droid.User CurrentUser { get; private set; }
        
        public static void OnLoggedIn()
        {
            CurrentUser = MathPad.Droid.Mapper.Map(Api.GetUserInfo());
        }

        public static void OnLogout()
        {
            CurrentUser = null;
        }
    }
}
