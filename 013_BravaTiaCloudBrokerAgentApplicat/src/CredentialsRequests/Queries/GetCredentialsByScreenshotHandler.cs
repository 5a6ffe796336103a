/*
 * Returns the bytes of a screenshot file at a caller-supplied path, labelled with a
 * caller-supplied name. Before reading, IsInScreenshotsFolder requires the resolved path to sit
 * below logs/Plugin under the current directory and the file's immediate parent folder to be named
 * screenshots. A path that fails this check, or names no existing file, yields a FileDataDto named
 * "error" with empty content.
 */
using MediatR;
using BravaTia.CloudBrokerAgent.Application.Common.Interfaces;
using System.IO;
using BravaTia.CloudBrokerAgent.Application.Common.Models;
using BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Models;
using System.Threading.Tasks;
using System;

namespace BravaTia.CloudBrokerAgent.Application.CredentialsRequests.Queries
{
    public record GetCredentialsByScreenshotImageQuery(string filepath, string fileName) : IRequest<FileDataDto>;

    public class GetCredentialsByScreenshotHandler : IRequestHandler<GetCredentialsByScreenshotImageQuery, FileDataDto>
    {
        private readonly IServiceRequestSettings _serviceRequest;

        #region ctor

        public GetCredentialsByScreenshotHandler(IServiceRequestSettings serviceRequest)
        {
            _serviceRequest = serviceRequest;
        }

        #endregion ctor

        public Task<FileDataDto> Handle(GetCredentialsByScreenshotImageQuery request, CancellationToken cancellationToken)
        {
            string filepath = request.filepath;
            string fileName = request.fileName;
            if (!IsInScreenshotsFolder(filepath) || !File.Exists(filepath))
            {
                return Task.FromResult(new FileDataDto("error", []));
            }

            // The whole file is read into memory in one call. A read error here is not caught and
            // goes back to the caller.
            var content = File.ReadAllBytes(filepath);

            return Task.FromResult(new FileDataDto(fileName, content));
        }

        private static bool IsInScreenshotsFolder(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return false;
            }

            try
            {
                var baseFolder = Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, "logs", "Plugin"));
                var fullPath = Path.GetFullPath(filepath);
                // GetRelativePath gives "." for the base folder itself and a path starting with
                // ".." for anything outside it. It gives a rooted path when the two lie on
                // different drives, so all three cases are rejected.
                var relative = Path.GetRelativePath(baseFolder, fullPath);
                if (relative == "." || relative == ".." || Path.IsPathRooted(relative)
                    || relative.StartsWith(".." + Path.DirectorySeparatorChar)
                    || relative.StartsWith(".." + Path.AltDirectorySeparatorChar))
                {
                    return false;
                }

                // E.g. logs/Plugin/c/Plugin_A_LOG_c/screenshots/x.png passes, while a file
                // directly inside Plugin_A_LOG_c fails.
                var parentFolder = Path.GetFileName(Path.GetDirectoryName(fullPath));
                return string.Equals(parentFolder, "screenshots", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that make GetFullPath throw, such as malformed ones, count as outside the
                // folder.
                return false;
            }
        }
    }
}
