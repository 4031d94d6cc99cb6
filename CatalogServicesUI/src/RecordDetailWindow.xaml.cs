/*
 * Keeps one detail window alive through the static s_window, which Display reuses or creates and
 * Window_Closed clears. ShowRecord is the single place that swaps the shown control and sets the
 * buttons, so viewing and editing never overlap. _record is what is on screen and _viewedRecord is
 * the last record shown for viewing, and the Editor property compares the two to tell whether an
 * edit is open. ConfirmDiscard guards every path that would drop edits: a new Display, Cancel edit
 * and closing. The size kept by KeepPosition in s_position is applied by the constructor when the
 * next window is built.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// The one window that shows a record in full. It steps through the records of its browser,
    /// draws the record's bounds, opens its links, edits, saves and deletes it. Its position is
    /// kept across openings (and, through the options, across sessions).
    /// </summary>
    public partial class RecordDetailWindow : Window
    {
        /// <summary>
        /// The open window, or null when none is open; Display sets it and Window_Closed clears it.
        /// </summary>
        private static RecordDetailWindow s_window;
        /// <summary>
        /// Last normal-state bounds; the -1 width and height mean none, and the constructor only
        /// applies a rectangle whose width and height are both positive.
        /// </summary>
        private static System.Drawing.Rectangle s_position = new System.Drawing.Rectangle(-1, -1, -1, -1);

        /// <summary>
        /// The control on screen: the viewed record, or the editor from GetEditor while editing.
        /// </summary>
        private IRecordViewer _record;
        /// <summary>
        /// Set only in view mode, so while editing it still holds the record being edited, which
        /// Cancel edit and a failed Current lookup in Save return to.
        /// </summary>
        private IRecordViewer _viewedRecord;
        private IRecordBrowser _browser;
        private DrawBoundsOnMapDelegate _drawBoundsOnMap;
        private IDistributionInfoLauncher _launcher;

        private RecordDetailWindow()
        {
            InitializeComponent();
            // The catalog's web editor ends its session by raising CloseEvent: back to the record, as Cancel edit does.
            AddHandler(SchemaProviderCommon.BrowserUserControl.CloseEvent, new RoutedEventHandler(buttonCancelEdit_Click));
            if (s_position.Width > 0 && s_position.Height > 0)
            {
                // Manual is needed, otherwise WPF ignores Left and Top and applies the XAML
                // startup location.
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = s_position.X;
                Top = s_position.Y;
                Width = s_position.Width;
                Height = s_position.Height;
            }
        }

        /// <summary>
        /// (-1,-1,-1,-1) until a position was set or the window was shown.
        /// </summary>
        public static System.Drawing.Rectangle GetWindowPosition()
        {
            // An open window reports where it is now, not where it was at its last close.
            if (s_window != null)
            {
                s_window.KeepPosition();
            }
            return s_position;
        }

        /// <summary>
        /// Only read by the constructor, so an open window is not moved.
        /// </summary>
        public static void SetWindowPosition(System.Drawing.Rectangle position)
        {
            s_position = position;
        }

        /// <summary>
        /// Shows the record in the open window, or opens one.
        /// </summary>
        internal static void Display(IRecordViewer record, IRecordBrowser browser, SetWindowOwnerDelegate setWindowOwner,
                                     DrawBoundsOnMapDelegate drawBoundsOnMap, IDistributionInfoLauncher launcher)
        {
            // If the user keeps unsaved edits, nothing changes: the new record, browser and
            // launcher are all dropped.
            if (s_window != null && !s_window.ConfirmDiscard())
            {
                return;
            }
            if (s_window == null)
            {
                s_window = new RecordDetailWindow();
                // The owner is set only when the window is created; later calls keep the first
                // owner.
                if (setWindowOwner != null)
                {
                    setWindowOwner(s_window);
                }
            }
            // Unchecking erases the bounds drawn for the record shown so far.
            s_window.buttonViewBounds.IsChecked = false;
            // These must be set before ShowRecord, which reads them to enable the buttons.
            s_window._browser = browser;
            s_window._launcher = launcher;
            s_window._drawBoundsOnMap = drawBoundsOnMap;
            s_window.ShowRecord(record, false);
            s_window.Show();
            s_window.Activate();
        }

        private void ShowRecord(IRecordViewer record, bool editing)
        {
            // A null record, such as GetEditor returning null, leaves the display and button
            // states as they were.
            if (record == null)
            {
                return;
            }
            // Unchecked before _record changes, so the Unchecked handler erases the previous
            // record's bounds.
            buttonViewBounds.IsChecked = false;
            _record = record;
            if (!editing)
            {
                _viewedRecord = record;
            }
            contentRecord.Content = record.UserControl;
            // Browsing is offered only in view mode and only when the browser supports next and
            // previous.
            bool browse = !editing && _browser != null && _browser.SupportsNextPrev();
            buttonPrevious.IsEnabled = browse;
            buttonNext.IsEnabled = browse;
            buttonViewBounds.IsEnabled = !editing && _drawBoundsOnMap != null && record.BoundingBox != null;
            buttonOpen.IsEnabled = !editing && _launcher != null;
            buttonEdit.IsEnabled = !editing && _browser != null;
            buttonDelete.IsEnabled = !editing && _browser != null;
            buttonSave.IsEnabled = editing;
            buttonCancelEdit.IsEnabled = editing;
        }

        private IEditor Editor
        {
            // Null in view mode, because the two fields are equal; while editing, the editor
            // control if it implements IEditor.
            get { return _record == _viewedRecord ? null : _record.UserControl as IEditor; }
        }

        private bool ConfirmDiscard()
        {
            IEditor editor = Editor;
            // The dialog only appears for a dirty editor; answering Yes means discard.
            return editor == null || !editor.IsDirty ||
                MessageBox.Show(this, Properties.Resources.RD_DISCARDCHANGES, Properties.Resources.RD_WINDOWTITLE,
                                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private void KeepPosition()
        {
            // Maximized or minimized bounds are not stored, so the last normal rectangle is kept.
            if (WindowState == WindowState.Normal)
            {
                s_position = new System.Drawing.Rectangle((int)Left, (int)Top, (int)Width, (int)Height);
            }
        }

        private void buttonPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Previous returns false at the first record, and the shown record stays.
            if (_browser.Previous())
            {
                ShowRecord(_browser.Current, false);
            }
        }

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            if (_browser.Next())
            {
                ShowRecord(_browser.Current, false);
            }
        }

        private void buttonViewBounds_Checked(object sender, RoutedEventArgs e)
        {
            // No null checks are needed here, because ShowRecord enables the toggle only when the
            // delegate and the bounding box exist.
            _drawBoundsOnMap(null, _record.BoundingBox, DrawBoundsType.Draw);
        }

        private void buttonViewBounds_Unchecked(object sender, RoutedEventArgs e)
        {
            // Resets in ShowRecord, Display and Window_Closing uncheck the toggle even when it was
            // disabled, so the guard is needed.
            if (_drawBoundsOnMap != null && _record.BoundingBox != null)
            {
                _drawBoundsOnMap(null, _record.BoundingBox, DrawBoundsType.Erase);
            }
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            ActionsOnRecord.ShowDistributionOptions(buttonOpen, _record, _launcher);
        }

        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            // Editing mode leaves _viewedRecord on the record being edited.
            ShowRecord(_browser.GetEditor(), true);
        }

        /// <summary>
        /// A hosted editor saves to its server itself; a local one hands its XML to the browser.
        /// The saved record is then read again.
        /// </summary>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            IEditor editor = Editor;
            // Invalid edits are not sent anywhere.
            if (editor != null && !editor.IsValid)
            {
                MessageBox.Show(this, Properties.Resources.RD_RECORDHASERRORS, Properties.Resources.RD_RECORDNOTVALID, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            try
            {
                // If the hosted save fails, the editor stays dirty and the window stays in edit
                // mode.
                if (editor is IHostedEditor && !((IHostedEditor)editor).Save())
                {
                    MessageBox.Show(this, Properties.Resources.RD_CANNOTSAVERECORD, Properties.Resources.RD_WINDOWTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                if (editor is ILocalEditor)
                {
                    // _record is the editor viewer here, handed over with its edited XML.
                    _browser.Save(_record, ((ILocalEditor)editor).GetEditedXml());
                }
                if (editor != null)
                {
                    // Cleared so that the switch back to view mode asks nothing.
                    editor.IsDirty = false;
                }
                ShowRecord(_browser.Current ?? _viewedRecord, false);
            }
            catch (Exception ex)
            {
                // Any exception from the save keeps edit mode, so the changes are not lost.
                MessageBox.Show(this, ex.Message, Properties.Resources.RD_CANNOTSAVERECORD, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void buttonCancelEdit_Click(object sender, RoutedEventArgs e)
        {
            if (ConfirmDiscard())
            {
                ShowRecord(_viewedRecord, false);
            }
        }

        private void buttonSaveXml_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = Properties.Resources.RD_SAVEFILEDIALOGFILTER;
            dialog.DefaultExt = ".xml";
            if (dialog.ShowDialog(this) == true)
            {
                ILocalEditor editor = Editor as ILocalEditor;
                // With a local editor this writes the unsaved edited XML; otherwise it writes the
                // shown record's raw value.
                File.WriteAllText(dialog.FileName, editor != null ? editor.GetEditedXml() : _record.RawValue);
            }
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete is only enabled in view mode, so the Close this triggers is never stopped by
            // ConfirmDiscard.
            if (_browser.Delete())
            {
                Close();
            }
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            CatalogBrowserUserControl.ShowHelp(HelpIDs.ID_RecordDetailWindow);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the edits on screen.
            e.Cancel = !ConfirmDiscard();
            if (!e.Cancel)
            {
                KeepPosition();
                // Erases the drawn bounds from the map before the window goes.
                buttonViewBounds.IsChecked = false;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            s_window = null;
        }
    }
}
