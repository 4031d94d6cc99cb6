/*
 * Lists the help topic identifiers for the browser's windows as strings; the schema dialog passes
 * ID_SelectSchemaWindow to Help.ShowHelp with HelpNavigator.TopicId.
 */
namespace CatalogServicesUI
{
    public class HelpIDs
    {
        #region Constructors
        /// <summary>
        /// Instances carry no state, because every member is static and can be used without
        /// constructing one.
        /// </summary>
        public HelpIDs()
        {
        }
        #endregion
        #region Public Static Attributes
        public static readonly string ID_CatalogOverview = "1000";
        public static readonly string ID_WhatIsCSW = "1001";
        public static readonly string ID_AdvancedSearch = "1002";
        public static readonly string ID_ServersWindow = "1003";
        public static readonly string ID_RecordDetailWindow = "1004";
        public static readonly string ID_EditServerWindow = "1005";
        public static readonly string ID_CreateOrViewWindow = "1006";
        public static readonly string ID_SelectSchemaWindow = "1007";
        public static readonly string ID_OptionsWindow = "1008";
        public static readonly string ID_OptionsWindowFillPatterns = "1009";
        #endregion
    }
}
