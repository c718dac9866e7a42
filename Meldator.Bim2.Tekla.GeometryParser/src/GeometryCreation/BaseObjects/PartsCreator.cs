/*
 * Dispatches each product-model component by its type to a matching geometry object, creates it at
 * the given insertion point with the given transformations, and gathers the resulting Tekla parts
 * in TeklaObjects. Rebars that use the rebar function are only queued in rebars and are not
 * created here. lastObject records the most recently created cuboid, revolve or extrusion.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Point = Tekla.Structures.Geometry3d.Point;
using Vector = Tekla.Structures.Geometry3d.Vector;
namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
	public class PartsCreator
	{
		public Vector3 SecondPoint { get; set; }
		public BaseObject lastObject { get; set; } = null;
		public Meldator.Bim2.Common.Models.ProductModel.Bim.Part.Component lastComponent { get; set; } = null;
		public bool CreatePart(Vector3 InsertionPoint, global::Tekla.Structures.Geometry3d.Matrix Transformations, Meldator.Bim2.Common.Models.ProductModel.Bim.Part.Component component, string type)
        {

			// Component types without a case fall through and create nothing.
			switch (component.Type)
			{
				case Common.Models.ProductModel.Bim.Part.ComponentType.Cuboid:
					var cuboidObj = new CuboidObject(component as Common.Models.ProductModel.Bim.Part.Cuboid, Transformations);
					cuboidObj.AddCutouts(component, Transformations);
					// A cuboid whose type mentions bounding_box still gets its cutouts but
					// produces no part and leaves lastObject unchanged.
					if (!type.Contains("bounding_box"))
					{
						cuboidObj.Create(InsertionPoint);
						TeklaObjects.Add(cuboidObj.teklaCuboid.GetTeklaPart());
						lastObject = cuboidObj;
					}

					break;
				case Common.Models.ProductModel.Bim.Part.ComponentType.Revolution:
					var revolveObject = new RevolveObject(component as Common.Models.ProductModel.Bim.Part.Revolve, Transformations);
					revolveObject.AddCutouts(component, Transformations);
					revolveObject.Create(InsertionPoint);
					TeklaObjects.AddRange(revolveObject.teklaRevolves);
					lastObject = revolveObject; 
					break;
				case Common.Models.ProductModel.Bim.Part.ComponentType.Rebar:
					var rebar = component as Rebar;
					// Rebars never update lastObject; those created directly contribute one part
					// per origin through NonRebarObject.
					if (rebar.UseRebarFunction)
                    {
						var rebarObject = new RebarObject(component as Rebar, Transformations);
						rebars.Add(rebarObject);
                    }
                    else
                    {
						var nonRebarObject = new NonRebarObject(component as Rebar, Transformations);
						nonRebarObject.Create(InsertionPoint);
						TeklaObjects.AddRange(nonRebarObject.TeklaObjects);
					}
					break;
				case Common.Models.ProductModel.Bim.Part.ComponentType.Extrusion:
					var extrusionObject = new ExtrusionObject(component as Common.Models.ProductModel.Bim.Part.Extrusion, Transformations, type);
					extrusionObject.AddCutouts(component, Transformations);
					extrusionObject.Create(InsertionPoint);
					TeklaObjects.AddRange(extrusionObject.teklaExtrusions.Select(p => p.GetTeklaPart()));
					lastObject = extrusionObject;
					break;
			}
			return true;
        }
		public List<Part> TeklaObjects = new List<Part>();
		public List<RebarObject> rebars = new List<RebarObject>();
	}
}
