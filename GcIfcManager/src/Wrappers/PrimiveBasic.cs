/*
 * Base for shape primitives that keeps every coordinate in one ordered point list plus a radius.
 * Subclasses set the shape type and add the slots their shape needs in their constructors. The
 * read accessors map list positions to meaning and return a zero point when a position is missing.
 */
using System.Collections.Generic;

namespace GcIfcManager.Wrappers
{
    public abstract class PrimiveBasic
    {
        public PrimitiveType ePrimitiveType { get; protected set; }
        protected List<Point3d> points = new List<Point3d>();
        protected double radius = 0;

        public PrimiveBasic()
        {
            ePrimitiveType = PrimitiveType.Unknown;
        }

        public Point3d StartPoint
        {
            get
            {
                // Returns an all-zero point instead of throwing when the slot is absent, as the
                // other point readers below also do.
                if (points.Count > 0)
                {
                    return points[0];
                }
                return new Point3d();
            }
        }

        public Point3d EndPoint
        {
            get
            {
                if (points.Count > 1)
                {
                    return points[1];
                }
                return new Point3d();
            }
        }

        public Point3d Center
        {
            get
            {
                // Reads the same slot as StartPoint, so for a circle both return the center.
                if (points.Count > 0)
                {
                    return points[0];
                }
                return new Point3d();
            }
        }

        public Point3d FacePoint(int nIndex)
        {
            if (points.Count > nIndex)
            {
                return points[nIndex];
            }
            return new Point3d();
        }

        public double Radius 
        { 
            get
            {
                return radius;
            }
        }
    }
}
