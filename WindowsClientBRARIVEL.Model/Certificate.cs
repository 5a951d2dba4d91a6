/*
 * Holds a certificate file as raw bytes alongside its content type text, with no parsing of
 * either.
 */
using System.Security.Cryptography;

namespace WindowsClientBRARIVEL.Model
{
    public class Certificate
    {
        private string _contentType;
        private byte[] _fileData;

        public Certificate() { }
        public string ContentType { get => _contentType; set => _contentType = value; }
        public byte[] FileData { get => _fileData; set => _fileData = value; }
    }
}
