// Stands in for the host application's API: its library-service controller. The stand-in host
// has no library service, so it lists no catalog.
using System;
using System.Collections.ObjectModel;
using TeltaTro.MelsaNex.LibraryServices;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILibraryServiceController
    {
        LibraryServiceInfo LibServiceInfo { get; }

        void SaveLibSrvcPreferences();

        bool GetCatalogURLS(ObservableCollection<string> CatalogURLS);

        void OnOK();

        void OnCancel();
    }
}

namespace TeltaTro.MelsaNex.LibraryServices
{
    public class LibraryServiceInfo
    {
        public Exception Exception { get; }

        public bool GetCatalogURLS(ObservableCollection<string> CatalogURLS)
        {
            return false;
        }
    }
}
