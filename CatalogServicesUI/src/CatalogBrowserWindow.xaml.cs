/*
 * Hosts a catalog browser user control in a window, exposes it as a property, and switches its
 * layout between narrow and wide as the window resizes.
 */
using System.Windows;
using System.Windows.Controls;


namespace CatalogServicesUI
{
	/// <summary>
	/// The interaction logic for CatalogBrowserWindow.xaml
	/// </summary>
	public partial class CatalogBrowserWindow : System.Windows.Window
	{
		public CatalogBrowserWindow()
		{
			this.InitializeComponent();
		}
        public CatalogBrowserUserControl CatalogBrowserUserControl { get { return this.catalogBrowswerUserControl; } }

		#region Event Handlers
		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
		}

		private void myCatalogBrowserWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			DisplayMode modeToBe = DisplayMode.Wide;

			// automatically switch between narrow and wide layout
			if (e.NewSize.Width < this.catalogBrowswerUserControl.SearchPanelWidth * 2)
			{
				// With a 300-wide search panel, any window width below 600 gives Narrow; exactly
				// 600 stays Wide.
				modeToBe = DisplayMode.Narrow;
			}
			else
				modeToBe = DisplayMode.Wide;

			this.catalogBrowswerUserControl.DisplayMode = modeToBe;
		}
		#endregion

	}
}
