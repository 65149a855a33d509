using System;

/// <summary>
/// Represents an error that occurs during application logic execution.
/// </summary>
public class LogicException : Exception
{
    public LogicException() : base()
    {
    }

    public LogicException(string message) : base(message)
    {
    }

    public LogicException(string message, Exception innerException) : base(message, innerException)
    {
    }

    protected LogicException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}
