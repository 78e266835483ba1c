/*
 * A user's name, email, culture and whether registration is done, as plain properties.
 */
namespace DaldeNex.ServiceContract
{
    public class UserInfoDto
    {
        public string Username { get; set; }

        public string Email { get; set; }

        public string Culture { get; set; }

        public bool HasRegistered { get; set; }
    }
}
