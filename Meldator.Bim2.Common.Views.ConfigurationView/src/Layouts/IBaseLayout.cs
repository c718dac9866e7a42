using System;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Layouts
{
    /// <summary>
    /// A layout of the configuration page; it tells once its rows are built and loaded.
    /// </summary>
    public interface IBaseLayout
    {
        event Action ChildrenLoaded;
    }
}
