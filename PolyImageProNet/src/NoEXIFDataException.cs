/*
 * Declares an exception type whose constructors pass an optional message and inner exception
 * straight to the base Exception.
 */
using System;

namespace PolyImageProNet
{
    public class NoEXIFDataException : Exception
    {
        public NoEXIFDataException() { }
        public NoEXIFDataException(string message) : base(message) { }
        public NoEXIFDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
