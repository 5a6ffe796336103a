/*
 * Plain model that holds one workstation's hostname.
 */
namespace BravaTia.Shared.Models;

public class Workstation
{
    public string Hostname { get; set; }
}
