/*
 * Implements IDistributionInfoLauncher by passing both calls straight to delegate methods held on
 * MetadataManager, so the real behaviour lives wherever those delegates are assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Xml.XPath;




using CatalogServicesUI;
using SchemaProviderDefinitions;
using LANVARIO.Ogc.Ows;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Csw;
using TeltaTro;

using System.Management;



namespace LANVARIO.MelsaNex
{
    public class DistributionInfoLauncher : IDistributionInfoLauncher
    {
        #region IDistributionInfoLauncher Members

        /// <summary>
        /// Explicit implementation, reachable only through an IDistributionInfoLauncher reference.
        /// </summary>
        void IDistributionInfoLauncher.LaunchUrl(IDistributionInfo info, IRecordViewer viewer, bool saveOnly)
        {
            MetadataManager.LaunchUrlDelegateMethod(info, viewer, saveOnly);
        }

        int IDistributionInfoLauncher.GetActions(IDistributionInfo info)
        {
            return MetadataManager.DistributionOptionActionsDelegateMethod(info);
        }

        #endregion
    }
}
