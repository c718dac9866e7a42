/*
 * Builds one Tekla single rebar for each origin of the source Rebar, hosted by a father model
 * object. Create parses the bend code into segments and a diameter. For each origin,
 * SetRebarPoints turns the segments into a millimetre polyline placed by origin rotation, origin
 * offset, insertion point and existingRotations. An anchor head is added when present before
 * insertion. The other Create overloads only pick the father and insertion point.
 */
#region

using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Meldator.Bim2.Tekla.GeometryParser.Extensions;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.ExtraObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Develoh.Bim.TS.ModelObjects;
using Tekla.Common.Geometry;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

#endregion

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
  public class RebarObject : BaseObjectInterface, ICloneable
  {
    protected Rebar Rebar;
    protected SingleRebar3 SingleRebar3;
    private LinkedList<RebarSegment> RebarSegments;
    public Vector3 InsertionPoint { get; set; }
    public string Name { get; set; } = "Rebar";
    public string Class { get; set; } = "1";
    public ComponentType Type { get; set; } = ComponentType.Rebar;
    private global::Tekla.Structures.Geometry3d.Matrix Rotations { get; set; } = new global::Tekla.Structures.Geometry3d.Matrix();
    public global::Tekla.Structures.Geometry3d.Matrix existingRotations { get; set; } = new global::Tekla.Structures.Geometry3d.Matrix();

    public RebarObject(Rebar rebar, global::Tekla.Structures.Geometry3d.Matrix rotations)
    {
      Rebar = rebar;
      existingRotations = rotations;
    }

    private void SetRebarPoints(Origin origin)
    {
      // The polyline starts at the local origin. Each Bent segment adds its corner in millimetres,
      // other segment types add no point, and the last segment's end point closes the line.
      SingleRebar3.Points = new List<Vector3> { new Vector3(0, 0, 0) };
      SingleRebar3.Grade = "B500B";
      foreach (var rebarSegment in RebarSegments)
      {
        switch (rebarSegment.Type)
        {
          case RebarSegmentType.Bent:
            // This is half the bend diameter in millimetres less 0.51, so a 0.032 diameter gives
            // 16 - 0.51 = 15.49. With several bends, the last one sets the radius.
            SingleRebar3.BendRadius = (rebarSegment.BendDiameter * 1000 / 2) - 0.51;
            SingleRebar3.Points.Add(new Vector3(rebarSegment.CornerPoint.X * 1000, rebarSegment.CornerPoint.Y * 1000, rebarSegment.CornerPoint.Z * 1000));
            break;
        }
      }
      // Adding the end point
      var endPoint = new Vector3(RebarSegments.Last().EndPoint.X * 1000, RebarSegments.Last().EndPoint.Y * 1000, RebarSegments.Last().EndPoint.Z * 1000);
      SingleRebar3.Points.Add(endPoint);
      // Distinct drops repeated points, such as an end point equal to the last corner. An empty
      // segment list makes Last throw before this step.
      SingleRebar3.Points = SingleRebar3.Points.Distinct().ToList();
      SingleRebar3.Points = RotationHelper.ApplyRotations(origin, SingleRebar3.Points.ToList());
      // There is no scaling by 1000 here because the caller passes the origin already multiplied.
      // With no rotation, origin (1,0,0) moves (500,0,0) to (1500,0,0).
      SingleRebar3.Points = SingleRebar3.Points.Select(p => p.ToPoint() + new Vector(origin.X, origin.Y, origin.Z)).Select(p => p.ToVector3()).ToList();
      SingleRebar3.Points = SingleRebar3.Points.Select(p => p + InsertionPoint).ToList();
      SingleRebar3.Points = existingRotations.Transform(SingleRebar3.Points.Select(p => p.ToPoint()).ToList()).Select(p => p.ToVector3()).ToList();

      // Coordinates are rounded to two decimals after all transforms.
      var points = SingleRebar3.Points.Select(p => new Vector3(Math.Round(p.X, 2), Math.Round(p.Y, 2), Math.Round(p.Z, 2)));
      SingleRebar3.Points = points.ToList();
    }

    public object Clone()
    {
      var rebarObject = new RebarObject(Rebar, existingRotations);
      // This needs a prior Create, since the father comes from the existing SingleRebar3. The
      // clone is inserted immediately.
      rebarObject.Create(SingleRebar3.Father, InsertionPoint);
      return rebarObject;
    }

    public bool Create(ModelObject father, Vector3 insertionPoint)
    {
      InsertionPoint = insertionPoint;
      bool inserted = false;
      var bendCodeConverter = new BendCodeConverter();
      bendCodeConverter.ProcessBendCode(Rebar.PathBendCode);
      RebarSegments = bendCodeConverter.RebarSegments;
      // One SingleRebar3 instance is reused for every origin, and SetRebarPoints resets its points
      // before each Insert. Size is the parsed diameter in millimetres.
      SingleRebar3 = new SingleRebar3(father)
      {
        Name = Name,
        Size = bendCodeConverter.Diameter * 1000,
        Class = Convert.ToInt32(MeldatorObject.HardcodedClass)
      };
      try
      {
        if (MeldatorObject.IsMainPart)
        {
          SingleRebar3.Name = Data.StaticData.GeneralModel.Reference;
        }
        else
        {
          SingleRebar3.Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
          SingleRebar3.Name = "Sub-assemblies MELDATOR";
        }
      }
      catch { }

      foreach (var origin in Rebar.Origins)
      {

        SetRebarPoints(origin.Multiply(1000));

        var rotationMatrix = RotationHelper.GetOriginMatrix(origin);

        // Rebar毎に回転を計算する必要がある 

        rotationMatrix = RotationHelper.Multiply(rotationMatrix, Rotations);

        #region Anchor Head
        if (Rebar.AnchorHead != null)
        {
          try
          {
            // Anchor head failures are swallowed, so the rebar itself is still inserted.
            new AnchorHeadObject().CreateAnchorHead(Rebar, rotationMatrix, existingRotations, InsertionPoint, bendCodeConverter);
          }
          catch
          {
          }
        }
        #endregion

        SingleRebar3.Grade = MeldatorObject.HardcodedMaterial;
        inserted = SingleRebar3.Insert();
      }

      // Reports the result of the last origin's Insert only, or false when Rebar.Origins is empty.
      return inserted;
    }

    public bool Create(CuboidObject cuboidObject)
    {
      return Create(cuboidObject.teklaCuboid, cuboidObject.InsertionPoint);
    }

    public bool Create(ExtrusionObject extrusionObject)
    {
      // Uses the part from the extrusion object's latest origin, so that object must already have
      // been created.
      return Create(extrusionObject.teklaExtrusion.extrusionPart, extrusionObject.InsertionPoint);
    }

    public bool Create(BaseObject baseObject)
    {
      return Create(baseObject.GetModelObject(), baseObject.InsertionPoint);
    }

    public void UpdateRebarBendCode(string bendCode)
    {
      // The bend code is parsed only in Create, so this change takes effect from the next Create.
      Rebar.PathBendCode = bendCode;
    }

    public bool Create(Vector3 InsertionPoint)
    {
      return false;
    }
  }
}
