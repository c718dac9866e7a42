using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using HitOrigin = Meldator.Bim2.Common.Api.HitSelectorApi.Data.Origin;
using RebarBase = Meldator.Bim2.Common.Api.HitSelectorApi.Data.RebarBase;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Converter
{
    internal static class RebarConverter
    {
        private const string ANCHOR_HEAD_AT_END = "end";

        /// <summary>
        /// A rebar along its bend code, placed once per position: the positions run along y from the
        /// rebar's origin, e.g. positions 0.1 and 0.2 give two bars 0.1 apart.
        /// </summary>
        internal static Rebar ParseRebar(RebarBase rebar)
        {
            var origin = rebar.origin ?? new HitOrigin();
            return new Rebar
            {
                PathBendCode = rebar.path_bend_code,
                Origins = rebar.positions.Select(position => new Origin(origin.x, origin.y + position, origin.z, ParseRotations(origin).ToList())).ToList(),
                AnchorHead = ParseAnchorHead(rebar),
                IsAnchorHeadPositionEnd = ANCHOR_HEAD_AT_END.Equals(rebar.anchor_head?.side)
            };
        }

        /// <summary>
        /// The origin's angles, given in degrees, as one rotation in radians; none when no angle is set.
        /// </summary>
        internal static IEnumerable<Rotation> ParseRotations(HitOrigin origin)
        {
            if (origin.alpha == null && origin.beta == null && origin.gamma == null)
            {
                return Enumerable.Empty<Rotation>();
            }

            double ToRadians(double? degrees) => (degrees ?? 0) * Math.PI / 180;
            return new[] { new Rotation(ToRadians(origin.alpha), ToRadians(origin.beta), ToRadians(origin.gamma)) };
        }

        /// <summary>
        /// The anchor head as a block of its width (or diameter) and height, as long as its length, in mm.
        /// </summary>
        private static Component ParseAnchorHead(RebarBase rebar)
        {
            var head = rebar.anchor_head;
            if (head?.type == null)
            {
                return null;
            }

            var width = BimModelConverter.MM2M(head.width > 0 ? head.width.Value : head.diameter ?? 0);
            var height = BimModelConverter.MM2M(head.height > 0 ? head.height.Value : head.diameter ?? 0);
            return new Cuboid
            {
                MinPoint = new Point3D(-width / 2, 0, -height / 2),
                MaxPoint = new Point3D(width / 2, BimModelConverter.MM2M(head.length ?? 0), height / 2)
            };
        }
    }
}
