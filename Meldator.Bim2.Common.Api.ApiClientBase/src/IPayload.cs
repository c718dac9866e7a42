/*
 * Source of request bodies; the client's POST methods call GetHttpContent once per request.
 */
using System.Net.Http;

namespace Meldator.Bim2.Common.Api.ApiClientBase
{
    public interface IPayload
    {
        string GetPayloadId();

        HttpContent GetHttpContent();
    }
}
