/*
 * Code and message of an API error, and the API type that credential errors name.
 */
namespace Common.ErrorHandling
{
    public class ErrorMessage
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public enum ApiType : byte
    {
        Security = 1
    }
}
