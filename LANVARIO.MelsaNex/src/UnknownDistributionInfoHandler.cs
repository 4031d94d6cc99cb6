/*
 * A fallback handler that accepts every distribution entry. When the entry's Url is an absolute
 * http, https or ftp address, it opens it with the operating system's default handler through
 * Process.Start; any other URL is ignored. Handle returns null and Cleanup does nothing.
 */
using System;
using System.Collections.Generic;
using SchemaProviderDefinitions;
using System.Diagnostics;

namespace LANVARIO.MelsaNex
{
    public class UnknownDistributionInfoHandler : IDistributionInfoHandler
    {

        #region IDistributionInfoHandler Members

        public bool CanHandle(IDistributionInfo info)
        {
            return true;
        }

        public List<FileLaunchInfo> Handle(IDistributionInfo info)
        {
            Uri uri;
            if (info.Url != null
                && Uri.TryCreate(info.Url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp))
            {
                Process.Start(uri.AbsoluteUri);
            }
            return null;
            
        }


        public void Cleanup()
        {
            
        }



        #endregion
    }
}
