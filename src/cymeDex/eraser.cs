/*
 * Resets a takeoff sheet in the active view to blank values inside one manual transaction. It
 * first runs the utilities helper that creates shared parameters and then regenerates the
 * document. Next it zeroes the matching checkbox parameters on "CheckBoxesFamily" instances in the
 * view. It then looks up many named parameters on the view and on a title block and clears them
 * group by group: text values get an empty string, and numeric or yes/no values get 0. A group is
 * written only when every parameter in it was found, so one missing name leaves the whole group as
 * it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using cymeDex;
using utilities;

namespace cymeDex
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, so Execute must
    /// start and commit t1 itself. Every Set call below must happen between those two calls.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    class eraser : IExternalCommand
    {
        
        /// <summary>
        /// Resets the takeoff values held on the active view, on the first title block in that view, and
        /// on checkbox family instances in that view. It always returns Succeeded and ignores
        /// message and elements.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // ActiveUIDocument is the document open in the Revit window. Its active view is the
            // one view whose elements and parameters are reset.
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            View v = doc.ActiveView;

            // Every change made by this command, including those made by the helper, ends up in
            // this one transaction. The whole reset therefore appears as a single undoable step
            // named by this string.
            Transaction t1 = new Transaction(doc, "Eraser Brightwren");

            // The transaction has to be open before the helper runs, because Revit rejects any
            // document change made outside an open transaction.
            t1.Start();
            quariTorUtilities utilities = new quariTorUtilities();
            utilities.createShareParameters(doc);
            // Regenerate runs after the helper and before any parameter is read, so the document
            // is up to date when the lookups below read it.
            doc.Regenerate();

           /*PARAMETERS LIST*/
            List<string> checkBoxes = new List<string>
                {
                    "LVT",
                    "Carpt",
                    "Tile",
                    "Hardwood",
                    "Concrete"
                };

            // The collector is scoped to the active view, so checkbox instances that appear only
            // in other views are not touched. The name is compared exactly, so a family named with
            // different spelling or case is skipped.
            IList<FamilyInstance> colCheckboxesfamily = new FilteredElementCollector(doc, v.Id)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(x => x.Name == "CheckBoxesFamily").ToList();

            if (colCheckboxesfamily.Any())
            {
                // Every parameter of every matching instance is scanned. No one parameter name is
                // looked up directly.
                foreach (FamilyInstance cbxf in colCheckboxesfamily)
                {
                    foreach (Parameter param in cbxf.Parameters)
                    {
                        if (param != null)
                        {
                            // The test is a case-sensitive substring match against the list above,
                            // not an exact name match. For example, a parameter named "Tile
                            // Kitchen" or "Tub Tile" contains "Tile" and is reset, while "tile
                            // kitchen" does not match. Any parameter whose name merely contains
                            // one of the five words is reset too.
                            if (checkBoxes.Any(x => param.Definition.Name.Contains(x)))
                            {
                                // Zero clears the checkbox. Because of the substring match, it is
                                // applied to every parameter that matched above.
                                param.Set(0);
                            }
                        }
                    }
                }
            }

            // LookupParameter returns null when the view has no parameter with that name. These
            // nulls are what the group checks further down test for. The view lookups run even
            // when no title block exists, but they are only used inside the title block branch.
            Parameter electricalOutletBath1 = v.LookupParameter("Outlet (H) Bath"); 
            Parameter electricalOutletBath2 = v.LookupParameter("Outlet (H) Bath1"); 
            Parameter electricalOutletBath3 = v.LookupParameter("Outlet (H) Bath2");
            Parameter electricalMirrorBath1 = v.LookupParameter("Mirror (H) Bath"); 
            Parameter electricalMirrorBath2 = v.LookupParameter("Mirror (H) Bath1"); 
            Parameter electricalMirrorBath3 = v.LookupParameter("Mirror (H) Bath2");
            Parameter electricalTubTileBath1 = v.LookupParameter("Tub Tile (H) Bath"); 
            Parameter electricalTubTileBath2 = v.LookupParameter("Tub Tile (H) Bath1"); 
            Parameter electricalTubTileBath3 = v.LookupParameter("Tub Tile (H) Bath2");
            Parameter electricalShowerTileBath1 = v.LookupParameter("Shower Tile (H) Bath");
            Parameter electricalShowerTileBath2 = v.LookupParameter("Shower Tile (H) Bath1"); 
            Parameter electricalShowerTileBath3 = v.LookupParameter("Shower Tile (H) Bath2");
            // These view names follow the same pattern as the groups above. Each item has a base
            // name and variants ending in "1" and "2", and the three are reset together as one
            // group.
            Parameter fawBath1 = v.LookupParameter("Towel Bar 18 (QTY) Bath"); 
            Parameter fawBath2 = v.LookupParameter("Towel Bar 18 (QTY) Bath1"); 
            Parameter fawBath3 = v.LookupParameter("Towel Bar 18 (QTY) Bath2");
            Parameter fawBath4 = v.LookupParameter("Towel Bar 24 (QTY) Bath");
            Parameter fawBath5 = v.LookupParameter("Towel Bar 24 (QTY) Bath1");
            Parameter fawBath6 = v.LookupParameter("Towel Bar 24 (QTY) Bath2");
            Parameter fawBath7 = v.LookupParameter("Towel Ring (QTY) Bath");
            Parameter fawBath8 = v.LookupParameter("Towel Ring (QTY) Bath1");
            Parameter fawBath9 = v.LookupParameter("Towel Ring (QTY) Bath2");
            Parameter fawBath10 = v.LookupParameter("Robe Hook (QTY) Bath"); 
            Parameter fawBath11 = v.LookupParameter("Robe Hook (QTY) Bath1"); 
            Parameter fawBath12 = v.LookupParameter("Robe Hook (QTY) Bath2");
            // This view text value stands on its own and is cleared by a separate single check,
            // not as part of any group.
            Parameter bath3txt = v.LookupParameter("bath3");
            Parameter refWid = v.LookupParameter("Refrigerator W"); 
            Parameter refHei = v.LookupParameter("Refrigerator H"); 
            Parameter soffitDr = v.LookupParameter("Soffit Drop (H)"); 
            Parameter singleOutlet = v.LookupParameter("Single Gang Outlet"); 
            Parameter doubleOutlet = v.LookupParameter("Double Gang Outlet"); 
            Parameter tripleOutlet = v.LookupParameter("Triple Gang Outlet"); 
            Parameter gfciOutlet = v.LookupParameter("GFCI"); 
            Parameter usbOutlet = v.LookupParameter("USB Outlet"); 
            Parameter switch1Gang = v.LookupParameter("1 Gang Switch"); 
            Parameter switch2Gang = v.LookupParameter("2 Gang Switch"); 
            Parameter switch3Gang = v.LookupParameter("3 Gang Switch"); 
            Parameter cableOutlet = v.LookupParameter("Cable Jack"); 
            Parameter phoneOutlet = v.LookupParameter("Phone Jack"); 
            Parameter data = v.LookupParameter("Data Jack");
            Parameter blkPlate = v.LookupParameter("Blk. Plate (Wall)"); 
            Parameter comboOutlet = v.LookupParameter("Combo Sw-Outl.");
            Parameter comboDimm = v.LookupParameter("Combo Sw-Dimm."); 
            Parameter phoneOutletWall = v.LookupParameter("Wall Hung Ph. Jack"); 
            // The three option names and their three values form separate groups below. The names
            // are cleared as text and the values are set to 0, so one group can be reset while the
            // other is left alone.
            Parameter elecOption1 = v.LookupParameter("elecOption1"); 
            Parameter elecOption2 = v.LookupParameter("elecOption2"); 
            Parameter elecOption3 = v.LookupParameter("elecOption3");
            Parameter elecOption1Val = v.LookupParameter("option1Value");
            Parameter elecOption2Val = v.LookupParameter("option2Value");
            Parameter elecOption3Val = v.LookupParameter("option3Value");
            Parameter smokeDetect = v.LookupParameter("smokeDQt");
            Parameter blinds1 = v.LookupParameter("Blinds (Horizontal)");
            Parameter blinds2 = v.LookupParameter("Blinds (Vertical)"); 
            Parameter hvacGrilles = v.LookupParameter("HVAC Grilles"); 
            Parameter generalDina1 = v.LookupParameter("generalDina1");
            Parameter generalDina2 = v.LookupParameter("generalDina2");
            
            
            // Only the first title block in the view is used for the B/B1/B2, appliance and
            // finish values. Other title blocks in the view are left unchanged.
            Element titleBlock = ( new FilteredElementCollector(doc, v.Id).OfCategory(BuiltInCategory.OST_TitleBlocks)
                    .WhereElementIsNotElementType().FirstElement());

            // Everything from here to the Commit sits inside this check, including the view
            // parameters. If the view has no title block, none of those view values are reset either,
            // and only the checkboxes change.
            if (titleBlock != null)
            {
                // The title block lookups use the same null rule as the view lookups. They follow
                // the same base, "1" and "2" naming, with B, B1 and B2 forming one group per
                // fixture.
                Parameter fixtureBath1 = titleBlock.LookupParameter("Mirror Glued B"); 
                Parameter fixtureBath2 = titleBlock.LookupParameter("Mirror Glued B1"); 
                Parameter fixtureBath3 = titleBlock.LookupParameter("Mirror Glued B2");
                Parameter fixtureBath4 = titleBlock.LookupParameter("Bath Fan B");
                Parameter fixtureBath5 = titleBlock.LookupParameter("Bath Fan B1");
                Parameter fixtureBath6 = titleBlock.LookupParameter("Bath Fan B2");
                Parameter fixtureBath7 = titleBlock.LookupParameter("Med. Cab. Recessed B"); 
                Parameter fixtureBath8 = titleBlock.LookupParameter("Med. Cab. Recessed B1"); 
                Parameter fixtureBath9 = titleBlock.LookupParameter("Med. Cab. Recessed B2");
                Parameter fixtureBath10 = titleBlock.LookupParameter("Med. Cab. Surf. Mount. B"); 
                Parameter fixtureBath11 = titleBlock.LookupParameter("Med. Cab. Surf. Mount. B1"); 
                Parameter fixtureBath12 = titleBlock.LookupParameter("Med. Cab. Surf. Mount. B2");
                Parameter fixtureBath13 = titleBlock.LookupParameter("Standard Tub B");
                Parameter fixtureBath14 = titleBlock.LookupParameter("Standard Tub B1");
                Parameter fixtureBath15 = titleBlock.LookupParameter("Standard Tub B2");
                Parameter fixtureBath16 = titleBlock.LookupParameter("Garden Tub B"); 
                Parameter fixtureBath17 = titleBlock.LookupParameter("Garden Tub B1"); 
                Parameter fixtureBath18 = titleBlock.LookupParameter("Garden Tub B2");
                Parameter fixtureBath19 = titleBlock.LookupParameter("Bath Surround B");
                Parameter fixtureBath20 = titleBlock.LookupParameter("Bath Surround B1");
                Parameter fixtureBath21 = titleBlock.LookupParameter("Bath Surround B2");
                Parameter fixtureBath22 = titleBlock.LookupParameter("Shower Surround B");
                Parameter fixtureBath23 = titleBlock.LookupParameter("Shower Surround B1");
                Parameter fixtureBath24 = titleBlock.LookupParameter("Shower Surround B2");
                Parameter fixtureBath25 = titleBlock.LookupParameter("Shower Door B");
                Parameter fixtureBath26 = titleBlock.LookupParameter("Shower Door B1");
                Parameter fixtureBath27 = titleBlock.LookupParameter("Shower Door B2");
                // The four appliance values and the four kitchen general values below are reset
                // later as one eight-parameter group.
                Parameter appVentHood = titleBlock.LookupParameter("Vent Hood");
                Parameter appMicro = titleBlock.LookupParameter("Microwave"); 
                Parameter appGarb = titleBlock.LookupParameter("Garbage Disposal"); 
                Parameter appGasRange = titleBlock.LookupParameter("Gas Range");
                Parameter kitchengeneral1 = titleBlock.LookupParameter("Soffit Above Entire Kitchen"); 
                Parameter kitchengeneral2 = titleBlock.LookupParameter("Soffit Above Cabinets Only"); 
                Parameter kitchengeneral3 = titleBlock.LookupParameter("Raised Ceiling in Kitchen"); 
                Parameter kitchengeneral4 = titleBlock.LookupParameter("Air Gap");
                // These title block flags are split into groups of three, plus a separate check
                // for the warning sign.
                Parameter ww_fireplace = titleBlock.LookupParameter("Fireplace"); 
                Parameter ww_wall = titleBlock.LookupParameter("Textured Walls"); 
                Parameter ww_ceiling = titleBlock.LookupParameter("Textured Ceiling"); 
                Parameter ww_popcorn = titleBlock.LookupParameter("Pop Corn Ceiling");
                Parameter ww_raised = titleBlock.LookupParameter("Vaulted Ceiling");
                Parameter ww_sideBySide = titleBlock.LookupParameter("Side by Side");
                Parameter ww_staked = titleBlock.LookupParameter("WD Staked");
                Parameter ww_smart = titleBlock.LookupParameter("Smart");
                Parameter ww_hvacThermo = titleBlock.LookupParameter("Thermostat Programmable");
                Parameter ww_baseboard = titleBlock.LookupParameter("Baseboard"); 
                Parameter ww_dynamicBox1 = titleBlock.LookupParameter("genDina1Box"); 
                Parameter ww_dynamicBox2 = titleBlock.LookupParameter("genDina2Box"); 
                Parameter ww_sign = titleBlock.LookupParameter("Warning Sign");

                // BATH #3 LOGIC
                if (electricalOutletBath2 != null && electricalOutletBath3 != null && electricalOutletBath1 != null)
                {
                    // All three variants are cleared together. If any one is missing, none is
                    // cleared. For example, a view that has "Outlet (H) Bath" and "Outlet (H)
                    // Bath1" but no "Outlet (H) Bath2" keeps both existing values.
                    electricalOutletBath1.Set("");
                    electricalOutletBath2.Set("");
                    electricalOutletBath3.Set("");
                }

                if (electricalMirrorBath2 != null && electricalMirrorBath3 != null && electricalMirrorBath1 != null)
                {
                    electricalMirrorBath1.Set("");
                    electricalMirrorBath2.Set("");
                    electricalMirrorBath3.Set("");
                }

                if (electricalTubTileBath2 != null && electricalTubTileBath3 != null && electricalTubTileBath1 != null)
                {
                    electricalTubTileBath1.Set("");
                    electricalTubTileBath2.Set("");
                    electricalTubTileBath3.Set("");
                }

                if (electricalShowerTileBath2 != null && electricalShowerTileBath3 != null && electricalShowerTileBath1 != null)
                {
                    electricalShowerTileBath1.Set("");
                    electricalShowerTileBath2.Set("");
                    electricalShowerTileBath3.Set("");
                }

                // These quantity values on the view are cleared with an empty string, like the
                // other text values here, and not with 0.
                if (fawBath2 != null && fawBath3 != null && fawBath1 != null)
                {
                    fawBath1.Set("");
                    fawBath2.Set("");
                    fawBath3.Set("");
                }

                if (fawBath5 != null && fawBath6 != null && fawBath4 != null)
                {
                    fawBath4.Set("");
                    fawBath5.Set("");
                    fawBath6.Set("");
                }

                if (fawBath8 != null && fawBath9 != null && fawBath7 != null)
                {
                    fawBath7.Set("");
                    fawBath8.Set("");
                    fawBath9.Set("");
                }

                if (fawBath11 != null && fawBath12 != null && fawBath10 != null)
                {
                    fawBath10.Set("");
                    fawBath11.Set("");
                    fawBath12.Set("");
                }

                // This single check means the value is cleared whenever the view has it, no matter
                // what happened to the groups above.
                if (bath3txt != null)
                {
                    bath3txt.Set("");
                }
                // END BATH #3 LOGIC

                // BATH #3 TITLE BLOCK LOGIC
                if (fixtureBath2 != null && fixtureBath3 != null && fixtureBath1 != null)
                {
                    // Fixture bath values are integers or yes/no values, so they are reset with 0.
                    fixtureBath1.Set(0);
                    // The same all-or-nothing rule holds here. A title block that lacks any one of
                    // the B, B1 or B2 variants keeps all three of its values.
                    fixtureBath2.Set(0);
                    fixtureBath3.Set(0);
                }

                if (fixtureBath5 != null && fixtureBath6 != null && fixtureBath4 != null)
                {
                    fixtureBath4.Set(0);
                    fixtureBath5.Set(0);
                    fixtureBath6.Set(0);
                }

                if (fixtureBath8 != null && fixtureBath9 != null && fixtureBath7 != null)
                {
                    fixtureBath7.Set(0);
                    fixtureBath8.Set(0);
                    fixtureBath9.Set(0);
                }

                if (fixtureBath11 != null && fixtureBath12 != null && fixtureBath10 != null)
                {
                    fixtureBath10.Set(0);
                    fixtureBath11.Set(0);
                    fixtureBath12.Set(0);
                }

                if (fixtureBath14 != null && fixtureBath15 != null && fixtureBath13 != null)
                {
                    fixtureBath13.Set(0);
                    fixtureBath14.Set(0);
                    fixtureBath15.Set(0);
                }

                if (fixtureBath17 != null && fixtureBath18 != null && fixtureBath16 != null)
                {
                    fixtureBath16.Set(0);
                    fixtureBath17.Set(0);
                    fixtureBath18.Set(0);
                }

                if (fixtureBath20 != null && fixtureBath21 != null && fixtureBath19 != null)
                {
                    fixtureBath19.Set(0);
                    fixtureBath20.Set(0);
                    fixtureBath21.Set(0);
                }

                if (fixtureBath23 != null && fixtureBath24 != null && fixtureBath22 != null)
                {
                    fixtureBath22.Set(0);
                    fixtureBath23.Set(0);
                    fixtureBath24.Set(0);
                }

                if (fixtureBath26 != null && fixtureBath27 != null && fixtureBath25 != null)
                {
                    fixtureBath25.Set(0);
                    fixtureBath26.Set(0);
                    fixtureBath27.Set(0);
                }

                // These three view values are unrelated but are cleared as one group. A view
                // without "Soffit Drop (H)" therefore also keeps its refrigerator width and
                // height.
                if (refWid != null && refHei != null && soffitDr != null)
                {
                    refWid.Set("");
                    refHei.Set("");
                    soffitDr.Set("");
                }

            // This is the largest group. All eight title block parameters must be present, so if a
            // single one is missing, none of the appliance and kitchen values are reset.
            if (appVentHood != null && appMicro != null && appGarb != null && appGasRange != null
                && kitchengeneral1 != null && kitchengeneral2 != null && kitchengeneral3 != null && kitchengeneral4 != null)
            {
            appVentHood.Set(0);
            appMicro.Set(0);
            appGarb.Set(0);
            appGasRange.Set(0);
            kitchengeneral1.Set(0);
            kitchengeneral2.Set(0);
            kitchengeneral3.Set(0);
            kitchengeneral4.Set(0);
                }

                // These outlet counts live on the view, not on the title block, and are reset to 0
                // as numbers.
                if (singleOutlet != null && doubleOutlet != null && tripleOutlet != null)
                {
                    singleOutlet.Set(0);
                    doubleOutlet.Set(0);
                    tripleOutlet.Set(0);

                }
                // This five-parameter group mixes outlet types and switch counts. A view missing
                // any one of them, such as "USB Outlet", keeps all five values.
                if (gfciOutlet != null && usbOutlet != null && switch1Gang != null && switch2Gang != null && switch3Gang != null)
                {
                    gfciOutlet.Set(0);
                    usbOutlet.Set(0);
                    switch1Gang.Set(0);
                    switch2Gang.Set(0);
                    switch3Gang.Set(0);
                }

                // The variable named data holds the "Data Jack" view parameter. It is reset
                // together with cable, phone and blank plate, under the same rule that all four
                // must be present.
                if (cableOutlet != null && phoneOutlet != null && data != null && blkPlate != null)
                {
                    cableOutlet.Set(0);
                    phoneOutlet.Set(0);
                    data.Set(0);
                    blkPlate.Set(0);
                }

                if (comboOutlet != null && comboDimm != null && phoneOutletWall != null)
                {
                    comboOutlet.Set(0);
                    comboDimm.Set(0);
                    phoneOutletWall.Set(0);
                }

                // The option values are reset as numbers. This does not depend on whether the
                // option names in the next group exist.
                if (elecOption1Val != null && elecOption2Val != null && elecOption3Val != null)
                {
                    elecOption1Val.Set(0);
                    elecOption2Val.Set(0);
                    elecOption3Val.Set(0);
                }

                // The option names are cleared as text. This group is independent of the option
                // value group above, so either one can be reset while the other is not.
                if (elecOption1 != null && elecOption2 != null && elecOption3 != null)
                {
                    elecOption1.Set("");
                    elecOption2.Set("");
                    elecOption3.Set("");
                }

                // These four view counts are reset together. For example, a view that has the two
                // blinds values but no "HVAC Grilles" keeps all four values.
                if (smokeDetect != null && blinds1 != null && blinds2 != null && hvacGrilles != null)
                {
                    smokeDetect.Set(0);
                    blinds1.Set(0);
                    blinds2.Set(0);
                    hvacGrilles.Set(0);
                }

                // generalDina1 and generalDina2 live on the view as text. The genDina1Box and
                // genDina2Box flags live on the title block and are reset separately in the ww_baseboard
                // group.
                if (generalDina1 != null && generalDina2 != null)
                {
                    generalDina1.Set("");
                    generalDina2.Set("");
                }

                // From here on, the values belong to the title block, and each group of three is
                // zeroed only when all three were found on it.
                if (ww_fireplace != null && ww_wall != null && ww_ceiling != null)
                {
                    ww_fireplace.Set(0);
                    ww_wall.Set(0);
                    ww_ceiling.Set(0);
                }

                if (ww_popcorn != null && ww_raised != null && ww_sideBySide != null)
                {
                    ww_popcorn.Set(0);
                    ww_raised.Set(0);
                    ww_sideBySide.Set(0);
                }
                // The stacked, smart and programmable thermostat flags form one group, so a title
                // block lacking "Smart" keeps the other two as they were.
                if (ww_staked != null && ww_smart != null && ww_hvacThermo != null)
                {
                    ww_staked.Set(0);
                    ww_smart.Set(0);
                    ww_hvacThermo.Set(0);
                }

                // The baseboard flag shares its group with the two general box flags. A missing
                // baseboard parameter therefore also leaves both box flags set.
                if (ww_baseboard != null && ww_dynamicBox1 != null && ww_dynamicBox2 != null)
                {
                    ww_baseboard.Set(0);
                    ww_dynamicBox1.Set(0);
                    ww_dynamicBox2.Set(0);
                }

                // The warning sign is checked on its own, so it is reset whenever the title block
                // has it.
                if (ww_sign != null)
                {
                    ww_sign.Set(0);
                }
            }

            // Commit saves every Set call above, plus any changes the helper made. When the view
            // has no title block, the committed changes are only the helper's and the checkbox
            // resets.
            t1.Commit();

            return Result.Succeeded;
        }

    }
}
