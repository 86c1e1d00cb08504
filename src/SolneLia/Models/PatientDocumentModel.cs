/*
 * Holds one patient document as a file name plus its whole content as a byte array in memory.
 */
namespace SolneLia.Models
{
    public class PatientDocumentModel
    {
        public long ID { get; set; }
        public string FILE_NAME { get; set; }
        public byte[] FILE_CONTENT { get; set; }
    }
}
