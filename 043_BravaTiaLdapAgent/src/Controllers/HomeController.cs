/*
 * Serves the agent's local settings pages and turns form posts into a saved agent configuration
 * followed by a registration request. The state-changing actions follow one path: write the config
 * file, reload it through the shared LdapAgentConfigFactory, then call
 * AgentHelper.SendRegistrationReq. When the reply is anything other than "OK", or an exception is
 * thrown, StartRegistrationJob hands retrying to a background Quartz registration job. Errors are
 * logged and returned to the browser as plain text, not rethrown. Another action stores uploaded
 * .pfx files in the working directory.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using NLog;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using BravaTia.Ldap.Common;
using BravaTia.Ldap.Models.Config;
using System.Collections.Generic;
using System.Diagnostics;
using BravaTia.Ldap.Agent.Models;
using BravaTia.Ldap.Models.Enum;
using Quartz;

namespace BravaTia.Ldap.Agent.Controllers
{
    public class HomeController : Controller
    {
        private readonly Logger _logger;
        private readonly AgentConfigApp _confObj;
        /// <summary>
        /// Static, so one factory is shared by every controller instance, and each constructor
        /// replaces it with a freshly loaded one.
        /// </summary>
        private static LdapAgentConfigFactory _configFactory;
        private readonly HttpHelper _httpHelper;
        private string _jwt;

        /// <summary>
        /// Runs for every controller instance, so the config file, the settings root and the JWT
        /// are read again before any action uses them.
        /// </summary>
        public HomeController(IConfiguration configuration)
        {
            _logger = AgentHelper.GetDefaultLogger();
            _configFactory = new LdapAgentConfigFactory(null);
            _configFactory.ReloadConfig();

            var config = Utils.GetConfigRoot();

            _confObj = new AgentConfigApp(config);
            // Read once here and reused by every registration request this instance sends; no
            // action below reassigns it.
            _jwt = SerializeWorker.GetJwt();

            _httpHelper = new HttpHelper();
        }

        public IActionResult Index()
        {
            // The root action returns only this plain-text notice, not a view.
            return Content("This page is not available");
        }

        public IActionResult Privacy()
        {
            return View();
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Falls back to the per-request trace identifier when there is no current Activity, so
            // the page always has some request id.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }

        /// <summary>
        /// Empties the registration group with RemoveFullGroupOfJobs before calling
        /// ScheduleRegistrationJob. Exceptions are only logged, so callers still return their own
        /// message.
        /// </summary>
        public async Task StartRegistrationJob()
        {
            try
            {
                await JobsSchedulingLogic.RemoveFullGroupOfJobs(JobsConstants.SchedulerRegisterJob, JobsConstants.JobRegisterGroup, false, _logger);

                var config = Utils.GetConfigRoot();

                await JobsSchedulingLogic.ScheduleRegistrationJob(config, _configFactory.Config, _logger);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error while trying to start registration job: ");
            }
        }

        /// <summary>
        /// The form is written to disk first and then reloaded, so the registration request carries
        /// the values just saved. A failed save returns early and sends nothing.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SaveConfig()
        {
            try
            {
                SaveConf();
            }
            catch (Exception ex)
            {
                var message = "Error while SAVE CONFIGURATION for agent. Exception: ";
                _logger.Error(ex, message);
                // Only the fixed text goes back to the browser; the exception detail stays in the
                // log.
                return Content(message);
            }

            string resultSending;

            try
            {
                _configFactory.ReloadConfig();

                resultSending = await AgentHelper.SendRegistrationReq(_confObj, _httpHelper, _configFactory.Config, _jwt, _logger);

                // Any reply other than the literal "OK" is a failure: it is logged, the background
                // registration job is started to keep trying, and the reply itself is shown to the
                // user.
                if (resultSending != "OK")
                {
                    _logger.Error(resultSending);

                    await StartRegistrationJob();

                    return Content(resultSending);
                }
            }
            catch (Exception ex)
            {
                resultSending = "Error while REGISTER agent. Exception: " + ex.Message;
                _logger.Error(ex, resultSending);

                await StartRegistrationJob();

                return Content(resultSending);
            }

            return Content("Data saved and registered successfully");
        }

        /// <summary>
        /// Builds a full LdapAgentConfig from the posted form and writes it over the config file.
        /// AgentId, LogLevel and the certificate file name and password are copied from the
        /// just-reloaded config, not read from the form.
        /// </summary>
        public void SaveConf()
        {
            _configFactory.ReloadConfig();

            var configOrigin = _configFactory.Config;
            // Convert.ToInt32 turns "389" into 389. A missing field yields an empty string, and
            // that or text like "abc" throws FormatException, which SaveConfig catches. A checkbox
            // is true only when the posted value is exactly "on"; an unchecked box posts nothing,
            // giving false.
            var configObjFromForm = new LdapAgentConfig()
            {
                AgentId = configOrigin.AgentId,
                AgentName = HttpContext.Request.Form["TbAgentName"].ToString(),
                AgentDescription = HttpContext.Request.Form["TbAgentDescription"].ToString(),
                LdapServiceHost = HttpContext.Request.Form["TbServiceHost"].ToString(),
                LdapServicePort = Convert.ToInt32(HttpContext.Request.Form["TbServicePort"].ToString()),
                RequestIntervalSec = Convert.ToInt32(HttpContext.Request.Form["TbRequestIntervalSec"].ToString()),
                AllowParallel = HttpContext.Request.Form["ChAllowParallel"].ToString() == "on",
                LogLevel = configOrigin.LogLevel,
                Kesterel = new KesterelConfig()
                {
                    CertFileName = configOrigin.Kesterel.CertFileName,
                    CertPassword = configOrigin.Kesterel.CertPassword,
                    Port = Convert.ToInt32(HttpContext.Request.Form["TbUIPort"].ToString()),
                    UseSsl = HttpContext.Request.Form["ChUISsl"].ToString() == "on"
                },
            };

            _configFactory.WriteConfigFile(configObjFromForm);
        }

        [HttpPost]
        public IActionResult Cancel()
        {
            return View("Index");
        }

        /// <summary>
        /// Writes the file directly, bypassing the factory, so callers must call ReloadConfig
        /// afterwards. Status New with AgentId 0 is the state RegistrationJob requires before it
        /// sends a request.
        /// </summary>
        public void EnableAgent()
        {
            var configPath = _confObj.ConfigPath;
            var configObj = SerializeWorker.DeserializeConfigJsonFromFile(configPath);

            configObj.Status = AgentStatus.New;
            configObj.AgentId = 0;

            SerializeWorker.SaveConfigJsonToFile(configObj, configPath);
        }

        /// <summary>
        /// Re-enables and registers only when param is anything other than "on", including null.
        /// When it is "on", nothing is sent and the success text is returned.
        /// </summary>
        public async Task<IActionResult> EnableOnCheck(string param)
        {
            string resultSending;

            try
            {
                if (param != "on")
                {
                    EnableAgent();

                    _configFactory.ReloadConfig();

                    resultSending = await AgentHelper.SendRegistrationReq(_confObj, _httpHelper, _configFactory.Config, _jwt, _logger);

                    if (resultSending != "OK")
                    {
                        _logger.Error(resultSending);

                        await StartRegistrationJob();

                        return Content(resultSending);
                    }
                }
            }
            catch (Exception ex)
            {
                resultSending = "Error while applying changes. Exception: " + ex.Message;
                _logger.Error(ex, resultSending);

                await StartRegistrationJob();

                return Content(resultSending);
            }

            return Content("Changes applied successfully");
        }


        /// <summary>
        /// Same reset, reload and register sequence as EnableOnCheck, but unconditional.
        /// </summary>
        public async Task<IActionResult> Enable()
        {
            string resultSending;

            try
            {
                EnableAgent();

                _configFactory.ReloadConfig();

                resultSending = await AgentHelper.SendRegistrationReq(_confObj, _httpHelper, _configFactory.Config, _jwt, _logger);

                if (resultSending != "OK")
                {
                    _logger.Error(resultSending);

                    await StartRegistrationJob();

                    return Content(resultSending);
                }
            }
            catch (Exception ex)
            {
                resultSending = "Error while Enable agent. Exception: " + ex.Message;
                _logger.Error(ex, resultSending);

                await StartRegistrationJob();

                return Content(resultSending);
            }

            return Content("Enabled successfully. Current status of agent = New");
        }


        /// <summary>
        /// Files are handled in order. Zero-length ones are skipped, and each .pfx is saved under
        /// its own file name. The first other extension ends the loop, and files saved before it
        /// stay on disk. An empty list reports success.
        /// </summary>
        [HttpPost]
        public IActionResult Upload(List<IFormFile> files)
        {
            try
            {
                foreach (var formFile in files)
                {
                    if (formFile.Length > 0)
                    {
                        string fileExtension = Path.GetExtension(formFile.FileName);
                        // Exact, case-sensitive comparison, so "cert.PFX" is rejected.
                        if (fileExtension == ".pfx")
                        {
                            var currentDirectoryPath = Directory.GetCurrentDirectory();
                            var filePath = Path.Combine(currentDirectoryPath, Path.GetFileName(formFile.FileName));

                            // FileMode.Create overwrites an existing file with the same name.
                            using (var stream = new FileStream(filePath, FileMode.Create))
                            {
                                formFile.CopyTo(stream);
                            }

                            _logger.Info($"file {filePath} uploaded");
                        }
                        else
                        {
                            return Content("Extension of file uploaded must be .pfx");
                        }
                    }
                }

                return Content("File uploaded successfully");
            }
            catch (Exception ex)
            {
                var message = "Error while Upload file. Exception: " + ex.Message;
                _logger.Error(ex, message);
                return Content(message);
            }
        }
    }
}
