using Xunit;

namespace Meldator.Bim2.Tests
{
    /// <summary>
    /// Tests that point FileHelper's static folders elsewhere run one after another.
    /// </summary>
    [CollectionDefinition(nameof(Common.Views.MainView.FileHelper))]
    public class FileHelperCollection
    {
    }
}
