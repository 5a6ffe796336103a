/*
 * Immutable positional record pairing a file name with its raw bytes.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public record FileDataDto(string FileName, byte[] data);
