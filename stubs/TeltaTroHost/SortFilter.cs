// Stands in for the host application's API: the table sort/filter types that the filter dialog
// is handed. Plain holders.
using System.Collections.Generic;
using TeltaTro.MelsaNex.DataAccess;

namespace TeltaTro.MelsaNex.Controllers
{
    public interface ISortFilterController
    {
        string TableAlias { get; }

        string GetUnquotedString(string str);

        string FormatEditString(string expr, int colIndex, bool forEdit);

        void ShowFilterHelp();

        bool GenerateAndRunCommand(object sortItems, FilterItems filterItems, QueryType queryType, bool showErrors);

        bool IsValidDateTime(string expr, ColumnFormatting formatting);
    }
}

namespace TeltaTro.MelsaNex.DataAccess
{
    public enum QueryType
    {
        Filter,
        UnFilterAll
    }

    public enum ColumnFormatting
    {
        Date,
        Time
    }

    public class SortItem
    {
        public enum ColumnType
        {
            StringColumn,
            NumericColumn,
            DateTimeColumn,
            LogicalColumn
        }
    }

    /// <summary>
    /// A table's filters, one a column, keyed by the column's original expression.
    /// </summary>
    public class FilterItems
    {
        private readonly Dictionary<string, FilterItem> _filters = new Dictionary<string, FilterItem>();

        public int Count
        {
            get { return _filters.Count; }
        }

        public bool HasFilter(string origExpr)
        {
            return _filters.ContainsKey(origExpr);
        }

        public FilterItem GetFilter(string origExpr)
        {
            FilterItem filter;
            return _filters.TryGetValue(origExpr, out filter) ? filter : null;
        }

        public void AddFilter(FilterItem filter)
        {
            _filters[filter.OriginalExpression] = filter;
        }

        public void RemoveFilter(string origExpr)
        {
            _filters.Remove(origExpr);
        }
    }

    public class FilterItem
    {
        private readonly string _origExpr;
        private readonly int _firstOp;
        private readonly string _firstConst;
        private readonly int _secondOp;
        private readonly string _secondConst;
        private readonly bool _combineWithOr;

        public FilterItem(string origExpr, string colExpr, string origColName, string colName,
            string displayExpr, string displayExpr2, int firstOp, string firstConst,
            int secondOp, string secondConst, bool combineWithOr)
        {
            _origExpr = origExpr;
            _firstOp = firstOp;
            _firstConst = firstConst;
            _secondOp = secondOp;
            _secondConst = secondConst;
            _combineWithOr = combineWithOr;
        }

        internal string OriginalExpression
        {
            get { return _origExpr; }
        }

        public int FirstOperator
        {
            get { return _firstOp; }
        }

        public string FirstConstant
        {
            get { return _firstConst; }
        }

        public int SecondOperator
        {
            get { return _secondOp; }
        }

        public string SecondConstant
        {
            get { return _secondConst; }
        }

        public bool CombineWithOr
        {
            get { return _combineWithOr; }
        }
    }
}
