using System;

namespace PelreRio.Exceptions
{
    /// <summary>
    /// The server refused the request (not found or bad request); the message is the server's.
    /// </summary>
    public class NotFoundException : Exception
    {
        public NotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
