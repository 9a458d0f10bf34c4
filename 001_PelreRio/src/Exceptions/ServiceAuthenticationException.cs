using System;

namespace PelreRio.Exceptions
{
    /// <summary>
    /// The server refused the caller's credentials; the message is the response body.
    /// </summary>
    public class ServiceAuthenticationException : Exception
    {
        public ServiceAuthenticationException(string content) : base(content)
        {
        }
    }
}
