// Stand-in for Tekla Structures' catalogs (Tekla.Structures.Catalogs): a few materials, and the shapes
// inserted into it.
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures.Catalogs
{
    public enum ShapeUpAxis { X_Axis, Y_Axis, Z_Axis }

    public class MaterialItem
    {
        public enum MaterialItemTypeEnum { MATERIAL_STEEL, MATERIAL_CONCRETE, MATERIAL_TIMBER, MATERIAL_MISC }

        public string MaterialName { get; set; }
        public MaterialItemTypeEnum Type { get; set; }
    }

    public class ShapeItem
    {
        public string Name { get; set; }
        public FacetedBrep ShapeFacetedBrep { get; set; }
        public ShapeUpAxis UpAxis { get; set; }

        /// <summary>
        /// Insert only adds to a list shared by the process, dropping any shape of the same name,
        /// and always returns true; Tekla stores the shape in the running model's catalog.
        /// </summary>
        public bool Insert()
        {
            lock (CatalogHandler.Shapes)
            {
                CatalogHandler.Shapes.RemoveAll(x => x.Name == Name);
                CatalogHandler.Shapes.Add(this);
            }
            return true;
        }
    }

    public class CatalogEnumerator<T>
    {
        private readonly List<T> items;
        private int index = -1;

        internal CatalogEnumerator(IEnumerable<T> items) => this.items = items.ToList();

        public T Current => items[index];
        public bool MoveNext() => ++index < items.Count;
    }

    public class MaterialItemEnumerator : CatalogEnumerator<MaterialItem>
    {
        internal MaterialItemEnumerator(IEnumerable<MaterialItem> items) : base(items)
        {
        }
    }

    public class ShapeItemEnumerator : CatalogEnumerator<ShapeItem>
    {
        internal ShapeItemEnumerator(IEnumerable<ShapeItem> items) : base(items)
        {
        }
    }

    public class CatalogHandler
    {
        internal static readonly List<ShapeItem> Shapes = new List<ShapeItem>();

        /// <summary>
        /// Eight fixed materials; Tekla's handler reads the model's material catalog.
        /// </summary>
        private static readonly MaterialItem[] Materials =
        {
            new MaterialItem { MaterialName = "S235JR", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL },
            new MaterialItem { MaterialName = "S355J2", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL },
            new MaterialItem { MaterialName = "Steel_Undefined", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_STEEL },
            new MaterialItem { MaterialName = "C25/30", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE },
            new MaterialItem { MaterialName = "C30/37", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE },
            new MaterialItem { MaterialName = "Concrete_Undefined", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_CONCRETE },
            new MaterialItem { MaterialName = "INSUL_HARD", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_MISC },
            new MaterialItem { MaterialName = "Misc_Undefined", Type = MaterialItem.MaterialItemTypeEnum.MATERIAL_MISC }
        };

        public MaterialItemEnumerator GetMaterialItems() => new MaterialItemEnumerator(Materials);

        public ShapeItemEnumerator GetShapeItems()
        {
            // This is a copy of the shapes inserted in this process; Tekla lists the model's shape
            // catalog.
            lock (Shapes) return new ShapeItemEnumerator(Shapes);
        }
    }
}
