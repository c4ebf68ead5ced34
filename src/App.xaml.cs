/*
 * A startup handler that runs only while the license is still unaccepted: if the installed UI
 * culture is German, it stores "de-DE" as the language. It then applies the stored language as the
 * UI culture and builds the main window from the command-line arguments.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace GENIUS_TOOLS_Purge
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!GENIUS_TOOLS_Purge.Properties.Settings.Default.accepted_license){

                var ci = CultureInfo.InstalledUICulture;
                Console.WriteLine("LANG = "+ci.TwoLetterISOLanguageName.ToUpper());
                // Only German is detected. Every other installed language leaves the stored
                // language unchanged.
                if (ci.TwoLetterISOLanguageName.ToUpper().Equals("DE")){
                    GENIUS_TOOLS_Purge.Properties.Settings.Default.language = "de-DE";
                    GENIUS_TOOLS_Purge.Properties.Settings.Default.Save();
                }
               
            }
            // This is set before MainWindow is created, so the window is built under the chosen
            // culture.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(GENIUS_TOOLS_Purge.Properties.Settings.Default.language);
            new MainWindow(e.Args);
        }
    }


}
