using System.Windows.Controls;

namespace CatalogServicesUI
{
    /// <summary>
    /// One row of the results list: the record's viewer between its bounds toggle and its actions.
    /// </summary>
    public partial class ResultsItemBrief : UserControl, IResultsItem
    {
        public ResultsItemBrief()
        {
            InitializeComponent();
        }

        public ViewBoundsOnMap ViewBoundsToolBar { get { return viewBoundsOnMap; } }
        public ActionsOnRecord ActionsOnRecordToolBar { get { return actionsOnRecord; } }
        public Panel ViewPanel { get { return viewPanel; } }
    }

    /// <summary>
    /// The row of a record shown in the summary element set; the viewer inside makes the difference.
    /// </summary>
    public class ResultsItemSummary : ResultsItemBrief
    {
    }
}
