/*
 * Declares two empty subclasses of Tekla dialog types, PluginWindowBase and WpfSaveLoad, which add
 * no members.
 */
using System.Windows;
using System.Windows.Controls;
using Tekla.Structures.Dialog;

namespace Meldator.Bim2.TS.MultiPlugin.UI
{
    public class TsPluginWindowBase : PluginWindowBase { }

    class tsUIControls : global::Tekla.Structures.Dialog.UIControls.WpfSaveLoad { }
}
