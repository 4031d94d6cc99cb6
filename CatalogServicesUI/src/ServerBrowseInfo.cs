namespace CatalogServicesUI
{
    /// <summary>
    /// Paging state of one server's results: where the shown page starts, how many records a page
    /// holds, and what the server's last GetRecords answer reported (CSW positions count from 1;
    /// a NextRecord of 0 means the server has no more records).
    /// </summary>
    public class ServerBrowseInfo
    {
        public ServerBrowseInfo(Server server)
        {
            Server = server;
            MaxRecords = 10;
        }

        public Server Server { get; private set; }

        /// <summary>
        /// Position of the first record of the shown page.
        /// </summary>
        public int CurrentStartPosition { get; set; }

        /// <summary>
        /// Position the next request starts from.
        /// </summary>
        public int NextRecord { get; set; }

        /// <summary>
        /// Page size; 10 until set, as in CSW.
        /// </summary>
        public int MaxRecords { get; set; }

        public int CurrrentNumberOfRecordsMatched { get; set; }

        public int CurrentNumberOfRecordsReturned { get; set; }
    }
}
