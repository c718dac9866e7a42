/*
 * Declares an exception type that carries no message or data of its own.
 */
using System;

namespace Meldator.Bim2.Common.Api.FileClientBase
{
    public class DecryptionFailedException : Exception
    {
        public DecryptionFailedException()
        {
        }
    }
}
