using System.Collections.Concurrent;
using System.Media;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using HtmlDocument = System.Windows.Forms.HtmlDocument;
using System.Management;
using TelneNix.Properties;
namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

    }
}
