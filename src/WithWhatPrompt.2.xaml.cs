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
        public WithWhatPrompt()
        {
            InitializeComponent();
            // Focus goes to the answer box so the player can type at once; Return closes the
            // dialog.
            tbWith.Focus();
        }

        public string Response
        {
            // Callers compare the first four letters of this text, so an answer shorter than four
            // characters never matches.
            get { return tbWith.Text; }
        }

        private void KeyPress(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Return )
                Close();
        }
    }
}
