/*
 * Result carries a single ID, and BatchResult reports the outcome of a batch.
 */
namespace SolneLia.Models
{
    public class Result
    {
        public long ID { get; set; }
    }

    public class BatchResult
    {
        /// <summary>
        /// Starts as true, so a batch counts as successful unless a caller sets it to false.
        /// </summary>
        public bool SUCCESS { get; set; } = true;
        public int FAILED { get; set; }
        public string ERRORS { get; set; }
    }
}
