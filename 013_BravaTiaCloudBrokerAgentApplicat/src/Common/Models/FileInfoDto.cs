/*
 * Immutable positional record pairing a file name with its path.
 */
namespace BravaTia.CloudBrokerAgent.Application.Common.Models;

public record FileInfoDto(string FileName, string FilePath);
