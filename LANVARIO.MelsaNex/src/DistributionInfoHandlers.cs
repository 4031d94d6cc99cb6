/*
 * Chooses the handler for a distribution record by asking a fixed, ordered list of handler
 * prototypes whether each can handle it, and returning a new instance of the first that agrees.
 */
using System;
using System.Collections.Generic;
using SchemaProviderDefinitions;

namespace LANVARIO.MelsaNex
{
    public static class DistributionInfoHandlers
    {
        #region Class Members

        /// <summary>
        /// Built on first access through Handlers and kept from then on; its entries serve only as
        /// type templates.
        /// </summary>
        private static List<IDistributionInfoHandler> _handlers = null;

        private static List<IDistributionInfoHandler> Handlers
        {
            get
            {
                if (_handlers == null)
                {
                    _handlers = new List<IDistributionInfoHandler>();
                    _handlers.Add(new WebArchiveDistributionInfoHandler());
                    _handlers.Add(new WmsDistributionInfoHandler());
                    _handlers.Add(new WfsDistributionInfoHandler());
                    // Files come before the tile servers, whose tests would also match file paths.
                    _handlers.Add(new FileDistributionInfoHandler());
                    _handlers.Add(new OpenStreetMapTileServerDistributionInfoHandler());
                    _handlers.Add(new TeltaTroRestTileServerDistributionInfoHandler());
                    _handlers.Add(new BingTileServerDistributionInfoHandler());
                    // Registered last, so it is asked only after every more specific handler has
                    // declined.
                    _handlers.Add(new UnknownDistributionInfoHandler());
                }
                return _handlers;
            }
        }

        #endregion

        #region Class Methods

        public static IDistributionInfoHandler GetHandler(IDistributionInfo info)
        {
            foreach (IDistributionInfoHandler handler in Handlers)
            {
                // A fresh instance is made per call, so handler state is not shared across
                // records; each handler type needs a public parameterless constructor.
                IDistributionInfoHandler retVal = Activator.CreateInstance(handler.GetType()) as IDistributionInfoHandler;
                if (retVal.CanHandle(info))
                {
                    return retVal;
                }
            }
            // Null when no handler accepts the record.
            return null;
        }

        #endregion
    }
}
