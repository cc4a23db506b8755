// Small stand-in for the Xbim toolkit: the IFC4 entities IfcBuilder creates, with their STEP attribute order.
using Xbim.Common;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.TopologyResource;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.Ifc4.Kernel
{
    public abstract class IfcRoot : PersistEntity
    {
        /// <summary>
        /// GlobalId and OwnerHistory are internal here, so plug-in code cannot read or set them. In
        /// Xbim both are public, and GlobalId is typed IfcGloballyUniqueId.
        /// </summary>
        internal string GlobalId { get; set; }
        internal IfcOwnerHistory OwnerHistory { get; set; }
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
    }

    public abstract class IfcObjectDefinition : IfcRoot
    {
        /// <summary>Adds a part to this object's IfcRelAggregates, creating the relationship once.</summary>
        internal void AddPart(IfcObjectDefinition part)
        {
            var relation = Model.Instances.FirstOrDefault<IfcRelAggregates>(r => r.RelatingObject == this)
                ?? Model.Instances.New<IfcRelAggregates>(r => r.RelatingObject = this);
            relation.RelatedObjects.Add(part);
        }
    }

    public abstract class IfcObject : IfcObjectDefinition
    {
        public IfcLabel? ObjectType { get; set; }
    }

    public abstract class IfcProduct : IfcObject
    {
        public IfcLocalPlacement ObjectPlacement { get; set; }
        public IfcProductDefinitionShape Representation { get; set; }
    }

    [ExpressEntity("IFCPROJECT", "GlobalId,OwnerHistory,Name,Description,ObjectType,LongName,Phase,RepresentationContexts,UnitsInContext")]
    public class IfcProject : IfcObjectDefinition
    {
        /// <summary>
        /// RepresentationContexts is internal here, while Xbim exposes it publicly. LongName and
        /// Phase have no property here, so they are always written unset.
        /// </summary>
        internal List<IfcGeometricRepresentationContext> RepresentationContexts { get; } = new List<IfcGeometricRepresentationContext>();
        public IfcUnitAssignment UnitsInContext { get; internal set; }

        /// <summary>
        /// Gives the project SI units (metre, square and cubic metre, radian) and a 3D 'Model'
        /// representation context whose world coordinate system sits at the origin.
        /// SIUnitsUK is the only unit system here.
        /// </summary>
        public void Initialize(ProjectUnits units)
        {
            var instances = Model.Instances;
            UnitsInContext = instances.New<IfcUnitAssignment>();
            foreach (var (type, name) in new[]
            {
                (IfcUnitEnum.LENGTHUNIT, IfcSIUnitName.METRE),
                (IfcUnitEnum.AREAUNIT, IfcSIUnitName.SQUARE_METRE),
                (IfcUnitEnum.VOLUMEUNIT, IfcSIUnitName.CUBIC_METRE),
                (IfcUnitEnum.PLANEANGLEUNIT, IfcSIUnitName.RADIAN),
            })
            {
                UnitsInContext.Units.Add(instances.New<IfcSIUnit>(u =>
                {
                    u.UnitType = type;
                    u.Name = name;
                }));
            }

            var origin = instances.New<IfcAxis2Placement3D>(p => p.Location = instances.New<IfcCartesianPoint>(pt => pt.SetXYZ(0, 0, 0)));
            RepresentationContexts.Add(instances.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Model";
                c.CoordinateSpaceDimension = 3;
                c.Precision = 1e-5;
                c.WorldCoordinateSystem = origin;
            }));
        }

        public void AddSite(IfcSite site)
        {
            AddPart(site);
        }
    }

    [ExpressEntity("IFCPROPERTYSET", "GlobalId,OwnerHistory,Name,Description,HasProperties")]
    public class IfcPropertySet : IfcRoot
    {
        /// <summary>
        /// HasProperties takes only single values here, whereas in Xbim it holds any IfcProperty.
        /// </summary>
        public List<IfcPropertySingleValue> HasProperties { get; } = new List<IfcPropertySingleValue>();
    }

    [ExpressEntity("IFCRELDEFINESBYPROPERTIES", "GlobalId,OwnerHistory,Name,Description,RelatedObjects,RelatingPropertyDefinition")]
    public class IfcRelDefinesByProperties : IfcRoot
    {
        public List<IfcObjectDefinition> RelatedObjects { get; } = new List<IfcObjectDefinition>();
        /// <summary>
        /// RelatingPropertyDefinition takes only an IfcPropertySet here, where IFC4 allows any
        /// property set definition.
        /// </summary>
        public IfcPropertySet RelatingPropertyDefinition { get; set; }
    }

    [ExpressEntity("IFCRELAGGREGATES", "GlobalId,OwnerHistory,Name,Description,RelatingObject,RelatedObjects")]
    public class IfcRelAggregates : IfcRoot
    {
        internal IfcObjectDefinition RelatingObject { get; set; }
        internal List<IfcObjectDefinition> RelatedObjects { get; } = new List<IfcObjectDefinition>();
    }
}

