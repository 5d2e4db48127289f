// Stand-in for the vendor SDK (namespace Neurotec): the exception types the project catches.
// Only the members the project calls. The stand-in never raises them: nothing here comes from the
// vendor's own library.
using System;

namespace Neurotec
{
    /// <summary>An exception raised by the SDK, with the SDK's error code.</summary>
    public interface INeurotecException
    {
        int Code { get; }
    }

    /// <summary>Several SDK errors raised together.</summary>
    public class AggregateException : Exception
    {
    }
}
