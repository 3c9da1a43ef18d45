/*
 * Dialog window that shows caller-set prompt text, focuses a text box and exposes the typed text
 * for the caller to read once OK closes it.
 */
using System.Windows;
namespace Poseidon {
    /// <summary>
    /// Interaction logic for WithWhatPrompt.xaml
    /// </summary>
    public partial class WithWhatPrompt : Window {
        public WithWhatPrompt() { // init
            InitializeComponent();
            this.textBoxResponse.Focus();
        }

        public string Response
        { get { return this.textBoxResponse.Text; } }
        public string PromptText
        { set { this.labelWithWhat.Content = value; } }

        /// <summary>
        /// Closes without setting DialogResult, so callers read Response after the dialog closes.
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
    }
}
