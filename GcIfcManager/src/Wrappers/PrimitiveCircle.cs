/*
 * Models a circle primitive: the center lives in slot 0 of the inherited point list and the radius
 * in the base field.
 */
namespace GcIfcManager.Wrappers
{
    public class PrimitiveCircle : PrimiveBasic
    {
        public Point3d pntStart;
        public Point3d pntEnd;

        public PrimitiveCircle()
        {
            ePrimitiveType = PrimitiveType.circle;
            points.Add(new Point3d());
        }

        public void SetCenter(Point3d pnt)
        {
            points[0] = pnt;
        }

        public void SetRadius(double dRad)
        {
            radius = dRad;
        }
    }
}
