/*
 * Exposes the raw web response behind a parsed service reply.
 */
using System.Net;
using System.Xml.XPath;

namespace LANVARIO.Ogc.Ows.Client
{
    public interface IResponse
    {
        WebResponse WebResponse { get; }
    }
}
