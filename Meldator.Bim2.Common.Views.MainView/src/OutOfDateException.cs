/*
 * Exception type for an out-of-date state, carrying an IsForce flag that only the first
 * constructor can set.
 */
using System;
using System.Runtime.Serialization;

namespace Meldator.Bim2.Common.Views.MainView
{
  [Serializable]
  class OutOfDateException : Exception
  {
    /// <summary>
    /// Stays false when any of the message-based constructors is used.
    /// </summary>
    public readonly bool IsForce;
    public OutOfDateException(bool force = false)
    {
      IsForce = force;
    }
    public OutOfDateException(string message)
      : base(message)
    { }
    public OutOfDateException(string message, Exception innerException)
      : base(message, innerException)
    { }
    protected OutOfDateException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
}
