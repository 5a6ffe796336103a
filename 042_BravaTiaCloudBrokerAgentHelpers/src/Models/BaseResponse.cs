namespace BravaTia.CloudBrokerAgent.Helpers.Models;

/// <summary>
/// The web API's error body: the microservices' BaseResponse, built from a message.
/// </summary>
public class BaseResponse : BravaTia.Microservices.Responses.BaseResponse
{
    public BaseResponse()
    {
    }

    public BaseResponse(string errorMessage)
    {
        ErrorMessage = errorMessage;
    }
}
