using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Tekla.GeometryParser;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation;
using Meldator.Bim2.TS.MultiPlugin.Viewmodels;
using Newtonsoft.Json;
using Tekla.Structures.Model;
using Tekla.Structures.Plugins;
using Point = Tekla.Structures.Geometry3d.Point;

namespace Meldator.Bim2.TS.MultiPlugin.Plugin
{
    /// <summary>
    /// The "Meldator BIM MultiPlugin" component's plug-in: inserts one "Meldator BIM Plugin" component
    /// for each product of the multi generate event, at its own origin (in metres) from the input points,
    /// the origins turned to the picked direction and the shared insertion point's rotation.
    /// </summary>
    [Plugin(BaseData.PLUGIN_NAME)]
    [PluginUserInterface(BaseData.PLUGIN_WINDOW_NAME)]
    public class Plugin : PluginBase
    {
        private const string PRODUCT_PLUGIN_NAME = "Meldator BIM Plugin";

        public Plugin(Meldator_MainViewViewModel data)
        {
        }

        public override List<InputDefinition> DefineInput() => new List<InputDefinition>();

        public override bool Run(List<InputDefinition> Input)
        {
            var points = Input.FirstOrDefault()?.GetInput() as ArrayList;
            var generateEvents = StaticData.MultiGenerateEvent?.GenerateEvents;
            if (points == null || points.Count < 2 || generateEvents == null)
            {
                return false;
            }
            var start = (Point)points[0];
            var end = (Point)points[1];
            // The shared insertion point moves the picked points as MeldatorObject.Create moves a
            // product's own (metres to millimetres), and its angle turns the whole group.
            var insertionPoint = StaticData.MultiGenerateEvent.InsertionPoint;
            var shift = MeldatorObject.GetPickShift(insertionPoint).ToPoint();
            start += shift;
            end += shift;
            var rotation = RotationHelper.GetRotationMatrix(start.ToVector3(), end.ToVector3(), insertionPoint?.RotationAngle ?? 0);

            var result = true;
            foreach (var generateEvent in generateEvents.Where(x => x?.Bim != null))
            {
                if (insertionPoint != null)
                {
                    generateEvent.Bim.InsertionPoint.RotationAngle = insertionPoint.RotationAngle;
                }
                var key = DataHashCreator.Create64CharHash(JsonConvert.SerializeObject(generateEvent.Bim));
                new InstanceData().AddInstance(key, new GenerateEventWrapper(generateEvent));
                var origin = generateEvent.Bim.Origin;
                var offset = rotation.Transform(new Point(origin.X * 1000, origin.Y * 1000, origin.Z * 1000));
                var polygon = new Polygon { Points = new ArrayList { start + offset, end + offset } };
                var input = new ComponentInput();
                input.AddInputPolygon(polygon);

                var component = new Component { Number = -100000, Name = PRODUCT_PLUGIN_NAME };
                component.SetComponentInput(input);
                component.SetAttribute("Typeverbinding", key);
                result &= component.Insert();
            }
            return result;
        }
    }
}
