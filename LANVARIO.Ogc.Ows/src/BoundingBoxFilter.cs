/*
 * Builds a BBOX filter that compares the ows:BoundingBox property against a given bounding box.
 */
namespace LANVARIO.Ogc.Ows
{
    using LANVARIO.Ogc.Filter;

    public class BoundingBoxFilter : BBOX
    {
        public BoundingBoxFilter(BoundingBox boundingBox)
            : base(new PropertyName("http://www.opengis.net/ows", "BoundingBox", "ows"), boundingBox)
        {

        }
    }
}
