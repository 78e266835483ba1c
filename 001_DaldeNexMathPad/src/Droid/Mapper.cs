namespace DaldeNex.MathPad.Droid
{
    using DaldeNex.ServiceContract;

    /// <summary>
    /// Provides static methods to convert between objects of different types.
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Creates a new instance of the <see cref="User"/> class using <see cref="UserInfoDto"/> instance.
        /// </summary>
        /// <param name="user">The object to map.</param>
        /// <returns>The mapped <see cref="User"/> instance.</returns>
        public static User Map(UserInfoDto user)
        {
            // A null DTO maps to null rather than an empty user.
            if (user == null)
            {
                return null;
            }

            // AvatarMini is not set by the mapping and stays null.
            return new User
            {
                Username = user.Username,
                Email = user.Email,
                Culture = user.Culture
            };
        }
    }

    /// <summary>
    /// Holds useful information about user.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Gets or sets a username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets an email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets a culture for UI.
        /// </summary>
        public string Culture { get; set; }

        /// <summary>
        /// Gets or sets an avatar bytes.
        /// </summary>
        public byte[] AvatarMini { get; set; }
    }
}
