/*
 * Runs one Revit command that fills room finish quantities into parameters, with every model
 * change made inside one manual transaction. A modal dialog can cancel the run or turn on drawing
 * of the finishes. With the transaction open, tile and splash walls stop bounding rooms and
 * casework type names are copied into 'CASK SKU Number'. A wall-finish pass then mitres room
 * walls, builds a thin solid on each planar wall face, cuts out openings, bath fixtures, splashes,
 * run-ups and kitchen casework, and sums what is left into 'Wall Finish Area'. Slab edges and
 * countertops then get room numbers and areas, and a baseboard pass sums board lengths into
 * 'Baseboard Length'. After walls are reset to Abut and unplaced or zero-area rooms are deleted,
 * the transaction commits, named schedules are opened and the collected failures are shown in one
 * dialog.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;


using System.Windows.Controls;

using Microsoft.Office.Interop.Excel;
using System.Collections;
using System.Security.Policy;
using System.IO;
using utilities;
using DataTable = System.Data.DataTable;

using System.Windows;

using System.Text;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Runtime.Remoting.Messaging;
using Document = Autodesk.Revit.DB.Document;
using cymeDex.DynamoMelbetec;

using System.Runtime.ConstrainedExecution;
using Autodesk.Revit.DB.Visual;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

using System.Reflection;
using System.Timers;
using Autodesk.Revit.DB.ExtensibleStorage;
using Group = Autodesk.Revit.DB.Group;
using System.Drawing;
using Material = Autodesk.Revit.DB.Material;
using Color = Autodesk.Revit.DB.Color;
using Rectangle = System.Drawing.Rectangle;


namespace cymeDex
{
    /// <summary>
    /// Manual transaction mode leaves opening and committing the transaction to Execute. All passes
    /// share the one transaction started below, so the single rollback path (the tub error in the
    /// wall finish pass) discards every change made up to that point.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class dynamoMelbetec : IExternalCommand
    {
        /// <summary>
        /// Only Execute writes this flag, setting it to true when the dialog toggle is checked. It
        /// gates two outputs: tessellating wall finish faces with the red material, and placing
        /// baseboard solids as DirectShape elements. Quantities are computed and written whether or
        /// not it is set.
        /// </summary>
        public bool showWallFinishandBaseboard = false; 
        /// <summary>
        /// Returns Cancelled when the dialog returns false, Failed after rolling back when a garden
        /// or standard tub cannot be subtracted from a bath wall finish solid, and Succeeded
        /// otherwise, including runs where failures were collected and shown as warnings.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Autodesk.Revit.UI.UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Autodesk.Revit.DB.Document doc = uidoc.Document;
            // Obtener la vista activa
            Autodesk.Revit.DB.View view = doc.ActiveView;
            // Collects warning text only at the end of the run; it is shown only if mensaje was
            // set by one of the passes.
            StringBuilder dialogMessage = new StringBuilder();
            // A single helper instance serves every pass, so every shared parameter, solid,
            // centroid, room-containment and tessellation call below goes through this object.
            quariTorUtilities quariTorUtilities = new quariTorUtilities();

            //Opcion de colocar wall finish y baseboards
            DynamoMelbetec.dynamojulio dynamoMelbetec = new DynamoMelbetec.dynamojulio();
            // ShowDialog blocks until the window closes, so nothing below runs while the user is
            // still choosing options.
            dynamoMelbetec.ShowDialog();

            // Only an explicit false result cancels. No transaction has been started yet, so
            // returning here leaves the model untouched.
            if (dynamoMelbetec.DialogResult == false)
            {
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            // IsChecked is a nullable bool; comparing with true treats an indeterminate toggle the
            // same as an unchecked one.
            if (dynamoMelbetec.ToggleSeltevik.IsChecked == true)
            {
                showWallFinishandBaseboard= true;
            }

            // Crear la transacción
            Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc, "DynamoScriptsAtOnce");
            // From here until Commit every model edit belongs to this transaction. Opening the
            // schedules and showing the warning dialog come after Commit and are not part of it.
            transaction.Start();
            // Set to true whenever any failure list below gets an entry; it alone decides whether
            // the warning dialog appears at the end.
            bool mensaje = false;
            // Failure lists, each holding (room number, element id) pairs: results for baseboards
            // that could not be built, results2 for wall finish solids that could not be extruded
            // or intersected, results3 for casework solids that could not be read, results4 for
            // faces that could not be tessellated, and resultsCaseworks for fillers with no room.
            List<System.Tuple<string, string>> results = new List<System.Tuple<string, string>>();
            List<System.Tuple<string, string>> results2 = new List<System.Tuple<string, string>>();
            List<System.Tuple<string, string>> results3 = new List<System.Tuple<string, string>>();
            List<System.Tuple<string, string>> results4 = new List<System.Tuple<string, string>>();
            List<System.Tuple<string, string>> resultsCaseworks = new List<System.Tuple<string, string>>();

            // Called before any parameter is looked up by name. Every later write checks for null
            // and skips silently, so an element without the named parameter keeps its value and
            // raises no warning.
            quariTorUtilities.createShareParameters(doc);

            // The category filter has no WhereElementIsNotElementType, so wall types whose names
            // match are returned along with placed walls. The lowercase comparison matches 'Wall
            // Tile' or 'Side Splash' in any letter case.
            List<Autodesk.Revit.DB.Element> wallTiles = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_Walls)
                .Where(x => x.Name.ToLower().Contains("wall tile") || x.Name.ToLower().Contains("side splash")).ToList();
            if (wallTiles.Any())
            {
                foreach (var wallTile in wallTiles)
                {
                    // Room Bounding is turned off on every match that has it; elements without it
                    // are skipped.
                    var roomBoundingParam =  wallTile.get_Parameter(BuiltInParameter.WALL_ATTR_ROOM_BOUNDING);
                    if (roomBoundingParam != null)
                    {
                        // Room Bounding is a yes/no integer parameter, so 0 means No; after this
                        // the wall no longer splits or bounds rooms.
                        roomBoundingParam.Set(0);
                    }
                }
            }
            // Regenerating here lets rooms recompute their boundaries without the tile and splash
            // walls before any room geometry is calculated below; without it the rooms could still
            // be bounded by those thin walls.
            doc.Regenerate();
            // Only placed casework instances are collected; types are excluded, so each type is
            // reached through an instance that uses it.
            List<Element> instances = new FilteredElementCollector(doc)
                                        .OfCategory(BuiltInCategory.OST_Casework)
                                        .WhereElementIsNotElementType()
                                        .ToList();
            if (instances.Any())
            {
                var processedTypeNames = new List<string>();
                foreach (var instance in instances)
                {
                    
                    // Casework elements that are not family instances are skipped, since only
                    // FamilyInstance gives access to a type through Symbol.
                    if (instance is FamilyInstance inst)
                    {
                        var familySymbol = inst.Symbol; // Obtener el tipo de familia del elemento
                        // processedTypeNames allows one write per type name, so when types of different
                        // families share a name, only the first one met is written.
                        if (!processedTypeNames.Contains(familySymbol.Name))
                        {
                           
                            // The parameter is read from the type, not the instance, so one write
                            // sets the value for every instance of that type.
                            var param = familySymbol.LookupParameter("CASK SKU Number");
                            if (param != null)
                            {
                                param.Set(familySymbol.Name);
                            }

                            // The name is recorded even when the type lacks the parameter, so a
                            // type without it is checked only once.
                            processedTypeNames.Add(familySymbol.Name);
                        }
                        
                    }
                    
                }
            }

            // Base distance in Revit internal units (feet). The wall finish pass scales it: the
            // finish slab is 0.1 ft deep, openings are extruded 1 ft each way (×10), casework 0.3
            // ft each way (×3), fillers 2.5 ft (×25), and fixture side faces 0.15 ft (×1.5).
            double tolerance = 0.1;

            // Every material in the model is collected once; the reuse check and the 'Default
            // Wall' lookup below both search this list.
            List<Autodesk.Revit.DB.Element> mats = new FilteredElementCollector(doc).OfClass(typeof(Material)).ToElements().ToList();
            Autodesk.Revit.DB.Material targetmat = null;
            // An existing 'Quaritor wallFinish Material' is reused, so the creation branch runs
            // only on a model that lacks it.
            if (mats.Any(x => x.Name == "Quaritor wallFinish Material"))
            {
                // Any() has already confirmed a match, so First() cannot throw here; the cast only
                // fails if the named element is not a Material.
                var mat = mats.Where(x => x.Name == "Quaritor wallFinish Material").First() as Autodesk.Revit.DB.Material;
                if (mat != null)
                {
                    targetmat = mat;
                }
            }
            else
            {
                // 'Default Wall' is the only source for the new material's appearance. If it is
                // missing, or has no appearance asset, targetmat stays null: finish areas are
                // still summed, but no face is tessellated.
                Autodesk.Revit.DB.Element material = mats.FirstOrDefault(x => x.Name == "Default Wall");
                if (material != null)
                {
                    var simpleMaterial = material as Autodesk.Revit.DB.Material;
                    if (simpleMaterial != null)
                    {
                        // GetElement returns null for an invalid asset id, which leaves targetmat
                        // null and skips creation.
                        var appAssetElem = doc.GetElement(simpleMaterial.AppearanceAssetId) as AppearanceAssetElement;
                        if (appAssetElem != null)
                        {
                            // Duplicate the AppearanceAssetElement to not affect the old assets.
                            AppearanceAssetElement decoAssetElem = appAssetElem.Duplicate("WallFinishDirectShape");

                            // Create new material.
                            Element emptymat = doc.GetElement(Material.Create(doc, "Quaritor wallFinish Material"));
                            Material mat = emptymat as Material;
                            if (mat != null)
                            {
                                // Color sets the material's shading colour in views; the render
                                // appearance is set separately below through the duplicated asset.
                                mat.Color = new Autodesk.Revit.DB.Color(255, 0, 0);

                                // Assign the AppearanceAssetElement to the Material
                                mat.AppearanceAssetId = decoAssetElem.Id;

                                // Edit the Appearance of an Asset

                                // Check if the material is an AppearanceAssetElement
                                Element appearanceElement = doc.GetElement(mat.AppearanceAssetId);
                                // The asset element is read back through the material's own id, so
                                // the edit below changes the duplicate and not the asset of
                                // 'Default Wall'.
                                if (appearanceElement is AppearanceAssetElement appearanceAssetElement)
                                {
                                    // Start an AppearanceAssetEditScope
                                    AppearanceAssetEditScope scope = new AppearanceAssetEditScope(doc);

                                    // Open the material for editing
                                    Autodesk.Revit.DB.Visual.Asset asset = scope.Start(mat.AppearanceAssetId);

                                    // Get the parameter for the main color (Diffuse)
                                    AssetProperty colorProperty = asset.FindByName("generic_diffuse");

                                    // Check if the parameter is of the correct type
                                    if (colorProperty is AssetPropertyDoubleArray4d colorPropertyDoubleArray4D)
                                    {
                                        // Set the color to Red (RGB: 255, 0, 0)
                                        colorPropertyDoubleArray4D.SetValueAsColor(new Color(255, 0, 0));

                                        // Commit the changes
                                        scope.Commit(true);
                                        // targetmat is set only when 'generic_diffuse' exists as a
                                        // four-component colour property. Otherwise the material
                                        // is still created but this run draws nothing, and on the
                                        // next run the name check reuses that material as it is.
                                        targetmat = mat;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            // Define boundary options
            SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();
            // Finish location measures room boundaries at the finish face of walls rather than at
            // wall centre or core, so extrusions start from the surface a finish would cover.
            options.SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish;

            // Obtain spatial elements (assuming these are rooms)
            List<SpatialElement> spatialElements = new FilteredElementCollector(doc)
                .OfClass(typeof(SpatialElement))
                .WhereElementIsNotElementType()
                .Cast<SpatialElement>()
                .Where(x => x.Category.Name == "Rooms" && x.Location != null && x.Area != 0)
                .ToList();

            // spatialElements holds only placed, enclosed rooms (area not zero), matched by the
            // category name 'Rooms' as Revit reports it. Every later pass reuses it.
            if (spatialElements.Any())
            {
                // Iterate over each spatial element
                foreach (var spatialElement in spatialElements)
                {
                    // A new calculator is built for each room from the shared options; the same
                    // calculator is used for both geometry calculations of this room.
                    var spatialElementCalculator = new SpatialElementGeometryCalculator(doc, options);

                    // A spatial element that is not a Room gives null and the whole room body is
                    // skipped.
                    var room = spatialElement as Autodesk.Revit.DB.Architecture.Room;

                    // Running total of finish area for this room, in square feet; it is written to
                    // 'Wall Finish Area' after all faces of the room are handled.
                    double wallfinishroom = 0;
                    if (room != null)
                    {
                        var param = room.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                        // Stays empty when the room number parameter is missing; it is used only
                        // as the first item of failure tuples.
                        string roomNumber = string.Empty;
                        if (param != null)
                        {
                            roomNumber = param.AsString();
                        }
                        // Calculate the boundary geometry of the spatial element
                        SpatialElementGeometryResults geometryResults = spatialElementCalculator.CalculateSpatialElementGeometry(room);

                        // The room's closed solid; its faces are mapped back to bounding elements
                        // through GetBoundaryFaceInfo.
                        Solid roomSolid = geometryResults.GetGeometry();

                        foreach (Face face in roomSolid.Faces)
                        {
                            IList<SpatialElementBoundarySubface> subfaceList = geometryResults.GetBoundaryFaceInfo(face);
                            foreach (SpatialElementBoundarySubface subface in subfaceList)
                            {
                                // Side subfaces are the vertical boundary pieces; floor and
                                // ceiling subfaces are not walls and are ignored.
                                if (subface.SubfaceType == SubfaceType.Side) 
                                {
                                    // The pattern match skips boundaries hosted by anything other
                                    // than a wall, such as room separation lines or columns.
                                    if (doc.GetElement(subface.SpatialBoundaryElement.HostElementId) is Autodesk.Revit.DB.Wall wall)
                                    {
                                        // castear cada pared
                                        Autodesk.Revit.DB.LocationCurve locationCurve =
                                            wall.Location as Autodesk.Revit.DB.LocationCurve;
                                        if (locationCurve != null)
                                        {
                                            // Both ends of each bounding wall are set to Miter.
                                            // This first loop only changes joins; the room solid
                                            // is measured again after regeneration.
                                            locationCurve.set_JoinType(0, JoinType.Miter); // Comienzo
                                            locationCurve.set_JoinType(1, JoinType.Miter); // Final
                                        }
                                    }
                                    
                                }
                            }
                            
                        }
                        // Regenerating applies the new joins so that the second geometry
                        // calculation sees mitred corners; measuring without it would return the
                        // pre-change faces.
                        doc.Regenerate();

                        // Second calculation with the same calculator; every face used for the
                        // finish comes from this solid, not the first one.
                        SpatialElementGeometryResults geometryResults2 = spatialElementCalculator.CalculateSpatialElementGeometry(room);
                        Solid roomSolid2 = geometryResults2.GetGeometry();

                        // Handled faces are remembered by wall and exact area, and only for the
                        // current room, so a wall face met again through another subface is
                        // measured once. A face of another wall with the same area is still
                        // measured.
                        List<Tuple<ElementId, double>> listOfAcceptedAreas = new List<Tuple<ElementId, double>>();
                        foreach (Face face in roomSolid2.Faces)
                        {
                            IList<SpatialElementBoundarySubface> subfaceList = geometryResults2.GetBoundaryFaceInfo(face);
                            foreach (SpatialElementBoundarySubface subface in subfaceList)
                            {
                                if (subface.SubfaceType == SubfaceType.Side)
                                {
                                    if (doc.GetElement(subface.SpatialBoundaryElement.HostElementId) is Autodesk.Revit.DB.Wall wall)
                                    {
                                        // Tile and splash walls are left out by name (either word,
                                        // any case); they were also made non-bounding at the start
                                        // of the command.
                                        if (wall.Name.ToLower().Contains("splash") || wall.Name.ToLower().Contains("tile"))
                                        {
                                             continue;
                                        }
                                        // The bounding face belongs to the wall, not the room
                                        // solid. Its outward normal points away from the wall into
                                        // the room, and every extrusion and direction test below
                                        // relies on that.
                                        var wallFace = subface.GetBoundingElementFace();

                                        // Verificar si la cara es planar
                                        if (wallFace is PlanarFace)
                                        {
                                            var planarWallFace = wallFace as PlanarFace;
                                            // Tuple equality compares both items by value, so a
                                            // face counts as handled only when both the wall id
                                            // and the exact area match an entry.
                                            if (!listOfAcceptedAreas.Contains(new Tuple<ElementId, double>(wall.Id, wallFace.Area)))
                                            {
                                                // Arguments are addRectOpenings, includeShadows,
                                                // includeEmbeddedWalls and
                                                // includeSharedEmbeddedInserts, so rectangular
                                                // openings, embedded walls and shared inserts are
                                                // returned, but shadows are not.
                                                var inserts = wall.FindInserts(true, false, true, true);
                                                Solid fullopeningsForWall = null;
                                                if (inserts.Any())
                                                {
                                                    foreach (var item in inserts)
                                                    {
                                                        var insert = doc.GetElement(item);
                                                        Autodesk.Revit.DB.FamilyInstance familyInstance = insert as Autodesk.Revit.DB.FamilyInstance;
                                                        XYZ vt = XYZ.Zero;
                                                        CurveLoop curveLoopTemp = null;
                                                        if (familyInstance != null)
                                                        {
                                                            // For a door or window instance the cutout loop and
                                                            // the cut direction come from the IFC helper; vt
                                                            // receives the direction.
                                                            curveLoopTemp =
                                                            Autodesk.Revit.DB.IFC.ExporterIFCUtils.GetInstanceCutoutFromWall(doc, wall, familyInstance, out vt);
                                                        }
                                                        else if (familyInstance == null)
                                                        {
                                                            var openning = insert as Autodesk.Revit.DB.Opening;
                                                            if (openning != null)
                                                            {
                                                                // For an Opening element the loop comes from the
                                                                // helper and the direction is taken as the wall face
                                                                // normal, since no direction is returned for it.
                                                                curveLoopTemp = quariTorUtilities.getCurveLoopFromOpennings(openning);
                                                                vt = planarWallFace.FaceNormal;
                                                            }
                                                        }
                                                        // An insert without a cutout loop, such as an embedded
                                                        // wall, is skipped.
                                                        if (curveLoopTemp == null)
                                                        {
                                                            continue;
                                                        }
                                                        
                                                        var curveLoopTempList = new List<CurveLoop>();
                                                        curveLoopTempList.Add(curveLoopTemp);
                                                        if (fullopeningsForWall == null)
                                                        {
                                                            // Crear la geometría del CurveLoop
                                                            Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, -vt, tolerance * 10);
                                                            Solid extrudedGeo2 = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, vt, tolerance * 10);

                                                            fullopeningsForWall = BooleanOperationsUtils.ExecuteBooleanOperation(extrudedGeo, extrudedGeo2, BooleanOperationsType.Union);
                                                        }
                                                        else if (fullopeningsForWall != null)
                                                        {
                                                            Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, -vt, tolerance * 10);
                                                            Solid extrudedGeo2 = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, vt, tolerance * 10);
                                                            var tempUnion = BooleanOperationsUtils.ExecuteBooleanOperation(extrudedGeo, extrudedGeo2, BooleanOperationsType.Union);

                                                            // Each further insert's block is added to the
                                                            // running union, so a single Difference later
                                                            // removes all openings of the wall at once.
                                                            fullopeningsForWall = BooleanOperationsUtils.ExecuteBooleanOperation(fullopeningsForWall, tempUnion, BooleanOperationsType.Union);
                                                        }
                                                    }
                                                }

                                                Solid groupedSolids = null;
                                                try
                                                {
                                                    // The wall face's edge loops are extruded 0.1 ft
                                                    // along its normal, into the room, giving a thin
                                                    // slab whose back face is the wall surface. Example:
                                                    // a 10 × 8 ft face gives a 10 × 8 × 0.1 ft slab.
                                                    groupedSolids = GeometryCreationUtilities.CreateExtrusionGeometry(planarWallFace.GetEdgesAsCurveLoops(), planarWallFace.FaceNormal, tolerance);
                                                }
                                                catch
                                                {
                                                    // On failure the pair (room, wall) is recorded and
                                                    // the face is marked handled, so another subface of
                                                    // the same face does not try again; processing
                                                    // continues with the next subface.
                                                    results2.Add(new Tuple<string, string>(roomNumber, wall.Id.ToString()));
                                                    mensaje = true;
                                                    listOfAcceptedAreas.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));
                                                    continue;
                                                }
                                                try
                                                {
                                                    // Intersecting with the room solid trims the slab to
                                                    // the part inside this room, so where a wall
                                                    // continues past the room the slab stops at the room
                                                    // boundary.
                                                    groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(roomSolid2, groupedSolids, BooleanOperationsType.Intersect);
                                                }
                                                catch
                                                {
                                                    results2.Add(new Tuple<string, string>(roomNumber, wall.Id.ToString()));
                                                    mensaje = true;
                                                    listOfAcceptedAreas.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));
                                                    continue;
                                                }
                                                if (fullopeningsForWall != null) 
                                                {
                                                    // Openings are removed only when at least one insert
                                                    // gave a cutout loop; otherwise the slab is kept
                                                    // whole.
                                                    groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, fullopeningsForWall, BooleanOperationsType.Difference);
                                                }

                                                // Bath rooms: splashes, tubs, showers and surrounds
                                                // are removed from the finish slab. Splash items
                                                // come from the Slab Edges category, and
                                                // their name must contain both 'splash' and
                                                // 'vanity', in any case.
                                                if (room.Name.ToLower().Contains("bath"))
                                                {
                                                    //Buscar clampers lokis que puedan estar tocando y borrarlos: 
                                                    var clampers = new FilteredElementCollector(doc)
                                                                .OfCategory(BuiltInCategory.OST_EdgeSlab)
                                                                .WhereElementIsNotElementType()
                                                                .Where(x => x.Name.ToLower().Contains("splash") && x.Name.ToLower().Contains("vanity"))
                                                                .ToList();
                                                    // Every matching slab edge in the model is tested,
                                                    // but only items whose centroid the helper places
                                                    // inside this room are cut from its finish.
                                                    foreach (var item in clampers)
                                                    {
                                                        var itemCentroid = quariTorUtilities.getCentroidFromElement(item);
                                                        var insideRoom = quariTorUtilities.isElementInsideRoom(room, itemCentroid);
                                                        if (insideRoom) 
                                                        {
                                                            // Obtén el Solid del elemento
                                                            Solid itemSolid = quariTorUtilities.getSolidFromElement(item);

                                                            // Items whose solid the helper cannot produce are
                                                            // skipped without a warning.
                                                            if (itemSolid == null)
                                                            {
                                                                continue;
                                                            }
                                                            // Obtén las caras del Solid
                                                            FaceArray faces = itemSolid.Faces;
                                                            var ignorefaces = new List<Solid>();
                                                            var facesToIgnore = new List<Solid>();
                                                            foreach (Face face2 in faces)
                                                            {
                                                                // Intenta convertir el Face a PlanarFace
                                                                PlanarFace planarFace = face2 as PlanarFace;
                                                                if (planarFace != null)
                                                                {
                                                                    // Obtén el vector normal de la cara
                                                                    XYZ normal = planarFace.FaceNormal;
                                                                    // Only faces whose normal Z is exactly −1, the flat
                                                                    // undersides, are used. Each is extruded 5 ft
                                                                    // straight down, so the region below the item is cut
                                                                    // from the finish.
                                                                    if (normal.Z == -1)
                                                                    {
                                                                        // Crear la geometría del CurveLoop
                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face2.GetEdgesAsCurveLoops(), normal, 5);
                                                                        ignorefaces.Add(extrudedGeo);
                                                                    }

                                                                }
                                                            }
                                                            if (ignorefaces.Any())
                                                            {
                                                                foreach (var faceToIgnore in ignorefaces)
                                                                {
                                                                    // For each 5 ft block, its vertical side faces are
                                                                    // collected with their areas and sorted smallest
                                                                    // first. RemoveRange needs at least two entries and
                                                                    // drops the two smallest; for a box those are the
                                                                    // short ends.
                                                                    var lateralFaces = new List<Tuple<Autodesk.Revit.DB.Face, double>>();
                                                                    foreach (Face face2 in faceToIgnore.Faces)
                                                                    {
                                                                        // Intenta convertir el Face a PlanarFace
                                                                        PlanarFace planarFace = face2 as PlanarFace;
                                                                        if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                        {
                                                                            lateralFaces.Add(new Tuple<Autodesk.Revit.DB.Face, double>(face2, face2.Area));
                                                                        }
                                                                    }
                                                                    lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                    lateralFaces.RemoveRange(0, 2);

                                                                    // Example: a 6 ft long, 0.1 ft thick splash gives a
                                                                    // block with two 30 sq ft sides (6 × 5) and two 0.5
                                                                    // sq ft ends (0.1 × 5). After the two ends are
                                                                    // dropped, only the long sides are extruded 0.15 ft
                                                                    // outward, widening the cut past the block on those
                                                                    // sides.
                                                                    foreach (var lateralFace in lateralFaces)
                                                                    {
                                                                        var face1 = lateralFace.Item1;
                                                                        var planarFace = face1 as PlanarFace;
                                                                        if (planarFace != null)
                                                                        {
                                                                            Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), planarFace.FaceNormal, tolerance * 1.5);
                                                                            facesToIgnore.Add(extrudedGeo);
                                                                        }
                                                                    }
                                                                }
                                                                // The down blocks and the side extrusions are united
                                                                // into one solid so that a single Difference removes
                                                                // them all from the finish slab.
                                                                Solid acumfacesToIgnore = null;
                                                                foreach (var item2 in ignorefaces)
                                                                {
                                                                    if (acumfacesToIgnore == null)
                                                                    {
                                                                        acumfacesToIgnore = item2;
                                                                    }
                                                                    else if (acumfacesToIgnore != null)
                                                                    {
                                                                        acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                    }
                                                                }
                                                                foreach (var item2 in facesToIgnore)
                                                                {
                                                                    if (acumfacesToIgnore == null)
                                                                    {
                                                                        acumfacesToIgnore = item2;
                                                                    }
                                                                    else if (acumfacesToIgnore != null)
                                                                    {
                                                                        acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                    }
                                                                }
                                                                groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, acumfacesToIgnore, BooleanOperationsType.Difference);
                                                            }
                                                        }
                                                        
                                                    }
                                                    // Tubs are found by name: it must contain 'tub' and
                                                    // either 'garden' or 'standard'. The collector runs
                                                    // again for every wall face of every bath room.
                                                    var bathTubsGarden = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                                   .Cast<FamilyInstance>().Where(x => x.Name.ToLower().Contains("tub") &&
                                                                                                      (x.Name.ToLower().Contains("garden") ||
                                                                                                       x.Name.ToLower().Contains("standard"))).ToList();
                                                    if (bathTubsGarden.Any())
                                                    {
                                                        foreach (var item in bathTubsGarden)
                                                        {
                                                            // The tub must stand in some room named 'bath', not
                                                            // necessarily the current one; Room can be null for
                                                            // instances outside any room.
                                                            if (item.Room != null && item.Room.Name.ToLower().Contains("bath"))
                                                            {
                                                                var bathtub = quariTorUtilities.getSolidFromElement(item);
                                                                if (bathtub != null)
                                                                {
                                                                    try
                                                                    {
                                                                        groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, bathtub, BooleanOperationsType.Difference);

                                                                    }
                                                                    catch
                                                                    {
                                                                        // A failed subtraction is not recorded as a warning:
                                                                        // the whole transaction is rolled back, so no pass
                                                                        // keeps any change and the command returns Failed.
                                                                        TaskDialog.Show("Revit exception", "TBR-01: Tub garden/standard is not properly aligned to the bath wall");
                                                                        transaction.RollBack();
                                                                        return Autodesk.Revit.UI.Result.Failed;
                                                                    }


                                                                }

                                                            }
                                                        }


                                                    }

                                                    // Showers must have 'shower' and either 'tile' or
                                                    // 'surround' in the name, in any case.
                                                    var bathShowers = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                                   .Cast<FamilyInstance>().Where(x => x.Name.ToLower().Contains("shower") &&
                                                                                                      (x.Name.ToLower().Contains("tile") ||
                                                                                                       x.Name.ToLower().Contains("surround"))).ToList();
                                                    if (bathShowers.Any())
                                                    {
                                                        foreach (var item in bathShowers)
                                                        {
                                                            if (item.Room != null && item.Room.Name.ToLower().Contains("bath"))
                                                            {
                                                                var shower = quariTorUtilities.getSolidFromElement(item);
                                                                if (shower == null)
                                                                {
                                                                    continue;
                                                                }
                                                                // As with the slab edges, vertical planar faces are
                                                                // sorted by area and the two smallest are dropped;
                                                                // this needs at least two side faces.
                                                                var lateralFaces = new List<Tuple<Autodesk.Revit.DB.PlanarFace, double>>();
                                                                foreach (Face face2 in shower.Faces)
                                                                {
                                                                    // Intenta convertir el Face a PlanarFace
                                                                    PlanarFace planarFace = face2 as PlanarFace;
                                                                    if (planarFace != null)
                                                                    {
                                                                        if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                        {
                                                                            lateralFaces.Add(new Tuple<Autodesk.Revit.DB.PlanarFace, double>(planarFace, face2.Area));
                                                                        }

                                                                    }
                                                                }
                                                                lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                lateralFaces.RemoveRange(0, 2);

                                                                foreach (var lateralFace in lateralFaces)
                                                                {
                                                                    var face1 = lateralFace.Item1;
                                                                    Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), face1.FaceNormal, tolerance * 1.5);

                                                                    // Each remaining side face is extruded 0.15 ft
                                                                    // outward and merged into the shower solid, so the
                                                                    // area cut from the finish reaches slightly past its
                                                                    // long sides.
                                                                    shower = BooleanOperationsUtils.ExecuteBooleanOperation(shower, extrudedGeo, BooleanOperationsType.Union);

                                                                }

                                                                groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, shower, BooleanOperationsType.Difference);
                                                            }
                                                        }

                                                    }
                                                    // Surrounds must have 'bath' and either 'surround'
                                                    // or 'tile' in the name; they are widened the same
                                                    // way as showers before being subtracted.
                                                    var bathSurrounds = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                            .Cast<FamilyInstance>().Where(x => x.Name.ToLower().Contains("bath") &&
                                                                                               (x.Name.ToLower().Contains("surround") ||
                                                                                                x.Name.ToLower().Contains("tile"))).ToList();
                                                    if (bathSurrounds.Any())
                                                    {
                                                        foreach (var item in bathSurrounds)
                                                        {
                                                            if (item.Room != null && item.Room.Name.ToLower().Contains("bath"))
                                                            {
                                                                var surround = quariTorUtilities.getSolidFromElement(item);
                                                                if (surround == null)
                                                                {
                                                                    continue;
                                                                }
                                                                var lateralFaces = new List<Tuple<Autodesk.Revit.DB.PlanarFace, double>>();
                                                                foreach (Face face2 in surround.Faces)
                                                                {
                                                                    // Intenta convertir el Face a PlanarFace
                                                                    PlanarFace planarFace = face2 as PlanarFace;
                                                                    if (planarFace != null)
                                                                    {
                                                                        if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                        {
                                                                            lateralFaces.Add(new Tuple<Autodesk.Revit.DB.PlanarFace, double>(planarFace, face2.Area));
                                                                        }

                                                                    }
                                                                }
                                                                lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                lateralFaces.RemoveRange(0, 2);

                                                                foreach (var lateralFace in lateralFaces)
                                                                {
                                                                    var face1 = lateralFace.Item1;
                                                                    Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), face1.FaceNormal, tolerance * 1.5);

                                                                    surround = BooleanOperationsUtils.ExecuteBooleanOperation(surround, extrudedGeo, BooleanOperationsType.Union);

                                                                }
                                                                groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, surround, BooleanOperationsType.Difference);
                                                            }
                                                        }

                                                    }

                                                }

                                                // Kitchens repeat the slab edge treatment used for
                                                // bath splashes, but with slab edges whose name
                                                // contains 'run-up'.
                                                if (room.Name.ToLower().Contains("kitchen"))
                                                {
                                                    //Buscar clampers lokis que puedan estar tocando y borrarlos: 
                                                    var clampers = new FilteredElementCollector(doc)
                                                                .OfCategory(BuiltInCategory.OST_EdgeSlab)
                                                                .WhereElementIsNotElementType()
                                                                .Where(x => x.Name.ToLower().Contains("run-up")).ToList();
                                                    foreach (var item in clampers)
                                                    {
                                                        var itemCentroid = quariTorUtilities.getCentroidFromElement(item);
                                                        var insideRoom = quariTorUtilities.isElementInsideRoom(room, itemCentroid);
                                                        if (insideRoom)
                                                        {
                                                            // Obtén el Solid del elemento
                                                            Solid itemSolid = quariTorUtilities.getSolidFromElement(item);
                                                            if (itemSolid == null)
                                                            {
                                                                continue;
                                                            }
                                                            // Obtén las caras del Solid
                                                            FaceArray faces = itemSolid.Faces;
                                                            var ignorefaces = new List<Solid>();
                                                            var facesToIgnore = new List<Solid>();
                                                            foreach (Face face2 in faces)
                                                            {
                                                                // Intenta convertir el Face a PlanarFace
                                                                PlanarFace planarFace = face2 as PlanarFace;
                                                                if (planarFace != null)
                                                                {
                                                                    // Obtén el vector normal de la cara
                                                                    XYZ normal = planarFace.FaceNormal;
                                                                    if (normal.Z == -1)
                                                                    {
                                                                        // Crear la geometría del CurveLoop
                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face2.GetEdgesAsCurveLoops(), normal, 5);
                                                                        ignorefaces.Add(extrudedGeo);
                                                                    }

                                                                }
                                                            }
                                                            if (ignorefaces.Any())
                                                            {
                                                                foreach (var faceToIgnore in ignorefaces)
                                                                {
                                                                    var lateralFaces = new List<Tuple<Autodesk.Revit.DB.Face, double>>();
                                                                    foreach (Face face2 in faceToIgnore.Faces)
                                                                    {
                                                                        // Intenta convertir el Face a PlanarFace
                                                                        PlanarFace planarFace = face2 as PlanarFace;
                                                                        if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                        {
                                                                            lateralFaces.Add(new Tuple<Autodesk.Revit.DB.Face, double>(face2, face2.Area));
                                                                        }
                                                                    }
                                                                    lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                    lateralFaces.RemoveRange(0, 2);

                                                                    foreach (var lateralFace in lateralFaces)
                                                                    {
                                                                        var face1 = lateralFace.Item1;
                                                                        var planarFace = face1 as PlanarFace;
                                                                        if (planarFace != null)
                                                                        {
                                                                            Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), planarFace.FaceNormal, tolerance * 1.5);
                                                                            facesToIgnore.Add(extrudedGeo);
                                                                        }
                                                                    }
                                                                }
                                                                Solid acumfacesToIgnore = null;
                                                                foreach (var item2 in ignorefaces)
                                                                {
                                                                    if (acumfacesToIgnore == null)
                                                                    {
                                                                        acumfacesToIgnore = item2;
                                                                    }
                                                                    else if (acumfacesToIgnore != null)
                                                                    {
                                                                        acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                    }
                                                                }
                                                                foreach (var item2 in facesToIgnore)
                                                                {
                                                                    if (acumfacesToIgnore == null)
                                                                    {
                                                                        acumfacesToIgnore = item2;
                                                                    }
                                                                    else if (acumfacesToIgnore != null)
                                                                    {
                                                                        acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                    }
                                                                }
                                                                groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, acumfacesToIgnore, BooleanOperationsType.Difference);
                                                            }

                                                        }

                                                    }

                                                    // Caseworks de la cocina
                                                    var caseworks = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                                   .Cast<FamilyInstance>().Where(x => x.Category.Id == new ElementId(BuiltInCategory.OST_Casework)).ToList();
                                                    if (caseworks.Any())
                                                    {
                                                        foreach (var casework in caseworks)
                                                        {
                                                            // Fillers are handled in a separate loop below with
                                                            // a deeper extrusion; here they are skipped.
                                                            if (casework.Symbol.Family.Name.ToLower().Contains("filler"))
                                                            {
                                                                continue;
                                                            }
                                                            var caseworkRoom = casework.Room;
                                                            if (caseworkRoom != null)
                                                            {
                                                                // The casework must be in a room whose name contains
                                                                // 'kitchen', in any case, not necessarily the room
                                                                // being processed.
                                                                if (caseworkRoom.Name.ToLower().Contains("kitchen"))
                                                                {
                                                                    Solid caseworkSolid = null;
                                                                    try
                                                                    {
                                                                        caseworkSolid = quariTorUtilities.getAcumSolidFromElement(casework);
                                                                    }
                                                                    catch
                                                                    {
                                                                        // A casework whose solid cannot be read is recorded
                                                                        // with its id in results3, and the current wall face
                                                                        // is marked handled.
                                                                        results3.Add(new Tuple<string, string>(roomNumber, casework.Id.ToString()));
                                                                        mensaje = true;
                                                                        listOfAcceptedAreas.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));
                                                                        continue;
                                                                    }
                                                                    var wallNormal = planarWallFace.FaceNormal;
                                                                    var frontFaces = new List<Tuple<Autodesk.Revit.DB.PlanarFace, double>>();
                                                                    if (caseworkSolid != null)
                                                                    {
                                                                        foreach (Face face2 in caseworkSolid.Faces)
                                                                        {
                                                                            PlanarFace planarFace = face2 as PlanarFace;
                                                                            // Kept faces are those whose normal is opposite the
                                                                            // wall face normal, so they face back toward this
                                                                            // wall. Casework not parallel to the wall has none
                                                                            // and is skipped by the check below.
                                                                            if (planarFace != null && planarFace.FaceNormal.IsAlmostEqualTo(-wallNormal))
                                                                            {
                                                                                frontFaces.Add(new Tuple<Autodesk.Revit.DB.PlanarFace, double>(planarFace, planarFace.Area));
                                                                            }
                                                                        }
                                                                        if (!frontFaces.Any())
                                                                        {
                                                                            continue;
                                                                        }
                                                                        // The largest such face is taken as the casework
                                                                        // outline against this wall.
                                                                        frontFaces = frontFaces.OrderByDescending(x => x.Item2).ToList();
                                                                        var frontFace = frontFaces[0].Item1;
                                                                        // The outline is extruded 0.3 ft (0.1 × 3) each way
                                                                        // and the two parts united, giving a 0.6 ft slab
                                                                        // that passes through the 0.1 ft finish slab where
                                                                        // the casework meets the wall.
                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(frontFace.GetEdgesAsCurveLoops(), wallNormal, tolerance * 3);
                                                                        Solid extrudedGeo2 = GeometryCreationUtilities.CreateExtrusionGeometry(frontFace.GetEdgesAsCurveLoops(), -wallNormal, tolerance * 3);
                                                                        caseworkSolid = BooleanOperationsUtils.ExecuteBooleanOperation(extrudedGeo, extrudedGeo2, BooleanOperationsType.Union);
                                                                        groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, caseworkSolid, BooleanOperationsType.Difference);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Fillers de la cocina
                                                    var fillerSolids = new List<Solid>();
                                                    if (caseworks.Any())
                                                    {
                                                        foreach (var filler in caseworks)
                                                        {
                                                            // Fillers with no room are recorded for the closing
                                                            // dialog, which lists only their ids.
                                                            if (filler.Symbol.Family.Name.ToLower().Contains("filler"))
                                                            {
                                                                var fillerRoom = filler.Room;
                                                                if (fillerRoom == null)
                                                                {
                                                                    resultsCaseworks.Add(new Tuple<string, string>(roomNumber, filler.Id.ToString()));
                                                                    mensaje = true;
                                                                }
                                                                else if (fillerRoom.Name.ToLower().Contains("kitchen"))
                                                                {
                                                                    // Unlike regular casework, this call has no
                                                                    // try/catch around it here.
                                                                    var fillerSolid = quariTorUtilities.getAcumSolidFromElement(filler);
                                                                    var wallNormal = planarWallFace.FaceNormal;
                                                                    var frontFaces = new List<Tuple<Autodesk.Revit.DB.PlanarFace, double>>();
                                                                    if (fillerSolid != null)
                                                                    {
                                                                        foreach (Face face2 in fillerSolid.Faces)
                                                                        {
                                                                            PlanarFace planarFace = face2 as PlanarFace;
                                                                            if (planarFace != null && planarFace.FaceNormal.IsAlmostEqualTo(-wallNormal))
                                                                            {
                                                                                frontFaces.Add(new Tuple<Autodesk.Revit.DB.PlanarFace, double>(planarFace, planarFace.Area));
                                                                            }
                                                                        }
                                                                        if (!frontFaces.Any())
                                                                        {
                                                                            continue;
                                                                        }
                                                                        frontFaces = frontFaces.OrderByDescending(x => x.Item2).ToList();
                                                                        var frontFace = frontFaces[0].Item1;
                                                                        // The filler's largest wall-facing face is extruded
                                                                        // 2.5 ft (0.1 × 25) along its own normal, toward the
                                                                        // wall, and subtracted at once. The extrusion is
                                                                        // also kept for the side-face step.
                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(frontFace.GetEdgesAsCurveLoops(), frontFace.FaceNormal, tolerance * 25);
                                                                        fillerSolids.Add(extrudedGeo);
                                                                        groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, extrudedGeo, BooleanOperationsType.Difference);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Only vertical faces of each filler extrusion that
                                                    // are not parallel to the wall are used, that is its
                                                    // sides. Each is extruded 2.5 ft both ways, giving a
                                                    // slab that reaches sideways from the filler.
                                                    var fillerSideSolids = new List<Solid>();
                                                    foreach (var fillerSolid in fillerSolids)
                                                    {
                                                        foreach (Face face2 in fillerSolid.Faces)
                                                        {
                                                            PlanarFace planarFace = face2 as PlanarFace;
                                                            if (planarFace != null)
                                                            {
                                                                if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                {
                                                                    if (!planarFace.FaceNormal.IsAlmostEqualTo(planarWallFace.FaceNormal) && !planarFace.FaceNormal.IsAlmostEqualTo(-planarWallFace.FaceNormal))
                                                                    {
                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(planarFace.GetEdgesAsCurveLoops(), planarFace.FaceNormal, tolerance * 25);
                                                                        Solid extrudedGeo2 = GeometryCreationUtilities.CreateExtrusionGeometry(planarFace.GetEdgesAsCurveLoops(), -planarFace.FaceNormal, tolerance * 25);
                                                                        fillerSideSolids.Add(BooleanOperationsUtils.ExecuteBooleanOperation(extrudedGeo, extrudedGeo2, BooleanOperationsType.Union));
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    var fillerIntersections = new List<Solid>();
                                                    // Every ordered pair of side slabs with i ≠ j is
                                                    // intersected, so each overlapping pair is handled
                                                    // twice and the two sides of one filler count as a
                                                    // pair too. Example: two fillers 3 ft apart have
                                                    // side slabs reaching 2.5 ft toward each other, so
                                                    // they overlap in the gap and that region is cut.
                                                    for (int i = 0; i < fillerSideSolids.Count; i++)
                                                    {
                                                        for (int j = 0; j < fillerSideSolids.Count; j++)
                                                        {
                                                            if (i != j)
                                                            {
                                                                var intersection = BooleanOperationsUtils.ExecuteBooleanOperation(fillerSideSolids[j], fillerSideSolids[i], BooleanOperationsType.Intersect);
                                                                // Only overlaps with non-zero volume are kept; slabs
                                                                // that do not meet give an empty solid.
                                                                if (intersection.Volume != 0)
                                                                {
                                                                    fillerIntersections.Add(intersection);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    foreach (var intersection in fillerIntersections)
                                                    {
                                                        groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, intersection, BooleanOperationsType.Difference);
                                                    }

                                                }

                                                // After all subtractions, the faces of the slab
                                                // whose normal is opposite the wall face normal lie
                                                // on the wall surface. Their combined area is the
                                                // finish area of this wall face.
                                                foreach (Face face2 in groupedSolids.Faces)
                                                {
                                                    // Intenta convertir el Face a PlanarFace
                                                    PlanarFace planarFace = face2 as PlanarFace;
                                                    if (planarFace != null)
                                                    {
                                                        // Obtén el vector normal de la cara
                                                        XYZ normal = planarFace.FaceNormal;
                                                        if (normal.IsAlmostEqualTo(-planarWallFace.FaceNormal))
                                                        {
                                                            // Drawing needs both the red material and the dialog
                                                            // toggle, but the area is added below in every case.
                                                            if (targetmat != null) 
                                                            {
                                                                if (showWallFinishandBaseboard)
                                                                {
                                                                    try
                                                                    {
                                                                        // A face that cannot be tessellated is recorded in
                                                                        // results4 and the face is marked handled; its area
                                                                        // is still added.
                                                                        quariTorUtilities.tessellateFace(face2, doc, targetmat);
                                                                    }
                                                                    catch 
                                                                    {
                                                                        results4.Add(new Tuple<string, string>(roomNumber, wall.Id.ToString()));
                                                                        mensaje = true;
                                                                        listOfAcceptedAreas.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));
                                                                    }
                                                                }
                                                            }
                                                            // Area is in square feet. Example: a 10 × 8 ft face
                                                            // with a 3 × 7 ft door cut out leaves 80 − 21 = 59
                                                            // sq ft.
                                                            wallfinishroom += face2.Area;
                                                        }
                                                    }
                                                }

                                                // The face is marked handled only after its area has
                                                // been added, so a later subface of the same wall
                                                // face with the same area is not counted twice.
                                                listOfAcceptedAreas.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));

                                            }

                                        }
                                    }
                                }
                            }
                        }
                        //wall finish
                        var wallFinishParam = room.LookupParameter("Wall Finish Area");
                        // The total is written as a double in internal units; a room without the
                        // parameter gets nothing and raises no warning.
                        if (wallFinishParam != null)
                        {
                            wallFinishParam.Set(wallfinishroom);
                        }
                        wallfinishroom = 0;

                        
                    }
                    
                    
                }
            
            
            }


            
            // All placed slab edges are collected once and used for assigning room numbers by name
            // below.
            var allSlabEdgeElements_BA = new FilteredElementCollector(doc)
                                        .OfCategory(BuiltInCategory.OST_EdgeSlab)
                                        .WhereElementIsNotElementType()
                                        .ToElements().ToList();

            // Unlike spatialElements, this list keeps placed rooms with zero area; the mirror
            // branch searches it.
            var allRooms_BA = new FilteredElementCollector(doc)
                                        .OfClass(typeof(SpatialElement))
                                        .Where(x => x.Category.Name == "Rooms" && x.Location != null)
                                        .ToList();

            // Bath rooms are picked by name in any case; their bounding-box centres are used by
            // the mirror branch.
            var filteredRooms_BA = allRooms_BA.Where(x => x.Name.ToLower().Contains("bath")).ToList();


            // The whole slab edge pass is skipped when there is no enclosed room.
            if (spatialElements.Any())
            {
                // Each slab edge gets a room number in 'Countertop Room Name',
                // chosen by name: splash, run-up or mirror. Items matching none of these keep
                // their value.
                foreach (var item in allSlabEdgeElements_BA)
                {
                    // May be null; each branch checks it before writing.
                    var countertopRoomNameParam = item.LookupParameter("Countertop Room Name");
                    // The branches are checked in order: a name that contains both 'splash' and
                    // 'run-up' is handled as a splash.
                    if (item.Name.ToLower().Contains("splash"))
                    {
                        // A splash gets the number of the first enclosed room that the helper says
                        // contains its centroid; the loop stops at that match.
                        var splashCentroid = quariTorUtilities.getCentroidFromElement(item);
                        Autodesk.Revit.DB.Architecture.Room splashRoom = null;
                        foreach (var realRoom in spatialElements)
                        {
                            var roomTemp = realRoom as Autodesk.Revit.DB.Architecture.Room;
                            if (roomTemp != null)
                            {
                                if (quariTorUtilities.isElementInsideRoom(roomTemp, splashCentroid))
                                {
                                    splashRoom = roomTemp;
                                    break;
                                }
                            }
                            
                        }
                        if (splashRoom != null)
                        {
                            var param = splashRoom.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                            if (param != null)
                            {
                                string value = param.AsString();
                                if (countertopRoomNameParam != null)
                                {
                                    countertopRoomNameParam.Set(value);
                                }
                            }
                        }

                    }
                    else if (item.Name.ToLower().Contains("run-up"))
                    {
                        if (countertopRoomNameParam != null) 
                        {
                            // Every run-up gets the same room: the last enclosed room in collector
                            // order whose name contains 'kitchen', since the loop does not stop at
                            // a match.
                            Autodesk.Revit.DB.Architecture.Room kitchenRoom = null;
                            foreach (var realRoom in spatialElements)
                            {
                                var roomTemp = realRoom as Autodesk.Revit.DB.Architecture.Room;
                                if (roomTemp != null)
                                {
                                    if (realRoom.Name.ToLower().Contains("kitchen"))
                                    {
                                        kitchenRoom = roomTemp;
                                    }
                                    
                                }
                                
                            }
                            // When no kitchen room exists, run-ups keep their current value.
                            if (kitchenRoom != null)
                            {
                                var param = kitchenRoom.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                                if (param != null)
                                {
                                    countertopRoomNameParam.Set(param.AsString());
                                }
                            }
                            
                        }
                    }
                    else if (item.Name.ToLower().Contains("mirror"))
                    {
                        // Mirrors are placed by comparing their centroid with room bounding boxes
                        // instead of the containment helper.
                        var mirrorCentroid = quariTorUtilities.getCentroidFromElement(item);
                        var bathroomCentroids = new List<Tuple<Autodesk.Revit.DB.Element, XYZ>>();

                        if (filteredRooms_BA.Any())
                        {
                            foreach (var room in filteredRooms_BA)
                            {
                                // Passing null gives the model-space box; the centre is the
                                // midpoint of its min and max corners.
                                BoundingBoxXYZ boundingBox = room.get_BoundingBox(null); // null significa que se usa el sistema de coordenadas del documento

                                XYZ centroid = (boundingBox.Min + boundingBox.Max) / 2;

                                bathroomCentroids.Add(new Tuple<Autodesk.Revit.DB.Element, XYZ>(room, centroid));

                            }

                        }

                        foreach (var candidateRoom in allRooms_BA)
                        {
                            var roomBoundingBox = candidateRoom.get_BoundingBox(null);
                            // Each room box is grown by 0.2 ft in X and Y; Z is not compared, so a
                            // room on any level above or below can match.
                            var toleranceBathmir = 0.2;
                            
                            var roomNumberParam = candidateRoom.get_Parameter(BuiltInParameter.ROOM_NUMBER);

                            // Every room whose grown box contains the mirror centroid writes its
                            // number, so when boxes overlap the last match in collector order
                            // wins.
                            if ((roomBoundingBox.Min.X - toleranceBathmir <= mirrorCentroid.X && roomBoundingBox.Min.Y - toleranceBathmir <= mirrorCentroid.Y) &&
                                (roomBoundingBox.Max.X + toleranceBathmir >= mirrorCentroid.X && roomBoundingBox.Max.Y + toleranceBathmir >= mirrorCentroid.Y))
                            {
                                // This check is case-sensitive and needs upper-case 'POWDER',
                                // unlike the lowercase 'bath' check below.
                                if (candidateRoom.Name.Contains("POWDER"))
                                {
                                    // Distances from the mirror centroid to each bath room box
                                    // centre are listed and sorted, nearest first.
                                    var bathroomDistances = new List<Tuple<double, Autodesk.Revit.DB.Element>>();
                                    foreach (var bathroom in bathroomCentroids)
                                    {
                                        var distance = mirrorCentroid.DistanceTo(bathroom.Item2);
                                        bathroomDistances.Add(new Tuple<double, Autodesk.Revit.DB.Element>(distance, bathroom.Item1));

                                    }
                                    bathroomDistances = bathroomDistances.OrderBy(x => x.Item1).ToList();
                                    var closestBathroom = bathroomDistances.FirstOrDefault()?.Item2;
                                    if (roomNumberParam != null && countertopRoomNameParam != null)
                                    {
                                        // The number written is that of the candidate room whose
                                        // name contains 'POWDER'.
                                        countertopRoomNameParam.Set( roomNumberParam.AsString());
                                    }
                                }
                                else if (candidateRoom.Name.ToLower().Contains("bath"))
                                {
                                    if (roomNumberParam != null && countertopRoomNameParam != null)
                                    {
                                        countertopRoomNameParam.Set(roomNumberParam.AsString());
                                    }
                                }
                                
                            }
                        }
                    }
                }
            }



            
            var allFloorElements_KI = new FilteredElementCollector(doc)
                                        .OfCategory(BuiltInCategory.OST_Floors)
                                        .WhereElementIsNotElementType()
                                        .ToElements().ToList();

            // Countertops are floors whose type name contains 'countertop', in any case.
            var countertopFloors_KI = allFloorElements_KI
                            .Where(x => x.Name.ToLower().Contains("countertop")).ToList();

            foreach (var item in countertopFloors_KI)
            {
                // Items whose combined solid is null are skipped entirely, including the room
                // assignment.
                var countertopSolid = quariTorUtilities.getAcumSolidFromElement(item);

                if (countertopSolid == null)
                {
                    continue;
                }
                foreach (Face face in countertopSolid.Faces)
                {
                    // Intenta convertir el Face a PlanarFace
                    PlanarFace planarFace = face as PlanarFace;
                    if (planarFace != null)
                    {
                        // Obtén el vector normal de la cara
                        XYZ normal = planarFace.FaceNormal;

                        // Only faces facing straight up (normal Z exactly 1) are measured.
                        if (normal.Z == 1)
                        {
                            var curveloops = face.GetEdgesAsCurveLoops();
                            foreach (var curveloop in curveloops)
                            {
                                // Outer boundary loops run counterclockwise about the face normal,
                                // while hole loops such as sink cutouts run clockwise, so only the
                                // outer outline is kept here.
                                if (curveloop.IsCounterclockwise(planarFace.FaceNormal))
                                {
                                    var tempList = new List<CurveLoop>();

                                    tempList.Add(curveloop);
                                    // Extruding the outline alone 1 ft up gives a solid whose top
                                    // face has the outline's full area, without any holes.
                                    Solid extrudedGeo1 = GeometryCreationUtilities.CreateExtrusionGeometry(tempList, planarFace.FaceNormal, 1);
                                    foreach (Face face2 in extrudedGeo1.Faces)
                                    {
                                        // Intenta convertir el Face a PlanarFace
                                        PlanarFace planarFace2 = face2 as PlanarFace;
                                        if (planarFace2 != null)
                                        {
                                            // Obtén el vector normal de la cara
                                            XYZ normal2 = planarFace2.FaceNormal;

                                            if (normal2.Z == 1)
                                            {
                                                var area = planarFace2.Area;
                                                // Only outlines over 1.5 sq ft are written, and a
                                                // later qualifying loop overwrites an earlier one.
                                                // Example: an 8 × 2 ft top writes 16 sq ft.
                                                if (area > 1.5)
                                                {
                                                    var countertopAreaParam = item.LookupParameter("Countertop Area");
                                                    if (countertopAreaParam != null)
                                                    {
                                                        countertopAreaParam.Set(area);

                                                    }
                                                }
                                            }
                                        }
                                    }

                                }

                            }
                            
                        }

                    }
                }
                var centroid = countertopSolid.ComputeCentroid();
                // Read once per countertop and written by each room that passes a test below.
                var countertopRoomNameParam = item.LookupParameter("Countertop Room Name");
                // Every enclosed room is tested against each countertop, and a later room that also
                // passes overwrites an earlier one.
                foreach (var realRoom in spatialElements)
                {
                    var roomNumberParam = realRoom.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                    // The room solid is computed again for each countertop and room pair with a
                    // new calculator.
                    var spatialElementCalculator = new SpatialElementGeometryCalculator(doc, options);

                    SpatialElementGeometryResults geometryResults = spatialElementCalculator.CalculateSpatialElementGeometry(realRoom);
                    Solid roomSolid2 = geometryResults.GetGeometry();
                    try
                    {
                        var intersectionSolid = BooleanOperationsUtils.ExecuteBooleanOperation(countertopSolid, roomSolid2, BooleanOperationsType.Intersect);
                        if (intersectionSolid != null) 
                        {
                            // The room wins when at least 60 % of the countertop's volume lies
                            // inside it. Example: a 2 cu ft countertop with 1.3 cu ft inside
                            // passes, since 1.3 ≥ 1.2.
                            if (intersectionSolid.Volume >= 0.6 * countertopSolid.Volume)
                            {
                                if (roomNumberParam != null && countertopRoomNameParam!= null)
                                {
                                    countertopRoomNameParam.Set(roomNumberParam.AsString());
                                }
                            }
                        }
                        

                    }
                    catch
                    {
                        // When the boolean intersection throws, the test falls back to whether the
                        // countertop centroid lies inside the room.
                        var countertopCentroid = countertopSolid.ComputeCentroid();
                        if (quariTorUtilities.isElementInsideRoom(realRoom as Autodesk.Revit.DB.Architecture.Room, countertopCentroid)) 
                        {
                            countertopRoomNameParam.Set(roomNumberParam.AsString());

                        }

                    }
                    
                }

            }

            

            //baseboards
            double offset = 0.1;
            double baseboardHeight = 0.4;
            // Running board length for the current room; it is written to 'Baseboard Length' and
            // reset to zero after each room.
            double length = 0;

            // All Room instances are collected; the check below keeps only placed rooms with
            // non-zero area, without the category name test used for spatialElements.
            var allRooms = new FilteredElementCollector(doc)
                                    .OfClass(typeof(SpatialElement))
                                    .Where(e => e is Autodesk.Revit.DB.Architecture.Room)
                                    .Cast<Autodesk.Revit.DB.Architecture.Room>()
                                    .ToList();

            if (allRooms.Any())
            {
                foreach (Autodesk.Revit.DB.Architecture.Room spatialElement in allRooms)
                {
                    if (spatialElement != null && spatialElement.Location != null && (spatialElement.Area != 0))
                    {
                        // Calcular la geometría del elemento espacial
                        var spatialElementCalculator = new SpatialElementGeometryCalculator(doc, options);
                        SpatialElementGeometryResults geometryResults = spatialElementCalculator.CalculateSpatialElementGeometry(spatialElement);

                        // Obtener el sólido resultante del límite del elemento espacial
                        Solid roomSolid = geometryResults.GetGeometry();
                        var centroidTemp = roomSolid.ComputeCentroid();

                        // The room's level is compared with each wall's base level so that only
                        // walls based on the room's level get a baseboard.
                        var elementLevel = spatialElement.Level;

                        var param = spatialElement.get_Parameter(BuiltInParameter.ROOM_NUMBER);
                        string roomNumber = string.Empty;
                        if (param != null)
                        {
                            roomNumber = param.AsString();
                        }

                        // Same per-room rule as in the wall finish pass: faces are told apart by
                        // wall and exact area.
                        List<Tuple<ElementId, double>> listOfAcceptedAreas2 = new List<Tuple<ElementId, double>>();

                        foreach (Face face in roomSolid.Faces)
                        {
                            IList<SpatialElementBoundarySubface> subfaceList = geometryResults.GetBoundaryFaceInfo(face);
                            foreach (SpatialElementBoundarySubface subface in subfaceList)
                            {
                                if (subface.SubfaceType == SubfaceType.Side)
                                {
                                    if (doc.GetElement(subface.SpatialBoundaryElement.HostElementId) is Autodesk.Revit.DB.Wall wall)
                                    {
                                        // A wall without a base constraint parameter is not
                                        // skipped by this test.
                                        var wallLevelParam = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                                        if (wallLevelParam != null)
                                        {
                                            if (wallLevelParam.AsElementId() != elementLevel.Id)
                                            {
                                                continue;
                                            }
                                        }
                                        if (wall.Name.ToLower().Contains("splash") || wall.Name.ToLower().Contains("tile"))
                                            {
                                                continue;
                                            }
                                        var wallFace = subface.GetBoundingElementFace();

                                        // Verificar si la cara es planar
                                        if (wallFace is PlanarFace)
                                        {
                                            var planarWallFace = wallFace as PlanarFace;
                                            if (!listOfAcceptedAreas2.Contains(new Tuple<ElementId, double>(wall.Id, wallFace.Area)))
                                                {
                                                    // Same insert search as in the wall finish pass;
                                                    // here openings are extruded offset × 10 = 1 ft each
                                                    // way.
                                                    var inserts = wall.FindInserts(true, false, true, true);
                                                    Solid fullopeningsForWall = null;
                                                if (inserts.Any())
                                                    {
                                                        foreach (var item in inserts)
                                                        {
                                                            var insert = doc.GetElement(item);
                                                            Autodesk.Revit.DB.FamilyInstance familyInstance = insert as Autodesk.Revit.DB.FamilyInstance;
                                                            XYZ vt = XYZ.Zero;
                                                            CurveLoop curveLoopTemp = null;
                                                            if (familyInstance != null)
                                                            {
                                                                curveLoopTemp =
                                                                Autodesk.Revit.DB.IFC.ExporterIFCUtils.GetInstanceCutoutFromWall(doc, wall, familyInstance, out vt);
                                                            }
                                                            else if (familyInstance == null)
                                                            {
                                                                var openning = insert as Autodesk.Revit.DB.Opening;
                                                                if (openning != null)
                                                                {
                                                                    curveLoopTemp = quariTorUtilities.getCurveLoopFromOpennings(openning);
                                                                    vt = planarWallFace.FaceNormal;
                                                                }
                                                            }
                                                            // An insert without a cutout loop, such as an embedded
                                                            // wall, is skipped.
                                                            if (curveLoopTemp == null)
                                                            {
                                                                continue;
                                                            }

                                                            var curveLoopTempList = new List<CurveLoop>();
                                                            curveLoopTempList.Add(curveLoopTemp);
                                                            if (fullopeningsForWall == null)
                                                            {
                                                                // Crear la geometría del CurveLoop
                                                                Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, -vt, offset * 10);
                                                                Solid extrudedGeo2 = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, vt, offset * 10);

                                                                fullopeningsForWall = BooleanOperationsUtils.ExecuteBooleanOperation(extrudedGeo, extrudedGeo2, BooleanOperationsType.Union);
                                                            }
                                                            else if (fullopeningsForWall != null)
                                                            {
                                                                Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, -vt, offset * 10);
                                                                Solid extrudedGeo2 = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopTempList, vt, offset * 10);
                                                                var tempUnion = BooleanOperationsUtils.ExecuteBooleanOperation(extrudedGeo, extrudedGeo2, BooleanOperationsType.Union);



                                                                fullopeningsForWall = BooleanOperationsUtils.ExecuteBooleanOperation(fullopeningsForWall, tempUnion, BooleanOperationsType.Union);
                                                            }
                                                        }
                                                    }

                                                    // The helper builds the board from the wall face,
                                                    // the room solid, the 0.4 ft height and the 0.1 ft
                                                    // offset; a null result is recorded in results and
                                                    // the face is marked handled.
                                                    var baseScirtingBoardSolid = quariTorUtilities.createSkirtingBoardSolidFromWall(planarWallFace, roomSolid, baseboardHeight, offset);
                                                    if (baseScirtingBoardSolid == null)
                                                        {
                                                            results.Add(new Tuple<string, string>(roomNumber, wall.Id.ToString()));

                                                            mensaje = true;
                                                            listOfAcceptedAreas2.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));
                                                            continue;
                                                        }

                                                    Solid groupedSolids = null;
                                                        // Openings such as doors are cut from the board;
                                                        // with none, the board is used as it is.
                                                        if (fullopeningsForWall != null) 
                                                        {
                                                            groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(baseScirtingBoardSolid, fullopeningsForWall, BooleanOperationsType.Difference);
                                                        }
                                                        else if (fullopeningsForWall == null) 
                                                        {
                                                            groupedSolids = baseScirtingBoardSolid;    
                                                        }

                                                        if (spatialElement.Name.ToLower().Contains("bath"))
                                                        {
                                                            // Here any slab edge whose name contains 'splash' is
                                                            // used; the wall finish pass also required 'vanity'.
                                                            var wallsplash = new FilteredElementCollector(doc)
                                                                       .OfCategory(BuiltInCategory.OST_EdgeSlab)
                                                                       .WhereElementIsNotElementType()
                                                                       .Where(x => x.Name.ToLower().Contains("splash")).ToList();

                                                            if (wallsplash.Any())
                                                            {
                                                                foreach (var item in wallsplash)
                                                                {
                                                                    var itemCentroid = quariTorUtilities.getCentroidFromElement(item);
                                                                    var insideRoom = quariTorUtilities.isElementInsideRoom(spatialElement, itemCentroid);
                                                                    if (insideRoom)
                                                                    {
                                                                        // Obtén el Solid del elemento
                                                                        Solid itemSolid = quariTorUtilities.getSolidFromElement(item);

                                                                        if (itemSolid == null)
                                                                        {
                                                                            continue;
                                                                        }
                                                                        // Obtén las caras del Solid
                                                                        FaceArray faces = itemSolid.Faces;
                                                                        var ignorefaces = new List<Solid>();
                                                                        var facesToIgnore = new List<Solid>();
                                                                        foreach (Face face2 in faces)
                                                                        {
                                                                            // Intenta convertir el Face a PlanarFace
                                                                            PlanarFace planarFace = face2 as PlanarFace;
                                                                            if (planarFace != null)
                                                                            {
                                                                                // Obtén el vector normal de la cara
                                                                                XYZ normal = planarFace.FaceNormal;
                                                                                if (normal.Z == -1)
                                                                                {
                                                                                    // Crear la geometría del CurveLoop
                                                                                    Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face2.GetEdgesAsCurveLoops(), normal, 5);
                                                                                    ignorefaces.Add(extrudedGeo);
                                                                                }

                                                                            }
                                                                        }
                                                                        if (ignorefaces.Any())
                                                                        {
                                                                            foreach (var faceToIgnore in ignorefaces)
                                                                            {
                                                                                var lateralFaces = new List<Tuple<Autodesk.Revit.DB.Face, double>>();
                                                                                foreach (Face face2 in faceToIgnore.Faces)
                                                                                {
                                                                                    // Intenta convertir el Face a PlanarFace
                                                                                    PlanarFace planarFace = face2 as PlanarFace;
                                                                                    if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                                    {
                                                                                        lateralFaces.Add(new Tuple<Autodesk.Revit.DB.Face, double>(face2, face2.Area));
                                                                                    }
                                                                                }
                                                                                lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                                lateralFaces.RemoveRange(0, 2);

                                                                                foreach (var lateralFace in lateralFaces)
                                                                                {
                                                                                    var face1 = lateralFace.Item1;
                                                                                    var planarFace = face1 as PlanarFace;
                                                                                    if (planarFace != null)
                                                                                    {
                                                                                        // Side faces of the 5 ft block under a splash are
                                                                                        // widened by 0.12 ft (offset × 1.2) before the union
                                                                                        // is cut from the board.
                                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), planarFace.FaceNormal, offset * 1.2);
                                                                                        facesToIgnore.Add(extrudedGeo);
                                                                                    }
                                                                                }
                                                                            }
                                                                            Solid acumfacesToIgnore = null;
                                                                            foreach (var item2 in ignorefaces)
                                                                            {
                                                                                if (acumfacesToIgnore == null)
                                                                                {
                                                                                    acumfacesToIgnore = item2;
                                                                                }
                                                                                else if (acumfacesToIgnore != null)
                                                                                {
                                                                                    acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                                }
                                                                            }
                                                                            foreach (var item2 in facesToIgnore)
                                                                            {
                                                                                if (acumfacesToIgnore == null)
                                                                                {
                                                                                    acumfacesToIgnore = item2;
                                                                                }
                                                                                else if (acumfacesToIgnore != null)
                                                                                {
                                                                                    acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                                }
                                                                            }
                                                                            groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, acumfacesToIgnore, BooleanOperationsType.Difference);
                                                                        }

                                                                    }
                                                                }


                                                            }
                                                            // Tubs are subtracted without a try/catch in this
                                                            // pass; only the tub's room name is checked, not the
                                                            // current room.
                                                            var bathTubsGarden = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                                               .Cast<FamilyInstance>().Where(x => x.Name.ToLower().Contains("tub") &&
                                                                                                                  (x.Name.ToLower().Contains("garden") ||
                                                                                                                   x.Name.ToLower().Contains("standard"))).ToList();
                                                            if (bathTubsGarden.Any())
                                                            {
                                                                foreach (var item in bathTubsGarden)
                                                                {
                                                                    if (item.Room != null && item.Room.Name.ToLower().Contains("bath"))
                                                                    {
                                                                        var bathtub = quariTorUtilities.getSolidFromElement(item);
                                                                        if (bathtub == null)
                                                                        {
                                                                            continue;
                                                                        }
                                                                        groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, bathtub, BooleanOperationsType.Difference);

                                                                    }
                                                                }


                                                            }
                                                            // In this pass only showers named with 'tile' are
                                                            // used, and they are not filtered by room.
                                                            var bathShowers = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                                                                               .Cast<FamilyInstance>().Where(x => x.Name.ToLower().Contains("shower") &&
                                                                                                                  (x.Name.ToLower().Contains("tile") )).ToList();
                                                            if (bathShowers.Any())
                                                            {
                                                                foreach (var item in bathShowers)
                                                                {
                                                                    var shower = quariTorUtilities.getSolidFromElement(item);
                                                                    if (shower == null)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    var lateralFaces = new List<Tuple<Autodesk.Revit.DB.PlanarFace, double>>();
                                                                    foreach (Face face2 in shower.Faces)
                                                                    {
                                                                        // Intenta convertir el Face a PlanarFace
                                                                        PlanarFace planarFace = face2 as PlanarFace;
                                                                        if (planarFace != null)
                                                                        {
                                                                            if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                            {
                                                                                lateralFaces.Add(new Tuple<Autodesk.Revit.DB.PlanarFace, double>(planarFace, face2.Area));
                                                                            }

                                                                        }
                                                                    }
                                                                    lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                    lateralFaces.RemoveRange(0, 2);

                                                                    foreach (var lateralFace in lateralFaces)
                                                                    {
                                                                        var face1 = lateralFace.Item1;
                                                                        // Long side faces are widened by 0.3 ft (offset ×
                                                                        // 3), more than in the wall finish pass.
                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), face1.FaceNormal, offset * 3);

                                                                        shower = BooleanOperationsUtils.ExecuteBooleanOperation(shower, extrudedGeo, BooleanOperationsType.Union);

                                                                    }
                                                                    foreach (Face face2 in shower.Faces)
                                                                    {
                                                                        // Intenta convertir el Face a PlanarFace
                                                                        PlanarFace planarFace = face2 as PlanarFace;
                                                                        if (planarFace != null)
                                                                        {
                                                                            // Downward faces of the shower are extruded 0.2 ft
                                                                            // further down and merged, so the cut reaches below
                                                                            // the shower base where the board sits at floor
                                                                            // level.
                                                                            if (planarFace.FaceNormal.Z == -1)
                                                                            {
                                                                                Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(planarFace.GetEdgesAsCurveLoops(), planarFace.FaceNormal, offset * 2);
                                                                                shower = BooleanOperationsUtils.ExecuteBooleanOperation(shower, extrudedGeo, BooleanOperationsType.Union);
                                                                            }
                                                                        }
                                                                    }

                                                                    groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, shower, BooleanOperationsType.Difference);
                                                                }

                                                            }

                                                        }

                                                        if (spatialElement.Name.ToLower().Contains("kitchen"))
                                                        {
                                                            // Kitchen run-ups are cut from the board with the
                                                            // same method, their side faces widened by 0.11 ft
                                                            // (offset × 1.1).
                                                            var runUps = new FilteredElementCollector(doc)
                                                                       .OfCategory(BuiltInCategory.OST_EdgeSlab)
                                                                       .WhereElementIsNotElementType()
                                                                       .Where(x => x.Name.ToLower().Contains("run-up")).ToList();

                                                            if (runUps.Any())
                                                            {
                                                                foreach (var item in runUps)
                                                                {
                                                                    var itemCentroid = quariTorUtilities.getCentroidFromElement(item);
                                                                    var insideRoom = quariTorUtilities.isElementInsideRoom(spatialElement, itemCentroid);
                                                                    if (insideRoom)
                                                                    {
                                                                        // Obtén el Solid del elemento
                                                                        Solid itemSolid = quariTorUtilities.getSolidFromElement(item);

                                                                        if (itemSolid == null)
                                                                        {
                                                                            continue;
                                                                        }
                                                                        // Obtén las caras del Solid
                                                                        FaceArray faces = itemSolid.Faces;
                                                                        var ignorefaces = new List<Solid>();
                                                                        foreach (Face face2 in faces)
                                                                        {
                                                                            // Intenta convertir el Face a PlanarFace
                                                                            PlanarFace planarFace = face2 as PlanarFace;
                                                                            if (planarFace != null)
                                                                            {
                                                                                // Obtén el vector normal de la cara
                                                                                XYZ normal = planarFace.FaceNormal;
                                                                                if (normal.Z == -1)
                                                                                {
                                                                                    // Crear la geometría del CurveLoop
                                                                                    Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face2.GetEdgesAsCurveLoops(), normal, 5);
                                                                                    ignorefaces.Add(extrudedGeo);
                                                                                }

                                                                            }
                                                                        }
                                                                        if (ignorefaces.Any())
                                                                        {
                                                                            var facesToIgnore = new List<Solid>();
                                                                            foreach (var faceToIgnore in ignorefaces)
                                                                            {
                                                                                var lateralFaces = new List<Tuple<Autodesk.Revit.DB.Face, double>>();
                                                                                foreach (Face face2 in faceToIgnore.Faces)
                                                                                {
                                                                                    // Intenta convertir el Face a PlanarFace
                                                                                    PlanarFace planarFace = face2 as PlanarFace;
                                                                                    if (planarFace.FaceNormal.Z != 1 && planarFace.FaceNormal.Z != -1)
                                                                                    {
                                                                                        lateralFaces.Add(new Tuple<Autodesk.Revit.DB.Face, double>(face2, face2.Area));
                                                                                    }
                                                                                }
                                                                                lateralFaces = lateralFaces.OrderBy(x => x.Item2).ToList();
                                                                                lateralFaces.RemoveRange(0, 2);

                                                                                foreach (var lateralFace in lateralFaces)
                                                                                {
                                                                                    var face1 = lateralFace.Item1;
                                                                                    var planarFace = face1 as PlanarFace;
                                                                                    if (planarFace != null)
                                                                                    {
                                                                                        Solid extrudedGeo = GeometryCreationUtilities.CreateExtrusionGeometry(face1.GetEdgesAsCurveLoops(), planarFace.FaceNormal, offset * 1.1);
                                                                                        facesToIgnore.Add(extrudedGeo);
                                                                                    }
                                                                                }
                                                                            }
                                                                            Solid acumfacesToIgnore = null;
                                                                            foreach (var item2 in ignorefaces)
                                                                            {
                                                                                if (acumfacesToIgnore == null)
                                                                                {
                                                                                    acumfacesToIgnore = item2;
                                                                                }
                                                                                else if (acumfacesToIgnore != null)
                                                                                {
                                                                                    acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                                }
                                                                            }
                                                                            foreach (var item2 in facesToIgnore)
                                                                            {
                                                                                if (acumfacesToIgnore == null)
                                                                                {
                                                                                    acumfacesToIgnore = item2;
                                                                                }
                                                                                else if (acumfacesToIgnore != null)
                                                                                {
                                                                                    acumfacesToIgnore = BooleanOperationsUtils.ExecuteBooleanOperation(acumfacesToIgnore, item2, BooleanOperationsType.Union);
                                                                                }
                                                                            }
                                                                            groupedSolids = BooleanOperationsUtils.ExecuteBooleanOperation(groupedSolids, acumfacesToIgnore, BooleanOperationsType.Difference);
                                                                        }

                                                                    }
                                                                }


                                                            }
                                                        }

                                                        if (showWallFinishandBaseboard)
                                                        {
                                                            // When the toggle is on, each finished board is
                                                            // placed as a Generic Model DirectShape; the length
                                                            // below is measured either way.
                                                            var ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                                                            ds.SetShape(new List<GeometryObject> { groupedSolids });

                                                        }
                                                        foreach (Face face2 in groupedSolids.Faces)
                                                        {
                                                            // Intenta convertir el Face a PlanarFace
                                                            PlanarFace planarFace = face2 as PlanarFace;
                                                            if (planarFace != null)
                                                            {
                                                                // Obtén el vector normal de la cara
                                                                XYZ normal = planarFace.FaceNormal;
                                                                // Faces counted as bottom faces need normal Z ≤
                                                                // −0.95, a looser test than the exact −1 used
                                                                // elsewhere.
                                                                if (normal.Z <= -0.95)
                                                                {
                                                                    foreach (EdgeArray edgeArray in planarFace.EdgeLoops)
                                                                    {
                                                                        var edgesTuple = new List<Tuple<Autodesk.Revit.DB.Edge, double>>();
                                                                        foreach (Edge edge in edgeArray)
                                                                        {
                                                                            edgesTuple.Add(new Tuple<Edge, double>(edge, edge.ApproximateLength));
                                                                        }
                                                                        // Only the longest edge of each bottom loop counts.
                                                                        // Example: a 10 × 0.1 ft bottom adds 10 ft; a door
                                                                        // that splits the board into two bottoms adds the
                                                                        // longest edge of each part.
                                                                        edgesTuple = edgesTuple.OrderBy(x => x.Item2).ToList();
                                                                        Curve curve = edgesTuple.Last().Item1.AsCurve();
                                                                        // The line is built with its end points reversed;
                                                                        // its length equals that of the edge.
                                                                        Autodesk.Revit.DB.Line newLine = Autodesk.Revit.DB.Line.CreateBound(curve.GetEndPoint(1), curve.GetEndPoint(0));

                                                                        length += newLine.Length;
                                                                    }

                                                                }

                                                            }
                                                        }

                                                        // The face is marked handled only after the board
                                                        // has been measured; failed faces were marked in the
                                                        // null-board branch.
                                                        listOfAcceptedAreas2.Add(new Tuple<ElementId, double>(wall.Id, wallFace.Area));



                                                }

                                            


                                        }
                                    }
                                }
                            }
                        }

                        var baseBoardParam = spatialElement.LookupParameter("Baseboard Length");
                        if (baseBoardParam != null)
                        {
                            // Length is in feet; a room without the parameter gets nothing.
                            baseBoardParam.Set(length);
                        }

                        length = 0;
                    }
                }
            }

            


            //Untep Rooms
            var spatialElementCalculator3 = new SpatialElementGeometryCalculator(doc, options);
            // Join reset: every side-bounding wall of every enclosed room gets Abut at both ends,
            // whatever join it had before the command ran. This has to stay after the baseboard
            // pass, which measures against the mitred corners set in the wall finish pass. One
            // calculator serves all rooms here.
            if (spatialElements.Any())
            {
                foreach (var spatialElement in spatialElements)
                {
                    var room = spatialElement as Autodesk.Revit.DB.Architecture.Room;
                    if (room != null) 
                    {
                        // Each room's geometry is calculated again so that the current bounding
                        // walls are found.
                        SpatialElementGeometryResults geometryResults = spatialElementCalculator3.CalculateSpatialElementGeometry(room);

                        Solid roomSolid = geometryResults.GetGeometry();
                        foreach (Face face in roomSolid.Faces)
                        {
                            IList<SpatialElementBoundarySubface> subfaceList = geometryResults.GetBoundaryFaceInfo(face);
                            foreach (SpatialElementBoundarySubface subface in subfaceList)
                            {
                                if (subface.SubfaceType == SubfaceType.Side)
                                {
                                    if (doc.GetElement(subface.SpatialBoundaryElement.HostElementId) is Autodesk.Revit.DB.Wall wall)
                                    {
                                        // castear cada pared
                                        Autodesk.Revit.DB.LocationCurve locationCurve = wall.Location as Autodesk.Revit.DB.LocationCurve;
                                        if (locationCurve != null)
                                        {
                                            locationCurve.set_JoinType(0, JoinType.Abut); // Comienzo
                                            locationCurve.set_JoinType(1, JoinType.Abut); // Final
                                        }
                                    }
                                }
                            }
                        }
                        // Regenerating after each room makes the next room's geometry see the Abut
                        // joins already set.
                        doc.Regenerate();
                    }
                    
                }
            }

            // Rooms with no location (unplaced) or no positive area (not enclosed) are deleted;
            // this runs after every pass that reads rooms, so those passes still see them.
            var roomsToDelete = new FilteredElementCollector(doc)
                                    .OfClass(typeof(SpatialElement))
                                    .OfCategory(BuiltInCategory.OST_Rooms)
                                    .Cast<Autodesk.Revit.DB.Architecture.Room>()
                                    .Where(x => x.Location == null || x.Area <= 0)
                                    .ToList();

            if (roomsToDelete.Any()) 
            {
                foreach (var item in roomsToDelete)
                {
                    doc.Delete(item.Id);
                }
            }
            





            // Commits every change made by the passes; there is no further rollback after this.
            transaction.Commit();

            var allSchedules = new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                                    .ToList();

            // Schedules are matched by exact name; only these four are opened.
            var schedulesSeltevikContarDoors = new List<string> { "2.1.Countertops", "2.2.Splashes, RunUps, Mirrors", "5.2.Baseboards", "6.1.Wall Finishes" };

            if (allSchedules.Any()) 
            {
                foreach (var schdule in allSchedules)
                {
                    if (schedulesSeltevikContarDoors.Contains(schdule.Name))
                    {
                        // Each matching schedule is opened in turn, so the last match in collector
                        // order ends up as the active view.
                        uidoc.ActiveView = schdule;
                    }
                }
            }

            #region Warnings
            // Warnings appear only when at least one failure was recorded; the sections follow the
            // order below, not the order in which the passes ran.
            if (mensaje)
            {
                

                if (results.Any())
                {
                    // Distinct compares tuples by value, so a (room, element) pair recorded by
                    // several subfaces of the same wall is listed once.
                    var temp = results.Distinct().ToList();
                    dialogMessage.AppendLine("Missing Baseboard between Room && Wall: ");
                    foreach (var item in temp)
                    {
                        dialogMessage.AppendLine(item.Item1 + " < > " + item.Item2);
                    }
                    dialogMessage.AppendLine("\n");
                }
                if (results2.Any())
                {
                    var temp = results2.Distinct().ToList();
                    dialogMessage.AppendLine("Missing Wall finish calculation between Room && Wall: ");
                    foreach (var item in temp)
                    {
                        dialogMessage.AppendLine(item.Item1 + " < > " + item.Item2);
                    }
                    dialogMessage.AppendLine("\n");
                }
                if (results4.Any())
                {
                    var temp = results4.Distinct().ToList();
                    dialogMessage.AppendLine("Failed to tessellate wall face between Room && Wall: ");
                    foreach (var item in temp)
                    {
                        dialogMessage.AppendLine(item.Item1 + " < > " + item.Item2);
                    }
                    dialogMessage.AppendLine("\n");
                }
                
                if (results3.Any())
                {
                    var temp = results3.Distinct().ToList();
                    dialogMessage.AppendLine("Missing caseworks calculations for Wall Finish between Room && Wall: ");
                    foreach (var item in temp)
                    {
                        dialogMessage.AppendLine(item.Item1 + " < > " + item.Item2);
                    }
                }
                if (resultsCaseworks.Any())
                {
                    var temp = resultsCaseworks.Distinct().ToList();
                    // Only the element ids are listed here, since the room number recorded with a
                    // filler is that of the room being processed, not the filler's.
                    dialogMessage.AppendLine("Watch out, those caseworks were placed outside the kitchen: ");
                    foreach (var item in temp)
                    {
                        dialogMessage.AppendLine(item.Item2);
                    }
                }
                // All sections go into one dialog; it is shown after commit, so the model changes
                // are already saved whatever it reports.
                TaskDialog.Show("Warning", dialogMessage.ToString());

            }
            #endregion
            // Succeeded is returned even when warnings were shown; only cancel and the tub error
            // return anything else.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
