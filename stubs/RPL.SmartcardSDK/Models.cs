// Stand-in for the card SDK's models (RPL.SmartcardSDK.Models), which is not served here: only the
// members that this project calls.
namespace RPL.SmartcardSDK.Models
{
    /// <summary>
    /// The member details read from a virtual card's QR code. Settable, so that it is stored as a
    /// complex type.
    /// </summary>
    public class QRCodeMemberInfo
    {
        public string FullName { get; set; }
    }

    /// <summary>
    /// How a card was read: a physical card, a virtual app's QR code, or a search.
    /// </summary>
    public enum CardReadType
    {
        NFC,
        QR,
        SEARCH
    }

    public enum CardReaderType
    {
    }

    public enum ReaderStatus
    {
    }
}
