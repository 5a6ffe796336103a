/*
 * HTTP verb for a buffered message. The upper-case names are aliases.
 */
namespace BravaTia.CloudBrokerAgent.Domain.Enums;

public enum HttpMethodType
{
    Post,
    Patch,
    POST = Post,
    PATCH = Patch
}
