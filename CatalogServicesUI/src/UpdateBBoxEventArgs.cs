/*
 * Event data pairing a MapperWindowInfo with a flag telling whether user interaction caused the
 * update. Both values are set once by the constructor and exposed read-only.
 */
using System;

namespace CatalogServicesUI
{
    public class UpdateBBoxEventArgs : EventArgs
    {
        public UpdateBBoxEventArgs(MapperWindowInfo info, bool fromUserInteraction)
        {
            _info = info;
            _fromUserInteraction = fromUserInteraction;
        }

        private MapperWindowInfo _info;
        public MapperWindowInfo MapperWindowInfo { get { return _info; } }

        private bool _fromUserInteraction;
        public bool FromUserInteraction { get { return _fromUserInteraction; } }
    }
}
