/*
 * Defines the exception IPTC_ObjectInfo throws when a native metadata read reports failure, with
 * the three standard Exception constructors.
 */
using System;

namespace PolyImageProNet
{
    public class NoIPTCDataException : System.Exception
    {
        public NoIPTCDataException() : base()
        {
        }

        public NoIPTCDataException(string message) : base(message)
        {
        }

        public NoIPTCDataException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
