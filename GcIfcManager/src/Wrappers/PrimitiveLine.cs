/*
 * Models a line segment primitive, keeping its start in point slot 0 and its end in slot 1 to
 * match the base accessors.
 */
namespace GcIfcManager.Wrappers
{
    public class PrimitiveLine : PrimiveBasic
    {
        public Point3d pntStart;
        public Point3d pntEnd;

        public PrimitiveLine()
        {
            ePrimitiveType = PrimitiveType.line;
            points.Add(new Point3d());
            points.Add(new Point3d());
        }

        public void SetStartPoint(Point3d pnt)
        {
            points[0] = pnt;
        }

        public void SetEndPoint(Point3d pnt)
        {
            points[1] = pnt;
        }
    }
}
