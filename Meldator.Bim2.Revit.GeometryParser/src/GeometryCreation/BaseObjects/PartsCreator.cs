/*
 * Factory and cutout helper for the part objects. CreatePart chooses the subclass from the
 * component's type, runs its Create with the given placement and returns it, or returns null for
 * types without a case. CheckCutouts builds each cutout with MainObject false, which makes cuboid
 * and extrusion cutouts only prepare their geometry. It then subtracts one cutout solid per cutout
 * origin from the main solid, modifying that solid in place.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using System.Collections.Generic;
using Extrusion = Meldator.Bim2.Common.Models.ProductModel.Bim.Part.Extrusion;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public class PartsCreator
    {
        /// <summary>
        /// Returns the object after Create has run, so callers can read its CreatedIds and its
        /// prepared shape data.
        /// </summary>
        public static BaseObject CreatePart(Component Component, XYZ InsertionPoint, Transform insertionRotation, Document Document, FamilyElementVisibility Visibility, FamilyParameter customVisParam, bool MainObject = true)
        {
            switch (Component.Type)
            {

                case ComponentType.Cuboid:
                    {
                        var partObject = new CuboidObject(Component as Cuboid, Document);
                        partObject.Create(InsertionPoint, insertionRotation, Visibility, customVisParam, MainObject);
                        return partObject;
                    }

                case ComponentType.Revolve:
                    {
                        var partObject = new RevolveObject(Component as Revolve, Document);
                        partObject.Create(InsertionPoint, insertionRotation, Visibility, customVisParam, MainObject);
                        return partObject;
                    }

                case ComponentType.Rebar:
                    {
                        var partObject = new RebarObject(Component as Rebar, Document);
                        partObject.Create(InsertionPoint, insertionRotation, Visibility, customVisParam, MainObject);
                        return partObject;
                    }

                case ComponentType.Extrusion:
                    {
                        var partObject = new ExtrusionObject(Component as Extrusion, Document);
                        partObject.Create(InsertionPoint, insertionRotation, Visibility, customVisParam, MainObject);
                        return partObject;
                    }
            }
            // Component types without a case yield null.
            return null;
        }

        public static void CheckCutouts(Solid MainSolid, List<Component> Cutouts, Document Document)
        {
            // With no cutouts, the main solid is left as it is.
            if (Cutouts == null)
            {
                return;
            }

            foreach (var cutoutComponent in Cutouts)
            {
                // Built at the zero point with identity rotation so the cutout stays in the main
                // solid's local coordinates.
                var cutout = CreatePart(cutoutComponent, XYZ.Zero, Transform.Identity, Document, null, null, false);
                // Each cutout origin gives its own copy of the cutout, so two origins cut two
                // holes.
                foreach (var origin in cutoutComponent.Origins)
                {
                    var cutoutSolid = cutout.CreateSolid(origin);
                    // Modifies MainSolid in place, so the caller's reference already holds the cut
                    // solid.
                    BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(MainSolid, cutoutSolid, BooleanOperationsType.Difference);
                }
            }
        }

    }
}
