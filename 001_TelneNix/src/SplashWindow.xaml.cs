using System.Windows;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml: shown while MainWindow loads.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
