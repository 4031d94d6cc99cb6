using System;
using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.Ogc.Ows.Client
{
    /// <summary>
    /// Describes a request sent to an OGC web service.
    /// </summary>    
    public interface IRequest
    {
        string Url { get; }

        string Service { get; }

        string Request { get; }

        string Version { get; }

        ProtocolMethod RequestMethod { get; }
    }

    /// <summary>
    /// The values are powers of two, so they can be combined as flags.
    /// </summary>
    public enum ProtocolMethod
    {
        Get = 1,
        Post = 2,
        PostSoap = 4
    }
}
