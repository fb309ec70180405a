// Stand-in for the DevExpress WPF DXSplashScreen, which no registry serves: shows the splash control in a
// borderless window of its own; its state becomes the splash's data context and its progress goes to the splash's
// progress bar.
using System;
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public enum SplashScreenClosingMode
    {
        Default,
        OnParentClosed,
        ManualOnly
    }

    public interface ISplashScreen
    {
        void Progress(double value);
    }

    public static class DXSplashScreen
    {
        static Window window;

        public static bool IsActive => window != null;

        public static void Show<T>(WindowStartupLocation startupLocation = WindowStartupLocation.CenterScreen, object owner = null, SplashScreenClosingMode closingMode = SplashScreenClosingMode.Default) where T : new()
        {
            Close();
            window = new Window
            {
                Content = new T(),
                WindowStyle = WindowStyle.None,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = startupLocation,
                ShowInTaskbar = false,
                Topmost = true,
            };
            window.Show();
        }

        public static void SetState(object state)
        {
            if (window?.Content is FrameworkElement element)
                element.Dispatcher.Invoke(() => element.DataContext = state);
        }

        /// <summary>Hands the progress to a splash that takes it, else to its ProgressBar named "progressBar".</summary>
        public static void Progress(double value, double maxValue = 100d)
        {
            double percent = maxValue == 0 ? 0 : value * 100d / maxValue;
            if (window?.Content is ISplashScreen splash)
                window.Dispatcher.Invoke(() => splash.Progress(percent));
            else if (window?.Content is FrameworkElement element)
                element.Dispatcher.Invoke(() =>
                {
                    if (element.FindName("progressBar") is System.Windows.Controls.ProgressBar bar)
                    {
                        bar.IsIndeterminate = false;
                        bar.Value = percent;
                    }
                });
        }

        public static void Close()
        {
            var w = window;
            window = null;
            w?.Dispatcher.Invoke(new Action(w.Close));
        }
    }
}
