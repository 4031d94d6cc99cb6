using System.Windows.Controls;

namespace CatalogServicesUI
{
    /// <summary>
    /// Shows a record that no schema provider has a viewer for as plain (indented) XML text.
    /// </summary>
    public partial class DefaultViewerUserControl : UserControl
    {
        public DefaultViewerUserControl()
        {
            InitializeComponent();
        }
    }
}
