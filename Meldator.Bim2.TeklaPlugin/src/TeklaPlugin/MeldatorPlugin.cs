using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Tekla.GeometryParser;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation;
using Newtonsoft.Json;
using Tekla.Structures.Plugins;
using Point = Tekla.Structures.Geometry3d.Point;

namespace Meldator.Bim2.TeklaPlugin
{
    /// <summary>
    /// The "Meldator BIM Plugin" component's plug-in: builds the product its "Typeverbinding" key names
    /// from its two input points, and keeps the product's view configuration on the component.
    /// </summary>
    [Plugin("Meldator BIM Plugin")]
    public class MeldatorPlugin : PluginBase
    {
        public class StructuresData
        {
            [StructuresField("Typeverbinding")]
            public string Typeverbinding;
        }

        private readonly StructuresData data;

        public MeldatorPlugin(StructuresData data)
        {
            this.data = data;
        }

        public override List<InputDefinition> DefineInput() => new List<InputDefinition>();

        public override bool Run(List<InputDefinition> Input)
        {
            var product = new InstanceData().GetInstance(data.Typeverbinding);
            var points = Input.FirstOrDefault()?.GetInput() as ArrayList;
            if (product == null || points == null || points.Count < 2)
            {
                return false;
            }
            StaticData.SetData(product);

            var meldatorObject = new MeldatorObject();
            var created = meldatorObject.Create(((Point)points[0]).ToVector3(), ((Point)points[1]).ToVector3());

            // The Modify features and the order list read the product back from its component.
            var component = MeldatorObject.PartsCreatorInstance.TeklaObjects.Select(x => x.GetFatherComponent()).FirstOrDefault(x => x != null);
            component?.SetDynamicStringProperty("lvt_ViewConfiguration", JsonConvert.SerializeObject(product.ViewConfiguration));
            return created;
        }
    }
}
