namespace WelvaDex.Data.Api.Requests.Auth
{
    /// <summary>
    /// Form body of an account creation; each property name, lower-cased, is a form key.
    /// </summary>
    public class UserAccountCreationRequest
    {
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Culture of the phone, such as "fr-FR".
        /// </summary>
        public string Culture { get; set; }

        public UserAccountCreationRequest(string email, string firstName, string lastName, string password, string culture)
        {
            Email = email;
            FirstName = firstName;
            LastName = lastName;
            Password = password;
            Culture = culture;
        }
    }

    /// <summary>
    /// Form body carrying a single e-mail address.
    /// </summary>
    public class EmailRequest
    {
        public string Email { get; set; }

        public EmailRequest(string email)
        {
            Email = email;
        }
    }
}
