/*
 * Code-behind for a user control that loads its XAML, opens a clicked hyperlink's target through
 * the system's default handler, lets a left-button press drag the hosting window, and closes that
 * window from a button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml;

namespace CswRecordSchemaProvider
{
    internal partial class CswRecord : UserControl
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public CswRecord()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start((sender as Hyperlink).NavigateUri.ToString());
        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Window.GetWindow finds the window hosting the sender; DragMove is only valid
                // while the left button is down, hence the check above.
                Window.GetWindow(sender as DependencyObject).DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(sender as DependencyObject).Close();
        }

        public XmlDocument doc = null;

    }
}
