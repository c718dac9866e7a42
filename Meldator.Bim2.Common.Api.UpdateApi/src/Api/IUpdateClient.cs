/*
 * Declares one asynchronous call that returns the current plugin update description.
 */
using Meldator.Bim2.Common.Api.UpdateApi.Models;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.UpdateApi.Api
{
    public interface IUpdateClient
    {
        Task<PluginUpdate> GetPluginUpdates();
    }
}
