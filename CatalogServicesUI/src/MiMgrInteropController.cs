/*
 * Implements the library service controller interface over one lazily created LibraryServiceInfo.
 * Only GetCatalogURLS does work: it fills the caller's collection and, when that fails, shows any
 * exception the info object recorded in a message box. The save, OK and cancel members do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using TeltaTro.MelsaNex.Controllers;
using TeltaTro.MelsaNex.LibraryServices;

namespace CatalogServicesUI
{
    public class MiMgrInteropController : ILibraryServiceController
    {
        private LibraryServiceInfo _libServiceViewInfo;
        
        #region Constructors

        public MiMgrInteropController()
        {
        }

        #endregion Constructors

        #region ILibraryServiceController Members

        public LibraryServiceInfo LibServiceInfo
        {
            // The info object is created on first access and reused afterwards, so every call
            // shares one instance.
            get { if (_libServiceViewInfo == null) _libServiceViewInfo = new LibraryServiceInfo(); return _libServiceViewInfo;}
        }

        public void SaveLibSrvcPreferences()
        {
        }

        public bool GetCatalogURLS(ObservableCollection<string> CatalogURLS)
        {
            bool result = false;

            // A failed fill returns false, and the message box appears only if an exception was
            // recorded.
            if (LibServiceInfo.GetCatalogURLS(CatalogURLS))
                result = true;
            else if (LibServiceInfo.Exception != null)
                MessageBox.Show(LibServiceInfo.Exception.Message);
            return result;
        }

        public void OnOK()
        {
        }

        public void OnCancel()
        {
        }

        #endregion ILibraryServiceController Members

    }
}
