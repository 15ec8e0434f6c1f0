/*
 * Handles the main window's Closing event by undoing work tied to the window's lifetime: it ends
 * the USB device-change registration and stops the update timer. It also holds the numbered
 * operation codes and the Win32 message codes that the window hook tests for device arrival and
 * removal.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Media;
using System.Runtime.InteropServices;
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
    public partial class MainWindow : Window
    {
        #region constants

        private int getDataOpNo = 0;
        private int gettingScrollValue = 1;
        private int getScrollMaximum = 2;
        private int setOELMLabel = 3;
        private int setGMSUPLabel = 4;
        private int setOELMLabelTo100 = 5;

        //use for USB device notification
        private const int WmDevicechange = 0x0219;
        private const int WmDevicearrival = 0x8000;
        private const int WmDeviceremovecomplete = 0x8004;
        #endregion

        /// <summary>
        /// Leaves e.Cancel untouched, so after both cleanup calls the close goes ahead unless
        /// another handler cancels it.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            stopWatcher();
            stopTimerUI1();
        }

        /// <summary>
        /// Ends the USB device-notification registration that OnSourceInitialized made.
        /// </summary>
        private void stopWatcher()
        {
            UsbNotification.UnregisterUsbDeviceNotification();
        }

        private void stopTimerUI1()
        {
            startNextUpdateTimer.Stop();
        }
    }
}
