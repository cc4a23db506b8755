/*
 * Builds an IFC4 model with the xbim toolkit from the networks, surfaces and block objects held by
 * a GcIfcManager, then saves it as an .ifc file. BuildIfcFile drives the export. It gets a model
 * from CreateAndInitModel, stores a shared default direction, and then hands each kind of object
 * to a Create* helper. Each helper writes its entities and property sets inside its own
 * transaction. The geometry helpers (CreateSphereVertex, CreateRoundWell, CreateRectWell,
 * CreateBlockByPrimitives) and ApplyProperties open no transaction, so they may only be called
 * from inside a caller's open transaction. The unit mode chosen at construction decides the
 * project length unit and how block geometry is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.Ifc;
using GcIfcManager.Wrappers;
using Xbim.Ifc4;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.HvacDomain;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.TopologyResource;
using Xbim.IO;

namespace GcIfcManager
{
    /// <summary>
    /// Turns exported CAD data into IFC entities. One instance carries the project name, product
    /// name and unit mode for a single BuildIfcFile call, plus the default direction that call
    /// creates.
    /// </summary>
    public class IfcBuilder
    {
        /// <summary>
        /// Name of the IfcProject to find or create. Group descriptions embed it, and CreateGroup
        /// uses it to attach new sites to the project.
        /// </summary>
        private readonly string m_strProjectName;
        /// <summary>
        /// Used both as the editor credentials written into the file header and as the prefix of
        /// every group site name, so reuse of existing groups depends on it staying the same
        /// between exports.
        /// </summary>
        private readonly string m_strProductName;
        /// <summary>
        /// Reference direction shared by every pipe segment placement. It stays null until
        /// BuildIfcFile creates it in the current model, so CreatePipeSegment must not run before
        /// that step.
        /// </summary>
        private IfcDirection m_defaultDirection = null;
        /// <summary>
        /// Unit mode: 0 means the project length unit is metres. Any other value means millimetres,
        /// and block objects are then drawn as a sphere instead of their exploded primitives.
        /// </summary>
        private readonly int m_nUnits = 0;

        /// <summary>
        /// Only stores the settings. No model exists until BuildIfcFile runs.
        /// </summary>
        public IfcBuilder(string strProjectName, string strProductName, int nUnits)
        {
            m_strProjectName = strProjectName;
            m_strProductName = strProductName;
            m_nUnits = nUnits;
        }

        /// <summary>
        /// Returns true only after a successful save; failures are reported to the user in a
        /// message box. With bOverwriteExisted true, a fresh model replaces whatever is at
        /// strFilePath. Otherwise the existing file is opened and the new objects are appended to
        /// its project.
        /// </summary>
        public bool BuildIfcFile(GcIfcManager manager, string projectName, string strFilePath, bool bOverwriteExisted)
        {
            // Passing null makes CreateAndInitModel create an empty in-memory model. Passing the
            // path opens that file so its content is kept and extended before SaveAs writes it
            // back to the same path.
            using (IfcStore model = CreateAndInitModel(bOverwriteExisted ? null : strFilePath))
            {
                if (model == null)
                {
                    MessageBox.Show("Failed create model");
                    return false;
                }

                // This must run before any segment is built, because CreatePipeSegment assigns
                // m_defaultDirection to every segment placement. Creating it in this model also
                // keeps the field from pointing at an entity of a previous model.
                using (var txn = model.BeginTransaction("Create default direction"))
                {
                    //SetDefault direction: straight up, which no pipe segment between two plan
                    // positions runs along, so it stays a valid reference direction.
                    m_defaultDirection = model.Instances.New<IfcDirection>();
                    m_defaultDirection.SetXYZ(0, 0, 1);
                    txn.Commit();
                }

                //Create group for networks
                if (manager.networks.Any())
                {
                    // CreateGroup returns an existing site with the same name and description when
                    // there is one. Exporting again into an opened file therefore reuses the group
                    // instead of adding a second one.
                    var networksGroup = CreateGroup(model, "Сети");
                    foreach (var network in manager.networks)
                    {
                        // Each network becomes its own site nested under the group site. Its
                        // vertices and segments are attached to that nested site, not to the
                        // group.
                        var ifcNetwork = CreateNetwork(model, networksGroup, $"Сеть {network.network.m_strNetworkName}", network.semantics);
                        foreach (var vertex in network.vertexes)
                        {
                            // Each vertex is built and committed in its own transaction. Attaching
                            // it to the network site needs a second transaction.
                            var ifcVertex = CreateVertex(model, vertex);
                            if (ifcVertex == null)
                                continue;
                            // AddElement records the valve as contained in the network site, so
                            // the valve appears under that network in the spatial tree.
                            using (var txn = model.BeginTransaction("Add vertex"))
                            {
                                ifcNetwork.AddElement(ifcVertex);
                                txn.Commit();
                            }
                        }

                        //Create Segments
                        foreach (var segment in network.segments)
                        {
                            // Segments refer to vertices by m_nVertexIndex, not by list position.
                            // First throws InvalidOperationException when no vertex in this
                            // network has the referenced index, and that aborts the whole export
                            // before anything is saved.
                            var startVertex = network.vertexes.First(x => x.m_nVertexIndex == segment.m_nStartVertexIndex);
                            var endVertex = network.vertexes.First(x => x.m_nVertexIndex == segment.m_nEndVertexIndex);
                            // Only the X and Y of the two vertices are used. The segment's own
                            // start and end elevations set its heights.
                            var ifcSegment = CreatePipeSegment(model, segment, startVertex, endVertex);
                            using (var txn = model.BeginTransaction("Add Pipe segment"))
                            {
                                ifcNetwork.AddElement(ifcSegment);
                                txn.Commit();
                            }
                        }
                    }
                }

                // Surfaces and blocks go into their own group sites, which are created only when
                // the manager has at least one object of that kind.
                if (manager.surfaces.Any())
                {
                    var surfacesGroup = CreateGroup(model, "Поверхности");
                    foreach (var surface in manager.surfaces)
                    {
                        CreateSurface(model, surfacesGroup, surface);
                    }
                }
                // The group name is the one CreateGroup uses to recognise an existing group on a
                // later export into the same file.
                if (manager.mafs.Any())
                {
                    var mafsGroup = CreateGroup(model, "Малые архитектурные формы");
                    foreach (var maf in manager.mafs)
                    {
                        CreateMAF(model, mafsGroup, maf);
                    }
                }

                // The save runs inside the using block, so the model is still open when it is
                // written. Any exception here is shown to the user and turns into a false result.
                try { model.SaveAs(strFilePath, StorageType.Ifc, null); }
                catch (Exception ex)
                {
                    MessageBox.Show($"Не удалось сохранить файл {strFilePath}.\r\n{ex.Message}");
                    return false;
                }
            }

            // This is reached only after SaveAs returned without throwing and the model has been
            // disposed.
            MessageBox.Show("Экспорт успешно завершен!");
            return true;
        }

        /// <summary>
        /// Returns null when an opened file already holds a project with this name but a different
        /// length unit. Otherwise it returns a model that contains a project named
        /// m_strProjectName, creating that project when it is not found.
        /// </summary>
        private IfcStore CreateAndInitModel(string strFilename)
        {
            // These values fill the file's header and ownership data for every entity the model
            // creates.
            var credentials = new XbimEditorCredentials
            {
                ApplicationDevelopersName = this.m_strProductName,
                ApplicationFullName = this.m_strProductName,
                ApplicationIdentifier = this.m_strProductName,
                ApplicationVersion = "23.0",
                EditorsFamilyName = "GeoniCS",
                EditorsGivenName = "GeoniCS",
                EditorsOrganisationName = "GeoniCS",
            };
            // IFC4 schema with an in-memory store. Nothing reaches disk until BuildIfcFile calls
            // SaveAs.
            const XbimSchemaVersion schema = XbimSchemaVersion.Ifc4;
            const XbimStoreType storeType = XbimStoreType.InMemoryModel;

            // A null or empty name selects a new empty model. Any other name opens that file, so
            // the caller decides between overwriting and appending by what it passes here.
            var model = string.IsNullOrEmpty(strFilename) ? IfcStore.Create(credentials, schema, storeType) : IfcStore.Open(strFilename);
            // The lookup is by name only. An opened file without a project of this name gets a
            // second, new project below.
            var project = model.Instances.FirstOrDefault<IfcProject>(x => x.Name == this.m_strProjectName);
            // An existing project whose length unit is not the one of the unit mode (metres or
            // millimetres) is rejected. A null return makes the caller report failure without
            // writing anything.
            if (project != null && project.UnitsInContext.LengthUnit.FullName != (m_nUnits == 0 ? "" : IfcSIPrefix.MILLI.ToString()) + IfcSIUnitName.METRE.ToString())
                return null;
            // The unit check above has already filtered out mismatched projects, so a project
            // found here is reused as it is.
            if (project == null)
            {
                using (var txn = model.BeginTransaction("Initialise Model"))
                {
                    project = model.Instances.New<IfcProject>();
                    // Initialize creates the project's default units and geometric representation
                    // context. The shape representations built later take the first such context
                    // from the model.
                    project.Initialize(ProjectUnits.SIUnitsUK);
                    var units = project.UnitsInContext;
                    // Replaces only the length unit. Mode 0 gives plain METRE, any other mode
                    // MILLI METRE, which matches the full names compared in the unit check above.
                    units.SetSiLengthUnits(IfcSIUnitName.METRE, m_nUnits == 0 ? null : (IfcSIPrefix?)IfcSIPrefix.MILLI);
                    project.Name = this.m_strProjectName;
                    txn.Commit();
                }
            }

            return model;
        }

        /// <summary>
        /// Uses an IfcSite as a named container for one kind of exported object. A site is reused
        /// only when both its name and its description match, so a change of product or project
        /// name leads to a new group.
        /// </summary>
        private IfcSite CreateGroup(IfcStore model, string strGroupName)
        {
            // For example, a product "P" and the group "Сети" give the name "P - Сети". The
            // description adds the project name.
            string strName = $"{this.m_strProductName} - {strGroupName}";
            var description = new IfcText($"{this.m_strProductName} - {strGroupName}, проект {this.m_strProjectName}");
            // The search runs outside any transaction because it only reads. A transaction is
            // opened only when a new site must be written.
            var group = model.Instances.OfType<IfcSite>().FirstOrDefault(x => x.Name == strName && x.Description == description);
            if (group != null)
                return group;
            // The site is created, named and attached in one transaction, so a failure leaves no
            // half-built group behind.
            using (var txn = model.BeginTransaction($"Создание группы для объектов {strGroupName}"))
            {
                group = model.Instances.New<IfcSite>();
                group.Name = strName;
                group.Description = description;
                group.ObjectType = strName;
                group.CompositionType = IfcElementCompositionEnum.ELEMENT;
                // The group is attached to the project by name. If no project with that name
                // exists, the site is created but left unattached to any project.
                var project = model.Instances.FirstOrDefault<IfcProject>(x => x.Name == this.m_strProjectName);
                project?.AddSite(group);
                txn.Commit();

                return group;
            }
        }

        /// <summary>
        /// Writes one triangulated terrain surface as an IfcSpatialZone, with a name property set
        /// and the semantic groups, and adds it to siteGroup. Everything happens in one
        /// transaction. The returned zone is not used by BuildIfcFile.
        /// </summary>
        private object CreateSurface(IfcStore model, IfcSite siteGroup, SurfaceInfo surface)
        {
            using (var txn = model.BeginTransaction("Создание поверхности"))
            {
                // The zone has no size or position of its own. Its shape comes entirely from the
                // triangle mesh built below.
                var ifcSurface = model.Instances.New<IfcSpatialZone>();
                ifcSurface.ObjectType = $"Поверхность: {surface.Name}";
                ifcSurface.Name = surface.Name;
                var representation = model.Instances.New<IfcShapeRepresentation>();
                // Takes the first geometric representation context in the model, which for a newly
                // created project is the one Initialize made.
                var ctx = model.Instances
                    .OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                representation.ContextOfItems = ctx;
                representation.RepresentationIdentifier = "Body";
                representation.RepresentationType = "SurfaceModel";

                // One IfcCartesianPoint per input point, kept in input order. The face indices
                // below are zero-based positions into surface.points.
                List<IfcCartesianPoint> listPoints = new List<IfcCartesianPoint>();
                foreach (var point in surface.points)
                {
                    var cartPoint = model.Instances.New<IfcCartesianPoint>();
                    cartPoint.SetXYZ(point.x, point.y, point.z);

                    listPoints.Add(cartPoint);
                }

                var faceBasedSurface = model.Instances.New<IfcFaceBasedSurfaceModel>();
                var surfaceSet = model.Instances.New<IfcConnectedFaceSet>();
                // Every triangle is added to the same connected face set, so the whole surface is
                // a single face-based surface model. An index outside the point list throws
                // ArgumentOutOfRangeException and aborts the surface.
                foreach (var face in surface.faces)
                {
                    var triangleFace = model.Instances.New<IfcFace>();
                    var facePatch = model.Instances.New<IfcFaceBound>();
                    var loop = model.Instances.New<IfcPolyLoop>();

                    // Adding the shared point entities lets neighbouring triangles reference the
                    // same vertex instead of duplicating coordinates.
                    loop.Polygon.Add(listPoints[face.m_nIndex1]);
                    loop.Polygon.Add(listPoints[face.m_nIndex2]);
                    loop.Polygon.Add(listPoints[face.m_nIndex3]);

                    facePatch.Bound = loop;
                    triangleFace.Bounds.Add(facePatch);
                    surfaceSet.CfsFaces.Add(triangleFace);
                }

                // The face set, representation and product shape are linked bottom-up here, after
                // all faces exist.
                faceBasedSurface.FbsmFaces.Add(surfaceSet);
                representation.Items.Add(faceBasedSurface);

                var productDefinitionShape = model.Instances.New<IfcProductDefinitionShape>();
                productDefinitionShape.Representations.Add(representation);

                ifcSurface.Representation = productDefinitionShape;

                // The placement sits at the origin with default axes, so the point coordinates are
                // used as absolute model coordinates.
                var localPlacement = model.Instances.New<IfcLocalPlacement>();
                var axisPlacement = model.Instances.New<IfcAxis2Placement3D>();
                axisPlacement.Location = model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                localPlacement.RelativePlacement = axisPlacement;
                ifcSurface.ObjectPlacement = localPlacement;

                // This fixed set holds the surface name. The semantic groups added by
                // ApplyProperties become separate property sets.
                var ifcPropertySet = model.Instances.New<IfcPropertySet>(
                    ps =>
                    {
                        ps.Name = "Свойства поверхности";
                        ps.Description = "Свойства поверхности";
                    });

                var nameProp = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "Название";
                    psv.Description = "Название поверхности";
                    psv.NominalValue = new IfcText(surface.Name);
                });
                ifcPropertySet.HasProperties.Add(nameProp);

                model.Instances.New<IfcRelDefinesByProperties>(rdbp =>
                {
                    rdbp.Name = "Property Association";
                    rdbp.Description = "IfcPropertySet associated to network";
                    rdbp.RelatedObjects.Add(ifcSurface);
                    rdbp.RelatingPropertyDefinition = ifcPropertySet;
                });


                // ApplyProperties creates entities without opening a transaction, so it relies on
                // the transaction opened above still being active.
                ApplyProperties(model, ifcSurface, surface.semantics);
                siteGroup.AddElement(ifcSurface);
                txn.Commit();

                return ifcSurface;
            }

        }

        /// <summary>
        /// Writes one block object as an IfcBuilding placed at the block's insertion point and adds
        /// it to siteGroup, all in one transaction.
        /// </summary>
        private void CreateMAF(IfcStore model, IfcSite siteGroup, MafInfo maf)
        {
            using (var txn = model.BeginTransaction("Создание МАФ"))
            {
                var strName = "";
                // The name is the "Тип" value of the "Свойства МАФ" semantic group. When that
                // group is absent, name and object type stay empty strings.
                if (maf.semantics.Any(x => x.GroupName == "Свойства МАФ"))
                {
                    strName = maf.semantics.First(x => x.GroupName == "Свойства МАФ").PropertySet["Тип"];
                }

                // The building gets both its name and its object type from the same value.
                var ifcMaf = model.Instances.New<IfcBuilding>();
                ifcMaf.ObjectType = strName;
                ifcMaf.Name = strName;

                // Reads the block's insertion point and, in metre mode, its geometry from the CAD
                // side through the object id stored in maf.
                GcCadManager cadManager = new GcCadManager();
                Point3d pointMaf = cadManager.GetBlockCoordinates(maf.m_ptrObjId);

                IfcShapeRepresentation shape;

                // In metre mode the exploded primitives are written as the block's geometry. In
                // any other unit mode a sphere of radius 0.5 is written instead.
                if (m_nUnits == 0)
                {
                    List<PrimiveBasic> primitives = cadManager.ExplodeBlockForIfc(maf.m_ptrObjId);
                    shape = CreateBlockByPrimitives(model, primitives);
                }
                else
                {
                    // CreateSphereVertex opens no transaction of its own, so it must be called
                    // while the transaction above is open.
                    shape = CreateSphereVertex(model);
                }
                var productDefinitionShape = model.Instances.New<IfcProductDefinitionShape>();
                productDefinitionShape.Representations.Add(shape);
                ifcMaf.Representation = productDefinitionShape;

                // Placement at the block insertion point with its local Z axis along world Z. The
                // primitives or the sphere are positioned relative to this point.
                var localPlacement = model.Instances.New<IfcLocalPlacement>();
                var axisPlacement = model.Instances.New<IfcAxis2Placement3D>();
                var pt = model.Instances.New<IfcCartesianPoint>();
                pt.SetXYZ(pointMaf.x, pointMaf.y, pointMaf.z);
                axisPlacement.Location = pt;
                axisPlacement.Axis = model.Instances.New<IfcDirection>();
                axisPlacement.Axis.SetXYZ(0, 0, 1);
                localPlacement.RelativePlacement = axisPlacement;
                ifcMaf.ObjectPlacement = localPlacement;

                ApplyProperties(model, ifcMaf, maf.semantics);
                siteGroup.AddElement(ifcMaf);
                txn.Commit();
            }
        }

        /// <summary>
        /// Creates the site for one network, nests it under siteGroup, and gives it a name property
        /// set plus the network's semantic groups. The returned site is the container that
        /// BuildIfcFile adds vertices and segments to.
        /// </summary>
        private IfcSite CreateNetwork(IfcStore model, IfcSite siteGroup, string name, IEnumerable<SemanticsInfo> semantics)
        {
            using (var txn = model.BeginTransaction("Создание сети"))
            {
                // The network is a site, not a system or group entity, so it appears in the
                // spatial tree under its group site.
                var network = model.Instances.New<IfcSite>();
                network.Name = name;
                network.ObjectType = "Распределительная сеть";
                network.CompositionType = IfcElementCompositionEnum.ELEMENT;
                var networkPlacement = model.Instances.New<IfcLocalPlacement>();
                network.ObjectPlacement = networkPlacement;

                var networkAxisPlacement = model.Instances.New<IfcAxis2Placement3D>();
                networkPlacement.RelativePlacement = networkAxisPlacement;

                // The origin placement leaves vertex and segment coordinates effectively absolute.
                networkAxisPlacement.Location =
                    model.Instances.New<IfcCartesianPoint>(p => p.SetXYZ(0, 0, 0));
                // AddSite records the network as part of the group site, which is how the nested
                // hierarchy below each group is formed.
                siteGroup.AddSite(network);

                var ifcPropertySet = model.Instances.New<IfcPropertySet>(
                ps =>
                {
                    ps.Name = "Свойства cети";
                    ps.Description = "Свойства сети";
                });

                // The stored name is the full name passed in, including the "Сеть " prefix added
                // by BuildIfcFile.
                var nameProp = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "Название";
                    psv.Description = "Название сети";
                    psv.NominalValue = new IfcText(name);
                });
                ifcPropertySet.HasProperties.Add(nameProp);

                model.Instances.New<IfcRelDefinesByProperties>(rdbp =>
                {
                    rdbp.Name = "Property Association";
                    rdbp.Description = "IfcPropertySet associated to network";
                    rdbp.RelatedObjects.Add(network);
                    rdbp.RelatingPropertyDefinition = ifcPropertySet;
                });

                // Runs inside this method's transaction, which is committed only after all
                // semantic sets are attached.
                ApplyProperties(model, network, semantics);
                txn.Commit();
                return network;
            }
        }

        /// <summary>
        /// Models one pipe run as a hollow circular profile extruded from the start vertex towards
        /// the end vertex. It adds a property set with pipe type, standard, designation and
        /// diameters. Both vertices must already be resolved by the caller.
        /// </summary>
        private IfcPipeSegment CreatePipeSegment(IfcStore model, SegmentWrapper segmentInfo, VertexWrapper startVertex, VertexWrapper endVertex)
        {
            using (var txn = model.BeginTransaction("Create segment"))
            {
                var segment = model.Instances.New<IfcPipeSegment>();
                segment.Name = "A pipe segment";

                // The profile is centred on its local origin, so the pipe axis runs through the
                // placement location.
                var profile = model.Instances.New<IfcCircleHollowProfileDef>();
                profile.ProfileType = IfcProfileTypeEnum.AREA;
                // The profile radius is the outer radius: m_dDiameter is treated as the inner
                // diameter and the wall is added outside it. For example, a diameter of 0.2 and a
                // wall of 0.01 give a radius of 0.11 with a wall thickness of 0.01, which leaves
                // an inner radius of 0.1.
                profile.Radius = (segmentInfo.m_dDiameter / 2) + segmentInfo.m_dWallWidth;

                // A zero or negative outer radius is replaced by 0.05 so the profile still has a
                // positive size. The wall thickness set below is not adjusted to match.
                if (profile.Radius <= 0)
                {
                    profile.Radius = 0.05d;
                }

                // The wall thickness comes straight from the segment. Together with the radius
                // above, it fixes the hole diameter.
                profile.WallThickness = segmentInfo.m_dWallWidth;

                var profileOrigin = model.Instances.New<IfcCartesianPoint>();
                profileOrigin.SetXY(0, 0);
                profile.Position = model.Instances.New<IfcAxis2Placement2D>();
                profile.Position.Location = profileOrigin;

                // Plan offsets come from the vertex coordinates, while the height difference comes
                // from the segment's own pipe axis elevations, not from the vertex elevations.
                double dx = endVertex.m_dX - startVertex.m_dX;
                double dy = endVertex.m_dY - startVertex.m_dY;
                double dz = segmentInfo.m_dPipeAxisEndElevation - segmentInfo.m_dPipeAxisStartElevation;

                var solid = model.Instances.New<IfcExtrudedAreaSolid>();
                // The extrusion length is the true 3D distance between the axis end points. For
                // example, offsets of 3 and 4 with no height change give 5.
                double dLength = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                solid.Depth = dLength;
                solid.SweptArea = profile;
                solid.ExtrudedDirection = model.Instances.New<IfcDirection>();
                // The solid is extruded along its local Z. The placement below turns that local Z
                // towards the end point, so extruding by dLength reaches the end vertex.
                solid.ExtrudedDirection.SetXYZ(0.0, 0.0, 1.0);

                var solidOrigin = model.Instances.New<IfcCartesianPoint>();
                solidOrigin.SetXYZ(0, 0, 0);
                solid.Position = model.Instances.New<IfcAxis2Placement3D>();
                solid.Position.Location = solidOrigin;

                var shape = model.Instances.New<IfcShapeRepresentation>();
                var ctx = model.Instances
                    .OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
                shape.ContextOfItems = ctx;
                shape.RepresentationType = "SweptSolid";
                shape.RepresentationIdentifier = "Body"; // hard coded
                shape.Items.Add(solid);
                var productDefinitionShape = model.Instances.New<IfcProductDefinitionShape>();
                productDefinitionShape.Representations.Add(shape);
                segment.Representation = productDefinitionShape;

                var localPlacement = model.Instances.New<IfcLocalPlacement>();
                var axisPlacement = model.Instances.New<IfcAxis2Placement3D>();
                var pt = model.Instances.New<IfcCartesianPoint>();
                // The start point uses the start vertex's plan position and the segment's start
                // axis elevation.
                pt.SetXYZ(startVertex.m_dX, startVertex.m_dY, segmentInfo.m_dPipeAxisStartElevation);
                axisPlacement.Location = pt;
                // The same direction entity is shared by all segments. IFC uses it only to fix the
                // rotation of the local X axis around the pipe axis.
                axisPlacement.RefDirection = this.m_defaultDirection;
                axisPlacement.Axis = model.Instances.New<IfcDirection>();
                // The unnormalised offset vector is a valid IfcDirection, since only its direction
                // matters. It sets local Z from start to end.
                axisPlacement.Axis.SetXYZ(dx, dy, dz);
                localPlacement.RelativePlacement = axisPlacement;
                segment.ObjectPlacement = localPlacement;

                var ifcPropertySet = model.Instances.New<IfcPropertySet>(
                    ps =>
                    {
                        ps.Name = "Свойства участка сети";
                        ps.Description = "Свойства участка сети";
                    });

                var pipeTypeProp = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "01 Тип трубы";
                    psv.Description = "Тип трубы участка сети";
                    psv.NominalValue = new IfcText(segmentInfo.m_strPipeType);
                });
                ifcPropertySet.HasProperties.Add(pipeTypeProp);

                var pipeGostProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "02 ГОСТ";
                    psv.Description = "ГОСТ трубы участка сети";
                    psv.NominalValue = new IfcText(segmentInfo.m_strPipeGost);
                });
                ifcPropertySet.HasProperties.Add(pipeGostProperty);

                var pipeNameProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "03 Обозначение";
                    psv.Description = "Обозначение трубы участка сети";
                    psv.NominalValue = new IfcText(segmentInfo.m_strPipeName);
                });
                ifcPropertySet.HasProperties.Add(pipeNameProperty);

                // A separate millimetre unit is created for each segment, so diameters are shown
                // in millimetres whatever the project length unit is.
                var unitsMillimeters = model.Instances.New<IfcSIUnit>(siu =>
                {
                    siu.UnitType = IfcUnitEnum.LENGTHUNIT;
                    siu.Name = IfcSIUnitName.METRE;
                    siu.Prefix = IfcSIPrefix.MILLI;
                });

                var pipeOutDiameterProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "04 Наружный диаметр";
                    psv.Description = "Наружный диаметр участка сети";
                    // Outer diameter in millimetres, equal to the inner diameter plus two walls,
                    // times 1000. For example, 0.2 and 0.01 give "220.00". Invariant formatting
                    // keeps the decimal point a dot in any culture, so the string reads back as
                    // the same number.
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{1000.0 * (segmentInfo.m_dDiameter + 2 * segmentInfo.m_dWallWidth):f2}"));
                    psv.Unit = unitsMillimeters;
                });
                ifcPropertySet.HasProperties.Add(pipeOutDiameterProperty);

                var pipeInDiameterProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "05 Внутренний диаметр";
                    psv.Description = "Внутренний диаметр участка сети";
                    // The inner diameter is the plain m_dDiameter scaled by 1000. For example, 0.2
                    // gives "200.00".
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{1000.0 * segmentInfo.m_dDiameter:f2}"));
                    psv.Unit = unitsMillimeters;
                });
                ifcPropertySet.HasProperties.Add(pipeInDiameterProperty);

                var wallThicknessProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "06 Толщина стенки";
                    psv.Description = "Толщина стенки участка сети";
                    // The wall is written with one decimal place instead of two. For example, 0.01
                    // gives "10.0".
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{1000.0 * segmentInfo.m_dWallWidth:f1}"));
                    psv.Unit = unitsMillimeters;
                });
                ifcPropertySet.HasProperties.Add(wallThicknessProperty);

                var conditionalDiameterProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "07 Условный диаметр";
                    psv.Description = "Условный диаметр участка сети";
                    // The same metre-to-millimetre factor of 1000 is applied here as for the other
                    // diameters.
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{1000.0 * segmentInfo.m_dDiameterConditional:f2}"));
                    psv.Unit = unitsMillimeters;
                });
                ifcPropertySet.HasProperties.Add(conditionalDiameterProperty);

                model.Instances.New<IfcRelDefinesByProperties>(rdbp =>
                {
                    rdbp.Name = "Property Association";
                    rdbp.Description = "IfcPropertySet associated to pipe segment";
                    rdbp.RelatedObjects.Add(segment);
                    rdbp.RelatingPropertyDefinition = ifcPropertySet;
                });
                txn.Commit();
                return segment;
            }
        }

        /// <summary>
        /// Converts exploded block primitives into one shape representation. Lines and circles
        /// become curves, and each face becomes its own surface model. It opens no transaction, so
        /// it must be called while the caller's transaction is open.
        /// </summary>
        private IfcShapeRepresentation CreateBlockByPrimitives(IfcStore model, List<PrimiveBasic> primitives)
        {
            var shape = model.Instances.New<IfcShapeRepresentation>();
            var ctx = model.Instances
                .OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = ctx;
            shape.RepresentationType = "Solid"; // hard coded
            shape.RepresentationIdentifier = "Block"; // hard coded
            var loc = model.Instances.New<IfcCartesianPoint>();
            loc.SetXYZ(0, 0, 0);

            foreach (var primitive in primitives)
            {
                // Only line, circle and face primitives produce items. Primitives of any other
                // type are passed over without output.
                if (primitive.ePrimitiveType == PrimitiveType.line)
                {
                    var polyline = model.Instances.New<IfcPolyline>();
                    var linePoint = model.Instances.New<IfcCartesianPoint>();
                    
                    linePoint.SetXYZ(primitive.StartPoint.x, primitive.StartPoint.y, primitive.StartPoint.z);
                    polyline.Points.Add(linePoint);

                    linePoint = model.Instances.New<IfcCartesianPoint>();
                    linePoint.SetXYZ(primitive.EndPoint.x, primitive.EndPoint.y, primitive.EndPoint.z);
                    polyline.Points.Add(linePoint);
                    shape.Items.Add(polyline);
                }
                else if (primitive.ePrimitiveType == PrimitiveType.circle)
                {
                    // The circle lies in the XY plane of an axis placement that has only a
                    // location, so it is drawn horizontally around its centre.
                    var circle = model.Instances.New<IfcCircle>();
                    var center = model.Instances.New<IfcCartesianPoint>();

                    center.SetXYZ(primitive.Center.x, primitive.Center.y, primitive.Center.z);

                    var axis = model.Instances.New<IfcAxis2Placement3D>();
                    axis.Location = center;
                    circle.Position = axis;
                    circle.Radius = primitive.Radius;

                    shape.Items.Add(circle);
                }
                else if (primitive.ePrimitiveType == PrimitiveType.face)
                {
                    // Each face becomes a separate single-triangle surface model, unlike
                    // CreateSurface, which puts all triangles into one face set.
                    var faceModel = model.Instances.New<IfcFaceBasedSurfaceModel>();
                    var surfaceSet = model.Instances.New<IfcConnectedFaceSet>();
                    var triangleFace = model.Instances.New<IfcFace>();

                    var facePatch = model.Instances.New<IfcFaceBound>();
                    var loop = model.Instances.New<IfcPolyLoop>();

                    for (int j = 0; j < 3; j++)
                    {
                        var point = model.Instances.New<IfcCartesianPoint>();
                        var facePoint = primitive.FacePoint(j);

                        point.SetXYZ(facePoint.x, facePoint.y, facePoint.z);
                        loop.Polygon.Add(point);
                    }

                    facePatch.Bound = loop;
                    triangleFace.Bounds.Add(facePatch);
                    surfaceSet.CfsFaces.Add(triangleFace);
                    faceModel.FbsmFaces.Add(surfaceSet);

                    shape.Items.Add(faceModel);
                }
            }
            return shape;
        }

        /// <summary>
        /// Builds a sphere representation of radius 0.5 at the local origin. Vertices without a
        /// usable diameter use it, and so do blocks outside metre mode. It opens no transaction, so
        /// a caller's transaction must already be open.
        /// </summary>
        private IfcShapeRepresentation CreateSphereVertex(IfcStore model)
        {
            var sphere = model.Instances.New<IfcSphere>();
            // The radius is in project length units, so it means half a metre in metre mode and
            // half a millimetre in millimetre mode.
            sphere.Radius = 0.5d;
            var sphereOrigin = model.Instances.New<IfcCartesianPoint>();
            sphereOrigin.SetXYZ(0, 0, 0);
            sphere.Position = model.Instances.New<IfcAxis2Placement3D>();
            sphere.Position.Location = sphereOrigin;

            var shape = model.Instances.New<IfcShapeRepresentation>();
            var ctx = model.Instances
                .OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = ctx;
            shape.RepresentationType = "SweptSolid"; // hard coded
            shape.RepresentationIdentifier = "Sphere"; // hard coded
            shape.Items.Add(sphere);

            return shape;
        }

        /// <summary>
        /// Builds a round well from two extrusions placed at the vertex's bottom elevation: a
        /// hollow cylinder rising to the top surface and a solid disc below it as the floor. Both
        /// share the same profile origin and solid origin points.
        /// </summary>
        private IfcShapeRepresentation CreateRoundWell(IfcStore model, VertexWrapper vertexInfo)
        {
            var profile = model.Instances.New<IfcCircleHollowProfileDef>();
            profile.ProfileType = IfcProfileTypeEnum.AREA;
            // The diameter is treated as the outer size, and the wall is one twentieth of it. For
            // example, a diameter of 1.0 gives a radius of 0.5 and a wall of 0.05.
            profile.Radius = vertexInfo.m_dDiameter / 2;
            double dWallWidth = vertexInfo.m_dDiameter / 20;
            profile.WallThickness = dWallWidth;

            var profileOrigin = model.Instances.New<IfcCartesianPoint>();
            profileOrigin.SetXY(0, 0);
            profile.Position = model.Instances.New<IfcAxis2Placement2D>();
            profile.Position.Location = profileOrigin;

            var solid = model.Instances.New<IfcExtrudedAreaSolid>();
            // The well height is the top surface elevation minus the bottom elevation. For
            // example, 152.30 minus 150.00 gives a wall of 2.30 above the placement point.
            solid.Depth = vertexInfo.m_dRedSurface - vertexInfo.m_dElevation;
            solid.SweptArea = profile;
            solid.ExtrudedDirection = model.Instances.New<IfcDirection>();
            solid.ExtrudedDirection.SetXYZ(0.0, 0.0, 1.0);

            var solidOrigin = model.Instances.New<IfcCartesianPoint>();
            solidOrigin.SetXYZ(0, 0, 0);
            solid.Position = model.Instances.New<IfcAxis2Placement3D>();
            solid.Position.Location = solidOrigin;

            var shape = model.Instances.New<IfcShapeRepresentation>();
            var ctx = model.Instances
                .OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = ctx;
            shape.RepresentationType = "SweptSolid"; // hard coded
            shape.RepresentationIdentifier = "Body"; // hard coded
            shape.Items.Add(solid);

            // A full disc of the same outer radius. It is extruded downward by the wall thickness,
            // so the floor sits just below the bottom elevation instead of inside the shaft.
            var slabProfile = model.Instances.New<IfcCircleProfileDef>();
            slabProfile.ProfileType = IfcProfileTypeEnum.AREA;
            slabProfile.Radius = vertexInfo.m_dDiameter / 2;
            slabProfile.Position = model.Instances.New<IfcAxis2Placement2D>();
            slabProfile.Position.Location = profileOrigin;

            solid = model.Instances.New<IfcExtrudedAreaSolid>();
            solid.Depth = dWallWidth;
            solid.SweptArea = slabProfile;
            solid.ExtrudedDirection = model.Instances.New<IfcDirection>();
            // A negative Z extrusion starts at the same origin as the shaft and grows away from
            // it.
            solid.ExtrudedDirection.SetXYZ(0.0, 0.0, -1.0);
            solid.Position = model.Instances.New<IfcAxis2Placement3D>();
            solid.Position.Location = solidOrigin;

            shape.Items.Add(solid);

            return shape;
        }

        /// <summary>
        /// The rectangular counterpart of CreateRoundWell: a hollow box shaft rising from the
        /// bottom elevation plus a solid slab extruded downward beneath it.
        /// </summary>
        private IfcShapeRepresentation CreateRectWell(IfcStore model, VertexWrapper vertexInfo)
        {
            // Rectangle profiles are centred on their position, so the well is centred on the
            // vertex point. Length runs along local X and width along local Y.
            var profile = model.Instances.New<IfcRectangleHollowProfileDef>();
            profile.ProfileType = IfcProfileTypeEnum.AREA;
            profile.XDim = vertexInfo.m_dWellLength;
            profile.YDim = vertexInfo.m_dWellWidth;

            // The wall thickness is one twentieth of length plus width. For example, 1.5 and 1.0
            // give 0.125, which is also used as the floor slab thickness.
            double dWallWidth = (vertexInfo.m_dWellLength + vertexInfo.m_dWellWidth) / 20;

            profile.WallThickness = dWallWidth;

            var profileOrigin = model.Instances.New<IfcCartesianPoint>();
            profileOrigin.SetXY(0, 0);
            profile.Position = model.Instances.New<IfcAxis2Placement2D>();
            profile.Position.Location = profileOrigin;

            var solid = model.Instances.New<IfcExtrudedAreaSolid>();
            solid.Depth = vertexInfo.m_dRedSurface - vertexInfo.m_dElevation;
            solid.SweptArea = profile;
            solid.ExtrudedDirection = model.Instances.New<IfcDirection>();
            solid.ExtrudedDirection.SetXYZ(0.0, 0.0, 1.0);

            var solidOrigin = model.Instances.New<IfcCartesianPoint>();
            solidOrigin.SetXYZ(0, 0, 0);
            solid.Position = model.Instances.New<IfcAxis2Placement3D>();
            solid.Position.Location = solidOrigin;

            var shape = model.Instances.New<IfcShapeRepresentation>();
            var ctx = model.Instances
                .OfType<IfcGeometricRepresentationContext>().FirstOrDefault();
            shape.ContextOfItems = ctx;
            shape.RepresentationType = "SweptSolid"; // hard coded
            shape.RepresentationIdentifier = "Body"; // hard coded
            shape.Items.Add(solid);

            // The slab uses the full outer length and width and reuses the shaft's origin points.
            var slabProfile = model.Instances.New<IfcRectangleProfileDef>();
            slabProfile.ProfileType = IfcProfileTypeEnum.AREA;
            slabProfile.XDim = vertexInfo.m_dWellLength;
            slabProfile.YDim = vertexInfo.m_dWellWidth;

            slabProfile.Position = model.Instances.New<IfcAxis2Placement2D>();
            slabProfile.Position.Location = profileOrigin;

            solid = model.Instances.New<IfcExtrudedAreaSolid>();
            solid.Depth = dWallWidth;
            solid.SweptArea = slabProfile;
            solid.ExtrudedDirection = model.Instances.New<IfcDirection>();
            solid.ExtrudedDirection.SetXYZ(0.0, 0.0, -1.0);
            solid.Position = model.Instances.New<IfcAxis2Placement3D>();
            solid.Position.Location = solidOrigin;

            shape.Items.Add(solid);

            return shape;
        }

        /// <summary>
        /// Writes one network vertex as an IfcValve with well or sphere geometry and a property set
        /// of elevations and depth, in its own transaction. The caller attaches the returned valve
        /// to the network site.
        /// </summary>
        private IfcValve CreateVertex(IfcStore model, VertexWrapper vertexInfo)
        {
            using (var txn = model.BeginTransaction("Create Well"))
            {
                var vertex = model.Instances.New<IfcValve>();
                vertex.Name = $"Вершина {vertexInfo.m_strNumber}";

                // A negative diameter selects the sphere. Otherwise shape code 1 selects the round
                // well and every other code the rectangular one. For example, a diameter of 1.0
                // with shape 2 gives a rectangular well.
                var shape = vertexInfo.m_dDiameter < 0 ? CreateSphereVertex(model)
                        : vertexInfo.m_nShape == 1 ? CreateRoundWell(model, vertexInfo) : CreateRectWell(model, vertexInfo);
                var productDefinitionShape = model.Instances.New<IfcProductDefinitionShape>();
                productDefinitionShape.Representations.Add(shape);
                vertex.Representation = productDefinitionShape;

                var localPlacement = model.Instances.New<IfcLocalPlacement>();
                var axisPlacement = model.Instances.New<IfcAxis2Placement3D>();
                var pt = model.Instances.New<IfcCartesianPoint>();
                // The placement Z is the well bottom elevation, so the well geometry rises from
                // here to the top surface elevation.
                pt.SetXYZ(vertexInfo.m_dX, vertexInfo.m_dY , vertexInfo.m_dElevation);
                axisPlacement.Location = pt;
                axisPlacement.Axis = model.Instances.New<IfcDirection>();
                axisPlacement.Axis.SetXYZ(0, 0, 1);
                localPlacement.RelativePlacement = axisPlacement;
                vertex.ObjectPlacement = localPlacement;

                var ifcPropertySet = model.Instances.New<IfcPropertySet>(
                    ps =>
                    {
                        ps.Name = "Свойства вершины";
                        ps.Description = "Свойства вершины сети";
                    });

                var typeProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "01 Тип";
                    psv.Description = "Тип вершины";
                    psv.NominalValue = new IfcText(vertexInfo.m_strVertexType);
                });
                ifcPropertySet.HasProperties.Add(typeProperty);

                var nameProp = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "02 Название/номер";
                    psv.Description = "Название вершины";
                    psv.NominalValue = new IfcText(vertexInfo.m_strNumber);
                });
                ifcPropertySet.HasProperties.Add(nameProp);

                // A metre unit is created for each vertex, matching the elevations below, which
                // are written unscaled.
                var unitMeters = model.Instances.New<IfcSIUnit>(siu =>
                {
                    siu.UnitType = IfcUnitEnum.LENGTHUNIT;
                    siu.Name = IfcSIUnitName.METRE;
                });

                var redSurface = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "03 Отметка красной поверхности";
                    psv.Description = "Отметка красной поверхности";
                    // Invariant formatting with two decimals. For example, 152.3 is written as
                    // "152.30" in any culture.
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{vertexInfo.m_dRedSurface:f2}"));
                    psv.Unit = unitMeters;
                });
                ifcPropertySet.HasProperties.Add(redSurface);

                var blackSurface = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "04 Отметка черной поверхности";
                    psv.Description = "Отметка черной поверхности";
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{vertexInfo.m_dBlackSurface:f2}"));
                    psv.Unit = unitMeters;
                });
                ifcPropertySet.HasProperties.Add(blackSurface);

                var bottomElevation = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "05 Отметка дна колодца";
                    psv.Description = "Отметка дна колодца";
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{vertexInfo.m_dElevation:f2}"));
                    psv.Unit = unitMeters;
                });
                ifcPropertySet.HasProperties.Add(bottomElevation);

                var depthProperty = model.Instances.New<IfcPropertySingleValue>(psv =>
                {
                    psv.Name = "06 Глубина";
                    psv.Description = "Глубина";
                    // Depth is the top surface elevation minus the bottom elevation, the same
                    // value used as the well height in the geometry.
                    psv.NominalValue = new IfcLengthMeasure(FormattableString.Invariant($"{(vertexInfo.m_dRedSurface-vertexInfo.m_dElevation):f2}"));
                    psv.Unit = unitMeters;
                });
                ifcPropertySet.HasProperties.Add(depthProperty);

                model.Instances.New<IfcRelDefinesByProperties>(rdbp =>
                {
                    rdbp.Name = "Property Association";
                    rdbp.Description = "IfcPropertySet associated to vertex";
                    rdbp.RelatedObjects.Add(vertex);
                    rdbp.RelatingPropertyDefinition = ifcPropertySet;
                });
                txn.Commit();
                return vertex;
            }
        }

        /// <summary>
        /// Adds one property set per semantic group, with each key and value written as a text
        /// property, and links each set to ifcObj. It opens no transaction, so every call must
        /// happen inside the caller's open transaction.
        /// </summary>
        private void ApplyProperties(IfcStore model, IfcProduct ifcObj, IEnumerable<SemanticsInfo> props)
        {
            foreach (var semanticGroup in props)
            {
                // The group name is used both as the set name and as its description.
                var ifcSemanticsSet = model.Instances.New<IfcPropertySet>(
                    ps =>
                    {
                        ps.Name = semanticGroup.GroupName;
                        ps.Description = semanticGroup.GroupName;
                    });
                // An empty group still produces an empty property set and its relationship.
                foreach (var property in semanticGroup.PropertySet)
                {
                    var itemProp = model.Instances.New<IfcPropertySingleValue>(psv =>
                    {
                        psv.Name = property.Key;
                        psv.Description = property.Key;
                        psv.NominalValue = new IfcText(property.Value);
                    });
                    ifcSemanticsSet.HasProperties.Add(itemProp);
                }

                // A separate relationship is created for each group, so an object with three
                // groups gets three property set associations.
                model.Instances.New<IfcRelDefinesByProperties>(rdbp =>
                {
                    rdbp.Name = "Property Association";
                    rdbp.Description = "Semantics associated to object";
                    rdbp.RelatedObjects.Add(ifcObj);
                    rdbp.RelatingPropertyDefinition = ifcSemanticsSet;
                });

            }
        }
    }
}
