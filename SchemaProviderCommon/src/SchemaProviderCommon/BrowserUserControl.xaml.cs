/*
 * Hosts a Windows Forms WebBrowser inside a WPF control, navigates it to a URI assembled in a
 * shared UriBuilder, and relays callbacks from the page's script into WPF and editor events. The
 * URI parts are set through the Url* properties, BrowserUri or SetUri, and the first navigation
 * runs when the host element loads, so they must be in place before then. Page script reaches the
 * control through a script object. Its closed event becomes the bubbling CloseEvent, and its
 * record-changed event updates IsDirty and IsValid, each of which notifies RecordChanged
 * subscribers only when its value actually changes.
 */
namespace SchemaProviderCommon
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms.Integration;
    using SchemaProviderDefinitions;

    /// <summary>
    /// Interaction logic for BrowserUserControl.xaml
    /// </summary>
    public partial class BrowserUserControl : UserControl, IHostedEditor, IDisposable
    {
        /// <summary>
        /// Bubbling routed event registered under the name CloseHandler; it is raised when page
        /// script reports that the editor closed, so any WPF ancestor can react without holding a
        /// reference to this control.
        /// </summary>
        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent("CloseHandler", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BrowserUserControl));
        public event RoutedEventHandler CloseHandler
        {
            add
            {
                this.AddHandler(CloseEvent, value);
            }
            remove
            {
                this.RemoveHandler(CloseEvent, value);
            }
        }

        /// <summary>
        /// Created at field initialisation so it already exists when the constructor places it in
        /// the WindowsFormsHost; Dispose releases it.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser1 = new System.Windows.Forms.WebBrowser();
        private BrowserUserControlScriptObject scriptCallbackObject;
        /// <summary>
        /// Holds the navigation target: the Url* properties edit its parts in place, while
        /// BrowserUri and SetUri replace the whole builder.
        /// </summary>
        private UriBuilder _uriBuilder = new UriBuilder();

        public String UrlEndpoint
        {
          get { return String.Format("{0}://{1}:{2}", _uriBuilder.Scheme, _uriBuilder.Host, _uriBuilder.Port); }
          set {
                UriBuilder uriBuilder = new UriBuilder(value);
                _uriBuilder.Scheme = uriBuilder.Scheme;
                _uriBuilder.Host = uriBuilder.Host;
                _uriBuilder.Port = uriBuilder.Port;
              }
        }

        public String UrlPath
        {
            get { return _uriBuilder.Path; }
            set { _uriBuilder.Path = value; }
        }

        public String UrlQuery
        {
            get { return _uriBuilder.Query; }
            set { _uriBuilder.Query = value; }
        }

        public Uri BrowserUri
        {
          get {  return _uriBuilder.Uri; }
          set { _uriBuilder = new UriBuilder(value); }
        }

        public void SetUri(string uriString)
        {
            _uriBuilder = new UriBuilder(uriString);
        }

        /// <summary>
        /// InitializeComponent must run first because windowsFormsHost1 and the status bar come
        /// from the XAML. ObjectForScripting hands the script object to the page, so page script
        /// can raise the closed and record-changed events handled below; drop, context menu and
        /// keyboard shortcuts are switched off on the browser.
        /// </summary>
        public BrowserUserControl()
        {
            this.InitializeComponent();
            webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.windowsFormsHost1.Child = webBrowser1;
            scriptCallbackObject = new BrowserUserControlScriptObject();
            scriptCallbackObject.BrowserUserControlClosedEvent += new BrowserUserControlScriptObject.ClosedEventHandler(this.CloseEventHandle);
            scriptCallbackObject.BrowserUserControlRecordChangedEvent += new BrowserUserControlScriptObject.RecordChangedEventHandler(this.RecordChangedEventHandle);
            webBrowser1.AllowWebBrowserDrop = false;
            webBrowser1.IsWebBrowserContextMenuEnabled = false;
            webBrowser1.WebBrowserShortcutsEnabled = false;
            webBrowser1.ObjectForScripting = scriptCallbackObject;
        }

        /// <summary>
        /// Navigates to whatever the UriBuilder currently holds; also used for the first navigation
        /// when the host loads.
        /// </summary>
        public void Navigate()
        {
            NavigateImpl();
        }

        /// <summary>
        /// Replaces the whole target, discarding any earlier path or query, before navigating.
        /// </summary>
        public void Navigate(Uri uri)
        {
            BrowserUri = uri;
            NavigateImpl();
        }

        public void Dispose()
        {
            webBrowser1.Dispose();
        }

        /// <summary>
        /// Shows the target in the status bar before the navigation starts.
        /// </summary>
        private void NavigateImpl()
        {
            UpdateStatusBar(BrowserUri.ToString());
            webBrowser1.Navigate(BrowserUri);
        }

        private void CloseEventHandle(object sender, EventArgs e)
        {
            // broadcast the event up to any registered listeners
            RaiseEvent(new RoutedEventArgs(CloseEvent));
        }


        /// <summary>
        /// A null IsDirty or IsValid in the arguments means no change for that flag; set flags go
        /// through the properties so RecordChanged fires only on a real change.
        /// </summary>
        private void RecordChangedEventHandle(object sender, EditorEventArgs e)
        {
          if (e != null)
          {
            if (e.IsDirty != null)
            {
              this.IsDirty = (bool)e.IsDirty;
            }

            if (e.IsValid != null)
            {
              this.IsValid = (bool)e.IsValid;
            }
          }
        }

        private event EventHandler _changed;

        /// <summary>
        /// Relies on the XAML layout: the first status bar item must be a StatusBarItem whose
        /// content is a TextBlock, or the casts throw.
        /// </summary>
        private void UpdateStatusBar(string status)
        {
            TextBlock statusBarTextBlock = (TextBlock)((StatusBarItem)statusBarBrowserUC.Items[0]).Content;
            statusBarTextBlock.Text = status;
        }

        /// <summary>
        /// The initial navigation happens here, so the URI must be configured before the control is
        /// loaded.
        /// </summary>
        private void windowsFormsHost1_Loaded(object sender, RoutedEventArgs e)
        {
            this.Navigate();
        }

        /// <summary>
        /// Forwards to IEditor.RecordChanged subscribers; the property setters call it with null
        /// event arguments.
        /// </summary>
        private void _buc_RecordChanged(object sender, EventArgs e)
        {
            if (_changed != null)
            {
                _changed(sender, e);
            }
        }

        #region IHostedEditor Members

        /// <summary>
        /// Asks the page to save by calling its cbsave script function and treats the returned
        /// value as a bool; a loaded document is needed.
        /// </summary>
        bool IHostedEditor.Save()
        {
            return (bool)webBrowser1.Document.InvokeScript("cbsave");
        }

        #endregion

        #region IEditor Members

        bool IEditor.IsDirty
        {
            get
            {
                return this.IsDirty;
            }

            set
            {
                this.IsDirty = value;
            }
        }
        private bool _isDirty = false;
        /// <summary>
        /// The setter raises RecordChanged only when the value flips, so repeated identical reports
        /// from the page stay silent.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    this._buc_RecordChanged(this, null);
                }
            }
        }

        bool IEditor.IsValid
        {
            get
            {
                return this.IsValid;
            }
        }
        /// <summary>
        /// Starts true, so a new editor counts as valid until the page reports otherwise.
        /// </summary>
        private bool _isValid = true;
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    this._buc_RecordChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Subscribers are stored in _changed and invoked through _buc_RecordChanged.
        /// </summary>
        event EventHandler IEditor.RecordChanged
        {
            add
            {
                _changed += value;
            }

            remove
            {
                _changed -= value;
            }
        }

        #endregion
    }
}
