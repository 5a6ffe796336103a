/*
 * Lists sample modes numbered from 1, so default zero matches none.
 */
namespace BravaTia.Shared.Public.Enums
{
    public enum SampleMode
    {
        Broker = 0x1,

        RemoteSampling = 0x2,

        ManualUpload = 0x3,

        External = 0x4,
    }
}
