/*
 * A borderless window that shows the running assembly's version. Its accept button sets the
 * accepted_license setting, calls the main window's Install_RMB with both flags true, and then
 * closes. setCallback must supply that main window before the accept click, because mw starts
 * null.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;

namespace GENIUS_TOOLS_Purge {
    public partial class About : Window {

        private MainWindow mw;
        public About(){

            InitializeComponent();

            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            version_lbl.Content = "Version: "+ver.Major + "."  + ver.Minor + "." + ver.Build + "." + ver.Revision + " ";
            
        }

        private void Button_Click(object sender, RoutedEventArgs e){
            Properties.Settings.Default.accepted_license = true;
            mw.Install_RMB(true, true);       
            this.Close();
        }
        private void Close_Click(object sender, RoutedEventArgs e) {        
            this.Close();
        }
        private void Drag_Mouse_Down(object sender, RoutedEventArgs e) {      
            // DragMove throws when the left button is not down, so the check guards against that.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        internal void hideAcceptBtn(){
            // Collapsed takes both buttons out of the layout, so they use no space.
            Accept.Visibility = Visibility.Collapsed;
            CloseAbout.Visibility = Visibility.Collapsed;
        }

        internal void setCallback(MainWindow mainWindow)
        {
            mw = mainWindow;
        }
    }
}
