/*
 * An update prompt with three actions. One opens the update download and ends the process. One
 * just closes. One turns off and saves the update-search setting before it closes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace GENIUS_TOOLS_Purge {
    public partial class UpdateAvailable : Window {
        
        public UpdateAvailable(){
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e){
            System.Diagnostics.Process.Start("https://updates.example/updates/GENIUS_TOOLS_Purge.exe");
            // Exit ends the process at once with code 0, so execution does not go on past this
            // line.
            Environment.Exit(0);
            this.Close();
        }
        private void Close_Click(object sender, RoutedEventArgs e) {
            
            this.Close();
        }

        private void Drag_Mouse_Down(object sender, RoutedEventArgs e) {            
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
        private void Close_Click_daa(object sender, RoutedEventArgs e){
            // Saving makes the disabled update search last across restarts.
            Properties.Settings.Default.search_for_Updates = false;
            Properties.Settings.Default.Save();
            this.Close();
        }

        
    }
}
