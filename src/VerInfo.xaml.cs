/*
 * Code-behind that only loads the window's XAML-defined content through InitializeComponent.
 */
using System.Windows;

namespace RokuroW
{
    /// <summary>
    /// VerInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class VerInfo : Window
    {
        public VerInfo()
        {
            InitializeComponent();
        }
    }
}
