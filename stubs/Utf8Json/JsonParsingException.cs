// Stand-in for Utf8Json's JsonParsingException (not the real package): thrown for JSON text that
// cannot be read into the asked type.
using System;

namespace Utf8Json
{
    public class JsonParsingException : Exception
    {
        public JsonParsingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
