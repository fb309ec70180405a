/*
 * Runs a two-step wizard dialog that creates a trigger action for a profile, builds its mappings
 * and saves it. It returns the profile id to the caller, or null when the dialog does not report
 * success.
 */
using Sydevan.Asms2.Triggers;
using Sydevan.SydevanLibrary.SydevanInfo;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.UI.Modal;
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;

namespace Sydevan.UI
{
    public static class CustomEditors
    {
        public static int? TriggerActionWizard(int? id)
        {
            var trigger = Context.Create<TriggerActionHeader>();
            // A null id is stored as profile 0.
            trigger.ProfileId = id ?? 0;

            // The first step edits the header. Its continuation initializes the mappings and
            // builds the second step over them, and the final step saves the entity. A false
            // dialog result returns null.
            if (!Dialog.ShowWizardDialog(Wizard.CreateWizard(trigger).ContinueWith(x =>
            {
                x.Entity.InitMappings();
                return x.CreateNext(x.Entity.Mappings).EndWith(e =>
                {
                    x.Entity.Save();
                    return "ok";
                });
            })))
            return null;

            // The id is read from the entity after the wizard has run, not taken from the
            // argument.
            return trigger.ProfileId;

        }
    }
}
