/*
 * Validates an uploaded MSI installer through a chain of checks, stopping at the first stage that
 * fails and returning a FluentValidation result whose ErrorCode carries an HTTP-style status:
 * "400" for rejected input and "500" for internal failures. The upload is first checked by name,
 * extension and size, then buffered into memory once so the same byte array feeds the header
 * check, the installer-property check and the signature check. The property and signature checks
 * each write the bytes to a temporary file and delete it in a finally block. On Windows they use
 * the Windows Installer COM object and Authenticode plus X509 chain building; elsewhere property
 * checks are skipped and the signature is verified by running osslsigncode. An empty
 * ValidationResult means the file passed.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Http;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace BravaTia.CloudBrokerAgent.Application.Validators;

public class MsiValidator(ILogger<MsiValidator> logger) : IMsiValidator
{
    /// <summary>
    /// Cheap metadata checks run before the upload is buffered, and each later stage runs only if
    /// the earlier one passed, so at most one stage's errors reach the caller.
    /// </summary>
    public async Task<ValidationResult> ValidateFileAsync(IFormFile file)
    {
        try
        {
            // Returning here keeps null, empty, badly named or oversized uploads from ever being
            // copied into memory.
            var basicValidation = ValidateBasicFileProperties(file);
            if (!basicValidation.IsValid)
                return basicValidation;

            using var memoryStream = new MemoryStream();
            await file.CopyToAsync(memoryStream);
            // ToArray copies the buffer, so fileBytes stays usable after the stream is disposed at
            // the end of the method.
            var fileBytes = memoryStream.ToArray();

            var integrityValidation = ValidateFileIntegrity(fileBytes, file.FileName);
            if (!integrityValidation.IsValid)
                return integrityValidation;

            var msiPropertiesValidation = await ValidateMsiProperties(fileBytes, file.FileName);
            if (!msiPropertiesValidation.IsValid)
                return msiPropertiesValidation;

            var signatureValidation = await ValidateDigitalSignature(fileBytes, file.FileName);
            if (!signatureValidation.IsValid)
                return signatureValidation;
        }
        catch (Exception ex)
        {
            // Any exception not handled inside a stage, for example from CopyToAsync, becomes a
            // single generic "500" failure; the details go only to the log.
            logger.LogError(ex, "Error validating file: {FileName}", file.FileName);
            return new ValidationResult
            {
                Errors =
                {
                    new ValidationFailure("file", "Internal error occurred during file validation")
                    {
                        ErrorCode = "500"
                    }
                }
            };
        }

        // Reached only when every stage passed; a result with no errors reports IsValid as true.
        return new ValidationResult();
    }
    
    /// <summary>
    /// Each check returns at once with exactly one error, so their order decides which message a
    /// caller sees; the null check must come first because every later check dereferences file.
    /// </summary>
    private static ValidationResult ValidateBasicFileProperties(IFormFile? file)
    {
        var validationResult = new ValidationResult();

        if (file == null)
        {
            validationResult.Errors.Add(new ValidationFailure("file", "No file was uploaded")
            {
                ErrorCode = "400"
            });

            return validationResult;
        }

        if (file.Length == 0)
        {
            validationResult.Errors.Add(new ValidationFailure("file", "Uploaded file is empty")
            {
                ErrorCode = "400"
            });

            return validationResult;
        }

        if (string.IsNullOrEmpty(file.FileName))
        {
            validationResult.Errors.Add(new ValidationFailure("file", "File name is required")
            {
                ErrorCode = "400"
            });

            return validationResult;
        }

        // All three words must appear somewhere in the name, in any case and any order; a name
        // missing any one of them is rejected here, before version or extension are looked at.
        if (!(file.FileName.Contains("bravatia", StringComparison.OrdinalIgnoreCase)
              && file.FileName.Contains("saas", StringComparison.OrdinalIgnoreCase)
              && file.FileName.Contains("agent", StringComparison.OrdinalIgnoreCase)))
        {
            validationResult.Errors.Add(new ValidationFailure("file", "File must be BravaTia SaaS Agent MSI")
            {
                ErrorCode = "400"
            });

            return validationResult;
        }
        
        // The name must contain a four-part dotted number, so "agent_2.1.0.15.msi" passes while
        // "agent_2.1.0.msi" fails.
        if (!GetVersionFromAgentMsiFilename(file.FileName).Success)
        {
            validationResult.Errors.Add(new ValidationFailure("file", "Failed to parse Agent version")
            {
                ErrorCode = "400"
            });

            return validationResult;
        }

        var allowedExtensions = new[] { ".msi" };

        // GetExtension takes the text after the last dot and it is lower-cased, so "Setup.MSI"
        // passes while "setup.msi.exe" yields ".exe" and fails.
        var fileExtension = Path.GetExtension(file.FileName).ToLowerInvariant();
        if (!allowedExtensions.Contains(fileExtension))
        {
            validationResult.Errors.Add(new ValidationFailure("file", "File must be BravaTia Agent MSI")
            {
                ErrorCode = "400"
            });

            return validationResult;
        }

        // The limit is 300 × 1024 × 1024 = 314,572,800 bytes, compared against the long Length; a
        // file of exactly that size passes because the test is strictly greater.
        var maxFileSize = (long)300 * 1024 * 1024;
        if (file.Length > maxFileSize)
        {
            validationResult.Errors.Add(new ValidationFailure("file", $"File size cannot exceed {300} MB")
            {
                ErrorCode = "400"
            });
            return validationResult;
        }

        return validationResult;
    }

    public static Match GetVersionFromAgentMsiFilename(string fileName)
    {
        string pattern = @"\d+\.\d+\.\d+\.\d+";
        return Regex.Match(fileName, pattern);
    }

    /// <summary>
    /// Picks the verifier by the running OS; any exception escaping either path becomes a "500"
    /// failure here instead of reaching ValidateFileAsync.
    /// </summary>
    private async Task<ValidationResult> ValidateDigitalSignature(byte[] fileBytes, string fileName)
    {
        try
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return await ValidateDigitalSignatureWindows(fileBytes, fileName);
            }
            else
            {
                return await ValidateSignatureWithOsslSigncode(fileBytes, fileName);
            }
        }
        catch (Exception ex)
        {
            var validationResult = new ValidationResult();
            logger.LogError(ex, "Error validating digital signature for file: {FileName}", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "Error validating digital signature")
            {
                ErrorCode = "500"
            });
            return validationResult;
        }
    }

    /// <summary>
    /// Runs checks in a fixed order: Authenticode hash, certificate presence, validity period,
    /// chain trust with online revocation, then publisher in the subject. The first failure returns
    /// one "400" error.
    /// </summary>
    private async Task<ValidationResult> ValidateDigitalSignatureWindows(byte[] fileBytes, string fileName)
    {
        var validationResult = new ValidationResult();

        try
        {
            // GetTempFileName creates an empty file; ChangeExtension yields a second path carrying
            // the upload's extension, which is where the bytes go, so the finally deletes both
            // paths.
            var tempFilePath = Path.GetTempFileName();
            var extension = Path.GetExtension(fileName);
            var actualTempPath = Path.ChangeExtension(tempFilePath, extension);

            try
            {
                await File.WriteAllBytesAsync(actualTempPath, fileBytes);

                // Reads the signer certificate from the embedded signature; that alone does not
                // prove the content still matches the signature, hence the hash check next.
                var cert = X509Certificate.CreateFromSignedFile(actualTempPath);

                // The hash is verified only when a certificate was found, so an unsigned file
                // falls through to the next branch with its own message.
                if (cert != null && !IsAuthenticodeHashValid(actualTempPath))
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "File is not digitally signed or signature is invalid")
                    {
                        ErrorCode = "400"
                    });

                    return validationResult;
                }

                if (cert == null)
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "File is not digitally signed")
                    {
                        ErrorCode = "400"
                    });

                    return validationResult;
                }

                // X509Certificate2 is needed for NotBefore/NotAfter and for X509Chain.Build.
                var cert2 = new X509Certificate2(cert);

                // NotBefore and NotAfter are exposed in local time, so they are compared with
                // DateTime.Now rather than UTC.
                if (DateTime.Now < cert2.NotBefore || DateTime.Now > cert2.NotAfter)
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "Digital certificate is expired or not yet valid")
                    {
                        ErrorCode = "400"
                    });

                    return validationResult;
                }

                using (var chain = new X509Chain())
                {
                    // Revocation is looked up online, but an unknown status for the leaf or an
                    // issuing CA is ignored, so an unreachable revocation server alone does not
                    // fail the build while a revoked certificate still does.
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.VerificationFlags =
                        X509VerificationFlags.IgnoreEndRevocationUnknown |
                        X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown;

                    if (!chain.Build(cert2))
                    {
                        // Chain status texts are only logged; the caller gets a generic message.
                        var chainErrors = string.Join("; ", chain.ChainStatus.Select(s => s.StatusInformation.Trim()));
                        logger.LogWarning("Certificate chain validation failed for file {FileName}: {ChainErrors}", fileName, chainErrors);
                        validationResult.Errors.Add(new ValidationFailure("file", "Digital certificate is not issued by a trusted authority")
                        {
                            ErrorCode = "400"
                        });

                        return validationResult;
                    }
                }

                var allowedPublishers = new[] { "BravaTia" };
                var subject = cert2.Subject;
                // With publisher P, the subject must hold CN or O equal to P at the start or after
                // a comma, ending at a word boundary: "CN=P Ltd, O=X" matches, while "CN=PCorp"
                // and "OU=P" do not.
                var isValidPublisher = allowedPublishers.Any(publisher =>
                    Regex.IsMatch(subject, $@"(^|,\s*)(CN|O)={Regex.Escape(publisher)}\b", RegexOptions.IgnoreCase));

                if (!isValidPublisher)
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "File is not signed by a trusted publisher")
                    {
                        ErrorCode = "400"
                    });

                    return validationResult;
                }

                // Reaching here means every Windows check passed and the result has no errors.
                logger.LogInformation("File {FileName} validated successfully. Signed by: {Subject}", fileName, subject);
            }
            finally
            {
                if (File.Exists(tempFilePath))
                    File.Delete(tempFilePath);
                if (File.Exists(actualTempPath))
                    File.Delete(actualTempPath);
            }
        }
        catch (System.Security.Cryptography.CryptographicException cryptoEx)
        {
            // A CryptographicException raised while reading or using the certificate is reported
            // as an unsigned or badly signed file (400) rather than an internal error.
            logger.LogWarning(cryptoEx, "File {FileName} is not digitally signed or signature is invalid", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "File is not digitally signed or signature is invalid")
            {
                ErrorCode = "400"
            });
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error validating digital signature for file: {FileName}", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "Error validating digital signature")
            {
                ErrorCode = "500"
            });
        }

        return validationResult;
    }

    /// <summary>
    /// Writes the bytes to a temp file, runs "osslsigncode verify" on it, and requires exit code 0,
    /// a success line in standard output, and a Subject line naming the vendor.
    /// </summary>
    private async Task<ValidationResult> ValidateSignatureWithOsslSigncode(byte[] fileBytes, string fileName)
    {
        var validationResult = new ValidationResult();
        var tempFilePath = Path.GetTempFileName();

        try
        {
            // The quoted argument is the temp path from GetTempFileName, never the uploaded file
            // name.
            await File.WriteAllBytesAsync(tempFilePath, fileBytes);

            var processStartInfo = new ProcessStartInfo
            {
                FileName = "osslsigncode",
                Arguments = $"verify \"{tempFilePath}\"",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // If the executable cannot be found, Start throws and ValidateDigitalSignature turns
            // that into a "500" failure.
            using var process = Process.Start(processStartInfo);
            if (process == null)
            {
                validationResult.Errors.Add(new ValidationFailure("file", "Failed to start osslsigncode process")
                {
                    ErrorCode = "500"
                });
                return validationResult;
            }

            if (process != null)
            {
                // Both streams are read to the end before waiting for exit, so output is complete
                // when the exit code is inspected.
                var output = await process.StandardOutput.ReadToEndAsync();
                var errorOutput = await process.StandardError.ReadToEndAsync();

                await process.WaitForExitAsync();

                logger.LogInformation("osslsigncode output for {FileName}: {Output}", fileName, output);
                // Standard error is only logged; the decision rests on exit code and standard
                // output.
                if (!string.IsNullOrEmpty(errorOutput))
                {
                    logger.LogWarning("osslsigncode error output for {FileName}: {ErrorOutput}", fileName, errorOutput);
                }

                // A non-zero exit code fails straight away without looking at the output.
                if (process.ExitCode != 0)
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "File signature verification failed")
                    {
                        ErrorCode = "400"
                    });
                    return validationResult;
                }

                // A zero exit code is not enough by itself; standard output must also contain the
                // success phrase, in any case.
                if (string.IsNullOrEmpty(output) ||
                    !output.Contains("Signature verification: ok", StringComparison.OrdinalIgnoreCase))
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "File signature verification did not return success status")
                    {
                        ErrorCode = "400"
                    });
                    return validationResult;
                }

                var certificateInfo = ExtractCertificateInfo(output);

                // The extracted info is split back on "; " into its lines; only a line starting
                // with "Subject:" counts, so a vendor word in an Issuer line does not pass.
                if (string.IsNullOrEmpty(certificateInfo) ||
                    !certificateInfo.Split("; ").Any(part => part.StartsWith("Subject:", StringComparison.OrdinalIgnoreCase) &&
                        part.Contains("bravatia", StringComparison.OrdinalIgnoreCase)))
                {
                    validationResult.Errors.Add(new ValidationFailure("file", $"File is not signed by BravaTia. Certificate info: {certificateInfo ?? "Unknown"}")
                    {
                        ErrorCode = "400"
                    });
                    return validationResult;
                }

                logger.LogInformation("File {FileName} signature validated successfully on Linux. Certificate: {CertificateInfo}",
                    fileName, certificateInfo);
            }
        }
        finally
        {
            // The temp file is removed on every path, including exceptions that propagate to the
            // caller.
            if (File.Exists(tempFilePath))
                File.Delete(tempFilePath);
        }

        return validationResult;
    }

    /// <summary>
    /// Keeps trimmed lines starting with Subject:, Issuer:, Serial: or Certificate:, joined by ";
    /// ". For example, "  Subject: /CN=X\n  Issuer: /CN=Y\nOther" gives "Subject: /CN=X; Issuer:
    /// /CN=Y". Trim also removes a trailing "\r" from CRLF output. If no line matches, the result
    /// is empty, which the caller rejects; on an exception the raw output is returned instead.
    /// </summary>
    private string ExtractCertificateInfo(string osslSigncodeOutput)
    {
        try
        {
            var lines = osslSigncodeOutput.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var certInfo = new List<string>();

            foreach (var line in lines)
            {
                var trimmedLine = line.Trim();
                if (trimmedLine.StartsWith("Subject:", StringComparison.OrdinalIgnoreCase) ||
                    trimmedLine.StartsWith("Issuer:", StringComparison.OrdinalIgnoreCase) ||
                    trimmedLine.StartsWith("Serial:", StringComparison.OrdinalIgnoreCase) ||
                    trimmedLine.StartsWith("Certificate:", StringComparison.OrdinalIgnoreCase))
                {
                    certInfo.Add(trimmedLine);
                }
            }

            var result = string.Join("; ", certInfo);
            logger.LogDebug("Extracted certificate info: {CertificateInfo}", result);
            return result;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to extract certificate info from osslsigncode output");
            return osslSigncodeOutput;
        }
    }

    /// <summary>
    /// Only names ending in ".msi" get the header check; other extensions pass here, though basic
    /// checks have already rejected them.
    /// </summary>
    private ValidationResult ValidateFileIntegrity(byte[] fileBytes, string fileName)
    {
        var validationResult = new ValidationResult();

        try
        {
            var extension = Path.GetExtension(fileName).ToLowerInvariant();

            if (extension == ".msi")
            {
                // The length test guards the fixed-offset header reads; a file under eight bytes
                // is reported as not a valid MSI.
                if (fileBytes.Length < 8 ||
                    !HasMsiSignature(fileBytes))
                {
                    validationResult.Errors.Add(new ValidationFailure("file", "File is not a valid MSI installer")
                    {
                        ErrorCode = "400"
                    });
                }
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error validating file integrity for: {FileName}", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "Error validating file integrity")
            {
                ErrorCode = "500"
            });
        }

        return validationResult;
    }

    /// <summary>
    /// On non-Windows this returns an empty, passing result, so the Manufacturer and ProductName
    /// rules are enforced only on Windows.
    /// </summary>
    private async Task<ValidationResult> ValidateMsiProperties(byte[] fileBytes, string fileName)
    {
        var validationResult = new ValidationResult();

        try
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return await ValidateMsiPropertiesWindows(fileBytes, fileName);
            }
            else
            {
                logger.LogWarning("MSI property validation skipped on non-Windows platform");
                return validationResult;
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error validating MSI properties for file: {FileName}", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "Error reading MSI properties")
            {
                ErrorCode = "500"
            });
            return validationResult;
        }
    }

    /// <summary>
    /// Opens the temp copy through the Windows Installer automation object, reads Manufacturer and
    /// ProductName from the Property table, and requires both to name the vendor.
    /// </summary>
    private async Task<ValidationResult> ValidateMsiPropertiesWindows(byte[] fileBytes, string fileName)
    {
        var validationResult = new ValidationResult();

        try
        {
            var tempFilePath = Path.GetTempFileName();
            // The copy always gets an ".msi" extension, whatever the upload name; the finally
            // deletes both the original temp file and this path.
            var actualTempPath = Path.ChangeExtension(tempFilePath, ".msi");

            try
            {
                await File.WriteAllBytesAsync(actualTempPath, fileBytes);

                // Repeats the caller's OS check at the point where Windows-only APIs are about to
                // be used.
                if (!OperatingSystem.IsWindows())
                {
                    logger.LogWarning("Windows Installer COM object not available");
                    validationResult.Errors.Add(new ValidationFailure("file", "Windows Installer not available for MSI validation")
                    {
                        ErrorCode = "500"
                    });
                    return validationResult;
                }

                // Returns null when the ProgID is not registered, which is reported as a "500"
                // failure.
                var installerType = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                if (installerType == null)
                {
                    logger.LogWarning("Windows Installer COM object not available");
                    validationResult.Errors.Add(new ValidationFailure("file", "Windows Installer not available for MSI validation")
                    {
                        ErrorCode = "500"
                    });
                    return validationResult;
                }

                dynamic? installer = null;
                dynamic? database = null;
                dynamic? view = null;

                try
                {
                    installer = Activator.CreateInstance(installerType);
                    
                    // Open mode 0 opens the database read-only, so the temp copy is never
                    // modified.
                    database = installer!.OpenDatabase(actualTempPath, 0);
                    // Backticks quote table and column names in MSI SQL; at most the two named
                    // properties are returned.
                    var query = "SELECT `Property`, `Value` FROM `Property` WHERE `Property` = 'Manufacturer' OR `Property` = 'ProductName'";
                    
                    view = database.OpenView(query);
                    view.Execute();
                    
                    string? manufacturer = null;
                    string? productName = null;
                    
                    while (true)
                    {
                        // Fetch returns null once the view has no more rows, which ends the loop.
                        dynamic? record = view.Fetch();
                        if (record == null) break;
                        
                        try
                        {
                            // StringData fields are 1-based and follow the SELECT order: field 1
                            // is Property, field 2 is Value.
                            string property = record.StringData[1];
                            string value = record.StringData[2];
                            
                            switch (property)
                            {
                                case "Manufacturer":
                                    manufacturer = value;
                                    break;
                                case "ProductName":
                                    productName = value;
                                    break;
                            }
                        }
                        finally
                        {
                            // Each record is released as soon as it is read, so COM references do
                            // not pile up until garbage collection.
                            Marshal.ReleaseComObject(record);
                        }
                    }

                    // A missing or empty Manufacturer fails, and the message then shows "Unknown".
                    if (string.IsNullOrEmpty(manufacturer) || !manufacturer.Contains("BravaTia", StringComparison.OrdinalIgnoreCase))
                    {
                        validationResult.Errors.Add(new ValidationFailure("file", $"MSI must be authored by BravaTia. Found author: {manufacturer ?? "Unknown"}")
                        {
                            ErrorCode = "400"
                        });
                        return validationResult;
                    }
                    
                    var containsBravaTia = !string.IsNullOrEmpty(productName) && productName.Contains("BravaTia", StringComparison.OrdinalIgnoreCase);
                    var containsSaaSAgent = !string.IsNullOrEmpty(productName) && productName.Contains("SaaS Agent", StringComparison.OrdinalIgnoreCase);
                    // ProductName must contain the vendor word and either "SaaS Agent" as one
                    // phrase or both words anywhere, e.g. "X SaaS Cloud Agent" passes through the
                    // separate-words test.
                    var containsSaaSAndAgent = !string.IsNullOrEmpty(productName) && productName.Contains("SaaS", StringComparison.OrdinalIgnoreCase)
                        && productName.Contains("Agent", StringComparison.OrdinalIgnoreCase);
                    
                    if (string.IsNullOrEmpty(productName) || !containsBravaTia || (!containsSaaSAgent && !containsSaaSAndAgent))
                    {
                        validationResult.Errors.Add(new ValidationFailure("file", $"MSI must be BravaTia SaaS Agent product. Found product name: {productName ?? "Unknown"}")
                        {
                            ErrorCode = "400"
                        });
                    }

                    // Runs even when the ProductName check added an error, since that branch does
                    // not return.
                    logger.LogInformation("MSI Properties - Author: {Author}, Product: {ProductName}", 
                        manufacturer, productName);
                }
                finally
                {
                    // Releases in reverse order of creation (view, then database, then installer),
                    // each in its own try so one failure does not skip the rest.
                    try
                    {
                        view?.Close();
                        if (view != null)
                            Marshal.ReleaseComObject(view);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "Error closing MSI view");
                    }
                    try
                    {
                        if (database != null)
                            Marshal.ReleaseComObject(database);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "Error closing MSI database");
                    }
                    try
                    {
                        if (installer != null)
                            Marshal.ReleaseComObject(installer);
                    }
                    catch (Exception ex)
                    {
                        logger.LogWarning(ex, "Error releasing MSI installer COM object");
                    }
                }
            }
            finally
            {
                // Cleanup failures are only logged and never change the validation result.
                try
                {
                    if (File.Exists(tempFilePath))
                        File.Delete(tempFilePath);
                    if (File.Exists(actualTempPath))
                        File.Delete(actualTempPath);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Error cleaning up temporary files");
                }
            }
        }
        catch (COMException comEx)
        {
            // COM failures, such as a database that cannot be opened, become "500" and the COM
            // message is included in the returned error.
            logger.LogError(comEx, "COM error validating MSI properties for file: {FileName}. HRESULT: {HResult}",
                fileName, comEx.HResult);
            validationResult.Errors.Add(new ValidationFailure("file", $"Error reading MSI properties: {comEx.Message}")
            {
                ErrorCode = "500"
            });
        }
        catch (UnauthorizedAccessException uaEx)
        {
            // Access problems, for example on the temp folder, are also reported as internal
            // ("500") errors.
            logger.LogError(uaEx, "Access denied reading MSI properties for file: {FileName}", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "Access denied reading MSI properties")
            {
                ErrorCode = "500"
            });
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error validating MSI properties for file: {FileName}", fileName);
            validationResult.Errors.Add(new ValidationFailure("file", "Error reading MSI properties")
            {
                ErrorCode = "500"
            });
        }

        return validationResult;
    }

    /// <summary>
    /// P/Invoke into wintrust; the result is 0 when the file's trust is verified, and callers treat
    /// any other value as failure.
    /// </summary>
    [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
    private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);

    /// <summary>
    /// Sequential layout with Unicode strings so the struct marshals like the native file-info
    /// struct; cbStruct must hold the marshalled size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WinTrustFileInfo
    {
        public uint cbStruct;
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }

    /// <summary>
    /// Field order and types follow the native trust-data struct; pFile must point to an unmanaged
    /// WinTrustFileInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WinTrustData
    {
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;
    }

    /// <summary>
    /// Copies the file info into unmanaged memory, points WinTrustData at it and calls
    /// WinVerifyTrust; returns true only on a zero result.
    /// </summary>
    private static bool IsAuthenticodeHashValid(string path)
    {
        var fileInfo = new WinTrustFileInfo { cbStruct = (uint)Marshal.SizeOf<WinTrustFileInfo>(), pcwszFilePath = path };
        var pFile = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustFileInfo>());
        try
        {
            // fDeleteOld is false because the block was just allocated and holds no earlier
            // structure to free.
            Marshal.StructureToPtr(fileInfo, pFile, false);
            // UI none, file choice, no revocation lookup (chain revocation is checked separately)
            var data = new WinTrustData
            {
                cbStruct = (uint)Marshal.SizeOf<WinTrustData>(),
                dwUIChoice = 2,
                fdwRevocationChecks = 0,
                dwUnionChoice = 1,
                pFile = pFile,
                dwStateAction = 0,
                dwProvFlags = 0x10
            };
            // WINTRUST_ACTION_GENERIC_VERIFY_V2
            return WinVerifyTrust(IntPtr.Zero, new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"), ref data) == 0;
        }
        finally
        {
            // DestroyStructure frees the unmanaged string copy made by StructureToPtr before the
            // block itself is freed; the order matters, since the string pointer lives inside the
            // block.
            Marshal.DestroyStructure<WinTrustFileInfo>(pFile);
            Marshal.FreeHGlobal(pFile);
        }
    }

    /// <summary>
    /// Compares the first eight bytes with a fixed byte sequence; arrays shorter than eight bytes
    /// return false without indexing.
    /// </summary>
    private static bool HasMsiSignature(byte[] fileBytes)
    {
        return fileBytes.Length >= 8 &&
               fileBytes[0] == 0xD0 && fileBytes[1] == 0xCF && fileBytes[2] == 0x11 && fileBytes[3] == 0xE0 &&
               fileBytes[4] == 0xA1 && fileBytes[5] == 0xB1 && fileBytes[6] == 0x1A && fileBytes[7] == 0xE1;
    }
}
