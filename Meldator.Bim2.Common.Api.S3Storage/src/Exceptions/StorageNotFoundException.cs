/*
 * Thrown when no stored version of the plugin data file is found.
 */
using System;

namespace Meldator.Bim2.Common.Api.S3Storage.Exceptions
{
    public class StorageNotFoundException : Exception
    {
        public StorageNotFoundException()
        {
        }
    }
}
