/*
 * Carries message text with a severity and converts to and from strings that encode the severity
 * as a one-letter prefix. A Warning "Disk full" prints as "W:Disk full" and converts back to a
 * Warning. Parsing also accepts A, X and C as aliases of W, E and Q, and blank or prefix-only text
 * yields Empty.
 */
using System;
using System.Linq;

namespace Sydevan.Data
{
    public struct UserMessage
    {
        /// <summary>
        /// The default struct value: Text is null, so IsEmpty is true, and Type holds the enum's
        /// default.
        /// </summary>
        public static readonly UserMessage Empty = new UserMessage();
        public UserMessageType Type { get; private set; }
        public bool IsError { get { return Type == UserMessageType.Error; } }
        public bool IsOK { get { return Type == UserMessageType.OK; } }
        public bool IsQuestion { get { return Type == UserMessageType.Question; } }
        public bool IsWarning { get { return Type == UserMessageType.Warning; } }
        public bool IsEmpty { get { return Text == null; } }

        public string Text { get; private set; }

        /// <summary>
        /// Plain messages print their bare text. Others print the first letter of the Type's name
        /// and a colon, giving the W:, E:, Q: or O: prefixes that the string conversion reads back.
        /// </summary>
        public override string ToString()
        {
            if (Type == UserMessageType.Message)
            {
                return Text;
            }
            else
            {
                return string.Format("{0}:{1}", Type.ToString("F").Substring(0, 1), Text);
            }
        }

        public static implicit operator string(UserMessage message)
        {
            return message.ToString();
        }
        /// <summary>
        /// Prefixes are matched ignoring case after trimming, and GetText strips every stacked
        /// prefix, so "w: e: Retry?" becomes a Warning with text "Retry?".
        /// </summary>
        public static implicit operator UserMessage(string message)
        {
            message = (message ?? "").Trim();
            if (message.Length == 0)
            {
                return Empty;
            }
            if (message.StartsWith("W:", StringComparison.InvariantCultureIgnoreCase) || message.StartsWith("A:", StringComparison.InvariantCultureIgnoreCase))
            {
                message = GetText(message);
                if (message.Length == 0)
                {
                    return Empty;
                }
                return new UserMessage { Type = UserMessageType.Warning, Text = message };
            }
            else if (message.StartsWith("E:", StringComparison.InvariantCultureIgnoreCase) || message.StartsWith("X:", StringComparison.InvariantCultureIgnoreCase))
            {
                message = GetText(message);
                if (message.Length == 0)
                {
                    return Empty;
                }
                return new UserMessage { Type = UserMessageType.Error, Text = message };
            }
            else if (message.StartsWith("C:", StringComparison.InvariantCultureIgnoreCase) || message.StartsWith("Q:", StringComparison.InvariantCultureIgnoreCase))
            {
                message = GetText(message);
                if (message.Length == 0)
                {
                    return Empty;
                }
                return new UserMessage { Type = UserMessageType.Question, Text = message };
            }
            else if (message.StartsWith("O:", StringComparison.InvariantCultureIgnoreCase))
            {
                message = GetText(message);
                if (message.Length == 0)
                {
                    return Empty;
                }
                return new UserMessage { Type = UserMessageType.OK, Text = message };
            }
            else
            {
                // Text without a recognised prefix keeps the default Type and its trimmed text.
                return new UserMessage { Text = message };
            }
        }
        /// <summary>
        /// Loops so that stacked prefixes are all removed, trimming the start after each one; null
        /// gives an empty string.
        /// </summary>
        public static string GetText(string message)
        {
            message = (message ?? "").Trim();
            while (new string[] { "W:", "A:", "E:", "X:", "C:", "Q:", "O:" }.Any(x => message.StartsWith(x, StringComparison.InvariantCultureIgnoreCase)))
            {
                message = message.Substring(2).TrimStart();
            }
            return message;
        }
        /// <summary>
        /// These factories strip any prefix the caller included, so Error("W:Late") gives an Error
        /// with text "Late", and they return Empty for blank text.
        /// </summary>
        public static UserMessage Warning(string message)
        {
            message = GetText(message);
            if (message.Length == 0)
            {
                return Empty;
            }
            return new UserMessage { Type = UserMessageType.Warning, Text = message };
        }
        public static UserMessage Error(string message)
        {
            message = GetText(message);
            if (message.Length == 0)
            {
                return Empty;
            }
            return new UserMessage { Type = UserMessageType.Error, Text = message };
        }
        public static UserMessage Question(string message)
        {
            message = GetText(message);
            if (message.Length == 0)
            {
                return Empty;
            }
            return new UserMessage { Type = UserMessageType.Question, Text = message };
        }
        public static UserMessage OK(string message)
        {
            message = GetText(message);
            if (message.Length == 0)
            {
                return Empty;
            }
            return new UserMessage { Type = UserMessageType.OK, Text = message };
        }
    }
}
