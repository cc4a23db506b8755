using System.Collections.Generic;
using GcIfcManager.Wrappers;

namespace GcIfcManager
{
    /// <summary>
    /// The networks, surfaces and street-furniture blocks of the drawing that IfcBuilder exports.
    /// </summary>
    public class GcIfcManager
    {
        public List<NetworkInfo> networks = new List<NetworkInfo>();
        public List<SurfaceInfo> surfaces = new List<SurfaceInfo>();
        public List<MafInfo> mafs = new List<MafInfo>();
    }
}
