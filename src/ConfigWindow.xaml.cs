/*
 * A settings dialog whose OK button returns true, and whose colour buttons each open a Windows
 * Forms colour picker that starts from the button's current background and writes the chosen
 * colour back as that background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;

namespace RokuroW
{
    /// <summary>
    /// ConfigWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigWindow : Window
    {
        public ConfigWindow()
        {
            InitializeComponent();
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        private System.Windows.Media.SolidColorBrush toBrush(System.Drawing.Color color)
        {
            // Copies the alpha, red, green and blue channels one to one from a System.Drawing
            // colour into a WPF brush.
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }
        private System.Drawing.Color toColor(System.Windows.Media.SolidColorBrush brush)
        {
            return System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
        }
        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();

            // The button's Background must be a SolidColorBrush, because this cast throws for any
            // other brush.
            dialog.Color = toColor((SolidColorBrush)button.Background);
            // If the picker is cancelled, the background stays as it was.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                button.Background = toBrush(dialog.Color);
            }
        }
    }
}
