using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// The capabilities of a CSW 2.0.2 catalog server, read by the OWS capabilities parser.
    /// </summary>
    public class CswCapabilities : GetCapabilitiesResponseBase
    {
        public CswCapabilities(System.Net.WebResponse webResponse)
            :
                base(webResponse) {}
    }
}
