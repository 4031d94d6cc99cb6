namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Namespaces of the workspace (.mws) XML.
    /// </summary>
    internal static class MwsConstants
    {
        /// <summary>
        /// The mxp namespace of the workspace elements.
        /// </summary>
        internal const string MapBasicWebNamespace = "http://www.teltatro.com/mxp";

        /// <summary>
        /// The workspace schema namespace; the same as MapBasicWebNamespace.
        /// </summary>
        internal const string MWSSCHEMA = MapBasicWebNamespace;

        /// <summary>
        /// The GML namespace of the map centre point.
        /// </summary>
        internal const string GmlNamespace = "http://www.opengis.net/gml";
    }
}
