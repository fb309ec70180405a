using System;
using Sydevan.Data.Interfaces;

namespace Sydevan.Asms2.Rest
{
    /// <summary>
    /// Action that handles the reception of a barcode input.
    /// </summary>
    public class BarcodeAction : RestAction
    {
        /// <summary>
        /// Delegate that needs to be set.
        /// </summary>
        public static Func<string, string> ProcessBarcode { get; set; }

        /// <summary>
        /// Public constructor initializes the parameters.
        /// </summary>
        public BarcodeAction()
        {
            // Parameters starts as an empty ScanArgs so the Scan value can be bound onto it before
            // Execute runs.
            Parameters = new ScanArgs();
        }

        /// <summary>
        /// Executes the action logic.
        /// </summary>
        public override void Execute()
        {
            ScanArgs pars = (ScanArgs)Parameters;
            // A missing or blank scan is reported as a failed result instead of reaching the
            // delegate.
            if (string.IsNullOrWhiteSpace(pars.Scan))
            {
                Result = new { result = false, message = "Scan parameter is missing" };
                return;
            }
            try
            {
                // "<>" is turned into "#" only when the scan holds no "#" already, so "A<>B"
                // becomes "A#B" but "A#<>B" is left unchanged.
                if (!pars.Scan.Contains("#"))
                {
                    pars.Scan = pars.Scan.Replace("<>", "#");
                }
                // Exceptions from the delegate, including an unset delegate, become a failed
                // result carrying the exception message.
                Result = new { result = true, message = ProcessBarcode(pars.Scan) };
            }
            catch (Exception ex)
            {
                Result = new { result = false, message = ex.Message };
            }
        }

        /// <summary>
        /// Argument type for barcode scanning action.
        /// </summary>
        public class ScanArgs
        {
            /// <summary>
            /// Actual scanned barcode.
            /// </summary>
            public string Scan { get; set; }
        }
    }
}
