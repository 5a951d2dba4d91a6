using System;

namespace WindowsClientBRARIVEL.Services.Utils
{
    /// <summary>
    /// Not a failure: carries a user's rating through the crash-reporting path.
    /// </summary>
    public class UserRatingException : Exception
    {
        public UserRatingException(int score) : base($"User rating: {score}")
        {
        }
    }
}