namespace Xbim.Ifc4.ProductExtension
{
    /// <summary>
    /// Only ELEMENT exists here. The IFC4 enumeration also has COMPLEX and PARTIAL.
    /// </summary>
    public enum IfcElementCompositionEnum
    {
        ELEMENT,
    }

    [ExpressEntity("IFCSITE", "GlobalId,OwnerHistory,Name,Description,ObjectType,ObjectPlacement,Representation,LongName,CompositionType,RefLatitude,RefLongitude,RefElevation,LandTitleNumber,SiteAddress")]
    public class IfcSite : IfcProduct
    {
        public IfcElementCompositionEnum? CompositionType { get; set; }

        /// <summary>Nests a site under this one (IfcRelAggregates).</summary>
        public void AddSite(IfcSite site)
        {
            AddPart(site);
        }

        /// <summary>
        /// Places a product in this site (IfcRelContainedInSpatialStructure), creating the
        /// relationship once.
        /// </summary>
        public void AddElement(IfcProduct element)
        {
            var relation = Model.Instances.FirstOrDefault<IfcRelContainedInSpatialStructure>(r => r.RelatingStructure == this)
                ?? Model.Instances.New<IfcRelContainedInSpatialStructure>(r => r.RelatingStructure = this);
            relation.RelatedElements.Add(element);
        }
    }

    [ExpressEntity("IFCBUILDING", "GlobalId,OwnerHistory,Name,Description,ObjectType,ObjectPlacement,Representation,LongName,CompositionType,ElevationOfRefHeight,ElevationOfTerrain,BuildingAddress")]
    public class IfcBuilding : IfcProduct
    {
    }

    [ExpressEntity("IFCSPATIALZONE", "GlobalId,OwnerHistory,Name,Description,ObjectType,ObjectPlacement,Representation,LongName,PredefinedType")]
    public class IfcSpatialZone : IfcProduct
    {
    }

    [ExpressEntity("IFCRELCONTAINEDINSPATIALSTRUCTURE", "GlobalId,OwnerHistory,Name,Description,RelatedElements,RelatingStructure")]
    public class IfcRelContainedInSpatialStructure : IfcRoot
    {
        internal List<IfcProduct> RelatedElements { get; } = new List<IfcProduct>();
        /// <summary>
        /// RelatingStructure is typed IfcSite here, so only a site can contain elements. In IFC4
        /// and Xbim it can be any IfcSpatialElement.
        /// </summary>
        internal IfcSite RelatingStructure { get; set; }
    }
}

namespace Xbim.Ifc4.HvacDomain
{
    /// <summary>
    /// Tag and PredefinedType have no property on IfcValve or IfcPipeSegment here, so they are
    /// always written unset, unlike Xbim, where both can be set.
    /// </summary>
    [ExpressEntity("IFCVALVE", "GlobalId,OwnerHistory,Name,Description,ObjectType,ObjectPlacement,Representation,Tag,PredefinedType")]
    public class IfcValve : IfcProduct
    {
    }

