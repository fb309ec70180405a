/*
 * License entity for installation: choosing an existing license file fills the license name and
 * text, and validation rejects empty content.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Metadata;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using ASMS2.Common;

namespace Sydevan.Asms2.Install
{
    public class LicenseInfo : BusinessEntity
    {
        static LicenseInfo()
        {
            // The rule is checked on LicenseContent, which the UI shows read-only and
            // SetLicenseName fills from the file.
            Context.AddValidationRule<LicenseInfo>(x => x.LicenseContent, x => !string.IsNullOrWhiteSpace(x.LicenseContent), "The license is invalid");

            // Fires once the chosen path names an existing file, then fills the name and content
            // from it.
            Context.AddTrigger<LicenseInfo>(x => File.Exists(x.LicenseFilePath ?? ""),
                item =>
                {
                    item.SetLicenseName();
                });
        }
        public void SetLicenseName()
        {
            // For example, site.alx gives the name site_ASMS2.
            LicenseName = System.IO.Path.GetFileNameWithoutExtension(LicenseFilePath) + "_ASMS2";
            LicenseContent = File.ReadAllText(LicenseFilePath);
        }

        [Display(Name = "ALX License File")]
        [PropertyMetadata(Editor = PropertyEditor.OpenFilePicker)]
        public virtual string LicenseFilePath { get; set; }

        [Display(Name = "License Name")]
        public virtual string LicenseName { get; set; }

        [Display(Name = "ALX Content")]
        [PropertyMetadata(Editor = PropertyEditor.MultilineTextPicker)]
        [ReadOnly(true)]
        public virtual string LicenseContent { get; set; }
    }
}
