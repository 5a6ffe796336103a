/*
 * Result of analysing a reply: message type plus an optional typed value.
 */
namespace BravaTia.ExtPlatformService.Common.JalderenApi
{
    public class ResponseAnalyze<T>
    {
        public string MessageType { get; internal set; }
        public T Value { get; internal set; }
    }
}
