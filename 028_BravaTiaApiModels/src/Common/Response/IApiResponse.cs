using System.Net;

namespace BravaTia.ApiModels.Common.Response
{
    /// <summary>
    /// Common face of the API response models. A response that carries no error state of its own
    /// reports none.
    /// </summary>
    public interface IApiResponse
    {
        bool HasError => false;

        HttpStatusCode ErrorStatusCode => HttpStatusCode.OK;
    }
}
