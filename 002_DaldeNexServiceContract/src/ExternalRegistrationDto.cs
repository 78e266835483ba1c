/*
 * User name, email and culture string, carried as a plain data object.
 */
namespace DaldeNex.ServiceContract
{
    public class ExternalRegistrationDto
    {
        public string UserName { get; set; }

        public string Email { get; set; }

        public string Culture { get; set; }
    }
}
