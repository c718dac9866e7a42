namespace Meldator.Bim2.TS.MultiPlugin.Viewmodels
{
    /// <summary>
    /// The data of the "Meldator BIM MultiPlugin" component and of its dialog. The products come
    /// from the multi generate event in StaticData, so the component carries no attributes of its own.
    /// </summary>
    public class Meldator_MainViewViewModel
    {
    }
}
