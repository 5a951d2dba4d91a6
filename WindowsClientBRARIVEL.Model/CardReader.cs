/*
 * Holds the display and status data for one card reader: its name, reader type, the underlying
 * reader instance kept as a plain object, a status text, a text colour, extra information and a
 * ReaderStatus value. The properties only store values, and nothing here keeps the status text or
 * colour in step with ReaderStatus.
 */
using RPL.SmartcardSDK.Models;

namespace WindowsClientBRARIVEL.Model
{
    public class CardReader
    {
        private string _name;
        private CardReaderType _readerType;
        private object _readerObject;
        private string _status;
        private string _textColour;
        private string _additionalInfo;
        private ReaderStatus _readerStatus;

        public CardReader()
        {
        }

        public string Name { get => _name; set { _name = value; } }
        public CardReaderType ReaderType { get => _readerType; set { _readerType = value; } }
        /// <summary>
        /// Typed as object, so callers must cast it back to the reader's real type.
        /// </summary>
        public object ReaderObject { get => _readerObject; set { _readerObject = value; } }
        public string Status { get => _status; set { _status = value; } }
        public string TextColour { get => _textColour; set { _textColour = value; } }
        public string AdditionalInfo { get => _additionalInfo; set { _additionalInfo = value; } }
        public ReaderStatus ReaderStatus { get => _readerStatus; set { _readerStatus = value; } }
    }
}
