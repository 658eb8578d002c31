// Stand-in for the online services' failed-request exception.
using System;

namespace Unity.Services.Core
{
    public class RequestFailedException : Exception
    {
        public int ErrorCode { get; }

        public RequestFailedException(int errorCode, string message) : base(message) => ErrorCode = errorCode;
    }
}
