/*
 * Declares the plain data shapes that carry geometry and attributes: numeric codes for object
 * kinds, a tag for primitive shapes, and structs for surfaces built from points and triangular
 * faces, pipe networks built from vertices and segments, and named property groups attached to
 * each. The string fields of the vertex, segment and network structs are marshalled as COM BSTR
 * strings, so these structs can cross an unmanaged boundary. The info structs hold List and
 * Dictionary fields, which are references: copying a struct shares its collections, and a default
 * instance has them null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GcIfcManager.Wrappers
{
    /// <summary>
    /// Codes are grouped by tens, with the whole object at the round value and its parts after it,
    /// for example network 20, vertex 21, segment 22.
    /// </summary>
    public enum IfcObjectType
    {
        kIfcUndefined = -1,
        kIfcSurface = 10,
        kIfcSurfacePoint = 11,
        kIfcSurfaceFace = 12,
        kIfcNetwork = 20,
        kIfcNetworkVertex = 21,
        kIfcNetworkSegment = 22,
        kIfcMAF = 100,

        kIfcEndList = 1000
    };

    public enum PrimitiveType
    {
        Unknown,
        line,
        face,
        circle,
    };

    public struct MafInfo
    {
        public IntPtr m_ptrObjId;
        public List<SemanticsInfo> semantics;
    };

    public struct VertexWrapper
    {
        public int m_nVertexIndex; // Vertex Index
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strNumber;
        public int m_nShape;
        public double m_dX; // X coordinate of vertex
        public double m_dY; // Y coordinate of vertex
        public double m_dDiameter;
        public double m_dWellLength;
        public double m_dWellWidth;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strVertexType;
        public double m_dElevation; // Vertex Elevation relative to datum
        public double m_dBlackSurface;
        public double m_dRedSurface;
    };

    public struct SegmentWrapper
    {
        public int m_nStartVertexIndex; // Segment starting Index
        public int m_nEndVertexIndex;  // Segment ending Index
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strPipeGost;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strPipeName;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strPipeType;
        public double m_dDiameter;
        public double m_dDiameterConditional;
        public double m_dWallWidth;
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strPipeIsolation;
        public double m_dPipeAxisStartElevation;
        public double m_dPipeAxisEndElevation;
    };

    public struct NetworkWrapper
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string m_strNetworkName;
        public int m_nVertexCount; // Vertex count
    };

    public struct NetworkInfo
    {
        /// <summary>
        /// m_nVertexCount is set on its own; nothing here ties it to vertexes.Count.
        /// </summary>
        public NetworkWrapper network;
        public List<SegmentWrapper> segments;
        public List<VertexWrapper> vertexes;
        public List<SemanticsInfo> semantics;
    }

    public struct Point3d
    {
        /// <summary>
        /// A default Point3d is (0, 0, 0), which the primitive classes return when a point slot is
        /// missing.
        /// </summary>
        public double x;
        public double y;
        public double z;
    }

    public struct Face3d
    {
        public int m_nIndex1; // Vertex Index
        public int m_nIndex2; // Vertex Index
        public int m_nIndex3; // Vertex Index
    };

    public struct SurfaceInfo
    {
        public string Name;
        public List<Point3d> points;
        public List<Face3d> faces;
        public List<SemanticsInfo> semantics;
    };

    public struct SemanticsInfo
    {
        public string GroupName;
        public Dictionary<string, string> PropertySet;
    };
}
