/*
 * Code-behind for a user control whose constructor builds its content from the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CswRecordSchemaProvider
{
    internal partial class CswSummary : UserControl
    {
        public CswSummary()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

    }
}
