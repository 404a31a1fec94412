using System.Windows;

namespace RokuroW
{
    public partial class App : Application
    {
    }
}
