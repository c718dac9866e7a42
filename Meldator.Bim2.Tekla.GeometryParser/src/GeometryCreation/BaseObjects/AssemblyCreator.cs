using System.Collections.Generic;
using System.Linq;
using System;
using Meldator.Bim2.Tekla.Data;
using Tekla.Structures.Model;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Tekla.Structures.Model.UI;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
    public class AssemblyCreator
    {
        /// <summary>
        /// Creates an assembly that encloses the given objects
        /// </summary>
        /// <param name="objects"> List of modelobjects that will be contained within the assembly</param>
        /// <returns>the created assembly instance</returns>
        public static Assembly CreateAssembly(List<Part> objects)
        {
            // The first assembly whose name differs from the sub-part label carries the result;
            // this lambda reads Name without a null check, so a part with no assembly makes it
            // throw.
            // Sub-parts carry the fixed name MeldatorObject.MergeObjects also looks for.
            Assembly nameAssembly = objects.Select(x => x.GetAssembly()).FirstOrDefault(asm => asm.Name != "Sub-assemblies MELDATOR");
            if (nameAssembly == null)
            {
                // Only when every assembly has the sub-part label does the first one take over,
                // and First throws on an empty list.
                nameAssembly = objects.Select(x => x.GetAssembly()).First();
            }
            for (var i = 0; i < objects.Count; i++)
            {
                try
                {
                    // Each part's assembly is merged into the chosen one; a failure on one part is
                    // swallowed so the rest are still added.
                    nameAssembly.Add(objects[i].GetAssembly());
                }
                catch (Exception e)
                {
                }
            }
            // Numbering is set before Modify so the series reaches the model in the same update.
            CreateNumberingSeries(nameAssembly);
            nameAssembly.Modify();
            return nameAssembly;
        }
        /// <summary>
        /// The panel's part numbering: its prefix ("P" when none is given) and start number.
        /// </summary>
        public static NumberingSeries CreatePartNumbering()
        {
            var model = StaticData.CustomDataModel;
            return new NumberingSeries(string.IsNullOrEmpty(model.PartPrefix) ? "P" : model.PartPrefix, Math.Max(model.PartNumber, 1));
        }

        private static void CreateNumberingSeries(Assembly assembly)
        {
            // The panel's assembly numbering: its prefix and start number.
            assembly.AssemblyNumber = new NumberingSeries(StaticData.CustomDataModel.AssemblyPrefix ?? string.Empty, StaticData.CustomDataModel.AssemblyNumber);

            if (assembly.AssemblyNumber.StartNumber == 0)
            {
                assembly.AssemblyNumber.StartNumber = 1;
            }
        }
    }
}
