namespace SolneLia.Utils.Http
{
    public static class Limits
    {
        /// <summary>The most rows one page of an export answers.</summary>
        public const int MAX_EXPORT_ROWS = 1000;
    }
}
