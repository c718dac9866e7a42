/*
 * Declares the one analytics call, which records an inserted product with its project, software
 * and version.
 */
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.AnalyticsApi.Data;
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim2.Common.Api.AnalyticsApi.Api
{
    /// <summary>
    /// IAnalyticsClient records which products are inserted.
    /// </summary>
    public interface IAnalyticsClient
    {
        Task Log(string reference, string productType, ProjectData projectData, SoftwareType softwareType, string version);
    }
}
