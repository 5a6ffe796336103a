/*
 * Returns one loosely typed API value (a string, nullable bool or nullable int), with ToString
 * serializing it to JSON.
 */
using Newtonsoft.Json;

namespace BravaTia.ApiModels.Common.Response
{
    public class GenericApiResponse : IApiResponse
    {
        public string StringVal { get; set; }
        public bool? BoolVal { get; set; }
        public int? IntVal { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
