/*
 * Reads one block reference of the host's active drawing for the IFC export: its insertion point,
 * and the lines, circles and faces of its definition turned into wrapper primitives. Both public
 * methods take a native object id as an IntPtr, wrap it in an ObjectId and read the objects in a
 * transaction on the active drawing's database that ends when the method returns. ToPoint is the
 * one conversion from the host's point type to the wrapper Point3d, and both methods use it.
 */
using System;
using System.Collections.Generic;
using GcIfcManager.Wrappers;
using Teigha.DatabaseServices;
using Application = HostMgd.ApplicationServices.Application;
using Point3d = GcIfcManager.Wrappers.Point3d;

namespace GcIfcManager
{
    /// <summary>
    /// Reads a street-furniture block reference of the active drawing through the host API.
    /// </summary>
    class GcCadManager
    {
        /// <summary>
        /// Returns the insertion point in drawing coordinates. The id must refer to a block
        /// reference; otherwise the cast throws InvalidCastException.
        /// </summary>
        public Point3d GetBlockCoordinates(IntPtr objId)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blockRef = (BlockReference)tr.GetObject(new ObjectId(objId), OpenMode.ForRead);
                // ToPoint copies the three numbers into a new wrapper point, so nothing read in
                // the transaction is used after it ends.
                return ToPoint(blockRef.Position);
            }
        }

        /// <summary>
        /// The lines, circles and faces of the block's definition, in the block's own coordinates,
        /// since the building is placed at the block's insertion point. Other entities are skipped.
        /// </summary>
        public List<PrimiveBasic> ExplodeBlockForIfc(IntPtr objId)
        {
            var primitives = new List<PrimiveBasic>();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blockRef = (BlockReference)tr.GetObject(new ObjectId(objId), OpenMode.ForRead);
                // The entities belong to the block table record that the reference points to, not
                // to the reference, so the reference's own position, scale and rotation are not
                // applied to them.
                var blockDef = (BlockTableRecord)tr.GetObject(blockRef.BlockTableRecord, OpenMode.ForRead);
                // Primitives are added in the order the definition enumerates its entities.
                foreach (ObjectId id in blockDef)
                {
                    // The type patterns pick the case. Any other entity type matches no case and
                    // adds nothing.
                    switch (tr.GetObject(id, OpenMode.ForRead))
                    {
                        case Line line:
                            var primLine = new PrimitiveLine();
                            primLine.SetStartPoint(ToPoint(line.StartPoint));
                            primLine.SetEndPoint(ToPoint(line.EndPoint));
                            primitives.Add(primLine);
                            break;
                        case Circle circle:
                            var primCircle = new PrimitiveCircle();
                            primCircle.SetCenter(ToPoint(circle.Center));
                            primCircle.SetRadius(circle.Radius);
                            primitives.Add(primCircle);
                            break;
                        case Face face:
                            var primFace = new PrimitiveFace();
                            // Only corners 0, 1 and 2 are read, so each PrimitiveFace is given
                            // exactly three points.
                            for (short i = 0; i < 3; i++)
                                primFace.SetFacePoint(i, ToPoint(face.GetVertexAt(i)));
                            primitives.Add(primFace);
                            break;
                    }
                }
            }
            // The list is empty when the definition holds no lines, circles or faces.
            return primitives;
        }

        private static Point3d ToPoint(Teigha.Geometry.Point3d point)
        {
            return new Point3d { x = point.X, y = point.Y, z = point.Z };
        }
    }
}
