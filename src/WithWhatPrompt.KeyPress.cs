/*
 * Closes the tool prompt on Return, which ends the ShowDialog call that the game control waits on
 * before it reads the reply.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Poseidon
{
    /// <summary>
    /// Interaction logic for WithWhatPrompt.xaml
    /// </summary>
    public partial class WithWhatPrompt : Window
    {
        private void KeyPress(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Return )
                Close();
        }
    }
}
