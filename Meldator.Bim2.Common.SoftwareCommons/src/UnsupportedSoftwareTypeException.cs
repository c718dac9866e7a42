/*
 * An exception for an unsupported SoftwareType. It keeps the value in a readonly field, names it
 * in the message and has no inner exception.
 */
using System;

namespace Meldator.Bim2.Common.SoftwareCommons
{
    public class UnsupportedSoftwareTypeException : Exception
    {
        public readonly SoftwareType SoftwareType;

        public UnsupportedSoftwareTypeException(SoftwareType type) : base($"Software type {type} is not supported", null)
        {
            this.SoftwareType = type;
        }
    }
}
