/*
 * A prompt whose confirm button calls the main window's Install_RMB with both flags true and then
 * closes. setCallback must run first, since mw is null until it does.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;

namespace GENIUS_TOOLS_Purge {
    public partial class UpdateContext : Window {
        private MainWindow mw;
        public UpdateContext(){            
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e){
            mw.Install_RMB(true, true);
            this.Close();
        }
        private void Close_Click(object sender, RoutedEventArgs e) {            
            this.Close();
        }
        private void Drag_Mouse_Down(object sender, RoutedEventArgs e) {            
            // This check stops DragMove from being called without a pressed left button.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        internal void setCallback(MainWindow mainWindow){
            mw = mainWindow;
        }
    }
}
