/*
 * Keeps a geographic extent as four decimal bounds, west and east longitude and south and north
 * latitude, and defaults to the whole globe. Every setter passes the new value to the base class's
 * OnDataChanged and then raises OnRecordChanged. Each assignment therefore produces a change
 * notification, including the four that the constructor makes.
 */
namespace MimdSchemaProvider
{
    public class BoundingBox : MimdSchemaBase
    {
        private decimal _westBoundLongitude;
        private decimal _southBoundLatitude;
        private decimal _eastBoundLongitude;
        private decimal _northBoundLatitude;

        /// <summary>
        /// Adds nothing to the base behaviour; each property setter calls it with null event args.
        /// </summary>
        internal override void OnRecordChanged(object sender, System.EventArgs e)
        { base.OnRecordChanged(sender, e); }

        public BoundingBox()
            : this(-180M, -90M, 180M, 90M) {}

        /// <summary>
        /// Assigns through the properties rather than the fields, so construction runs the same
        /// change path as later edits.
        /// </summary>
        public BoundingBox(decimal westBoundLongitude, decimal southBoundLatitude, decimal eastBoundLongitude, decimal northBoundLatitude)
        {
            WestBoundLongitude = westBoundLongitude;
            SouthBoundLatitude = southBoundLatitude;
            EastBoundLongitude = eastBoundLongitude;
            NorthBoundLatitude = northBoundLatitude;
        }

        public decimal WestBoundLongitude
        {
            get { return _westBoundLongitude; }
            set
            {
                OnDataChanged("WestBoundLongitude", ref _westBoundLongitude, ref value);
                OnRecordChanged(this, null);
            }
        }

        public decimal SouthBoundLatitude
        {
            get { return _southBoundLatitude; }
            set
            {
                OnDataChanged("SouthBoundLatitude", ref _southBoundLatitude, ref value);
                OnRecordChanged(this, null);
            }
        }

        public decimal EastBoundLongitude
        {
            get { return _eastBoundLongitude; }
            set
            {
                OnDataChanged("EastBoundLongitude", ref _eastBoundLongitude, ref value);
                OnRecordChanged(this, null);
            }
        }

        public decimal NorthBoundLatitude
        {
            get { return _northBoundLatitude; }
            set
            {
                OnDataChanged("NorthBoundLatitude", ref _northBoundLatitude, ref value);
                OnRecordChanged(this, null);
            }
        }

        /// <summary>
        /// For the default box this yields "(-180, -90), (180, 90)", with the west/south corner
        /// first.
        /// </summary>
        public override string ToString()
        { return string.Format("({0}, {1}), ({2}, {3})", WestBoundLongitude, SouthBoundLatitude, EastBoundLongitude, NorthBoundLatitude); }
    }
}
