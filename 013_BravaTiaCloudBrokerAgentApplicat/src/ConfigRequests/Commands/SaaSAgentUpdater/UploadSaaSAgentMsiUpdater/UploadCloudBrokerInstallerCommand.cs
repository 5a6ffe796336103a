/*
 * Wraps an uploaded file in a request with no result, giving UploadCloudBrokerInstallerValidator
 * its target.
 */
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Http;
using BravaTia.CloudBrokerAgent.Application.Validators;

namespace BravaTia.CloudBrokerAgent.Application.ConfigRequests.Commands.SaaSAgentUpdater.UploadSaaSAgentMsiUpdater;

public record UploadCloudBrokerInstallerCommand(IFormFile File) : IRequest;
