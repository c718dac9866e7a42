/*
 * Places an extrusion into the Tekla model once for each origin of the source Extrusion. The
 * profile points are centred on the path midpoint, rotated and moved to the origin, offset by the
 * insertion point and transformed by existingRotations, then inserted as an Extrusion3 whose
 * profile string is the path length. Each inserted part gets part numbering, is kept in
 * teklaExtrusions, and has its cutouts built against that origin. Clone builds a new instance from
 * the same inputs and inserts it at once.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Develoh.Bim.TS.ModelObjects;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

#endregion

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
  public class ExtrusionObject : BaseObject, ICloneable
  {
    protected Extrusion Extrusion { get; set; }


    public List<Extrusion3> teklaExtrusions
    {
      get;
      set;
    } = new List<Extrusion3>();

    /// <summary>
    /// Holds the extrusion from the latest loop pass in Create. RebarObject.Create(ExtrusionObject)
    /// hosts rebars on its extrusionPart, so they attach to the last origin's part.
    /// </summary>
    public Extrusion3 teklaExtrusion { get; set; }

    private string Subtype
    {
      get;
      set;
    } = "";

    public ExtrusionObject(Extrusion extrusion, Matrix rotations, string subtype = "")
    {
      Type = ComponentType.Extrusion;
      Name = "Extrusion";
      // A failure while reading the static data, such as a missing translation key, is swallowed
      // and the name stays "Extrusion".
      try
      {
        if (MeldatorObject.IsMainPart)
        {
          Name = Data.StaticData.GeneralModel.Reference;
        }
        else
        {
          Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
          Name = "Sub-assemblies MELDATOR";
        }
      }
      catch { }
      Extrusion = extrusion;
      existingRotations = rotations;
      Subtype = subtype;
    }

    public override bool Create(Vector3 insertionPoint)
    {
      InsertionPoint = insertionPoint;
      foreach (var origin in Extrusion.Origins)
      {
        teklaExtrusion = new Extrusion3
        {
          Name = Name,
          Class = MeldatorObject.HardcodedClass,
          Material =
          {
            MaterialString = MeldatorObject.HardcodedMaterial
          },
          Points = PointsHelper.GetPointsFromProfile(Extrusion.Profile),
          Position =
          {
            Depth = Position.DepthEnum.FRONT
          },
        };
        // Half the path vector in millimetres (path coordinates are scaled by 1000) moves the
        // profile to the path midpoint. A path from (0,0,0) to (0,0,0.5) gives DZ = 250. An empty
        // Path makes First and Last throw.
        double DX = (Extrusion.Path.Last().X - Extrusion.Path.First().X) * 1000 / 2;
        double DY = (Extrusion.Path.Last().Y - Extrusion.Path.First().Y) * 1000 / 2;
        double DZ = (Extrusion.Path.Last().Z - Extrusion.Path.First().Z) * 1000 / 2;
        teklaExtrusion.Points = teklaExtrusion.Points.Select(p => new Vector3(p.X + DX,
       p.Y + DY,
       p.Z +  DZ)).ToList();

        // The origin's rotation acts on local points before any translation. existingRotations
        // comes last, so it acts on full model coordinates, insertion point included.
        teklaExtrusion.Points = RotationHelper.ApplyRotations(origin, teklaExtrusion.Points);

        teklaExtrusion.Points = teklaExtrusion.Points.Select(p => p + (new Vector3(origin.X, origin.Y, origin.Z) * 1000)).ToList();
        teklaExtrusion.Points = teklaExtrusion.Points.Select(p => p + insertionPoint).ToList();
        teklaExtrusion.Points = existingRotations.Transform(teklaExtrusion.Points.Select(p => p.ToPoint()).ToList()).Select(p => p.ToVector3()).ToList();

        var first = Extrusion.Path.First();
        var last = Extrusion.Path.Last();
        // The insertion point is added to both ends, so it cancels out of the length. A path 0.5
        // units long gives the profile string "500".
        var segment = new Segment3(new Vector3(first.X, first.Y, first.Z) * 1000 + InsertionPoint, new Vector3(last.X, last.Y, last.Z) * 1000 + InsertionPoint);

        teklaExtrusion.Profile.ProfileString = segment.Length().ToString(System.Globalization.CultureInfo.InvariantCulture);
        teklaExtrusion.Position.Depth = Position.DepthEnum.MIDDLE;


        if (Subtype == "AnchorHeadPositionFix" || Subtype == "Anchors")
        {
          teklaExtrusion.extrusionPart.Position.Depth = Position.DepthEnum.MIDDLE;
        }


        CreateNumberingSeries();
        teklaExtrusion.Insert();
        teklaExtrusions.Add(teklaExtrusion);
        CoordinateSystem = teklaExtrusion.extrusionPart.GetCoordinateSystem();
        CreateCutouts(origin);
        // Extrusions for later origins get the sub-assembly name, so only the first can carry the
        // main part's reference.
        Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
        Name = "Sub-assemblies MELDATOR";
      }
      return false;
    }


    private void CreateNumberingSeries()
    {
      teklaExtrusion.extrusionPart.PartNumber = AssemblyCreator.CreatePartNumbering();

      var prefix = Data.StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartPrefix");

      if (prefix?.Value is int newPrefix)
      {
        teklaExtrusion.extrusionPart.PartNumber.StartNumber = newPrefix;
      }

      var startNumber = Data.StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartStartNumber");

      if (startNumber?.Value is int newStartNumber)
      {
        teklaExtrusion.extrusionPart.PartNumber.StartNumber = newStartNumber;
      }

      // A start number of 0 is raised to 1, whether it came from the attributes or from
      // CreatePartNumbering.
      if (teklaExtrusion.extrusionPart.PartNumber.StartNumber == 0)
        teklaExtrusion.extrusionPart.PartNumber.StartNumber = 1;
    }

    private bool CreateCutouts(Origin origin)
    {
      // Only the three listed cutout types are created, and other entries are skipped. Only
      // ExtrusionCutout receives the origin of the extrusion just inserted.
      foreach (var baseObject in Cutouts)
      {
        if (baseObject is Cutouts.CuboidCutout cuboidCutout)
        {
          cuboidCutout.Create(InsertionPoint);
        }
        else if (baseObject is Cutouts.ExtrusionCutout extrusionCutout)
        {
          extrusionCutout.FatherOrigin = origin;
          extrusionCutout.Create(InsertionPoint);
        }
        else if (baseObject is Cutouts.RevolveCutout revolveCutout)
        {
          revolveCutout.Create(InsertionPoint);
        }
      }

      return true;
    }


    public object Clone()
    {
      // The clone is inserted right away at the same insertion point, which adds another set of
      // parts to the model.
      var clone = new ExtrusionObject(Extrusion, existingRotations, Subtype);
      clone.Create(InsertionPoint);
      return clone;
    }
  }
}
