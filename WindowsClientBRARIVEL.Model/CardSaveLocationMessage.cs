/*
 * Carries a file name and a directory as separate strings; nothing here joins or checks them.
 */
namespace WindowsClientBRARIVEL.Model
{
    public class CardSaveLocationMessage
    {
        private string _filename;
        private string _directory;

        public CardSaveLocationMessage()
        {
        }

        public string Filename { get => _filename; set { _filename = value; } }
        public string Directory { get => _directory; set { _directory = value; } }
    }
}
