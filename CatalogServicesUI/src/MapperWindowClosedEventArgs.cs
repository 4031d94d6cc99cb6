/*
 * Event data naming the mapper window that closed; the window is fixed at construction and read
 * back through MapperWindow.
 */
using System;
using CatalogServicesUI;

namespace CatalogServicesUI
{
    public class MapperWindowClosedEventArgs : EventArgs
    {

        public MapperWindowClosedEventArgs(MapperWindowInfo mapperWindow)
        {
            _mapperWindow = mapperWindow;
        }

        public MapperWindowInfo MapperWindow
        {
            get { return _mapperWindow; }
        }

        private MapperWindowInfo _mapperWindow = null;  //the mapper window that was closed.
    }

}