    [ExpressEntity("IFCPIPESEGMENT", "GlobalId,OwnerHistory,Name,Description,ObjectType,ObjectPlacement,Representation,Tag,PredefinedType")]
    public class IfcPipeSegment : IfcProduct
    {
    }
}

namespace Xbim.Ifc4.PropertyResource
{
    [ExpressEntity("IFCPROPERTYSINGLEVALUE", "Name,Description,NominalValue,Unit")]
    public class IfcPropertySingleValue : PersistEntity
    {
        public IfcIdentifier Name { get; set; }
        public IfcText? Description { get; set; }
        public IfcValue NominalValue { get; set; }
        public IfcUnit Unit { get; set; }
    }
}

namespace Xbim.Ifc4.RepresentationResource
{
    [ExpressEntity("IFCGEOMETRICREPRESENTATIONCONTEXT", "ContextIdentifier,ContextType,CoordinateSpaceDimension,Precision,WorldCoordinateSystem,TrueNorth")]
    public class IfcGeometricRepresentationContext : PersistEntity
    {
        internal IfcLabel? ContextType { get; set; }
        /// <summary>
        /// CoordinateSpaceDimension is a plain int here rather than IfcDimensionCount, and these
        /// properties are internal, unlike Xbim's public ones. ContextIdentifier and TrueNorth
        /// cannot be set.
        /// </summary>
        internal int CoordinateSpaceDimension { get; set; }
        internal double? Precision { get; set; }
        internal IfcAxis2Placement3D WorldCoordinateSystem { get; set; }
    }

    [ExpressEntity("IFCSHAPEREPRESENTATION", "ContextOfItems,RepresentationIdentifier,RepresentationType,Items")]
    public class IfcShapeRepresentation : PersistEntity
    {
        public IfcGeometricRepresentationContext ContextOfItems { get; set; }
        public IfcLabel? RepresentationIdentifier { get; set; }
        public IfcLabel? RepresentationType { get; set; }
        public List<IfcRepresentationItem> Items { get; } = new List<IfcRepresentationItem>();
    }

    [ExpressEntity("IFCPRODUCTDEFINITIONSHAPE", "Name,Description,Representations")]
    public class IfcProductDefinitionShape : PersistEntity
    {
        public List<IfcShapeRepresentation> Representations { get; } = new List<IfcShapeRepresentation>();
    }
}

namespace Xbim.Ifc4.GeometricConstraintResource
{
    /// <summary>
    /// PlacementRelTo has no property here, so every placement is written without a parent
    /// placement. In Xbim it can be set.
    /// </summary>
    [ExpressEntity("IFCLOCALPLACEMENT", "PlacementRelTo,RelativePlacement")]
    public class IfcLocalPlacement : PersistEntity
    {
        public IfcAxis2Placement3D RelativePlacement { get; set; }
    }
}

namespace Xbim.Ifc4.GeometryResource
{
    public abstract class IfcRepresentationItem : PersistEntity
    {
    }

    [ExpressEntity("IFCCARTESIANPOINT", "Coordinates")]
    public class IfcCartesianPoint : IfcRepresentationItem
    {
        internal List<IfcLengthMeasure> Coordinates { get; } = new List<IfcLengthMeasure>();

        public void SetXYZ(double x, double y, double z)
        {
            Coordinates.Clear();
            Coordinates.AddRange(new[] { new IfcLengthMeasure(x), new IfcLengthMeasure(y), new IfcLengthMeasure(z) });
        }

        public void SetXY(double x, double y)
        {
            Coordinates.Clear();
            Coordinates.AddRange(new[] { new IfcLengthMeasure(x), new IfcLengthMeasure(y) });
        }
    }

