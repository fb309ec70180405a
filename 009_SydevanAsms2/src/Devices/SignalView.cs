/*
 * Projection of Signal rows with the Enkey device name and client pulled through EnkeyId.
 * GetMachineMatches picks the SCAN_SUCCESS or SCAN_FAIL signals configured for this machine and
 * keeps those whose condition holds for a location; Trigger fires each match through DoTest, which
 * pulses a door on the Enkey device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Sydevan.Asms2.Enkey;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;

namespace Sydevan.Asms2.Devices
{
    public class SignalView : EntityView<Signal, SignalView>
    {
        [Display(Name = "resx:id")]
        public int Id { get; set; }

        [Display(Name = "resx:name")]
        public string Name { get; set; }

        [Path("EnkeyId")]
        [Browsable(false)]
        public int EnkeyId { get; set; }

        [Path("EnkeyId.DeviceId.Name")]
        [Display(Name = "resx:enkeyDevice")]
        public string EnkeyDevice { get; set; }

        [Path("EnkeyId.DeviceId.Client")]
        [Display(Name = "resx:client")]
        public string Client { get; set; }

        [Display(Name = "resx:deviceAdress")]
        public string DeviceAddress { get; set; }

        [Display(Name = "resx:signalType")]
        public string SignalType { get; set; }

        [Display(Name = "resx:direction")]
        public string InOut { get; set; }

        [Display(Name = "resx:comment")]
        public string Comment { get; set; }

        [Display(Name = "resx:duration")]
        public int TimeActive { get; set; }

        [Display(Name = "resx:condition")]
        public string Condition { get; set; }

        /// <summary>
        /// Exposes DoTest as an Action, for example to bind a test command.
        /// </summary>
        public Action Test => new(DoTest);

        public static IEnumerable<SignalView> GetMachineMatches(int locationId, bool success)
        {
            var type = success ? "SCAN_SUCCESS" : "SCAN_FAIL";

            // Only signals whose device client is this machine, of the requested type and with a
            // non-blank condition are considered.
            foreach (var item in Asms2DbContext.GetThreadContext().Set<Signal>()
                .CreateProjection<SignalView>()
                .Where(x => x.Client == ASMS2.Common.ConfigManager.MachineName && x.SignalType == type && (x.Condition ?? "").Trim().Length > 0))
            {
                // The condition sees locationId as its only variable; a result that is false or
                // not a bool skips the signal.
                var condition = Context.Evaluator(item.Condition, new { locationId }) as bool?;
                if (condition == true)
                    yield return item;
            }
        }

        public void DoTest()
        {
            var enkey = Context.Find<EnkeyDevice>(EnkeyId);

            // The door number is the last character of DeviceAddress minus one, so an address
            // ending in "3" drives door 2; that character must be a digit or int.Parse throws.
            var doorNb = int.Parse(DeviceAddress.Last().ToString()) - 1;

            // TimeActive is passed as the duration of the signal.
            EnkeyCom.Signal(enkey, doorNb, TimeActive);
        }

        public static void Trigger(int locationId, bool success)
        {
            // Matches are evaluated lazily, and each one is fired as soon as it is found.
            foreach (var item in GetMachineMatches(locationId, success))
                item.DoTest();
        }
    }
}
