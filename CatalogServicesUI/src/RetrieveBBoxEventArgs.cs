/*
 * Event data that carries one MapperWindowInfo, set at construction and exposed read-only; the
 * field stays null only if null is passed in.
 */
using System;

using CatalogServicesUI;

namespace CatalogServicesUI
{
    public class RetrieveBBoxEventArgs : EventArgs
    {
        #region Constructors

        public RetrieveBBoxEventArgs(MapperWindowInfo mapperWindow)
        {
            _mapperWindow = mapperWindow;
        }

        #endregion Constructors


        #region Properties

        public MapperWindowInfo MapperWindow
        {
            get { return _mapperWindow; }
        }

        #endregion Properties

         #region Member Variables

        private MapperWindowInfo _mapperWindow = null;

        #endregion Member Variables
    }
}
