namespace MimdSchemaProvider
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Shows the editor's thumbnail at its own size in a window of its own, titled with the
    /// image's address.
    /// </summary>
    internal class ImageViewerWindow : Window
    {
        public static void ShowImageViewer(Window owner, ImageSource imageSource)
        {
            ImageViewerWindow window = new ImageViewerWindow();
            window.Owner = owner;
            window.Title = imageSource.ToString();
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Content = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = new Image { Source = imageSource, Stretch = Stretch.None }
            };
            window.Show();
        }
    }
}
