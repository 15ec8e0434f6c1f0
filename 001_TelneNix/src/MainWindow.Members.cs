/*
 * Declares the main window's shared state: device and bootloader handles, a background worker and
 * thread, a splash screen, progress bars, a WinForms timer, web-fetched data, button-learning
 * counters and three result flags. It also imports two wininet.dll functions. These fields are
 * instance members, so they keep their values for as long as the window exists.
 */
using System.Collections.Generic;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections;
using winforms = System.Windows.Forms;
using SwiProLib;
using System.Threading;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Web.Script.Serialization;
using System.ComponentModel;
using System.Windows.Threading;
using TelneNix.Properties;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        #region Member Variables

        SwiPro SwiC4RAD;
        BackgroundWorker bgWorker;
        Thread thread;
        Bootloader SwiC4RADBtldr;
        SplashWindow splashScreen;
        string skincolor;
        List<ProgressBar> pBarList;

        /// <summary>
        /// A WinForms timer raises Tick through the message loop of the thread that created it.
        /// </summary>
        private winforms.Timer startNextUpdateTimer;
        
        private string webCarDIP;
        private string webRadioDIP;
        private ArrayList webRadioFunctions;
        private int radioButtonCount = 14;
        private Button[] LearnButtons;
        private int learningCounter = 1;
        public int deviceNumber;
        public string uid;
        private int radioDropdown = -1;

        private string result;
        /// <summary>
        /// All three result flags start false until set elsewhere.
        /// </summary>
        private bool result_BL = false;
        private bool result_BLUB = false;
        private bool result_FW = false;

        #endregion

        #region Dll Import

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after the call
        /// returns.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        static extern bool InternetGetConnectedState(out int description, int reservedValue);

        [DllImport("wininet.dll", SetLastError = true)]
        static extern long DeleteUrlCacheEntry(string lpszUrlName);

        #endregion
    }
}
