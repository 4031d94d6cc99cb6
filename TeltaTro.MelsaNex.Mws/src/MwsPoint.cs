/*
 * Holds an X/Y pair of doubles; the parameterless constructor leaves both at zero.
 */
using System.Xml.Serialization;

namespace TeltaTro.MelsaNex.Mws
{
    public class MwsPoint
    {
        public MwsPoint()
        {
        }

        public MwsPoint(double xVal, double yVal)
        {
            X = xVal;
            Y = yVal;
        }

        public double X { get; set; }
        public double Y { get; set; }
    };
};
