/*
 * Reads catalog service URLs from the host application's library service settings and appends them
 * to the caller's collection. GetCatalogURLS first asks for the service mode and fetches the
 * semicolon-separated URL list only when the mode is not DISABLED.
 */
using System;
using System.Windows;
using CatalogServicesUI;
using System.Collections.ObjectModel;

namespace LANVARIO.MelsaNex
{
    public class MelsaNexLibSrvcCSWURLAccessor : ILibSrvcCSWURLAccessor
    {

        #region library service access routines - for the embedded configuration usage
		/// <summary>
		/// The parsed mode number is cast straight to this enum, so a number not listed here still
		/// passes the DISABLED check.
		/// </summary>
		private enum LibSrvcMode
		{
			DISABLED = 0,
			CATALOGS = 1,
			LIBRARY = 2
		}
		private const Int32 LIBSRVC_INFO_LIBSRVCMODE = 1;

		private const Int32 LIBSRVC_INFO_LIBVERSION = 2;

		private const Int32 LIBSRVC_INFO_DEFURLPATH = 3;

		private const Int32 LIBSRVC_INFO_LISTCSWURL = 4;
		#endregion

        #region ILibSrvcCSWURLAccessor Members
        public bool GetCatalogURLS(ObservableCollection<string> CatalogURLS)
        {
            // Int32.Parse throws on a reply that is not numeric, and it is not caught here.
            LibSrvcMode libSrvcMode = (LibSrvcMode)Int32.Parse(InteropHelper.GetLibraryServiceInfo(LIBSRVC_INFO_LIBSRVCMODE));
            if (libSrvcMode != LibSrvcMode.DISABLED)
            {
                string catalogURLs = InteropHelper.GetLibraryServiceInfo(LIBSRVC_INFO_LISTCSWURL);
                
                // Empty entries are skipped, e.g. "a;b;" adds "a" and "b". URLs are appended
                // without clearing the collection.
                string[] urls = catalogURLs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string url in urls)
                    CatalogURLS.Add(url);
                return urls.Length > 0;
            }
            // True only when some addresses were read.
            return false;
        }

        #endregion
    }
}
