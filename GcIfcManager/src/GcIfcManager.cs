using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GcIfcManager.Wrappers;

namespace GcIfcManager
{
    /// <summary>
    /// The networks, surfaces and street-furniture blocks of the active drawing that IfcBuilder
    /// exports, read from the native helper library when the manager is made.
    /// </summary>
    public class GcIfcManager
    {
        public List<NetworkInfo> networks;
        public List<SurfaceInfo> surfaces;
        public List<MafInfo> mafs;

        /// <summary>
        /// The drawing's objects of one type as a one-dimensional SAFEARRAY: pointers to the
        /// helper's records for networks, vertices, segments, points and faces, BSTR names for
        /// surfaces, object ids for blocks. Vertices, segments, points and faces are those of the
        /// network or surface at index nOwner.
        /// </summary>
        [DllImport(GcSettings.UnmanagedLibraryName)]
        private static extern IntPtr gcIfcGetObjects(IfcObjectType nType, int nOwner);

        /// <summary>
        /// The semantics of the network, surface or block at nIndex as a SAFEARRAY of BSTRs: group,
        /// property name and value for each property, a group's properties one after another.
        /// </summary>
        [DllImport(GcSettings.UnmanagedLibraryName)]
        private static extern IntPtr gcIfcGetSemantics(IfcObjectType nType, int nIndex);

        public GcIfcManager()
        {
            networks = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcNetwork, -1), Marshal.PtrToStructure<NetworkWrapper>)
                .Select((network, i) => new NetworkInfo
                {
                    network = network,
                    vertexes = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcNetworkVertex, i), Marshal.PtrToStructure<VertexWrapper>),
                    segments = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcNetworkSegment, i), Marshal.PtrToStructure<SegmentWrapper>),
                    semantics = ReadSemantics(IfcObjectType.kIfcNetwork, i),
                }).ToList();
            surfaces = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcSurface, -1), ReadBstr)
                .Select((name, i) => new SurfaceInfo
                {
                    Name = name,
                    points = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcSurfacePoint, i), Marshal.PtrToStructure<Point3d>),
                    faces = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcSurfaceFace, i), Marshal.PtrToStructure<Face3d>),
                    semantics = ReadSemantics(IfcObjectType.kIfcSurface, i),
                }).ToList();
            mafs = ReadArray(gcIfcGetObjects(IfcObjectType.kIfcMAF, -1), id => id)
                .Select((id, i) => new MafInfo { m_ptrObjId = id, semantics = ReadSemantics(IfcObjectType.kIfcMAF, i) })
                .ToList();
        }

        private static List<SemanticsInfo> ReadSemantics(IfcObjectType nType, int nIndex)
        {
            var semantics = new List<SemanticsInfo>();
            var values = ReadArray(gcIfcGetSemantics(nType, nIndex), ReadBstr);
            for (int i = 0; i + 2 < values.Count; i += 3)
            {
                if (semantics.Count == 0 || semantics.Last().GroupName != values[i])
                    semantics.Add(new SemanticsInfo { GroupName = values[i], PropertySet = new Dictionary<string, string>() });
                semantics.Last().PropertySet[values[i + 1]] = values[i + 2];
            }
            return semantics;
        }

        private static string ReadBstr(IntPtr bstr)
        {
            string text = Marshal.PtrToStringBSTR(bstr);
            Marshal.FreeBSTR(bstr);
            return text;
        }

        /// <summary>
        /// Reads every element of a one-dimensional SAFEARRAY, then destroys the array.
        /// </summary>
        private static List<T> ReadArray<T>(IntPtr array, Func<IntPtr, T> read)
        {
            var items = new List<T>();
            Oleaut32.SafeArrayGetLBound(array, 1, out int lbound);
            Oleaut32.SafeArrayGetUBound(array, 1, out int ubound);
            for (int i = lbound; i <= ubound; i++)
            {
                Oleaut32.SafeArrayGetElement(array, new[] { i }, out IntPtr element);
                items.Add(read(element));
            }
            Oleaut32.SafeArrayDestroy(array);
            return items;
        }
    }
}
