// Stand-in for the card SDK's error type (RPL.SmartcardSDK.Public), which is not served here.
using System;

namespace RPL.SmartcardSDK.Public
{
    /// <summary>
    /// An error the card client reports: its kind and the exception behind it, if any.
    /// </summary>
    public class SmartcardClientError
    {
        public string ErrorType { get; set; }
        public Exception Exception { get; set; }
    }
}
