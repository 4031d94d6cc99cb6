// Stands in for the host application's API: the entry to the running application and the
// attribute codes of its info functions. The code values are this stand-in's own.
using System;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    public static class InteropServices
    {
        private static readonly TeltaTroApplication _application = new TeltaTroApplication();

        /// <summary>
        /// The one running application.
        /// </summary>
        public static TeltaTroApplication TeltaTroApplication
        {
            get { return _application; }
        }

        /// <summary>
        /// COM pointer to the application; it wraps the same object as TeltaTroApplication.
        /// </summary>
        public static IntPtr ProDispatchPtr
        {
            get { return Marshal.GetIUnknownForObject(_application); }
        }

        public static class WindowAttributes
        {
            public const int InfoType = (int)WindowInquireCode.WinInfoWindowType;
        }

        public static class SystemAttributes
        {
            public const int AppVersion = 1;
            public const int CharSet = 2;
        }

        /// <summary>
        /// Code 12 (the map's distance unit) is passed as a literal by the plug-in.
        /// </summary>
        public static class MapperInfoType
        {
            public const int CoordSysClause = 1;
            public const int Zoom = 2;
            public const int CenterX = 3;
            public const int CenterY = 4;
            public const int BoundsXLow = 5;
            public const int BoundsYLow = 6;
            public const int BoundsXHigh = 7;
            public const int BoundsYHigh = 8;
        }

        /// <summary>
        /// TableInfo codes; TableInquireCode holds the others (9 and up).
        /// </summary>
        public static class TableAttributes
        {
            public const int TableName = 1;
            public const int TableBoundsXMin = 2;
            public const int TableBoundsYMin = 3;
            public const int TableBoundsXMax = 4;
            public const int TableBoundsYMax = 5;
        }

        public static class SessionAttributes
        {
            public const int DistanceUnits = 1;
            public const int CoordSysClause = 2;
        }

        public static class WindowTypes
        {
            public const int Mapper = (int)WindowTypeCode.MapWindowType;
        }
    }
}
