/*
 * Hosts the game control as userPanel and links it back through owner. It forwards the save and
 * load menu commands and the Delete and Insert keys to the control's SaveGame and LoadGame. The
 * control in turn switches the save menu item on and off through EnableSaveGameMenuItem.
 */
using System.Windows;
using Microsoft.Win32;

namespace Poseidon
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Assigned after InitializeComponent, once userPanel exists.
            userPanel.owner = this;
        }

        private void window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ( e.Key == System.Windows.Input.Key.Delete )
            {
                userPanel.SaveGame();
                // Marking the key handled stops it from being processed any further.
                e.Handled = true;
            }
            if ( e.Key == System.Windows.Input.Key.Insert )
            {
                userPanel.LoadGame();
                e.Handled = true;
            }
        }

        public void EnableSaveGameMenuItem( bool fEnable )
        {
            saveGameMenuItem.IsEnabled = fEnable;
        }

        private void loadGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            userPanel.LoadGame();
        }

        private void saveGameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            userPanel.SaveGame();
        }
    }
}
