/*
 * Thrown when an offset is calculated for a Location other than Min, Mid or Max.
 */
using System;

namespace Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint
{
    public class InvalidLocationException : Exception
    {
        public InvalidLocationException() : base() { }
    }
}
