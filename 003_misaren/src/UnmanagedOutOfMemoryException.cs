/*
 * Serializable exception type derived from ApplicationException, offering the usual empty, message
 * and message-plus-inner constructors, plus a private constructor the serialization runtime uses
 * to rebuild instances.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class UnmanagedOutOfMemoryException : ApplicationException
{
    public UnmanagedOutOfMemoryException()
    {
    }

    public UnmanagedOutOfMemoryException(string message)
        : base(message)
    {
    }

    public UnmanagedOutOfMemoryException(string message, Exception exception)
        : base(message, exception)
    {
    }

    private UnmanagedOutOfMemoryException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
