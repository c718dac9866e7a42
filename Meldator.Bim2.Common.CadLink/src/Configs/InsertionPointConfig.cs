/*
 * Holds insertion-point settings: target levels, a manual offset and a whole-number rotation
 * angle, plus an enum naming min, mid or max positions.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.CadLink.Configs
{
    public enum InsertionPointPosition
    {
        Min,
        Mid,
        Max
    }

    public class InsertionPointConfig
    {
        public IEnumerable<string> Levels { get; set; }

        public Point3D ManualOffset { get; set; }

        private int _rotationAngle = 0;

        public int RotationAngle
        {
            // Example: with IsUpsideDown true and no angle set, the getter returns 180; any
            // nonzero stored angle, such as 90, is returned as is and the flag is ignored.
            get { 
                // Override for custom fix to invalid rotation
                if(IsUpsideDown && _rotationAngle == 0)
                {
                    return 180; 
                } else return _rotationAngle; 
            }
            set
            {
                _rotationAngle = value;
            }
        }
        [System.Obsolete("Has been replaced with RotationAngle")]
        public bool IsUpsideDown { get; set; } = false;
    }
}
