/*
 * Turns localization keys into display text and shows DevExpress themed message boxes built from
 * that text. Initialize must run first to store the shared Localization instance; until then every
 * lookup returns the key itself. Each Show method resolves its title key and message key through
 * GetString, formats only the message with the caller's arguments, and passes both to
 * ThemedMessageBox with a fixed button set and icon. The confirm variants return the user's
 * MessageBoxResult.
 */
using DevExpress.Xpf.Core;
using Serilog;
using System;
using System.Windows;

namespace UI.Services
{
    /// <summary>
    /// Service for centralized localization management
    /// </summary>
    public static class LocalizationService
    {
        private static Localization _localization;

        /// <summary>
        /// Initialize the localization service with a Localization instance
        /// </summary>
        public static void Initialize(Localization localization)
        {
            // A null argument throws here, so once set the field never goes back to null; a later
            // call replaces the instance.
            _localization = localization ?? throw new ArgumentNullException(nameof(localization));
            Log.Information("LocalizationService initialized");
        }

        /// <summary>
        /// Get a localized string by key with optional format parameters
        /// </summary>
        public static string GetString(string key, params object[] args)
        {
            // Called before Initialize: the raw key is returned instead of failing.
            if (_localization == null)
            {
                Log.Warning("LocalizationService not initialized, returning key: {Key}", key);
                return key;
            }

            if (_localization.TryGetString(key, out string value))
            {
                try
                {
                    // Formatting is skipped when no arguments are given, so a template with
                    // literal braces stays unchanged. Example: value "Saved {0} items" with args
                    // [3] gives "Saved 3 items".
                    return args.Length > 0 ? string.Format(value, args) : value;
                }
                catch (FormatException ex)
                {
                    // A template that refers to more arguments than were passed, such as "{1}"
                    // with one argument, throws FormatException, and the unformatted template is
                    // returned instead.
                    Log.Error(ex, "Format error for key {Key} with {ArgCount} arguments", key, args.Length);
                    return value;
                }
            }
            else
            {
                Log.Warning("Translation key not found: {Key}", key);
                return key;
            }
        }

        /// <summary>
        /// Show a localized error message
        /// </summary>
        public static void ShowError(string messageKey, string titleKey = "Dialog_Title_Error", params object[] args)
        {
            // The title is never formatted. Because titleKey is optional and comes before params,
            // a caller must pass titleKey explicitly to supply any args, and a single extra string
            // binds to titleKey, not to args.
            string title = GetString(titleKey);
            string message = GetString(messageKey, args);
            ThemedMessageBox.Show(title, message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Show a localized warning message
        /// </summary>
        public static void ShowWarning(string messageKey, string titleKey = "Dialog_Title_Warning", params object[] args)
        {
            string title = GetString(titleKey);
            string message = GetString(messageKey, args);
            ThemedMessageBox.Show(title, message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Show a localized information message
        /// </summary>
        public static void ShowInfo(string messageKey, string titleKey = "Dialog_Title_Info", params object[] args)
        {
            string title = GetString(titleKey);
            string message = GetString(messageKey, args);
            ThemedMessageBox.Show(title, message, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Show a localized yes/no confirmation dialog
        /// </summary>
        public static MessageBoxResult ShowConfirm(string messageKey, string titleKey = "Dialog_Title_Confirm", params object[] args)
        {
            string title = GetString(titleKey);
            string message = GetString(messageKey, args);
            return ThemedMessageBox.Show(title, message, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Show a localized yes/no/cancel confirmation dialog
        /// </summary>
        public static MessageBoxResult ShowConfirmWithCancel(string messageKey, string titleKey = "Dialog_Title_Confirm", params object[] args)
        {
            string title = GetString(titleKey);
            string message = GetString(messageKey, args);
            return ThemedMessageBox.Show(title, message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        /// <summary>
        /// Show a localized ok/cancel confirmation dialog
        /// </summary>
        public static MessageBoxResult ShowOkCancel(string messageKey, string titleKey = "Dialog_Title_Confirm", params object[] args)
        {
            string title = GetString(titleKey);
            string message = GetString(messageKey, args);
            return ThemedMessageBox.Show(title, message, MessageBoxButton.OKCancel, MessageBoxImage.Question);
        }
    }
}
