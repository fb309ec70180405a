// Stand-in for Serilog.Sinks.RichTextBox.Wpf (not served): WriteTo.RichTextBox(...), a sink that appends each rendered
// event as a line to a WPF RichTextBox through its dispatcher.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;

namespace Serilog
{
    public static class RichTextBoxSinkExtensions
    {
        public static LoggerConfiguration RichTextBox(this LoggerSinkConfiguration sinkConfiguration, RichTextBox richTextBox,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum, string outputTemplate = "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}",
            IFormatProvider formatProvider = null, DispatcherPriority dispatcherPriority = DispatcherPriority.Background)
        {
            return sinkConfiguration.Sink(new RichTextBoxSink(richTextBox, new MessageTemplateTextFormatter(outputTemplate, formatProvider), dispatcherPriority), restrictedToMinimumLevel);
        }

        private sealed class RichTextBoxSink : ILogEventSink
        {
            private readonly RichTextBox _richTextBox;
            private readonly MessageTemplateTextFormatter _formatter;
            private readonly DispatcherPriority _priority;

            public RichTextBoxSink(RichTextBox richTextBox, MessageTemplateTextFormatter formatter, DispatcherPriority priority)
            {
                _richTextBox = richTextBox;
                _formatter = formatter;
                _priority = priority;
            }

            public void Emit(LogEvent logEvent)
            {
                var writer = new StringWriter();
                _formatter.Format(logEvent, writer);
                var text = writer.ToString().TrimEnd('\r', '\n');
                // Plain text with no colour theme, unlike the real sink, which styles its output
                // by default.
                _richTextBox.Dispatcher.BeginInvoke(_priority, new Action(() => _richTextBox.Document.Blocks.Add(new Paragraph(new Run(text)))));
            }
        }
    }
}
