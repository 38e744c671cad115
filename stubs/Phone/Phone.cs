// Stand-in for the phone's Silverlight runtime: only the Microsoft.Phone.* and System.Windows.*
// types that the compiled files of src/ call.
using System;

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage
    {
        public event System.Windows.RoutedEventHandler Loaded;
    }
}

namespace Microsoft.Phone.Shell
{
    public class ProgressIndicator
    {
        public bool IsIndeterminate { get; set; }

        public bool IsVisible { get; set; }
    }

    public static class SystemTray
    {
        public static ProgressIndicator ProgressIndicator { get; set; }

        public static void SetProgressIndicator(Microsoft.Phone.Controls.PhoneApplicationPage page, ProgressIndicator indicator)
        {
            ProgressIndicator = indicator;
        }
    }
}