    [ExpressEntity("IFCDIRECTION", "DirectionRatios")]
    public class IfcDirection : IfcRepresentationItem
    {
        internal List<IfcReal> DirectionRatios { get; } = new List<IfcReal>();

        public void SetXYZ(double x, double y, double z)
        {
            DirectionRatios.Clear();
            DirectionRatios.AddRange(new[] { new IfcReal(x), new IfcReal(y), new IfcReal(z) });
        }
    }

    /// <summary>
    /// RefDirection has no property here and is always written unset, whereas in Xbim it can be
    /// set.
    /// </summary>
    [ExpressEntity("IFCAXIS2PLACEMENT2D", "Location,RefDirection")]
    public class IfcAxis2Placement2D : IfcRepresentationItem
    {
        public IfcCartesianPoint Location { get; set; }
    }

    [ExpressEntity("IFCAXIS2PLACEMENT3D", "Location,Axis,RefDirection")]
    public class IfcAxis2Placement3D : IfcRepresentationItem
    {
        public IfcCartesianPoint Location { get; set; }
        public IfcDirection Axis { get; set; }
        public IfcDirection RefDirection { get; set; }
    }

    [ExpressEntity("IFCPOLYLINE", "Points")]
    public class IfcPolyline : IfcRepresentationItem
    {
        public List<IfcCartesianPoint> Points { get; } = new List<IfcCartesianPoint>();
    }

    [ExpressEntity("IFCCIRCLE", "Position,Radius")]
    public class IfcCircle : IfcRepresentationItem
    {
        public IfcAxis2Placement3D Position { get; set; }
        public IfcPositiveLengthMeasure Radius { get; set; }
    }
}

namespace Xbim.Ifc4.GeometricModelResource
{
    [ExpressEntity("IFCEXTRUDEDAREASOLID", "SweptArea,Position,ExtrudedDirection,Depth")]
    public class IfcExtrudedAreaSolid : IfcRepresentationItem
    {
        public IfcProfileDef SweptArea { get; set; }
        public IfcAxis2Placement3D Position { get; set; }
        public IfcDirection ExtrudedDirection { get; set; }
        public IfcPositiveLengthMeasure Depth { get; set; }
    }

    [ExpressEntity("IFCSPHERE", "Position,Radius")]
    public class IfcSphere : IfcRepresentationItem
    {
        public IfcAxis2Placement3D Position { get; set; }
        public IfcPositiveLengthMeasure Radius { get; set; }
    }

    [ExpressEntity("IFCFACEBASEDSURFACEMODEL", "FbsmFaces")]
    public class IfcFaceBasedSurfaceModel : IfcRepresentationItem
    {
        public List<IfcConnectedFaceSet> FbsmFaces { get; } = new List<IfcConnectedFaceSet>();
    }
}

namespace Xbim.Ifc4.ProfileResource
{
    public enum IfcProfileTypeEnum
    {
        AREA,
    }

    /// <summary>
    /// ProfileName has no property here. IfcProfileTypeEnum also lacks CURVE, which IFC4 defines.
    /// </summary>
    public abstract class IfcProfileDef : PersistEntity
    {
        public IfcProfileTypeEnum ProfileType { get; set; }
        public IfcAxis2Placement2D Position { get; set; }
    }

    [ExpressEntity("IFCCIRCLEPROFILEDEF", "ProfileType,ProfileName,Position,Radius")]
    public class IfcCircleProfileDef : IfcProfileDef
    {
        public IfcPositiveLengthMeasure Radius { get; set; }
    }

    [ExpressEntity("IFCCIRCLEHOLLOWPROFILEDEF", "ProfileType,ProfileName,Position,Radius,WallThickness")]
    public class IfcCircleHollowProfileDef : IfcCircleProfileDef
    {
        public IfcPositiveLengthMeasure WallThickness { get; set; }
    }

