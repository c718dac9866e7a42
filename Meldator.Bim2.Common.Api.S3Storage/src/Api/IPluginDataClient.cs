/*
 * Contract for reading the plugin data's version and downloading it locally.
 */
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.S3Storage.Api
{
    public interface IPluginDataClient
    {
        Task<string> GetVersion();
        Task SaveTo(string savePath);
    }
}
