/*
 * Wraps lookup entries in Data alongside an integer Total.
 */
namespace BravaTia.Shared.Models;

public class LookupResponse
{
    public List<LookupModel> Data { get; set; }
    public int Total { get; set; }
}
