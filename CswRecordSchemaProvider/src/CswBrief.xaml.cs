/*
 * Code-behind for a user control whose constructor only builds its content from the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CswRecordSchemaProvider
{
    internal partial class CswBrief : UserControl
    {
        public CswBrief()
        {
            InitializeComponent();
        }
    }
}
