/*
 * Provides a WPF editor control for a MimdSchema record that the host places in Tag. On load it
 * subscribes to the record's RecordChanged, begins an edit, binds the record as DataContext,
 * clears the dirty flag, and sends one change notification. After that, every record change is
 * relayed to subscribers of IEditor.RecordChanged. The keyword and category lists have add and
 * delete buttons, plus a flag that gives focus to the text box of a newly added row. Boundary text
 * box validation errors are copied into the record's error list so validity reflects them.
 * GetEditedXml commits the focused text box, stamps the modified time, ends the edit and
 * serializes the record.
 */
namespace MimdSchemaProvider
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Xml;
    using SchemaProviderCommon;
    using SchemaProviderDefinitions;

    /// <summary>
    /// Interaction logic for MimdEditFull.xaml
    /// </summary>
    internal partial class MimdEditFull : UserControl, ILocalEditor
    {
        #region private variables
        /// <summary>
        /// Assigned only in Window_Loaded and null before then, which is why several handlers and
        /// IsDirty/IsValid check for null.
        /// </summary>
        private MimdSchema _mimdSchema = null;
        /// <summary>
        /// Set when an empty keyword or category is appended and cleared by the next
        /// TextBox_Loaded, so only the text box generated for that row is focused.
        /// </summary>
        private bool _newStringObject = false;
        #endregion // private variables

        #region public variables
        public XmlDocument doc = null;
        #endregion // public variable

        #region constructor
        public MimdEditFull()
        {
            InitializeComponent();
        }
        #endregion // construtor

        #region events
        /// <summary>
        /// Backing delegate for the explicit IEditor.RecordChanged event, which holds the host's
        /// subscribers.
        /// </summary>
        private event EventHandler _changed;
        #endregion // events

        #region event handlers

        /// <summary>
        /// Tag must already hold a MimdSchema; otherwise the cast throws and the exception text is
        /// shown in a message box instead of propagating.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _mimdSchema = (MimdSchema)this.Tag;

                //subscribe to events
                _mimdSchema.RecordChanged += new EventHandler(_mimdSchema_RecordChanged);

                // Paired with the EndEdit call in GetEditedXml.
                _mimdSchema.BeginEdit();

                //load dataset into the UI
                this.DataContext = _mimdSchema;
                // Cleared after binding so the record starts clean for the host; later property
                // assignments mark it dirty again through OnDataChanged.
                _mimdSchema.IsDirty = false;
                _mimdSchema.CompletedLoading = true;

                // Calls the relay directly so host subscribers get one notification after loading
                // and can read the initial IsDirty and IsValid.
                _mimdSchema_RecordChanged(this, e);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    String.Format(
                    ResourceManager.GetString("SchemaViewer.MessageBox.Message.InternalError"), ex.ToString()),
                    ResourceManager.GetString("SchemaViewer.MessageBox.Message.Caption"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Passes the sender through unchanged; when the record raises the event, the sender is the
        /// record itself.
        /// </summary>
        private void _mimdSchema_RecordChanged(object sender, EventArgs e)
        {
            if(_changed != null)
            {
                _changed(sender, e);
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the hyperlink's URI through the shell, for example in the default browser for
            // an http link.
            System.Diagnostics.Process.Start((sender as Hyperlink).NavigateUri.ToString());
        }

        private void ThumbnailPath_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // The thumbnail path is committed only when Return is pressed, not on every keystroke.
            if (e.Key == Key.Return)
            {
                if (_mimdSchema != null)
                {
                    _mimdSchema.Thumbnail = ThumbnailPath.Text;
                }
            }
        }

        #region Keywords & Categories
        /// <summary>
        /// Shared click handler for both add buttons, told apart by the button's Name.
        /// </summary>
        private void AddNewStringObject(object sender, RoutedEventArgs e)
        {
            if (_mimdSchema != null)
            {
                Button button = sender as Button;

                // Example: clicking AddKeyword twice without typing adds only one empty keyword,
                // because the second click finds the empty entry through Exists.
                if (button.Name == "AddKeyword")
                {
                    //don't add a new keyword if there is already an empty keyword for user to edit
                    if (_mimdSchema.Keywords.Exists(string.Empty) == false)
                    {
                        _mimdSchema.Keywords.Add(new StringObject(string.Empty));
                        // Read by TextBox_Loaded when the item template creates the text box for
                        // this new entry.
                        _newStringObject = true;
                    }
                }
                else if (button.Name == "AddCategory")
                {
                    //don't add a new category if there is already an empty category for user to edit
                    if (_mimdSchema.Categories.Exists(string.Empty) == false)
                    {
                        _mimdSchema.Categories.Add(new StringObject(string.Empty));
                        _newStringObject = true;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the item of the clicked row, which is the button's DataContext in the item
        /// template, so the right one goes even when values repeat.
        /// </summary>
        private void DeleteStringObject(object sender, RoutedEventArgs e)
        {
            if (_mimdSchema != null)
            {
                Button button = sender as Button;
                if (button.Name == "DeleteKeyword")
                {
                    _mimdSchema.Keywords.Remove(button.DataContext as StringObject);
                }
                else if (button.Name == "DeleteCategory")
                {
                    _mimdSchema.Categories.Remove(button.DataContext as StringObject);
                }
            }
        }

        /// <summary>
        /// Returns the text of the TextBox that is the first visual child of the button's parent
        /// DockPanel, or an empty string if the layout differs.
        /// </summary>
        private string GetTextBoxValue(object sender, RoutedEventArgs e)
        {
            string textValue = string.Empty;

            DependencyObject parent = VisualTreeHelper.GetParent((Button)sender);
            if (parent != null)
            {
                if (parent is DockPanel)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, 0);
                    if (child != null)
                    {
                        if (child is TextBox)
                        {
                            textValue = ((TextBox)child).Text;
                        }
                    }
                }
            }

            return textValue;
        }

        /// <summary>
        /// Runs for every templated text box that loads, but changes only the one loaded while the
        /// flag is set.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (_newStringObject == true)
            {
                TextBox textbox = sender as TextBox;
                if (textbox != null)
                {
                    // Keeps the empty box visibly wide until the user types; TextBox_TextChanged
                    // then sets MinWidth back to 0.
                    textbox.MinWidth = 50;
                    textbox.Focus();
                    textbox.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
                }
                // Cleared even if the sender was not a TextBox, so the flag affects at most one
                // load.
                _newStringObject = false;
            }
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            // The handler stays attached, so every later edit sets MinWidth to 0 again.
            textbox.MinWidth = 0;
        }
        #endregion Keywords & Categories
        #endregion

        #region IEditor Members
        /// <summary>
        /// Are these unsaved changes pending?
        /// </summary>
        bool IEditor.IsDirty
        {
            get
            {
                // Before the control loads there is no record, so it reports not dirty.
                if (_mimdSchema != null)
                {
                    return _mimdSchema.IsDirty;
                }
                return false;
            }
            set
            {
                _mimdSchema.IsDirty = value;
            }
        }
        /// <summary>
        /// Are the current input changes valid?
        /// </summary>
        bool IEditor.IsValid
        {
            get
            {
                // Before the control loads there is no record, so it reports valid.
                if(_mimdSchema == null) return true;
                return _mimdSchema.GetIsValid();
            }
        }
        event EventHandler IEditor.RecordChanged
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        /// <summary>
        /// A TextBox Text binding updates its source on lost focus by default, so the value still
        /// being typed would be missed without this explicit UpdateSource.
        /// </summary>
        private void RefreshCurrentItem()
        {
            TextBox currentTextBox = Keyboard.FocusedElement as TextBox;
            if (currentTextBox != null)
            {
                BindingExpression be = currentTextBox.GetBindingExpression(TextBox.TextProperty);
                if (be != null)
                {
                    be.UpdateSource();
                }
            }
        }

        #endregion
        #region ILocalEditor Members
        /// <summary>
        /// Retrieves the edited XML string.
        /// </summary>
        /// <returns></returns>
        string ILocalEditor.GetEditedXml()
        {
            // Must run before EndEdit and WriteXML so the last typed value is included in the XML.
            RefreshCurrentItem();

            // Stamped with local time immediately before serialization.
            _mimdSchema.ModifiedDateStamp = DateTime.Now;
            _mimdSchema.EndEdit();

            return _mimdSchema.WriteXML();
        }

        // Event handler for the valdiation error (VerifiedTextBox)
        private void textBoxWestBoundLongitude_Error(object sender, ValidationErrorEventArgs e)
        {
            // Stores the error under a fixed key, so the record's error count, and with it
            // validity, stays non-zero while the box is invalid. Because AddError skips existing
            // keys, a second Added action updates the tooltip but keeps the first message.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                (sender as Control).ToolTip = e.Error.ErrorContent.ToString();
                _mimdSchema.AddError("WestBoundValidationError", e.Error.ErrorContent.ToString());
            }
            else
            {
                _mimdSchema.RemoveError("WestBoundValidationError");
                (sender as Control).ToolTip = null;
            }

            // Raising RecordChanged makes the host re-read validity after each error change.
            _mimdSchema.OnRecordChanged(sender, e);

        } // textBoxWestBoundLongitude_Error

        /// <summary>
        /// Follows the same pattern as the west handler, using the SouthBoundValidationError key.
        /// </summary>
        private void textBoxSouthBoundLatitude_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                (sender as Control).ToolTip = e.Error.ErrorContent.ToString();
                _mimdSchema.AddError("SouthBoundValidationError", e.Error.ErrorContent.ToString());
            }
            else
            {
                _mimdSchema.RemoveError("SouthBoundValidationError");
                (sender as Control).ToolTip = null;
            }

            _mimdSchema.OnRecordChanged(sender, e);

        } // textBoxSouthBoundLatitude_Error

        /// <summary>
        /// Follows the same pattern, using the EastBoundValidationError key.
        /// </summary>
        private void textBoxEastBoundLongitude_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                (sender as Control).ToolTip = e.Error.ErrorContent.ToString();
                _mimdSchema.AddError("EastBoundValidationError", e.Error.ErrorContent.ToString());
            }
            else
            {
                _mimdSchema.RemoveError("EastBoundValidationError");
                (sender as Control).ToolTip = null;
            }

            _mimdSchema.OnRecordChanged(sender, e);

        } // textBoxEastBoundLongitude_Error

        /// <summary>
        /// Follows the same pattern, using the NorthBoundValidationError key.
        /// </summary>
        private void textBoxNorthBoundLatitude_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                (sender as Control).ToolTip = e.Error.ErrorContent.ToString();
                _mimdSchema.AddError("NorthBoundValidationError", e.Error.ErrorContent.ToString());
            }
            else
            {
                _mimdSchema.RemoveError("NorthBoundValidationError");
                (sender as Control).ToolTip = null;
            }

            _mimdSchema.OnRecordChanged(sender, e);

        } // textBoxNorthBoundLatitude_Error

        /// <summary>
        /// Opens the clicked image's source in a viewer owned by the window that contains this
        /// control.
        /// </summary>
        private void thumbnailImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                ImageViewerWindow.ShowImageViewer(Window.GetWindow(this), image.Source);
            }
        }

        #endregion
    }
}
