// Stand-in for Tekla Structures' plug-in dialog base classes (Tekla.Structures.Dialog).
using System.Windows;

namespace Tekla.Structures.Dialog
{
    /// <summary>
    /// A plug-in dialog: Apply and Modify hand its values to the selected component, Get reads them back.
    /// </summary>
    public class PluginWindowBase : Window
    {
        protected bool Apply() => true;

        protected bool Modify() => true;

        protected bool Get() => true;

        protected void ToggleSelection()
        {
        }
    }
}

namespace Tekla.Structures.Dialog.UIControls
{
    public class WpfSaveLoad
    {
    }

    public class MaterialCatalog
    {
    }
}
