/*
 * Makes the startup thread use the current UI culture for both UI text and formatting, then
 * creates and shows the main window.
 */
using System.Globalization;
using System.Threading;
using System.Windows;


namespace ChamonixWPF
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CultureInfo culture = CultureInfo.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Copying it into CurrentCulture makes number and date formatting match the UI
            // language.
            Thread.CurrentThread.CurrentCulture = culture;
            new MainWindow().Show();
        }
    }
}
