/*
 * Carries a request's outcome: Status marks success, Data holds the payload, and Error and
 * ErrorCode describe failures; all are fixed once the result is built.
 */
namespace Telralia.Core.WebClient
{
    public class WebClientResult<T>
    {
        public T Data { get; private set; }
        public bool Status { get; private set; }
        public string Error { get; private set; }
        public int ErrorCode { get; private set; }

        public WebClientResult(bool status, T data = default, string error = null, int errorCode = 0)
        {
            Status    = status;
            Data      = data;
            Error     = error;
            ErrorCode = errorCode;
        }
    }
}
