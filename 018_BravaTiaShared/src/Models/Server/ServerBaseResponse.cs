/*
 * Generic envelope whose Data property carries a payload of type T.
 */
namespace BravaTia.Shared.Models.Server;

public class ServerBaseResponse<T>
{
    public T Data { get; set; }
}
