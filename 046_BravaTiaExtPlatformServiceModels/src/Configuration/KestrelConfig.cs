namespace BravaTia.ExtPlatformService.Models.Configuration
{
    /// <summary>
    /// The "Kestrel" section. The nested objects exist from the start, so Endpoints.Http.Url can be
    /// set on a new instance.
    /// </summary>
    public class KestrelConfig
    {
        public EndpointsConfig Endpoints { get; set; } = new EndpointsConfig();
    }

    public class EndpointsConfig
    {
        public HttpEndpointConfig Http { get; set; } = new HttpEndpointConfig();
    }

    public class HttpEndpointConfig
    {
        public string Url { get; set; }
    }
}
