/*
 * Exception carrying only a message, reporting a failed incremental parse.
 */
using System;

namespace SolnoLia
{
    public class IncrementalParseFailsException : Exception
    {
        public IncrementalParseFailsException(string message) : base(message) { }
    }
}
