/*
 * Models a triangle primitive with exactly three corner slots, which the constructor pre-fills so
 * that they can be overwritten by index.
 */
namespace GcIfcManager.Wrappers
{
    public class PrimitiveFace : PrimiveBasic
    {
        public PrimitiveFace()
        {
            ePrimitiveType = PrimitiveType.face;
            points.Add(new Point3d());
            points.Add(new Point3d());
            points.Add(new Point3d());
        }

        public void SetFacePoint(int nIndex, Point3d point)
        {
            // Indexes 3 and above are ignored.
            if (points.Count > nIndex)
            {
                points[nIndex] = point;
            }
        }
    }
}
