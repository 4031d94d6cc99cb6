#pragma warning disable 1591
namespace TeltaTro.MelsaNex.Dialogs
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using TeltaTro.MelsaNex.Base;
    using TeltaTro.MelsaNex.Controllers;
    using TeltaTro.MelsaNex.DataAccess;
    using TeltaTro.MelsaNex.Interop;
    using TeltaTro.MelsaNex;

    /// <summary>
    /// Interaction logic for FilterDialog.xaml
    /// </summary>
    public partial class FilterDialog : WpfModalDialog, System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        #region Routed commands

        /// <summary>
        ///  Routed command when OK button is clicked
        /// </summary>
        public static RoutedCommand OkCommand = new RoutedCommand();

        /// <summary>
        /// Routed command when Cancel button is clicked
        /// </summary>
        public static RoutedCommand CancelCommand = new RoutedCommand();

        /// <summary>
        /// Routed command when Clear button is clicked
        /// </summary>
        public static RoutedCommand ClearCommand = new RoutedCommand();

        /// <summary>
        /// Routed command when Clear Filter button is clicked
        /// </summary>
        public static RoutedCommand ClearFilterCommand = new RoutedCommand();

        #endregion

        /// <summary>
        /// Sort fitler controller
        /// </summary>
        private readonly ISortFilterController _sortFilterController;

        /// <summary>
        /// Index of the column for which filtering is being done
        /// Is used when formatting numbers and dates
        /// </summary>
        private readonly int _colIndex;

        /// <summary>
        /// Id of the column for which filtering is being done
        /// </summary>
        private readonly string _originalColumnName;

        /// <summary>
        /// Name of the column for which filtering is being done
        /// </summary>
        private readonly string _columnName;

        /// <summary>
        /// Expression for the column in the mtx file
        /// </summary>
        private readonly string _originalExpression;

        /// <summary>
        /// Original expression for the column
        /// </summary>
        private readonly string _columnExpression;

        /// <summary>
        /// Type of the column
        /// </summary>
        private readonly SortItem.ColumnType _colType;

        /// <summary>
        /// Format type of the column, valid for dates only
        /// </summary>
        private readonly ColumnFormatting _colFormatting;

        /// <summary>
        /// Collection of filtered items
        /// </summary>
        private FilterItems _filteredItems;

        /// <summary>
        /// True if column has a filter
        /// </summary>
        private bool _columnHasFilter;

        #region Format strings for string expressions

        /// <summary>
        /// Format string available expressions for searching for strings.  Assumes string is at the start of the value.
        /// </summary>
        private const string ExpressionForBeginsWith = "\"{0}%\" ";

        /// <summary>
        /// Format string available expressions for searching for strings.  Assumes string is in the middle of the value.
        /// </summary>
        private const string ExpressionForContains = "\"%{0}%\" ";

        /// <summary>
        /// Format string available expressions for searching for strings.  Assumes string is in the middle of the value.
        /// </summary>
        private const string ExpressionForDoesNotContain = "\"%{0}%\" ";

        /// <summary>
        /// Format string available expressions for searching for strings.  Assumes string is at the end of the value.
        /// </summary>
        private const string ExpressionForEndsWith = "\"%{0}\" ";

        /// <summary>
        /// Format string available expressions for searching for strings.  Assumes exact match.
        /// </summary>
        private const string ExpressionForStringNoWildcard = "\"{0}\" ";

        #endregion

        #region Tokens

        /// <summary>
        /// Filter token for = operator.  Has value 20.
        /// </summary>
        private const int TokEqu = 20;

        /// <summary>
        /// Filter token for &lt;&gt; operator.  Has value 21.
        /// </summary>
        private const int TokNotEqu = 21;

        /// <summary>
        /// Filter token for &lt;= operator.  Has value 22.
        /// </summary>
        private const int TokLessEqu = 22;

        /// <summary>
        /// Filter token for &gt;= operator.  Has value 23.
        /// </summary>
        private const int TokGreatEqu = 23;

        /// <summary>
        /// Filter token for &lt; operator.  Has value 24.
        /// </summary>
        private const int TokLess = 24;

        /// <summary>
        /// Filter token for &gt; operator.  Has value 25.
        /// </summary>
        private const int TokGreat = 25;

        /// <summary>
        /// Filter token for LIKE operator.  Has the value 36.
        /// </summary>
        private const int TokLike = 36;

        /// <summary>
        /// Filter token for NOT LIKE operator.  Has the value -36.
        /// </summary>
        private const int TokNotLike = -36;

        /// <summary>
        /// Filter token for Is NOT NULL operator.  Has the value 38.
        /// </summary>
        private const int TokNotEmpty = 38;

        /// <summary>
        /// Find token for Find operation where no token specified.  Has the value 0.
        /// </summary>
        private const int NoTokenSpecified = 0;
        #endregion
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDialog"/> class.
        /// </summary>
        /// <param name="sortFilterController">Instance of SortFilterController</param>
        /// <param name="filteredItems">Collection of filtered items</param>
        /// <param name="colIndex">Index of the column</param>
        /// <param name="originalColumnName">Original column name</param>
        /// <param name="columnName">Column name</param>
        /// <param name="originalExpression">Original expression</param>
        /// <param name="columnExpression">Expression for column</param>
        /// <param name="colType">Type of column</param>
        /// <param name="colFormatting">Format type, valid for dates only</param>
        public FilterDialog(
            ISortFilterController sortFilterController,
            FilterItems filteredItems,
            int colIndex,
            string originalColumnName,
            string columnName,
            string originalExpression,
            string columnExpression,
            SortItem.ColumnType colType,
            ColumnFormatting colFormatting)
            : base(sortFilterController)
        {
            _sortFilterController = sortFilterController;
            _filteredItems = filteredItems;
            _colIndex = colIndex;
            _originalColumnName = originalColumnName;
            _columnName = columnName;
            _originalExpression = originalExpression;
            _columnExpression = columnExpression;
            _colType = colType;
            _colFormatting = colFormatting;
            // Decides whether Clear Filter is enabled when the dialog opens. It is updated later,
            // after a successful Apply or Clear Filter.
            _columnHasFilter = _filteredItems != null && _filteredItems.HasFilter(_originalExpression);

            InitializeComponent();
            Background = SystemColors.ControlBrush;

            Title = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Filter_Dialog_Title, _sortFilterController.TableAlias);
            OverrideTitle = Properties.Resources.Filter_Dialog_Title;

            btnApply.Content = Properties.Resources.Filter_Dialog_Apply;
            btnClose.Content = Properties.Resources.Filter_Dialog_Close;
            btnHelp.Content = Properties.Resources.Sort_Button_Help;
            rbAnd.Content = Properties.Resources.Filter_Dialog_And;
            rbOr.Content = Properties.Resources.Filter_Dialog_Or;
            btnReset.Content = Properties.Resources.Filter_Dialog_Reset;

            lblColumnName.Text = columnName;

            btnClearFilter.Content = Properties.Resources.Filter_Dialog_ClearFilter;

            // Add operators to combo boxes
            AddOperators(cbOperators, _colType);
            // Add a dummy operator to the second combobox to show 
            // the second expression, first item is always empty
            cbOperators2.Items.Add(new ComboBoxItem
            {
                Content = Properties.Resources.Filter_Operator_SelectAnOperator
            });
            // Index 0 of cbOperators2 is a placeholder without a Tag, so its operator indices are
            // one higher than in cbOperators. IsSecondConditionUsed, GetExpressionText and
            // SetTextBoxVisibility all treat index 0 or the missing Tag as "no second condition".
            AddOperators(cbOperators2, _colType);

            // These lines must come after AddOperators. Setting the index raises SelectionChanged,
            // which sets text box visibility and disables txtValue2 while the placeholder is
            // selected.
            cbOperators.SelectedIndex = 0;
            cbOperators2.SelectedIndex = 0;

            // This runs after the defaults above, so a stored filter overrides them. Operators are
            // matched by display text, so the Content strings in AddOperators must be the same
            // strings that SetControlsToExpression searches for.
            if (_columnHasFilter && _filteredItems != null)
            {
                var existingFilter = _filteredItems.GetFilter(_originalExpression);
                SetControlsToExpression(cbOperators, txtValue, existingFilter.FirstOperator, existingFilter.FirstConstant, _colType);
                // When the placeholder was selected, the second condition is stored with
                // NoTokenSpecified and a null constant. This test restores only a real second
                // condition.
                if (existingFilter.SecondOperator != NoTokenSpecified && existingFilter.SecondConstant != null)
                {
                    SetControlsToExpression(cbOperators2, txtValue2, existingFilter.SecondOperator, existingFilter.SecondConstant, _colType);
                }

                // Set combine with Or/And selection
                if (existingFilter.CombineWithOr)
                {
                    rbOr.IsChecked = true;
                }
                else
                {
                    rbAnd.IsChecked = true;
                }
            }

            // Set the number of allowed characters for the text boxes
            if (colType == SortItem.ColumnType.StringColumn)
            {
                // Strings are limited to 254 in TeltaTro DBMS
                txtValue.MaxLength = txtValue2.MaxLength = 254;
            }
            else
            {
                // Numbers, dates and logical values are limited to 80 characters.
                txtValue.MaxLength = txtValue2.MaxLength = 80;
            }

            // Logical columns only have True and False, so the value box and the whole second
            // condition are hidden. Hidden, unlike Collapsed, keeps their space in the layout.
            if (colType == SortItem.ColumnType.LogicalColumn)
            {
                // Hide combine with And/Or radio buttons & second condition controls
                rbAnd.Visibility = Visibility.Hidden;
                rbOr.Visibility = Visibility.Hidden;
                txtValue2.Visibility = Visibility.Hidden;
                cbOperators2.Visibility = Visibility.Hidden;

                // Hide data value text box and focus on operator combo box
                txtValue.Visibility = Visibility.Hidden;
                cbOperators.Focus();
            }
            else
            {
                // Set focus to data value text box and select
                txtValue.Focus();
                txtValue.SelectAll();
            }

            // Bind OK command
            CommandBindings.Add(new CommandBinding(OkCommand, OkCommandExecuted, OkCommandCanExecute));
            // Apply, Close, Reset and Clear Filter are wired here in code; Help is bound in the
            // XAML. These bindings supply the CanExecute handlers that enable and disable the
            // buttons.
            btnApply.Command = OkCommand;

            // Bind Cancel command
            CommandBindings.Add(new CommandBinding(CancelCommand, CancelCommandExecuted, CancelCommandCanExecute));
            btnClose.Command = CancelCommand;

            // Bind Clear command
            CommandBindings.Add(new CommandBinding(ClearCommand, ClearCommandExecuted, ClearCommandCanExecute));
            btnReset.Command = ClearCommand;

            // Bind Clear Filter command
            CommandBindings.Add(new CommandBinding(ClearFilterCommand, ClearFilterCommandExecuted, ClearFilterCommandCanExecute));
            btnClearFilter.Command = ClearFilterCommand;
        }
        #endregion

        /// <summary>
        /// Select the combo box item that matches the txt string
        /// </summary>
        /// <param name="comboBox">ComboBox to be updated</param>
        /// <param name="txt">Operator as a string value</param>
        private static void SelectComboBoxItemByText(ComboBox comboBox, string txt)
        {
            int  itemCount = comboBox.Items.Count;
            for (int nItemIndex = 0; nItemIndex < itemCount; nItemIndex++)
            {
                 var cbItem = comboBox.Items[ nItemIndex ] as ComboBoxItem;
                 // Content is compared with object.Equals, so the match is exact and
                 // case-sensitive. When nothing matches, the selection stays as it was.
                 if (cbItem != null && cbItem.Content.Equals(txt))
                 {
                    comboBox.SelectedItem = cbItem;
                    break;
                 }
            }
        }

        /// <summary>
        /// Set the expression to a corresponding text in the UI
        /// </summary>
        /// <param name="comboBox">ComboBox for operators</param>
        /// <param name="textBox">Textbox for value</param>
        /// <param name="opToken">Operator token value</param>
        /// <param name="opString">Operator string value</param>
        /// <param name="colType">Type of the column</param>
        private void SetControlsToExpression(ComboBox comboBox, TextBox textBox, int opToken, string opString, SortItem.ColumnType colType)
        {
            // NOT LIKE is folded into LIKE so that one branch decodes the wildcards. The flag
            // keeps the negation, so "%x%" selects Does not contain.
            bool valueCheckedNotContains = false;
            if (opToken == TokNotLike)
            {
                valueCheckedNotContains = true;
                opToken = TokLike;
            }

            if (colType == SortItem.ColumnType.StringColumn || colType == SortItem.ColumnType.DateTimeColumn)
            {
                // A value is unquoted only when it has a quote at both ends. Any other value is
                // passed on unchanged. Stored constants end in a space, which is trimmed first.
                if (opString != null)
                    opString = opString.Trim();
                if (opString != null && opString.StartsWith("\"", StringComparison.Ordinal) && opString.EndsWith("\"", StringComparison.Ordinal))
                {
                    opString = _sortFilterController.GetUnquotedString(opString);
                }
            }
            switch (colType)
            {
                case SortItem.ColumnType.LogicalColumn:
                    // For logical columns GetExpressionText stores "1 " or "0 ". A value that
                    // contains "1", or no value at all, selects True.
                    SelectComboBoxItemByText(comboBox, opString == null || opString.Contains("1") ? Properties.Resources.Filter_Operator_True : Properties.Resources.Filter_Operator_False);
                    break;
                case SortItem.ColumnType.DateTimeColumn:
                    // There is no default case, so an unlisted token leaves the current selection
                    // unchanged.
                    switch (opToken)
                    {
                        case TokNotEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_DoesNotEqual);
                            break;
                        case TokNotEmpty:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_IsNotEmpty);
                            break;
                        case TokGreat:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_After);
                            break;
                        case TokGreatEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_AfterOrEqualTo);
                            break;
                        case TokLess:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Before);
                            break;
                        case TokLessEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_BeforeOrEqualTo);
                            break;
                        // Date "Is empty" is stored as = "", so an empty or blank constant with
                        // TokEqu maps back to Is empty rather than Equals.
                        case TokEqu: // Current operator is Equals
                            if (opString == null || opString.Trim().Length == 0)
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_IsEmpty);
                            }
                            else
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Equals);
                            }

                            break;
                    }

                    // Dates and numbers are turned back into edit text for this column through the
                    // controller, using _colIndex.
                    textBox.Text = _sortFilterController.FormatEditString(opString, _colIndex, true);
                    break;
                case SortItem.ColumnType.NumericColumn:
                    switch (opToken)
                    {
                        case TokNotEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_DoesNotEqual);
                            break;
                        case TokGreat:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_GreaterThan);
                            break;
                        case TokGreatEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_GreaterThanOrEqual);
                            break;
                        case TokLess:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_LessThan);
                            break;
                        case TokLessEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_LessThanOrEqual);
                            break;
                        default:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Equals);
                            break;
                    }

                    textBox.Text = _sortFilterController.FormatEditString(opString, _colIndex, true);
                    break;
                case SortItem.ColumnType.StringColumn:
                    switch (opToken)
                    {
                        case TokNotEqu:
                            // String "Is not empty" is stored as <> "", so a blank constant with
                            // TokNotEqu maps back to Is not empty.
                            if (opString == null || opString.Trim().Length == 0)
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_IsNotEmpty);
                            }
                            else
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_DoesNotEqual);
                            }

                            break;
                        case TokGreat:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_After);
                            break;
                        case TokGreatEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_AfterOrEqualTo);
                            break;
                        case TokLess:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Before);
                            break;
                        case TokLessEqu:
                            SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_BeforeOrEqualTo);
                            break;
                        case TokLike:
                            if (string.IsNullOrEmpty(opString))
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Equals);
                            }
                            else
                            {
                                // Contains, Begins with and Ends with share the " like " tag, so
                                // the position of the wildcards tells them apart. For example,
                                // "%ab%" gives Contains "ab", "%ab" gives Ends with "ab", and
                                // "ab%" gives Begins with "ab".
                                bool startWithWild = opString.StartsWith("%", StringComparison.Ordinal);
                                bool endWithWild = opString.EndsWith("%", StringComparison.Ordinal);

                                if ((startWithWild) && (endWithWild))
                                {
                                    if (valueCheckedNotContains == true)
                                    {
                                        SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_DoesNotContain);
                                    }
                                    else
                                    {
                                        SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Contains);
                                    }

                                    // Removes both wildcards: "%ab%" (length 4) becomes
                                    // Substring(1, 2) = "ab".
                                    opString = opString.Substring(1, opString.Length - 2);
                                }
                                else if (startWithWild)
                                {
                                    SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_EndsWith);
                                    opString = opString.Substring(1, opString.Length - 1);
                                }
                                else if (endWithWild)
                                {
                                    SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_BeginsWith);
                                    opString = opString.Substring(0, opString.Length - 1);
                                }
                                else
                                {
                                    // A LIKE value with no wildcard is shown under Contains, and
                                    // its text is not changed.
                                    SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Contains);
                                }
                            }

                            break;
                        default:
                            if (opString == null || opString.Trim().Length == 0)
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_IsEmpty);
                            }
                            else
                            {
                                SelectComboBoxItemByText(comboBox, Properties.Resources.Filter_Operator_Equals);
                            }

                            break;
                    }

                    // String values go into the box as decoded above. Unlike dates and numbers,
                    // they do not pass through FormatEditString.
                    textBox.Text = opString;
                    break;
            }
        }

        /// <summary>
        /// Add operators to a combo box
        /// </summary>
        /// <param name="comboBox">Combo box</param>
        /// <param name="colType">Type of column</param>
        private static void AddOperators(ComboBox comboBox, SortItem.ColumnType colType)
        {
            // Item order matters: index 0 (True or Equals) is the default selection and the value
            // ClearControls returns to. Tags are the operator text inserted into the expression.
            // Items that share a tag are told apart by their Content, by the wildcards in the
            // constant, or by an empty constant.
            switch (colType)
            {
                case SortItem.ColumnType.LogicalColumn:
                    // Both logical items use " = ". The 1 or 0 constant depends on which item's
                    // Content is selected.
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_True,
                        Tag = " = "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_False,
                        Tag = " = "
                    });
                    break;
                case SortItem.ColumnType.DateTimeColumn:
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_Equals,
                        Tag = " = "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_DoesNotEqual,
                        Tag = " <> "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_After,
                        Tag = " > "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_AfterOrEqualTo,
                        Tag = " >= "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_Before,
                        Tag = " < "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_BeforeOrEqualTo,
                        Tag = " <= "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_IsEmpty,
                        Tag = " = "
                    });
                    // Date "Is not empty" emits " IsNull " with no constant, and OkCommandExecuted
                    // completes it as " IsNull (column)= 0". The string version uses " <> "
                    // instead.
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_IsNotEmpty,
                        Tag = " IsNull "
                    });
                    break;
                case SortItem.ColumnType.NumericColumn:
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_Equals,
                        Tag = " = "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_DoesNotEqual,
                        Tag = " <> "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_GreaterThan,
                        Tag = " > "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_GreaterThanOrEqual,
                        Tag = " >= "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_LessThan,
                        Tag = " < "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_LessThanOrEqual,
                        Tag = " <= "
                    });
                    break;
                case SortItem.ColumnType.StringColumn:
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_Equals,
                        Tag = " = "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_DoesNotEqual,
                        Tag = " <> "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_Contains,
                        Tag = " like "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_DoesNotContain,
                        Tag = " not like "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_BeginsWith,
                        Tag = " like "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_EndsWith,
                        Tag = " like "
                    });
                    // Is empty and Is not empty compare against "" (see GetExpressionText),
                    // reusing the = and <> tags.
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_IsEmpty,
                        Tag = " = "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_IsNotEmpty,
                        Tag = " <> "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_After,
                        Tag = " > "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_AfterOrEqualTo,
                        Tag = " >= "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_Before,
                        Tag = " < "
                    });
                    comboBox.Items.Add(new ComboBoxItem
                    {
                        Content = Properties.Resources.Filter_Operator_BeforeOrEqualTo,
                        Tag = " <= "
                    });
                    break;
            }
        }

        #region Filter Help

        /// <summary>
        /// CanExecuted event handler for help on filters executed when the help button is pressed
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">CanExecuteRoutedEvent Args</param>
        private void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is always available, whatever the state of the controls.
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// Executed event handler for help on filters executed when the help button is clicked
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">ExecutedRoutedEvent Args</param>
        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _sortFilterController.ShowFilterHelp();
            e.Handled = true;
        }
        #endregion

        #region OK Command

        /// <summary>
        /// CanExecuted handler for OK command
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">CanExecuteRoutedEvent Args</param>
        private void OkCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Apply is enabled when there is a value to filter on, or when no value is needed (a
            // logical column, or Is empty/Is not empty hiding txtValue). No error marker may be
            // showing. A failed check in IsDialogValid shows a marker and so disables Apply until
            // the text is edited.
            e.CanExecute = (!string.IsNullOrEmpty(txtValue.Text) ||
                            !string.IsNullOrEmpty(txtValue2.Text) ||
                            _colType == SortItem.ColumnType.LogicalColumn ||
                            txtValue.Visibility != Visibility.Visible) &&
                            errorFlag.Visibility != Visibility.Visible &&
                            errorFlag2.Visibility != Visibility.Visible;

            e.Handled = true;
        }

        /// <summary>
        /// Event handler for OK command execution
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">ExecutedRoutedEvent Args</param>
        private void OkCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation shows the error markers itself. When it fails, neither the filter
            // collection nor the controller is touched.
            if (!IsDialogValid())
            {
                return;
            }

            bool isNullEmpty = false;
            // Date "Is not empty" yields only " IsNull " with no constant, so the column goes
            // inside a call rather than in front of the operator. For a column Born this gives "
            // IsNull (Born)= 0", later shown as "( IsNull (Born)= 0)".
            string filter = GetExpressionText(cbOperators, txtValue,true), displayExpr;
            if (filter.Contains("IsNull")) 
            {
                filter += "(" + _columnName + ")= 0";
                isNullEmpty = true;
            }
           
            // GetExpressionText starts with the operator, so the column name is put in front of
            // the second condition here. For column Pop with "> 100" Or "< 5" this gives " > 100
            // Or Pop < 5", which becomes "(Pop > 100 Or Pop < 5)" below.
            if (IsSecondConditionUsed())
            {
                filter += rbAnd.IsChecked == true ? " And " : " Or ";
                var secondFilter = GetExpressionText(cbOperators2, txtValue2, true);

                if (secondFilter.Contains("IsNull"))
                {
                    secondFilter += "(" + _columnName + ")= 0";
                    filter += secondFilter;
                }
                else{   
                        filter += _columnName + secondFilter;
                }

            }

            displayExpr = null;
            // The column name goes in front only when the first condition is not the IsNull form,
            // which already contains it.
            if (!isNullEmpty)
            {
                displayExpr = "(" + _columnName + filter + ")";
            }
            else
            {
                displayExpr = "(" + filter + ")";
            }

            if (_filteredItems == null)
            {
                _filteredItems = new FilterItems();
            }
            
            // Removing by _originalExpression before adding keeps at most one entry per column.
            // Applying again replaces the earlier filter instead of adding a second one.
            var previousFilter = _filteredItems.HasFilter(_originalExpression) ? _filteredItems.GetFilter(_originalExpression) : null;
            _filteredItems.RemoveFilter(_originalExpression);

            int firstOperator, secondOperator;
            string firstConst, secondConst;

            GetOperatorAndConstant(cbOperators, txtValue, out firstOperator, out firstConst);
            // The second pair is read even when it is unused. With the placeholder selected it
            // yields NoTokenSpecified and a null constant, which is the state the constructor
            // checks for.
            GetOperatorAndConstant(cbOperators2, txtValue2, out secondOperator, out secondConst);
            bool orOperator = rbOr.IsChecked == true;

            _filteredItems.AddFilter(new FilterItem(_originalExpression, _columnExpression,
                _originalColumnName, _columnName, displayExpr, displayExpr, firstOperator, firstConst,
                secondOperator, secondConst, orOperator));

            // The dialog stays open after Apply; only Close ends it. If the run fails, the earlier
            // filter of this column is put back in place of the new one.
            if (!_sortFilterController.GenerateAndRunCommand(null, _filteredItems, QueryType.Filter, true))
            {
                _filteredItems.RemoveFilter(_originalExpression);
                if (previousFilter != null)
                {
                    _filteredItems.AddFilter(previousFilter);
                }

                e.Handled = true;
                return;
            }

            _columnHasFilter = true;
            e.Handled = true;
        }

        /// <summary>
        /// Get the operator and constant
        /// </summary>
        /// <param name="comboBox">Operator combo box</param>
        /// <param name="textBox">Text box</param>
        /// <param name="opToken">Out argument for operator token</param>
        /// <param name="strConst">Out argument for constant</param>
        private void GetOperatorAndConstant(ComboBox comboBox, TextBox textBox, out int opToken, out string strConst)
        {
            opToken = NoTokenSpecified;
            strConst = null;
            if (comboBox == null || textBox == null || comboBox.SelectedItem == null)
            {
                return;
            }

            // The constant is the expression without its operator, for example "\"abc%\" " for
            // Begins with abc, or "100" for a number.
            strConst = GetExpressionText(comboBox, textBox, false);
            var comboBoxItem = comboBox.SelectedItem as ComboBoxItem;
            if (comboBoxItem != null)
            {
                var txt = comboBoxItem.Tag as string;
                if (txt == null || txt == string.Empty)
                {
                    return;
                }

                txt = txt.ToLowerInvariant();
                // The order of these tests matters. Two-character operators are tested before "<"
                // and ">". "=" is tested after them because "<=" and ">=" also contain "=". "not
                // like" must be tested before "like".
                if (txt.Contains("<="))
                {
                    opToken = TokLessEqu;
                    return;
                }

                if (txt.Contains(">="))
                {
                    opToken = TokGreatEqu;
                    return;
                }

                if (txt.Contains("<>"))
                {
                    opToken = TokNotEqu;
                    return;
                }

                if (txt.Contains("<"))
                {
                    opToken = TokLess;
                    return;
                }

                if (txt.Contains(">"))
                {
                    opToken = TokGreat;
                    return;
                }

                if (txt.Contains("not like"))
                {
                    opToken = TokNotLike;
                    return;
                }

                if (txt.Contains("like"))
                {
                    opToken = TokLike;
                    return;
                }

                if (txt.Contains("="))
                {
                    opToken = TokEqu;
                    return;
                }
                // Only the lowercased date tag " IsNull " reaches this test. "Is empty" uses " =
                // ", so it maps to TokEqu.
                if (txt.Contains("isnull"))
                {
                    opToken = TokNotEmpty;
                    return;
                }

                opToken = NoTokenSpecified;
            }
        }


        /// <summary>
        /// Gets the expression text that represent a selection from the passed in combo box and text box
        /// </summary>
        /// <param name="comboBox">Comboobx to read value from</param>
        /// <param name="textBox">Text box to read value from</param>
        /// <param name="bIncludeOperator">If true operator token is included in the expression</param>
        /// <returns>Expression text</returns>
        private string GetExpressionText(ComboBox comboBox, TextBox textBox, bool bIncludeOperator)
        {
            var selectedOperator = comboBox.SelectedItem as ComboBoxItem;
            // The cbOperators2 placeholder has no Tag, so its expression is null.
            if (selectedOperator == null || selectedOperator.Tag == null || (!(selectedOperator.Tag is string)))
            {
                return null;
            }

            var expression = bIncludeOperator ? selectedOperator.Tag as string : string.Empty;
            switch (_colType)
            {
                case SortItem.ColumnType.LogicalColumn:
                    // Both logical tags are " = ", so the selected item's Content supplies the "1
                    // " or "0 ".
                    expression += selectedOperator.Content.Equals(Properties.Resources.Filter_Operator_True) ? "1 " : "0 ";
                    break;

                case SortItem.ColumnType.DateTimeColumn:
                    // Date values are trimmed and quoted with a trailing space. For example, "  x
                    // " becomes "\"x\" ".
                    if (textBox.Visibility == Visibility.Visible)
                    {
                        expression += "\"" + textBox.Text.Trim() + "\" ";
                    }
                    else
                    {
                        // When the box is hidden, Is not empty adds nothing because its IsNull
                        // form needs no constant. Is empty compares against "".
                        expression += selectedOperator.Content.Equals(Properties.Resources.Filter_Operator_IsNotEmpty) ? "" : "\"\" ";
                    }
                    break;

                case SortItem.ColumnType.StringColumn:
                    var format = GetFormatStringForSelectedOperator(comboBox);
                    if (textBox.Visibility == Visibility.Visible && format != null)
                    {
                        // Embedded quotes are doubled inside the quoted literal, so He said "hi"
                        // becomes "He said ""hi""". Unlike dates, the text is not trimmed.
                        expression += string.Format(format, textBox.Text.Replace("\"", "\"\""));
                    }
                    else
                    {
                        // Is empty and Is not empty have no format and their box is hidden, which
                        // gives = "" and <> "".
                        expression += "\"\" ";
                    }

                    break;

                case SortItem.ColumnType.NumericColumn:
                    double val = 0;
                    try
                    {
                        // Text that cannot be parsed leaves 0. The OK path validates numbers
                        // before reaching this point.
                        val = Convert.ToDouble(textBox.Text, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch (Exception)
                    {
                        // Ignore the error
                    }

                    // Written with the invariant culture, so a decimal comma typed under a culture
                    // such as de-DE ("1,5") is emitted as "1.5".
                    expression += DoubleToMbString(val);
                    break;

            }

            return expression;
        }

        /// <summary>
        /// Converts a double to a string that MapBasic/TeltaTro DBMS can parse.
        /// </summary>
        /// <param name="value">Value to convert</param>
        /// <returns>Converted string such that it can be parsed by TeltaTro DBMS</returns>
        private static string DoubleToMbString(double value)
        {
            // convert using invariant culture so the decimal separator is a .
            return value.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Clear Command

        /// <summary>
        /// CanExecute event handler for Clear button by which Clear is executed
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">CanExecuteRoutedEvent Args</param>
        private void ClearCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled whenever any control differs from the defaults that ClearControls restores.
            e.CanExecute = !string.IsNullOrEmpty(txtValue.Text)
                || !string.IsNullOrEmpty(txtValue2.Text)
                || cbOperators.SelectedIndex != 0
                || cbOperators2.SelectedIndex != 0
                || rbOr.IsChecked == false;
            e.Handled = true;
        }

        /// <summary>
        /// Executed event handler for Clear button by which Clear is executed
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">ExecutedRoutedEvent Args</param>
        private void ClearCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ClearControls();
            e.Handled = true;
        }

        /// <summary>
        /// Resets the dialog to its defaults
        /// </summary>
        private void ClearControls()
        {
            txtValue2.Text = "";
            txtValue.Text = "";
            // Resetting the operators raises SelectionChanged, which shows the value boxes again
            // and disables txtValue2.
            cbOperators.SelectedIndex = 0;
            cbOperators2.SelectedIndex = 0;
            txtValue.Focus();
            rbOr.IsChecked = true;
        }

        #endregion

        #region Clear Filter Command

        /// <summary>
        /// CanExecute event handler for Clear Filter button by which Clear is executed
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">CanExecuteRoutedEvent Args</param>
        private void ClearFilterCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _columnHasFilter;
            e.Handled = true;
        }

        /// <summary>
        /// Executed event handler for Clear Filter button by which Clear is executed
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">ExecutedRoutedEvent Args</param>
        private void ClearFilterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ClearControls();

            var queryType = QueryType.Filter;
            if (_filteredItems != null)
            {
                // Removes only this column's filter. Filters on other columns remain and are run
                // again.
                _filteredItems.RemoveFilter(_originalExpression);
            }

            // When no filters are left, the whole table is unfiltered instead of running an empty
            // filter.
            if (_filteredItems == null || _filteredItems.Count == 0)
            {
                queryType = QueryType.UnFilterAll;
            }

            // If the run fails, _columnHasFilter stays true, so Clear Filter stays available for
            // another try. The controls have already been reset.
            if (!_sortFilterController.GenerateAndRunCommand(null, _filteredItems, queryType, true))
            {
                e.Handled = true;
                return;
            }

            _columnHasFilter = false;
            e.Handled = true;
        }
        #endregion

        #region Cancel Command

        /// <summary>
        /// CanExecuteRoutedEventHandler for Cancel command
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">CanExecuteRoutedEvent Args</param>
        private static void CancelCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// ExecuteRoutedEventHandler for Cancel command
        /// </summary>
        /// <param name="sender">Input source</param>
        /// <param name="e">CanExecuteRoutedEvent Args</param>
        private void CancelCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // WPF allows setting DialogResult only on a window opened with ShowDialog. Otherwise
            // it throws InvalidOperationException.
            DialogResult = false;
            Close();
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Check if the current query done in this dialog is valid
        /// </summary>
        /// <returns>true if valid</returns>
        private bool IsDialogValid()
        {
            // Both conditions are checked before the results are combined, so one click can show
            // both markers rather than only the first.
            bool isFirstCondValid = IsTextBoxValid(txtValue, cbOperators, errorFlag);
            bool isSecondCondValid = true;

            if (IsSecondConditionUsed())
            {
                isSecondCondValid = IsTextBoxValid(txtValue2, cbOperators2, errorFlag2);
            }

            if (!isFirstCondValid || !isSecondCondValid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate whether a TextBox has a valid value for the selected operator
        /// </summary>
        /// <param name="textBox">TextBox to validate</param>
        /// <param name="comboBox">ComboBox to validate</param>
        /// <param name="errorIndicator">Error indicator to be shown if TextBox does not have valid input</param>
        /// <returns>True if TextBox input valid, false otherwise</returns>
        private bool IsTextBoxValid(TextBox textBox, ComboBox comboBox, Image errorIndicator)
        {
            // IsVisible is false for a hidden box (Is empty, Is not empty, logical). IsEnabled is
            // false for txtValue2 while no second operator is chosen. Both cases count as valid.
            // The old marker is cleared first so that a corrected value loses it.
            if (textBox.IsVisible && textBox.IsEnabled)
            {
                errorIndicator.Visibility = Visibility.Hidden;
                if (_colType == SortItem.ColumnType.NumericColumn)
                {
                    if (!IsNumberOnly(textBox.Text))
                    {
                        ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidNumber);
                        return false;
                    }
                }
                else if (_colType == SortItem.ColumnType.StringColumn)
                {
                    // An empty value is refused here. Is empty and Is not empty hide the box, so
                    // they skip this check.
                    if (string.IsNullOrEmpty(textBox.Text))
                    {
                        ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidText);
                        return false;
                    }

                    // A literal % or _ is refused only for Contains, Does not contain, Begins with
                    // and Ends with, whose formats add % wildcards. Other operators let this text
                    // through.
                    if (textBox.Text.Contains("%") || textBox.Text.Contains("_"))
                    {
                        var format = GetFormatStringForSelectedOperator(comboBox);
                        if (format != null && format.Contains("%"))
                        {
                            ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidWildcard);
                            return false;
                        }
                    }
                }
                else if (_colType == SortItem.ColumnType.DateTimeColumn)
                {
                    if (string.IsNullOrEmpty(textBox.Text))
                    {
                        ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidText);
                        return false;
                    }

                    // The value is trimmed before checking, matching the trimmed value that
                    // GetExpressionText writes.
                    if (!IsDateTime(textBox.Text.Trim()))
                    {
                        // The message depends on the column's formatting: time, date, or date and
                        // time for any other formatting.
                        if (_colFormatting == ColumnFormatting.Time)
                        {
                            ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidTime);
                        }
                        else if (_colFormatting == ColumnFormatting.Date)
                        {
                            ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidDate);
                        }
                        else
                        {
                            ShowErrorOnTextBox(textBox, errorIndicator, Properties.Resources.Filter_Message_InvalidDateTime);
                        }

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shows an error with details as a tooltip on given TextBox with given ErrorIndicator
        /// </summary>
        /// <param name="textBox">TextBox for which we need to show an error</param>
        /// <param name="errorIndicator">Error indicator which should be shown</param>
        /// <param name="errorMessage">Error message to be applied</param>
        private void ShowErrorOnTextBox(TextBox textBox, Image errorIndicator, string errorMessage)
        {
            errorIndicator.Visibility = Visibility.Visible;
            errorIndicator.ToolTip = errorMessage;
            // Focusing and selecting the text lets the user retype the rejected value at once.
            textBox.Focus();
            textBox.SelectAll();
        }

        /// <summary>
        /// Check whether we can use the second condition
        /// </summary>
        /// <returns>True if we can use the second condition, false otherwise</returns>
        private bool IsSecondConditionUsed()
        {
            // Logical columns never use the second condition. Index 0 is the placeholder.
            return (_colType != SortItem.ColumnType.LogicalColumn && cbOperators2.SelectedIndex > 0);
        }

        /// <summary>
        /// Check if the string passed is a number
        /// </summary>
        /// <param name="sExpr">String which will be checked for number</param>
        /// <returns>true if the string passed is a number</returns>
        private static bool IsNumberOnly(string sExpr)
        {
            try
            {
                // Parses with the current culture, the same way GetExpressionText does, so a value
                // that passes here also converts there. Empty text throws FormatException and is
                // refused. Group separators are accepted, for example "1,234.5" under en-US.
                Convert.ToDouble(sExpr, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if the passed string is a date and time
        /// </summary>
        /// <param name="sExpr">Check if the string passed is a date and time</param>
        /// <returns>true if the string passed is a date and time</returns>
        private bool IsDateTime(string sExpr)
        {
            return _sortFilterController.IsValidDateTime(sExpr, _colFormatting);
        }

        /// <summary>
        /// Event which indicates that a property has changed
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies that a property has changed
        /// </summary>
        /// <param name="name">Name of the property</param>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Executed when a new index in the operator combo box has been selected
        /// </summary>
        /// <param name="sender">The object which sent the event</param>
        /// <param name="e">Additional event data</param>
        private void FirstOperatorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // txtValue and errorFlag are declared after cbOperators in the XAML. A
            // SelectionChanged raised while InitializeComponent is still running can find them
            // null.
            if (txtValue != null && cbOperators != null)
            {
                SetTextBoxVisibility(cbOperators, txtValue, errorFlag);
            }
        }

        /// <summary>
        /// Executed when a new index in the operator combo box has been selected
        /// </summary>
        /// <param name="sender">The object which sent the event</param>
        /// <param name="e">Additional event data</param>
        private void SecondOperatorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (txtValue2 != null && cbOperators2 != null)
            {
                // Show text box if second condition will be used
                txtValue2.IsEnabled = cbOperators2.SelectedIndex > 0;
                if (!txtValue2.IsEnabled)
                {
                    errorFlag2.Visibility = Visibility.Hidden;
                }

                SetTextBoxVisibility(cbOperators2, txtValue2, errorFlag2);
            }
        }

        /// <summary>
        /// Sets text box visibility when is-not-empty operator is selected
        /// </summary>
        /// <param name="comboBox">ComboBox for operator</param>
        /// <param name="textBox">TextBox for value</param>
        /// <param name="errorIndicator">Error indicator associated with the TextBox</param>
        private void SetTextBoxVisibility(ComboBox comboBox, TextBox textBox, Image errorIndicator)
        {
            if (comboBox == null || textBox == null)
            {
                return;
            }

            var selectedOperator = comboBox.SelectedItem as ComboBoxItem;
            // Returns for the placeholder, leaving the second box's visibility unchanged.
            if (selectedOperator == null || selectedOperator.Tag == null || (!(selectedOperator.Tag is string)))
            {
                return;
            }

            var showTextBox = !(selectedOperator.Content.Equals(Properties.Resources.Filter_Operator_IsEmpty)
                || selectedOperator.Content.Equals(Properties.Resources.Filter_Operator_IsNotEmpty));

            // A hidden box's marker is cleared too. The user could not correct the value, and the
            // marker would keep Apply disabled.
            textBox.Visibility = (_colType == SortItem.ColumnType.LogicalColumn || !showTextBox) ? Visibility.Hidden : Visibility.Visible;
            if (!textBox.IsVisible)
            {
                errorIndicator.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gets a formatting string that should be used for creating the expression for a column.
        /// </summary>
        /// <param name="comboBox">ComboBox for selecting operator</param>
        /// <returns>Formatting string or null if the operator is IsNullOrEmpty or IsNotNullOrEmpty</returns>
        private string GetFormatStringForSelectedOperator(ComboBox comboBox)
        {
            if ((comboBox != null) && (comboBox.SelectedItem is ComboBoxItem))
            {
                var comboBoxItem = comboBox.SelectedItem as ComboBoxItem;
                if (comboBoxItem != null)
                {
                    // Examples with ab: Begins with gives "\"ab%\" ", Contains and Does not
                    // contain give "\"%ab%\" ", Ends with gives "\"%ab\" ". The negation comes
                    // from the " not like " tag, not from the format.
                    if (comboBoxItem.Content.Equals(Properties.Resources.Filter_Operator_BeginsWith))
                    {
                        return ExpressionForBeginsWith;
                    }
                    if (comboBoxItem.Content.Equals(Properties.Resources.Filter_Operator_Contains))
                    {
                        return ExpressionForContains;
                    }

                    if (comboBoxItem.Content.Equals(Properties.Resources.Filter_Operator_DoesNotContain))
                    {
                        return ExpressionForDoesNotContain;
                    }

                    if (comboBoxItem.Content.Equals(Properties.Resources.Filter_Operator_EndsWith))
                    {
                        return ExpressionForEndsWith;
                    }

                    if (comboBoxItem.Content.Equals(Properties.Resources.Filter_Operator_IsEmpty) || 
                        comboBoxItem.Content.Equals(Properties.Resources.Filter_Operator_IsNotEmpty))
                    {
                        return null;
                    }

                    // Every other string operator (Equals, Does not equal, After, Before and the
                    // rest) uses the quoted value without wildcards.
                    return ExpressionForStringNoWildcard;
                }
            }

            return null;
        }

        /// <summary>
        /// Handle changes to the primary value expression
        /// </summary>
        /// <param name="sender">TextBox triggering the event</param>
        /// <param name="e">Arguments associated with changes to the text</param>
        private void PrimaryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Editing clears the marker, which enables Apply again through OkCommandCanExecute.
            errorFlag.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handle changes to the secondary value expression
        /// </summary>
        /// <param name="sender">TextBox containing the text that has changed</param>
        /// <param name="e">Arguments associated with changes to the text</param>
        private void SecondaryTextChanged(object sender, TextChangedEventArgs e)
        {
            errorFlag2.Visibility = Visibility.Hidden;
        }
    }
}
#pragma warning restore 1591
