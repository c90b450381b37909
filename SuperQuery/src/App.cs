/*
 * At startup, registers a WPF view factory with the view manager; if that fails, the user is told
 * and the application shuts down.
 */
using Views;
using SQPlugin;
using System.Windows;

namespace SuperQuery
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!ViewManager.StartFactory(new WPFViewFactory()))
            {
                MessageBox.Show("Failed to inistalise and start WPFViewFactory. Application cannot continue", "Unexpected Error");
                // Ends the application with exit code 100.
                Application.Current.Shutdown(100);
            }
        }

    }
}
