/*
 * Event data holding a list of MapperWindowInfo objects. The list reference is kept as passed, so
 * changes made through either reference are seen by both.
 */
using System;
using System.Collections.Generic;

namespace CatalogServicesUI
{
    public class UpdateMapperListEventArgs : EventArgs
    {
        public UpdateMapperListEventArgs(List<MapperWindowInfo> infos)
        {
            _mapperWindowInfos = infos;
        }

        private List<MapperWindowInfo> _mapperWindowInfos;
        public List<MapperWindowInfo> MapperWindowInfos { get { return _mapperWindowInfos; } }
    }
}
