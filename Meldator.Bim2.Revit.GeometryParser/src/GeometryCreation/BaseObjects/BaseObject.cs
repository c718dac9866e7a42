/*
 * Abstract base for the geometry parts that get placed into a Revit family document. Each subclass
 * fills the shape data, cutouts, origins and insertion transform in Create, and supplies
 * CreateSolid to build one solid in local coordinates. CreateMainObjectWithCutouts then handles
 * each origin in turn: it builds the solid, has PartsCreator subtract the cutouts, applies the
 * origin transformation and then the insertion rotation, and adds the result as a free-form
 * element. Create must run first, because CreateMainObjectWithCutouts reads the fields that Create
 * sets.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Meldator.Bim2.Revit.Data;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public abstract class BaseObject
    {
        public ElementId Id { get; set; }

        /// <summary>
        /// Applied to each created element when not null; when null, the element's visibility is
        /// left unchanged.
        /// </summary>
        public FamilyElementVisibility LOGVisibility { get; set; }

        public abstract ComponentType Type { get; }
        public abstract string Name { get; set; }
        /// <summary>
        /// Components subtracted from every solid this object builds; null means there are no
        /// cutouts.
        /// </summary>
        public List<Component> Cutouts { get; set; }
        /// <summary>
        /// One element is created per origin; when this is null, CreateMainObjectWithCutouts
        /// replaces it with a single default Origin.
        /// </summary>
        public IEnumerable<Origin> Origins { get; set; }
        public XYZ InsertionPoint { get; set; }
        public Transform InsertionRotation { get; set; }

        /// <summary>
        /// A list of all created dimensions and solids to clear it after importing the geometry
        /// </summary>
        public List<ElementId> CreatedIds { get; set; } = new List<ElementId>();

        /// <summary>
        /// MainObject selects whether the geometry is placed in the document or only prepared, as
        /// it is for cutouts.
        /// </summary>
        public abstract bool Create(XYZ InsertionPoint, Transform InsertionRotation, FamilyElementVisibility Visibility, FamilyParameter customVisParam, bool MainObject);

        /// <summary>
        /// PartsCreator.CheckCutouts calls this once for each cutout origin.
        /// </summary>
        public abstract Solid CreateSolid(Origin origin);
        
        public void CreateMainObjectWithCutouts(Document Document, FamilyParameter customVisParam)
        {
            if (!Document.IsFamilyDocument)
            {
                throw new Exception("Please open a Family document before invoking this command.");
            }

            if (Origins == null)
            {
                Origins = new List<Origin> { new Origin() };
            }

            foreach (var origin in Origins)
            {
                var creatorAlgorithm = CreateSolid(new Origin());

                // Cutouts are subtracted in place before any transform, so the cutout solids and
                // the main solid share the same local coordinates.
                PartsCreator.CheckCutouts(creatorAlgorithm, Cutouts, Document);

                // The origin transform is applied first and the insertion rotation second;
                // swapping them would rotate the origin's offset differently.
                creatorAlgorithm = SolidUtils.CreateTransformed(creatorAlgorithm,
                    TransformHelper.GetOriginTransformation(origin));

                creatorAlgorithm = SolidUtils.CreateTransformed(creatorAlgorithm, InsertionRotation);

                var createdElement = FreeFormElement.Create(Document, creatorAlgorithm);
                if (customVisParam != null)
                {
                    // Links the element's visibility to the family parameter, so it follows that
                    // parameter's value.
                    var param = createdElement.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
                    Document.FamilyManager.AssociateElementParameterToFamilyParameter(param, customVisParam);
                }

                if (createdElement == null)
                {
                    throw new Exception("Create new Extrusion failed.");
                }

                if (LOGVisibility != null)
                {
                    createdElement.SetVisibility(LOGVisibility);
                }

                CreatedIds.Add(createdElement.Id);
            }
        }

    }
}
