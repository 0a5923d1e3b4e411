/*
 * Shows the About page and opens its hyperlinks with the system's default handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace EldeLix.View
{
    /// <summary>
    /// 关于
    /// </summary>
    public partial class AboutView : UserControl
    {
        public AboutView()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute makes the operating system open the URI with its registered handler,
            // such as the default browser, instead of starting it as an executable; Handled stops
            // WPF from also navigating.
            var psi = new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri)
            {
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(psi);
            e.Handled = true;
        }

    }
}
