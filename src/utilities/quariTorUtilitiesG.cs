/*
 * Reads a take-off worksheet through Excel interop into per-room flooring and lighting
 * dictionaries, and places lighting fixtures and ceilings in a Revit document. The row readers
 * fill dictionaries that the caller passes in and keeps across rows, so one room can collect
 * several entries. The geometry helpers pull solids, faces and face references out of element
 * geometry. The placement methods combine those helpers with a room's boundary results (a room
 * solid plus SpatialElementGeometryResults) to pick a host wall by distance or by face area, then
 * flip fixtures that face the wrong way. The placing and creating methods change the document, so
 * they must run inside an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Line = Autodesk.Revit.DB.Line;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace utilities
{
    /// <summary>
    /// Has no fields, so its methods share no state and may be called in any order; the placement
    /// methods reach the geometry helpers only through their arguments.
    /// </summary>
    class quariTorUtilitiesG
    {
        /// <summary>
        /// Returns the text of one cell, using Excel's 1-based row and column numbers, or an empty
        /// string when the cell holds no value. Numbers come back as their .NET text, so a cell
        /// holding 2 gives "2" and not "2.0", which is the form the digit check in
        /// getLightingAtCell expects.
        /// </summary>
        public string getStringAtCell(int row,int realColNumb,Worksheet xlworksheet)
        {
            // Cells[row, col] returns an object, so the cast to Range is needed before Value can
            // be read.
            Range range0 = (Range)xlworksheet.Cells[row, realColNumb];
            string qty = string.Empty;

            if (null != range0)
            {
                if (null != range0.Value)
                {
                    qty = range0.Value.ToString();
                }
            }

            return qty;
        }
        public void getFlooringAtCell(int row, int realQty, Worksheet xlworksheet, Dictionary<string, string> flooringPackage)
        {
            // The quantity column here works as a yes/no flag, not a count; any text other than
            // "y" or "Y" leaves the dictionary unchanged.
            string qtyCellValue = getStringAtCell(row, realQty, xlworksheet);

            if (qtyCellValue.ToLower() == "y") //compare lowercase so both "Y" and "y" select the flooring option
            {
                // Define the list of words to check
                List<string> keywords = new List<string> { "LVT", "LVP", "Carp", "Tile", "Hrwd", "Conc", "Vinyl Sheet" };

                // Column 3 holds the flooring type and column 5 the room text; both must be filled
                // or the row is ignored.
                Range range0 = (Range)xlworksheet.Cells[row, 3];
                Range range1 = (Range)xlworksheet.Cells[row, 5];

                if (null != range0 && null != range1)
                {
                    if (null != range0.Value && null != range1.Value)
                    {
                        // The keyword match below is exact and case-sensitive, so "lvt" or "LVT
                        // Plank" is not accepted.
                        string typeInRange0 = range0.Value.ToString();

                        // Check if the value in range0 is in the list of words
                        if (keywords.Contains(typeInRange0))
                        {
                            // Add the value from range1 to the dictionary
                            string roomInRange1 = range1.Value.ToString();
                            // The room text is the key, so a later row for the same room replaces
                            // the earlier flooring type instead of adding a second one.
                            flooringPackage[roomInRange1] = typeInRange0;
                        }
                    }
                }
            }
        }

        public void getLightingAtCell(int row, int realQty, Worksheet xlworksheet, Dictionary<string, List<Tuple<string, string>>> lightingPackage)
        {
            // An empty quantity cell skips the row silently; the cell is read once for this test
            // and again just below for its value.
            if (getStringAtCell(row, realQty, xlworksheet) != string.Empty)
            {
                string qtyCellValue = getStringAtCell(row, realQty, xlworksheet);
                // Column 5 holds the room text that becomes the dictionary key.
                string FromCellValue = getStringAtCell(row, 5, xlworksheet);

                // When the room text contains '#', its last three characters are dropped whatever
                // they are, so "Bath #01" becomes "Bath " with the trailing space kept, and rooms
                // that differ only in those characters share one key.
                if (FromCellValue.Contains("#"))
                {
                    FromCellValue=FromCellValue.Remove(FromCellValue.Length - 3, 3);
                }

                // Only whole non-negative integers written as digits pass; "2.5", "-1" or " 2"
                // show a warning and add nothing.
                if (Regex.IsMatch(qtyCellValue, @"^\d+$"))
                {
                    // Column 3 holds the light type.
                    string typeCellValue = getStringAtCell(row, 3, xlworksheet);

                    if (typeCellValue != string.Empty)
                    {
                        //exclude -Floor at type, rsplit TT246-PLM1 Floor Lamp on "6"
                        if (typeCellValue.Length >= 6)
                        {
                            // The last six characters are cut off, e.g. "Pendant Light-Floor" (19
                            // chars) becomes "Pendant Light"; a type of exactly six characters
                            // becomes empty but is still added.
                            typeCellValue=typeCellValue.Remove(typeCellValue.Length - 6, 6);
                        }

                        // Check if the room number is not in the dictionary
                        if (!lightingPackage.ContainsKey(FromCellValue))
                        {
                            // Create a tuple with the value from range array 1 and the value from range array 2
                            var tuple = new Tuple<string, string>(qtyCellValue, typeCellValue);
                            // Create a list holding the tuple
                            var tupleList = new List<Tuple<string, string>>();
                            // Each room key maps to a list of (quantity, type) pairs in row order,
                            // so a room with two lighting rows gets two entries.
                            tupleList.Add(tuple);
                            // Add the value from  range array 1 to the dictionary using the value from range array 2 as the key
                            lightingPackage[FromCellValue] = tupleList;
                        }
                        // Check if the key already exists in the dictionary
                        else if (lightingPackage.ContainsKey(FromCellValue))
                        {
                            // Add the tuple to the list associated with the existing key
                            lightingPackage[FromCellValue].Add(new Tuple<string, string>(qtyCellValue, typeCellValue));
                        }
                    }
                    else
                    {
                        // A quantity of "0" with no type means the room is meant to have no
                        // lights, so no warning is shown.
                        if (qtyCellValue == "0")
                        {
                            //dont show alert if user wants no lighting
                        }
                        else
                        {
                            // TaskDialog.Show is modal, so each bad row stops the read until the
                            // user closes the dialog.
                            TaskDialog.Show("TB-Warning", "There is no light type selected for this room: \"" + FromCellValue + "\"" + "\nat row[" + row + "] and column[3]");
                        }
                    }
                }
                else
                {
                    // Reached for any non-empty quantity that is not all digits; the row is
                    // skipped after the warning.
                    TaskDialog.Show("TB-Warning", "QTY cell at row[" + row + "] for \"" + FromCellValue + "\" has to be a numeric value!");
                }
            }
        }

        /// <summary>
        /// Returns the SurfaceArea of the last top-level solid found, in Revit's internal square
        /// feet, or 0.0 when the element has no top-level solid. SurfaceArea counts every face of
        /// that solid, top, bottom and edges included, not just the ceiling's underside.
        /// </summary>
        public double getCeilingArea(Element famIn)
        {
            double ceilingArea = 0.0;
            Options ops = new Options();
            // References are not needed here because only a measured value is returned.
            ops.ComputeReferences = false;
            GeometryElement gElems = famIn.get_Geometry(ops);
            if (gElems.Any(x => x is Solid))
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is Solid)
                    {
                        Solid solidIn = item as Solid;

                        if (null != solidIn)
                        {
                            ceilingArea = solidIn.SurfaceArea;
                        }

                    }
                }

            }

            return ceilingArea;
        }


        /// <summary>
        /// Returns the last face of the last top-level solid, or null when there is none.
        /// ComputeReferences is on, so the face comes back with a Reference attached.
        /// </summary>
        public Face getCeilingFace(Element famIn)
        {
            Face storedFace = null;
            Options ops = new Options();
            ops.ComputeReferences = true;
            GeometryElement gElems = famIn.get_Geometry(ops);
            if (gElems.Any(x => x is Solid))
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is Solid)
                    {
                        Solid solidIn = item as Solid;

                        if (null != solidIn)
                        {
                            foreach (Face faceIn in solidIn.Faces)
                            {
                                storedFace = faceIn;
                            }

                        }

                    }
                }

            }

            return storedFace;
        }

        /// <summary>
        /// Returns the first solid with volume above 0.01 cubic feet, searching top-level geometry
        /// first and falling back to instance geometry. Returns null when no such solid exists, and
        /// callers must check for that.
        /// </summary>
        public Solid getSolidFromElement(Element famIn)
        {
            Solid storedSolid = null;
            Options ops = new Options();
            GeometryElement gElems = famIn.get_Geometry(ops);
            if (gElems.Any(x => x is Solid))
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is Solid)
                    {
                        Solid solidIn = item as Solid;

                        if (null != solidIn)
                        {
                            // The 0.01 volume threshold drops the empty or near-empty solids that
                            // Revit geometry often contains alongside the real one.
                            if (solidIn.Volume > 0.01)
                            {
                                // Only the first qualifying solid is kept; later ones are ignored.
                                if (null == storedSolid)
                                {
                                    storedSolid = solidIn;
                                }
                            }

                        }

                    }
                }

            }
            else
            {
                // This branch runs only when the top level has no Solid at all. If it has only
                // near-empty solids, the instance geometry is not searched and null is returned.
                foreach (GeometryObject item in gElems)
                {
                    if (item is GeometryInstance)
                    {
                        GeometryInstance inst = item as GeometryInstance;

                        if (null != inst)
                        {
                            // GetInstanceGeometry returns the family's geometry already placed in
                            // model coordinates, so centroids taken from it can be compared with
                            // room and wall positions.
                            GeometryElement ins = inst.GetInstanceGeometry();
                            foreach (GeometryObject item2 in ins)
                            {
                                if (item2 is Solid)
                                {
                                    Solid solidIn = item2 as Solid;
                                    // Check for a non Null Solid 
                                    if (solidIn != null)
                                    {
                                        if (solidIn.Volume > 0.01)
                                        {
                                            if (null == storedSolid)
                                            {
                                                storedSolid = solidIn;
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }

            return storedSolid;
        }

        /// <summary>
        /// Same search as getSolidFromElement, but every solid above 0.01 cubic feet is merged into
        /// one by Boolean union, so a cabinet built from several solids gives one solid whose
        /// centroid and edges span the whole cabinet. Returns null when no solid qualifies.
        /// </summary>
        public Solid getSolidFromCabinet(Element famIn)
        {
            Solid summarySolid = null;
            Options ops = new Options();
            GeometryElement gElems = famIn.get_Geometry(ops);
            if (gElems.Any(x => x is Solid))
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is Solid)
                    {
                        Solid solidIn = item as Solid;

                        if (null != solidIn)
                        {
                            if (solidIn.Volume > 0.01)
                            {
                                if (null == summarySolid)
                                {
                                    summarySolid = solidIn;
                                }
                                else
                                {
                                    // Each union folds the next solid into the running result,
                                    // e.g. three box solids become one solid after two unions.
                                    summarySolid = BooleanOperationsUtils.ExecuteBooleanOperation(summarySolid, solidIn,BooleanOperationsType.Union);
                                }
                            }
                        }

                    }
                }

            }
            else
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is GeometryInstance)
                    {
                        GeometryInstance inst = item as GeometryInstance;

                        if (null != inst)
                        {
                            GeometryElement ins = inst.GetInstanceGeometry();
                            foreach (GeometryObject item2 in ins)
                            {
                                if (item2 is Solid)
                                {
                                    Solid solidIn = item2 as Solid;
                                    // Check for a non Null Solid 
                                    if (solidIn != null)
                                    {
                                        if (solidIn.Volume > 0.01)
                                        {
                                            if (null == summarySolid)
                                            {
                                                summarySolid = solidIn;
                                            }
                                            else
                                            {
                                                summarySolid = BooleanOperationsUtils.ExecuteBooleanOperation(summarySolid, solidIn, BooleanOperationsType.Union);
                                            }
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }

            return summarySolid;
        }
        /// <summary>
        /// Tests the point against the room's model bounding box, with 0.15 ft of slack in X and Y
        /// only. With Min.X = 10, a centroid at X = 9.9 passes because 9.85 &lt;= 9.9, while X =
        /// 9.8 fails.
        /// </summary>
        public bool isElementInsideRoom(Autodesk.Revit.DB.Architecture.Room room, XYZ centroid)//new method for elements boundingbox overlap
        {
            BoundingBoxXYZ boundingBox = room.get_BoundingBox(null);
            double radius = 0.15;
            if (boundingBox.Min.X - radius <= centroid.X && boundingBox.Min.Y - radius <= centroid.Y && boundingBox.Max.X + radius >= centroid.X && boundingBox.Max.Y + radius >= centroid.Y)
            {
                // Z gets no slack: the point must lie between the box's bottom and top, inclusive.
                if (boundingBox.Min.Z <= centroid.Z && centroid.Z <= boundingBox.Max.Z)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the Reference of a planar face on the wall's top-level solids whose normal
        /// matches faceNormalDir within Revit's tolerance, or null when none matches. If several
        /// faces match, the last one found wins. The target normal and each normal it compares are
        /// written to stb as "X;Y;Z" lines.
        /// </summary>
        public Reference getFaceRefFromSolid(Wall wall, XYZ faceNormalDir, StringBuilder stb)
        {
            Reference refFace = null;
            Options ops = new Options();
            // References must be computed here, or faceIn.Reference below would be null.
            ops.ComputeReferences = true;

            stb.AppendLine(faceNormalDir.X.ToString() + ";" + faceNormalDir.Y.ToString() + ";" + faceNormalDir.Z.ToString());
            GeometryElement gElems = wall.get_Geometry(ops);
            if (gElems.Any(x => x is Solid))
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is Solid)
                    {
                        Solid solidIn = item as Solid;

                        if (null != solidIn)
                        {
                            if (solidIn.Volume > 0.01)
                            {
                                foreach (Face faceIn in solidIn.Faces)
                                {
                                    PlanarFace face = faceIn as PlanarFace;
                                    if (face != null)
                                    {
                                        XYZ normal = face.FaceNormal;
                                        stb.AppendLine(normal.X.ToString() + ";" + normal.Y.ToString() + ";" + normal.Z.ToString());
                                        // IsAlmostEqualTo compares direction and length, so
                                        // faceNormalDir must be a unit vector to match the unit
                                        // face normals; an opposite normal does not match.
                                        bool normalEqual = normal.IsAlmostEqualTo(faceNormalDir);
                                        if (normalEqual)
                                        {
                                            refFace = faceIn.Reference;
                                            stb.AppendLine("4");
                                        }

                                    }
                                }
                            }

                        }

                    }
                }

            }
            else
            {
                foreach (GeometryObject item in gElems)
                {
                    if (item is GeometryInstance)
                    {
                        GeometryInstance inst = item as GeometryInstance;

                        if (null != inst)
                        {
                            GeometryElement ins = inst.GetInstanceGeometry();
                            foreach (GeometryObject item2 in ins)
                            {
                                if (item2 is Solid)
                                {
                                    Solid solidIn = item2 as Solid;
                                    // Check for a non Null Solid 
                                    if (solidIn != null)
                                    {
                                        if (solidIn.Volume > 0.01)
                                        {
                                            foreach (Face faceIn in solidIn.Faces)
                                            {
                                                PlanarFace face = faceIn as PlanarFace;
                                                if (face != null)
                                                {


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

            return refFace;
        }

        /// <summary>
        /// Places one ceiling fixture at the room's XY and the ceiling level's elevation, hosted on
        /// the given ceiling. A name outside the list, a type that is not loaded, or a null ceiling
        /// places nothing and raises no error.
        /// </summary>
        public void placeCeilingLightingFixtureFromLFname(string name, XYZ centerRoom, Level ceilingLevl, Element ceiling, Autodesk.Revit.DB.Document doc)
        {
            // Create a list of valid family names
            List<string> Fams = new List<string> { "Ceiling Blank Plate", "Ceiling Fan Light", "Can Light", "Flash Mounted Light", "Pendant Light", "Track Light" };

            // Check if the name is in the list of valid family names
            if (Fams.Contains(name))
            {
                // Only X and Y come from the room centre; Z is the level elevation, and hosting on
                // the ceiling fixes the final height.
                XYZ middlePoint = new XYZ(centerRoom.X, centerRoom.Y, ceilingLevl.Elevation);

                // Find the family symbol for the specified family name
                FamilySymbol fs = null;

                // Each name maps to one family type name, and FirstOrDefault takes the first type
                // with that exact name, so a missing type leaves fs null.
                if (name == "Ceiling Blank Plate")
                {
                    fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Blank Plate");
                }
                else if (name == "Ceiling Fan Light")
                {
                    fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Ceiling Fan");
                }
                else if (name == "Can Light")
                {
                    fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Can Light");
                }
                else if (name == "Flash Mounted Light")
                {
                    fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Flush Mounted");
                }
                else if (name == "Pendant Light")
                {
                    fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Pendant");
                }
                else if (name == "Track Light")
                {
                    fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Flush Mounted Track Light");
                }

                // Create the family instance if the ceiling and family symbol are not null
                if (null != ceiling && null != fs)
                {
                    doc.Create.NewFamilyInstance(middlePoint, fs, ceiling, ceilingLevl, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
            }
        }

        /// <summary>
        /// Places vanity lights or wall sconces for one room, taking the room solid and boundary
        /// results the caller computed earlier. Vanity lights go on the wall nearest each mirror
        /// inside the room, and sconces go on the room's largest wall. Quantities other than "1" or
        /// "2" place nothing.
        /// </summary>
        public void placeWallLightingFixtureForBathroom(string name, string LightingQTY, Autodesk.Revit.DB.Architecture.Room room, Solid roomSolid1, SpatialElementGeometryResults results1, Autodesk.Revit.DB.Document doc)
        {
            //Finde mirror walls
            List<SlabEdge> wList = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_EdgeSlab).WhereElementIsNotElementType().Cast<SlabEdge>().Where(
                x => x.Name.ToLower().Contains("mirror")).ToList();

            // Mirrors are found across the whole document by a case-insensitive "mirror" in the
            // slab edge name, then filtered to this room below.
            if (name == "Vanity Light")
            {
                FamilySymbol fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Wall Vanity Light");

                foreach (SlabEdge item in wList)
                {
                    // The mirror's centroid is the reference point both for the room test and for
                    // choosing the nearest wall.
                    Solid wSolid = getSolidFromElement(item);

                    XYZ wCentroid = wSolid.ComputeCentroid();

                    // Mirrors whose centroid falls outside the room's bounding box (with the 0.15
                    // ft XY slack) are skipped.
                    bool ifInsideRoom = isElementInsideRoom(room, wCentroid);
                    if (!ifInsideRoom)
                    {
                        continue;
                    }

                    Element nearestWall = null;
                    XYZ newWallNormal = null, wallFaceNormal = null;
                    //find wall near mirror
                    List<Tuple<Tuple<Element, PlanarFace>, double>> faceDistanceWallList = new List<Tuple<Tuple<Element, PlanarFace>, double>>();
                    // Each face of the room solid can split into subfaces, one per bounding
                    // element, so every side subface is checked on its own.
                    foreach (Face face in roomSolid1.Faces)
                    {
                        IList<SpatialElementBoundarySubface> subfaceList = results1.GetBoundaryFaceInfo(face);
                        foreach (SpatialElementBoundarySubface subfaceInfo in subfaceList)
                        {
                            // Only side subfaces are considered; floor and ceiling subfaces cannot
                            // host a wall light.
                            if (subfaceInfo.SubfaceType == SubfaceType.Side)
                            {
                                //check if it is a wall element
                                Wall wall = doc.GetElement(subfaceInfo.SpatialBoundaryElement.HostElementId) as Wall;
                                Face subFace = subfaceInfo.GetBoundingElementFace();

                                if (wall != null && subFace is PlanarFace)
                                {
                                    PlanarFace roomFace = subFace as PlanarFace;
                                    if (roomFace == null)
                                    {
                                        continue;
                                    }
                                    // Faces the centroid cannot be projected onto give no result
                                    // and are left out of the distance list.
                                    IntersectionResult planeProjection = roomFace.Project(wCentroid);
                                    if (planeProjection != null)
                                    {
                                        double distToProjection = planeProjection.XYZPoint.DistanceTo(wCentroid);

                                        faceDistanceWallList.Add(new Tuple<Tuple<Element, PlanarFace>, double>(new Tuple<Element, PlanarFace>(wall, roomFace), distToProjection));
                                    }
                                }
                            }
                        }
                    }
                    if (faceDistanceWallList.Any())
                    {
                        // After sorting by distance, index 0 holds the wall whose boundary face is
                        // closest to the mirror centroid.
                        faceDistanceWallList = faceDistanceWallList.OrderBy(x => x.Item2).ToList();

                        nearestWall = faceDistanceWallList[0].Item1.Item1;
                        // The face normal is normalized so that the facing check below compares
                        // unit vectors.
                        newWallNormal = faceDistanceWallList[0].Item1.Item2.FaceNormal.Normalize();
                        // wallFaceNormal is kept as the unnormalized normal, and nothing after
                        // this point reads it.
                        wallFaceNormal = faceDistanceWallList[0].Item1.Item2.FaceNormal;
                    }
                    else continue;

                    //find wall cenPoint and dir
                    Wall wall1 = nearestWall as Wall;
                    double wallThickness = 0.0;
                    if (wall1 != null)
                    {
                        wallThickness = wall1.WallType.Width;
                    }

                    XYZ wallDir = null;
                    XYZ wallOrig = null;

                    // Walls built on a straight line supply an origin and direction; for a curved
                    // wall both stay null.
                    var locationCurve = nearestWall.Location as LocationCurve;
                    if (locationCurve != null)
                    {
                        Line line = locationCurve.Curve as Line;
                        if (line != null)
                        {
                            wallOrig = line.Origin;
                            wallDir = line.Direction;
                        }
                    }

                    // Heights of tessellated edge points give the mirror's top, used to set the
                    // light height.
                    List<double> zList = new List<double>();
                    foreach (Edge edge in wSolid.Edges)
                    {
                        foreach (XYZ pt in edge.Tessellate())
                        {
                            zList.Add(pt.Z);
                        }
                    }
                    XYZ insertPt1 = null, insertPt2 = null;
                    FamilyInstance famOne = null, famTwo = null;
                    if (LightingQTY == "1" && null != fs)
                    {
                        // The light is placed at the mirror centroid's XY, half a foot below its
                        // highest edge point; a mirror topping out at Z = 9.0 gives Z = 8.5.
                        insertPt1 = new XYZ(wCentroid.X, wCentroid.Y,  zList.Max()-0.5);

                        famOne = doc.Create.NewFamilyInstance(insertPt1, fs, nearestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        // 80 inches converts to about 6.667 ft in internal units; the parameter is
                        // set only if the family has "Elevation from Level".
                        double elevation = UnitUtils.ConvertToInternalUnits(80, UnitTypeId.Inches);
                        Parameter elevationParameter = famOne.LookupParameter("Elevation from Level");
                        if (elevationParameter != null)
                        {
                            elevationParameter.Set(elevation);
                        }
                    }
                    else if (LightingQTY == "2" && null != fs)
                    {
                        // The two lights sit one foot either side of the centroid along the wall's
                        // line, two feet apart, e.g. with the wall running along X and a centroid
                        // at X = 5, at X = 6 and X = 4.
                        insertPt1 = new XYZ(wCentroid.X, wCentroid.Y, zList.Max() - 0.5)+ wallDir.Normalize()* 1;
                        insertPt2 = new XYZ(wCentroid.X, wCentroid.Y, zList.Max() - 0.5) - wallDir.Normalize() * 1;

                        famOne = doc.Create.NewFamilyInstance(insertPt1, fs, nearestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        famTwo= doc.Create.NewFamilyInstance(insertPt2, fs, nearestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        double elevation = UnitUtils.ConvertToInternalUnits(80, UnitTypeId.Inches);
                        Parameter elevationParameterOne = famOne.LookupParameter("Elevation from Level");
                        Parameter elevationParameterTwo = famTwo.LookupParameter("Elevation from Level");
                        // Both lights get the elevation only when both have the parameter;
                        // otherwise neither is changed.
                        if (elevationParameterOne != null && elevationParameterTwo != null)
                        {
                            elevationParameterOne.Set(elevation);
                            elevationParameterTwo.Set(elevation);
                        }
                    }
                    
                    // Regeneration updates FacingOrientation for the new instances before it is
                    // read below.
                    doc.Regenerate();

                    if(famOne!= null)
                    {
                        // A light facing away from the chosen wall face is mirrored across a plane
                        // through the wall's line origin with the face normal; MirrorElement makes
                        // a mirrored copy, so the original is then deleted to leave one light.
                        if (!famOne.FacingOrientation.IsAlmostEqualTo(newWallNormal))
                        {
                            var mpln = Plane.CreateByNormalAndOrigin(newWallNormal, wallOrig);
                            ElementTransformUtils.MirrorElement(doc, famOne.Id, mpln);
                            doc.Delete(famOne.Id);
                        }
                    }
                    if (famTwo!=  null)
                    {
                        if (!famTwo.FacingOrientation.IsAlmostEqualTo(newWallNormal))
                        {
                            var mpln = Plane.CreateByNormalAndOrigin(newWallNormal, wallOrig);
                            ElementTransformUtils.MirrorElement(doc, famTwo.Id, mpln);
                            doc.Delete(famTwo.Id);
                        }
                    }
                    

                }
            }
            else if (name == "Wall Sconce")
            {
                // The sconce type is found by exact type name; if it is not loaded nothing is
                // placed.
                FamilySymbol fs = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Wall Sconce");

                XYZ wallDirIN = null;
                //find largest wall of the room
                List<Tuple<double, Tuple<Wall, PlanarFace>>> faceAreaWallList = new List<Tuple<double, Tuple<Wall, PlanarFace>>>();
                foreach (Face face in roomSolid1.Faces)
                {
                    IList<SpatialElementBoundarySubface> subfaceList = results1.GetBoundaryFaceInfo(face);
                    foreach (SpatialElementBoundarySubface subfaceInfo in subfaceList)
                    {
                        if (subfaceInfo.SubfaceType == SubfaceType.Side)
                        {
                            //check if it is a wall element
                            Wall wall = doc.GetElement(subfaceInfo.SpatialBoundaryElement.HostElementId) as Wall;
                            Face subFace = subfaceInfo.GetBoundingElementFace();

                            if (wall != null && subFace is PlanarFace)
                            {
                                PlanarFace roomFace = subFace as PlanarFace;
                                if (roomFace == null)
                                {
                                    continue;
                                }
                                // Each side subface's own area is ranked, so a wall that bounds
                                // the room with several subfaces is ranked by its largest piece.
                                double area = subFace.Area;
                                faceAreaWallList.Add(new Tuple<double, Tuple<Wall, PlanarFace>>(area, new Tuple<Wall, PlanarFace>(wall, roomFace)));
                            }
                        }
                    }
                }
                // For the sconce, the host wall is the one with the largest side-face area. If the
                // room has no planar wall faces, nothing is placed.
                faceAreaWallList = faceAreaWallList.OrderByDescending(x => x.Item1).ToList();
                if (!faceAreaWallList.Any()) return;

                Wall largestWall = faceAreaWallList[0].Item2.Item1;
                // The largest face's unit normal is the direction the sconce should face.
                wallDirIN = faceAreaWallList[0].Item2.Item2.FaceNormal.Normalize();

                //find wall cenPoint
                Solid wSolid = getSolidFromElement(largestWall);
                XYZ wCentroid = null;

                if (null != wSolid)
                {
                    wCentroid = wSolid.ComputeCentroid();
                }

                var locationCurve = largestWall.Location as LocationCurve;
                XYZ wallDir = null,wallOrig=null;
                if (locationCurve != null)
                {
                    Line line = locationCurve.Curve as Line;
                    if (line != null)
                    {
                        wallOrig = line.Origin;
                        wallDir = line.Direction;
                    }
                }
                FamilyInstance famOne = null, famTwo = null;

                // Any quantity other than "1" or "2" places nothing, and so does a wall whose
                // solid yields no centroid or a sconce type that is not loaded.
                if (LightingQTY == "1" && null != wCentroid && null != fs)
                {
                    famOne = doc.Create.NewFamilyInstance(wCentroid, fs, largestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
                else if (LightingQTY == "2" && null != wCentroid && null != fs)
                {
                    // With two sconces, one stays at the centroid and the other is moved 0.2 ft
                    // along the wall's line.
                    famOne = doc.Create.NewFamilyInstance(wCentroid + 0.2 * wallDir.Normalize(), fs, largestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    famTwo = doc.Create.NewFamilyInstance(wCentroid, fs, largestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                }
                // Regeneration updates FacingOrientation before the facing check below.
                doc.Regenerate();

                if(famOne!= null)
                {
                    // The same mirror-then-delete step as for vanity lights leaves one correctly
                    // facing sconce per placement.
                    if (!famOne.FacingOrientation.IsAlmostEqualTo(wallDirIN))
                    {
                        var mpln = Plane.CreateByNormalAndOrigin(wallDirIN, wallOrig);
                        ElementTransformUtils.MirrorElement(doc, famOne.Id, mpln);
                        doc.Delete(famOne.Id);
                    }
                }

                if (famTwo != null)
                {
                    if (!famTwo.FacingOrientation.IsAlmostEqualTo(wallDirIN))
                    {
                        var mpln = Plane.CreateByNormalAndOrigin(wallDirIN, wallOrig);
                        ElementTransformUtils.MirrorElement(doc, famTwo.Id, mpln);
                        doc.Delete(famTwo.Id);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Places one under- or above-cabinet light for each kitchen cabinet that is not next to an
        /// appliance, hosted on the nearest room wall face. Cabinets are gathered from the whole
        /// document, not only from this room, while host walls come only from this room's boundary.
        /// </summary>
        public void placeWallUnderAboveCabinets(string name, Autodesk.Revit.DB.Architecture.Room room, Solid roomSolid1, SpatialElementGeometryResults results1, Autodesk.Revit.DB.Document doc)
        {
            //finds kitchen cabinets
            List<FamilyInstance> allCabList = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).OfCategory(BuiltInCategory.OST_Casework).Cast<FamilyInstance>().Where(
                x => x.Symbol.FamilyName.Contains("Cabinet") && !x.Symbol.FamilyName.Contains("Fridge Cabinet")).ToList();

            // Both fixture types are looked up up front; the one used depends on name at placement
            // time.
            FamilySymbol fsU = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Under Cabinet");
            FamilySymbol fsA = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().FirstOrDefault(x => x.Name == "TB-LGHT-Above Cabinet");

            // Only the first microwave, range hood, oven and fridge found in the document are used
            // as appliance positions; any further ones do not block cabinets.
            var microsSample = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_SpecialityEquipment).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(
                x => x.Symbol.FamilyName.Contains("MICROWAVE")).FirstOrDefault();
            var rangeHoodSample = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_SpecialityEquipment).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(
                x => x.Symbol.FamilyName.Contains("RANGE HOOD")).FirstOrDefault();
            var oven24Sample = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PlumbingFixtures).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(
                x => x.Symbol.FamilyName == "F01" || x.Symbol.FamilyName == "F02").FirstOrDefault();
            var fridgeSample = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_SpecialityEquipment).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(
                x => x.Name == "Refrigerator 2" || x.Symbol.FamilyName == "FRIDGE").FirstOrDefault();//has to exist rather list order (in case of no new family fridges)

            //get forbidden list
            List<ElementId>forbiddenList=new List<ElementId>();
            // A cabinet is blocked when its location point lies within 2 ft, measured in plan with
            // Z ignored, of any of the four appliance samples; for a fridge at (10, 5), a cabinet
            // at (11.5, 5) is blocked and one at (12.5, 5) is not.
            foreach (var cab in allCabList)
            {
                if (cab.Location is LocationPoint locPtCab)
                {
                    XYZ loc = locPtCab.Point;
                    XYZ tstPt = new XYZ(loc.X, loc.Y, 0);

                    if (null != fridgeSample)
                    {
                        if (fridgeSample.Location is LocationPoint tstLoc1)
                        {
                            XYZ loc1 = new XYZ(tstLoc1.Point.X, tstLoc1.Point.Y, 0);
                            if (loc1.DistanceTo(tstPt) <= 2)
                            {
                                forbiddenList.Add(cab.Id);
                                // Once a cabinet is blocked, the remaining appliance checks are
                                // skipped so its id is added only once.
                                continue;
                            }
                        }
                    }
                    if (null != microsSample)
                    {
                        if (microsSample.Location is LocationPoint tstLoc2)
                        {
                            XYZ loc2 = new XYZ(tstLoc2.Point.X, tstLoc2.Point.Y, 0);
                            if (loc2.DistanceTo(tstPt) <= 2)
                            {
                                forbiddenList.Add(cab.Id);
                                continue;
                            }
                        }
                    }
                    if (null != oven24Sample)
                    {
                        if (oven24Sample.Location is LocationPoint tstLoc3)
                        {
                            XYZ loc3 = new XYZ(tstLoc3.Point.X, tstLoc3.Point.Y, 0);
                            if (loc3.DistanceTo(tstPt) <= 2)
                            {
                                forbiddenList.Add(cab.Id);
                                continue;
                            }
                        }
                    }
                    if (null != rangeHoodSample)
                    {
                        if (rangeHoodSample.Location is LocationPoint tstLoc4)
                        {
                            XYZ loc4 = new XYZ(tstLoc4.Point.X, tstLoc4.Point.Y, 0);
                            if (loc4.DistanceTo(tstPt) <= 2)
                            {
                                forbiddenList.Add(cab.Id);
                                continue;
                            }
                        }
                    }
                }
            }

            foreach (var cab in allCabList)
            {
                // Blocked cabinets get no light.
                if (forbiddenList.Contains(cab.Id)) continue;

                Solid solidAbove = getSolidFromCabinet(cab);
                // getSolidFromCabinet can return null when the cabinet has no solid above 0.01
                // cubic ft, and that cabinet is skipped.
                if (null == solidAbove) continue;
                // The centroid of the merged cabinet solid is the point whose distance to each
                // wall face picks the host.
                XYZ cenAboveTopPt = solidAbove.ComputeCentroid();

                XYZ pntOnWall=null;
                Element nearestWall = null;
                XYZ newWallNormal=null;
                //find wall near cab

                List<Tuple<Tuple<Element, PlanarFace>, double>> faceDistanceWallList = new List<Tuple<Tuple<Element, PlanarFace>, double>>();
                foreach (Face face in roomSolid1.Faces)
                {
                    IList<SpatialElementBoundarySubface> subfaceList = results1.GetBoundaryFaceInfo(face);
                    foreach (SpatialElementBoundarySubface subfaceInfo in subfaceList)
                    {
                        if (subfaceInfo.SubfaceType == SubfaceType.Side)
                        {
                            //check if it is a wall element
                            Wall wall = doc.GetElement(subfaceInfo.SpatialBoundaryElement.HostElementId) as Wall;
                            Face subFace = subfaceInfo.GetBoundingElementFace();

                            if (wall != null && subFace is PlanarFace)
                            {
                                // Walls whose name contains "Tile" or "Splash" are left out, so
                                // the light is hosted on the wall behind them instead.
                                if (wall.Name.Contains("Tile") || wall.Name.Contains("Splash"))
                                {
                                    continue;
                                }
                                PlanarFace roomFace = subFace as PlanarFace;
                                if (roomFace == null)
                                {
                                    continue;
                                }
                                IntersectionResult planeProjection = roomFace.Project(cenAboveTopPt);
                                if (planeProjection != null)
                                {
                                    double distToProjection = planeProjection.XYZPoint.DistanceTo(cenAboveTopPt);

                                    faceDistanceWallList.Add(new Tuple<Tuple<Element, PlanarFace>, double>(new Tuple<Element, PlanarFace>(wall, roomFace), distToProjection));
                                }
                            }
                        }
                    }
                }
                if (faceDistanceWallList.Any())
                {
                    faceDistanceWallList = faceDistanceWallList.OrderBy(x => x.Item2).ToList();

                    nearestWall = faceDistanceWallList[0].Item1.Item1;
                    newWallNormal = faceDistanceWallList[0].Item1.Item2.FaceNormal.Normalize();

                    // Projecting the cabinet centroid onto the nearest face gives the light's XY
                    // on the wall surface.
                    IntersectionResult planeProjection = faceDistanceWallList[0].Item1.Item2.Project(cenAboveTopPt);
                    if (planeProjection != null)
                    {
                        pntOnWall = planeProjection.XYZPoint;
                    }

                }
                else continue;

                //collect heights of the cabinet's edges

                List<double> zList = new List<double>();
                // Tessellated edge points of the cabinet solid give its lowest and highest Z.
                foreach (Edge edge in solidAbove.Edges)
                {
                    foreach (XYZ pt in edge.Tessellate())
                    {
                        zList.Add(pt.Z);
                    }
                }

                XYZ insertPt=null;
                // Under-cabinet lights take the cabinet's lowest Z and above-cabinet lights its
                // highest; any other name leaves insertPt null and places nothing.
                if (name == "Under Cabinet Light")
                {
                    //of cab low
                    insertPt = new XYZ(pntOnWall.X, pntOnWall.Y, zList.Min());
                }
                else if (name == "Above Cabinet Light")
                {
                    //of cab top
                    insertPt = new XYZ(pntOnWall.X, pntOnWall.Y, zList.Max());
                }
                if (null != pntOnWall && null != insertPt)
                {
                    // Any name other than "Above Cabinet Light" that reaches here uses the
                    // under-cabinet type.
                    FamilyInstance famOne = doc.Create.NewFamilyInstance(insertPt, name == "Above Cabinet Light" ? fsA : fsU, nearestWall, room.Level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // Regeneration updates FacingOrientation before it is compared below.
                    doc.Regenerate();

                    // A light facing away from the wall face is mirrored across a plane through
                    // the wall's line origin and the original deleted; for a wall without a
                    // straight location line the light is left as placed.
                    if (!famOne.FacingOrientation.IsAlmostEqualTo(newWallNormal))
                    {
                        var locationCurve = nearestWall.Location as LocationCurve;
                        if (locationCurve != null)
                        {
                            Line line = locationCurve.Curve as Line;
                            if (line != null)
                            {
                                var mpln = Plane.CreateByNormalAndOrigin(newWallNormal, line.Origin);
                                ElementTransformUtils.MirrorElement(doc, famOne.Id, mpln);
                                doc.Delete(famOne.Id);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a ceiling whose outline is the face's edge loops, then sets its height above the
        /// level to offset in internal feet, e.g. 9.0 for a ceiling nine feet above ceilLvl.
        /// </summary>
        public Ceiling createCeiling(Autodesk.Revit.DB.Document doc,Face face, CeilingType ceilType, Level ceilLvl,double offset)
        {
            // Every edge loop of the face is passed, so inner loops of the face become openings in
            // the ceiling.
            Ceiling ceil = Ceiling.Create(doc, face.GetEdgesAsCurveLoops(), ceilType.Id, ceilLvl.Id);
            Parameter elevationUpdate = ceil.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM);
            if (null != elevationUpdate)
            {
                elevationUpdate.Set(offset);
            }

            return ceil;
        }
    }

}