    [ExpressEntity("IFCRECTANGLEPROFILEDEF", "ProfileType,ProfileName,Position,XDim,YDim")]
    public class IfcRectangleProfileDef : IfcProfileDef
    {
        public IfcPositiveLengthMeasure XDim { get; set; }
        public IfcPositiveLengthMeasure YDim { get; set; }
    }

    [ExpressEntity("IFCRECTANGLEHOLLOWPROFILEDEF", "ProfileType,ProfileName,Position,XDim,YDim,WallThickness,InnerFilletRadius,OuterFilletRadius")]
    public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
    {
        public IfcPositiveLengthMeasure WallThickness { get; set; }
    }
}

namespace Xbim.Ifc4.TopologyResource
{
    [ExpressEntity("IFCCONNECTEDFACESET", "CfsFaces")]
    public class IfcConnectedFaceSet : PersistEntity
    {
        public List<IfcFace> CfsFaces { get; } = new List<IfcFace>();
    }

    [ExpressEntity("IFCFACE", "Bounds")]
    public class IfcFace : PersistEntity
    {
        public List<IfcFaceBound> Bounds { get; } = new List<IfcFaceBound>();
    }

    [ExpressEntity("IFCFACEBOUND", "Bound,Orientation")]
    public class IfcFaceBound : PersistEntity
    {
        public IfcPolyLoop Bound { get; set; }
        /// <summary>Required by IFC; the loop is taken as given.</summary>
        internal bool Orientation { get; set; } = true;
    }

    [ExpressEntity("IFCPOLYLOOP", "Polygon")]
    public class IfcPolyLoop : PersistEntity
    {
        public List<IfcCartesianPoint> Polygon { get; } = new List<IfcCartesianPoint>();
    }
}

namespace Xbim.Ifc4.ActorResource
{
    /// <summary>
    /// The actor, application and owner-history classes are internal here, so plug-in code cannot
    /// create them. In Xbim they are public.
    /// </summary>
    [ExpressEntity("IFCPERSON", "Identification,FamilyName,GivenName,MiddleNames,PrefixTitles,SuffixTitles,Roles,Addresses")]
    internal class IfcPerson : PersistEntity
    {
        internal IfcLabel? FamilyName { get; set; }
        internal IfcLabel? GivenName { get; set; }
    }

    [ExpressEntity("IFCORGANIZATION", "Identification,Name,Description,Roles,Addresses")]
    internal class IfcOrganization : PersistEntity
    {
        internal IfcLabel Name { get; set; }
    }

    [ExpressEntity("IFCPERSONANDORGANIZATION", "ThePerson,TheOrganization,Roles")]
    internal class IfcPersonAndOrganization : PersistEntity
    {
        internal IfcPerson ThePerson { get; set; }
        internal IfcOrganization TheOrganization { get; set; }
    }
}

namespace Xbim.Ifc4.UtilityResource
{
    [ExpressEntity("IFCAPPLICATION", "ApplicationDeveloper,Version,ApplicationFullName,ApplicationIdentifier")]
    internal class IfcApplication : PersistEntity
    {
        internal IfcOrganization ApplicationDeveloper { get; set; }
        internal IfcLabel Version { get; set; }
        internal IfcLabel ApplicationFullName { get; set; }
        internal IfcIdentifier ApplicationIdentifier { get; set; }
    }

    /// <summary>
    /// State and ChangeAction have no property here, and CreationDate is a long rather than Xbim's
    /// IfcTimeStamp.
    /// </summary>
    [ExpressEntity("IFCOWNERHISTORY", "OwningUser,OwningApplication,State,ChangeAction,LastModifiedDate,LastModifyingUser,LastModifyingApplication,CreationDate")]
    internal class IfcOwnerHistory : PersistEntity
    {
        internal IfcPersonAndOrganization OwningUser { get; set; }
        internal IfcApplication OwningApplication { get; set; }
        /// <summary>Seconds since 1970-01-01 UTC (IfcTimeStamp).</summary>
        internal long CreationDate { get; set; }
    }
}
