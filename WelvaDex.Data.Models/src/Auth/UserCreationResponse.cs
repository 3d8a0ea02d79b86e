/*
 * Reports the outcome of creating a user as a success flag plus a list of errors, each with a code
 * and a description.
 */
using System.Collections.Generic;

namespace WelvaDex.Data.Models.Auth
{
    public class UserCreationError
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class UserCreationResponse
    {
        public bool Success { get; set; }
        public IEnumerable<UserCreationError> Errors { get; set; }
    }

}
