/*
 * Exposes the licensing registry over HTTP: the base GET and GetLicense return the current
 * registry's content as HTML, and the other endpoints list the options the registry supports for a
 * license type, map import options to descriptions, or post new license settings. Most endpoints
 * read the static Registry.currentRegistry directly, so it must be set before requests arrive.
 * Several of them turn failures into an anonymous object with result, options and errors instead
 * of an error status.
 */
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.SwaggerUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CI_RestServer.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class LicenseController : Controller
    {
      

        [HttpGet]
        public ContentResult Index()
        {
            // With no current registry the null-conditional chain yields null, so the response
            // carries no content.
            string content = Sydevan.CAM.Licensing.Registry.currentRegistry?.Alx_Content.GetHtml();
            return new ContentResult() { Content = content, ContentType = "text/html" };
        }

        [Route("GetLicense")]
        [HttpGet]
        public string GetLicense()
        {
            // Same HTML as Index, but returned as a plain string instead of a result with a fixed
            // text/html content type.
            return Sydevan.CAM.Licensing.Registry.currentRegistry?.Alx_Content.GetHtml();
        }

        [Route("GetLicenseInfo")]
        [HttpGet]
        public object GetLicenseInfo(int? LicenseType)
        {
            // A request without the LicenseType query value gets null back, not the result/errors
            // object.
            if (LicenseType == null)
            {
                return null;
            }
            try
            {
                // Any number that matches no member of licType skips the lookup and is reported as
                // an InvalidCastException in errors.
                if (Enum.IsDefined(typeof(Sydevan.CAM.Licensing.licType), LicenseType))
                {
                    Sydevan.CAM.Licensing.licType licType = (Sydevan.CAM.Licensing.licType)LicenseType.Value;
                    // The registry is read without a null check here, so a missing registry throws
                    // and is reported through the catch block below.
                    return new { result = true, options = Sydevan.CAM.Licensing.Registry.currentRegistry.Alx_Content.GetSupported(licType), errors = new List<Exception>() };
                }
                return new { result = false, options = new List<string>(), errors = new List<Exception>() { new InvalidCastException($"value {LicenseType} is not a valid licenseType") } };
            }
            catch (Exception ex)
            {
                return new { result = false, options = new List<string>(), errors = new List<Exception>() { ex } };
            }
        }

        [Route("GetExtensions")]
        [HttpGet]
        public object GetExtensions()
        {
            try
            {
                // Uses licType value 0, whichever member that is; GetImportModules queries the
                // same value.
                Sydevan.CAM.Licensing.licType licType = (Sydevan.CAM.Licensing.licType)0;
                return new { result = true, options = Sydevan.CAM.Licensing.Registry.currentRegistry.Alx_Content.GetSupported(licType), errors = new List<Exception>() };
            }
            catch (Exception ex)
            {
                return new { result = false, options = new List<string>(), errors = new List<Exception>() { ex } };
            }
        }

        [Route("SetLicenseInfo")]
        [HttpPost]
        public object SetLicenseInfo([FromBody] SelfHost.LicenseSettings licenseSettings)
        {
            if (licenseSettings == null)
            {
                return null;
            }
            try
            {

                // The boolean from UpdateLicense alone decides the outcome; false is reported as
                // an InvalidCastException built from the settings object's ToString text.
                if (licenseSettings.UpdateLicense())
                {

                    return new { result = true, errors = new List<Exception>() };

                }
                else
                {
                    return new { result = false, options = new List<string>(), errors = new List<Exception>() { new InvalidCastException($"value {licenseSettings} is not a valid licenseType") } };
                }
            }
            catch (Exception ex)
            {
                return new { result = false, options = new List<string>(), errors = new List<Exception>() { ex } };
            }
        }

        [Route("GetImportModules")]
        [HttpGet]
        public Dictionary<string, string> GetImportModules()
        {
            List<string> options = Sydevan.CAM.Licensing.Registry.currentRegistry.Alx_Content.GetSupported(0);
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            foreach(var op in options)
            {
                // The unbraced if governs only the next assignment, and the else pairs with it, so
                // an option missing from InfoModule gets the placeholder text.
                if (Sydevan.CAM.Licensing.ALX_content.InfoModule.TryGetValue(op, out var value))

                keyValuePairs[op] = value;
                else keyValuePairs[op] = $"No info available";


            }
            return keyValuePairs;
        }
        /// <summary>
        /// Retrieves module information for a specified license type.
        /// </summary>
        /// <param name="licType">The license type to get modules for.</param>
        /// <returns>A list of module information.</returns>
        [Route("GetInfoModules")]
        [HttpGet]
        public List<Sydevan.CAM.Common.Attributes.ModuleInfo> GetModules(Sydevan.CAM.Licensing.licType licType)

        {
            if (Sydevan.CAM.Licensing.Registry.currentRegistry.Alx_Content.ModuleInfo.TryGetValue(licType, out var modules))
            {
                // Drops entries whose FileExtension is exactly "WOODDEVELOP"; a null extension
                // compares as empty and is kept.
                var toOut = modules?.Where(x => !"WOODDEVELOP".Equals(x.FileExtension ?? string.Empty)).ToList();
                // Sets FileExtension to "XML" on each remaining entry whose extension starts with
                // "XML_", so "XML_A" and "XML_B" both become "XML".
                toOut.Where(x => x.FileExtension?.StartsWith("XML_") ?? false)?.ToList()?.ForEach(x => { x.FileExtension = "XML"; });
                return toOut;
            }

            // A license type with no ModuleInfo entry throws here without being wrapped, unlike
            // the endpoints above.
            throw new InvalidCastException("Unable to generate the extensions");
        }
    }
}
