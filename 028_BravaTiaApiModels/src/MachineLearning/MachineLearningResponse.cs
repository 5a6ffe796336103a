/*
 * Holds a machine-learning call's status text and error message, serialized as JSON; unlike the
 * other responses it does not implement IApiResponse.
 */
using Newtonsoft.Json;
using BravaTia.ApiModels.Common.Response;

namespace BravaTia.ApiModels.MachineLearning
{
    public class MachineLearningResponse
    {
        public string ErrorMessage { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Only a null message means no error; Status is not consulted.
        /// </summary>
        public bool HasError => ErrorMessage != null;

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
