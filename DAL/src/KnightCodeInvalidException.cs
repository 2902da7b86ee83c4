/*
 * Defines an exception that passes its status code and message unchanged to KnightException.
 */
using Newtonsoft.Json;

using System.Management;

namespace DAL
{
    public class KnightCodeInvalidException : KnightException
    {
        public KnightCodeInvalidException(int status, string message)
            : base(status, message) { }
    }
}
