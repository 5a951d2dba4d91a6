using System;

namespace WindowsClientBRARIVEL.Services.Utils
{
    /// <summary>
    /// An error of the card client, reported through the crash-reporting path.
    /// </summary>
    public class SmartcardClientException : Exception
    {
        public SmartcardClientException(string message) : base(message)
        {
        }

        public SmartcardClientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
