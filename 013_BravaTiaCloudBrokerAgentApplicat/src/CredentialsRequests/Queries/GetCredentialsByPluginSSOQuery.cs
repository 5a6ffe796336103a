/*
 * Declares a MediatR query that carries a plugin name as a raw string and an optional customer
 * name, and whose result is the SSO dropdown options for that plugin.
 */
using AutoMapper;

using MediatR;

using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces.Repositories;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using BravaTia.CloudBrokerAgent.Domain.Entities;
using BravaTia.CloudBrokerAgent.Domain.Enums;
using BravaTia.CloudBrokerAgent.Helpers.Attributes;
using BravaTia.CloudBrokerAgent.Helpers.Extensions;
using BravaTia.CloudBrokerAgent.Plugins.BaseModels.Enums;
using BravaTia.CloudBrokerAgent.Plugins.Plugins.AutodeskCloud.Auth;


namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries;

public record GetCredentialsByPluginSSOQuery(string Plugin, string CustomerName = null) : IRequest<SSODorpDownDto>;
