/*
 * A plain user name and password pair, with no validation or logic.
 */
namespace DaldeNex.ServiceContract
{
    public class CredentialsDto
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
