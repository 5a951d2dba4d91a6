namespace WindowsClientBRARIVEL.Model
{
    /// <summary>
    /// A file attached to a qualification, named in the attachment JSON of its text.
    /// </summary>
    public class QualificationAttachment
    {
        private string _filename;

        public QualificationAttachment() { }

        public string Filename { get => _filename; set => _filename = value; }
    }
}
