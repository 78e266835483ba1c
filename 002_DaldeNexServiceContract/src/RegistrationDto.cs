/*
 * A user's registration data, namely name, email, password and culture, as plain settable
 * properties.
 */
namespace DaldeNex.ServiceContract
{
    public class RegistrationDto
    {
        public string UserName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public string Culture { get; set; }
    }
}
