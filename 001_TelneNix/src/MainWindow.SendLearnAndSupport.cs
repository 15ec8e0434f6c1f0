/*
 * Handles the Edit, Send to CP, Save Config, steering-wheel learning, print, theme, program-mode
 * and support actions of the main window. Device work goes through SwiC4RAD calls, each preceded
 * by StartBackgroundWorkerThread: reading the hardware DIP switches, reading and writing the
 * vehicle and radio config codes, writing a user memory string and writing a remap table. The
 * config codes come from one of three sources: the webCarDIP and webRadioDIP strings, the codes
 * stored in the device, or the hardware DIP switches, and each method tries them in its own order.
 * Learning mode sends 7-byte reports through usbConn and runs LearnModeThread on a separate
 * thread, with the Start/Stop state held in SWLearnButtonStart.Tag. Theme images are built by
 * FillBackground from paths under Resources and the current themeColor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Controls;
using SwiProLib;
using System.Windows.Threading;
using System.Web.Script.Serialization;
using System.Web;
using mshtml;
using Microsoft.Win32;

namespace TelneNix
{
    // Summary:
    //     Interaction logic for MainWindow.xaml.
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Opens the create-config screen. With a device connected it opens only while the vehicle
        /// DIP bank reads 0xFF; without a device it opens with no DIP check.
        /// </summary>
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            if (SwiC4RAD.isConnected())
            {
                // detect the DIP setting
                byte vdip = 0, rdip = 0;
                // Every device call in this file is preceded by StartBackgroundWorkerThread, and
                // this call keeps that pattern.
                SwiC4RAD.StartBackgroundWorkerThread();
                SwiC4RAD.USB_getCurrentDipSwitches(ref vdip, ref rdip);
                // 0xFF is the only vehicle DIP reading accepted. Any other value shows the warning
                // and leaves the screen unchanged, including the starting 0 if the call does not
                // write to vdip.
                if (vdip != 0xFF)
                {
                    CustomMsg1.Show1((string)Application.Current.Resources["Warning_PutDipsDown"], (string)Application.Current.Resources["txt_OK"], this);
                    return;
                }

                WriteToLog("Mapping screen Edit button is pressed.");

                // InitialButton11to16Color resets button11 to its plain image, so the hover images
                // must be set after it or they would be overwritten.
                InitialButton11to16Color(themeColor);
                menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
                button11.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
                ShowCreateConfigure();

                WriteToLog("Create Config screen is selected.");
            }
            else
            {
                // The not-connected branch repeats the connected path's UI steps, skipping the DIP
                // check.
                WriteToLog("Mapping screen Edit button is pressed.");

                InitialButton11to16Color(themeColor);
                menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
                button11.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
                ShowCreateConfigure();
                
                WriteToLog("Create Config screen is selected.");
            }
        }


        /// <summary>
        ///  This is to write config through UMS into the CP
        /// </summary>
        private void SendtoCPConfig()
        {
            // The server check URL carries the current year, make, model, radio, option and
            // language selection as query fields. If the check fails, nothing is written to the
            // device.
            if (!CheckForInternetConnection(globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&radio=" + radiomake2 + "&option=" + option2 + "&language=" + AppLanguage))
            {
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_ServerNotAvailable"], (string)Application.Current.Resources["txt_OK"], this);
                return;
            }

            try
            {
                // When no device is connected, the method does nothing after the server check.
                if (SwiC4RAD.isConnected())
                {
                    // Convert.ToByte(string) returns 0 for null. It throws on non-numeric text or
                    // values above 255, and the catch below shows the failure message.
                    byte vdip = Convert.ToByte(webCarDIP);
                    // Both codes are converted before any device call, so a code that fails
                    // conversion never reaches the device.
                    byte rdip = Convert.ToByte(webRadioDIP);
                    SwiC4RAD.StartBackgroundWorkerThread();
                    // The hardware reading is stored in the vehDIP and radioDIP fields rather than
                    // in locals, so those fields hold the latest switch values after this call.
                    SwiC4RAD.USB_getCurrentDipSwitches(ref vehDIP, ref radioDIP);
                    // This is the same gate as the Edit button: the vehicle DIP bank must read
                    // 0xFF before config codes are written.
                    if (vehDIP != 0xFF)
                    {
                        CustomMsg1.Show1((string)Application.Current.Resources["Warning_PutDipsDown2"], (string)Application.Current.Resources["txt_OK"], this);
                        return;
                    }

                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte setVehCfg = SwiC4RAD.UMS_setVehicleConfig(vdip); // send the vehicle config code (webCarDIP) to CP
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte setRadCfg = SwiC4RAD.UMS_setRadioConfig(rdip); // send the radio config code (webRadioDIP) to CP

                    // Both set calls run before the check, and each must return 0x01. Any other
                    // result from either one shows Error_FailedUMS and skips the memory write.
                    if (setVehCfg != 0x01 || setRadCfg != 0x01)
                    {
                        CustomMsg1.Show1((string)Application.Current.Resources["Error_FailedUMS"], (string)Application.Current.Resources["txt_OK"], this);  // this requries CP restart
                        return;
                    }

                    bool yesToSaveMemory = false;
                    // Dordevia builds also need mark1, and they append it as a fourth path segment.
                    if (isDordevia)
                    {
                        // option1 must be non-null for the save to happen, but it is not part of
                        // the string written to memory.
                        if ((year1 != null) && (make1 != null) && (model1 != null) && (mark1 != null) && (option1 != null))
                            yesToSaveMemory = true;
                    }
                    else
                    {
                        if ((year1 != null) && (make1 != null) && (model1 != null) && (option1 != null))
                            yesToSaveMemory = true;
                    }

                    if (yesToSaveMemory == true)
                    {
                        // For example, year1 "2015", make1 "MakeA" and model1 "ModelB" give
                        // "2015/MakeA/ModelB", which is 17 characters. A Dordevia build appends
                        // "/" plus mark1.
                        string str = year1 + "/" + make1 + "/" + model1;
                        if (isDordevia) str += "/" + mark1;
                        // save to CP the vehicle info -- overview

                        if (str == null)
                        {
                            // no matching anything, no need to record it into CP memory
                        }
                        else
                        {
                            // ASCII encoding gives one byte per character and turns any non-ASCII
                            // character into '?', so the byte count equals the string length.
                            byte[] sendBuf = System.Text.Encoding.ASCII.GetBytes(str);
                            // Strings of up to 32 bytes are sent as they are. A longer one is cut
                            // to its first 32 characters in the else branch, so a 40-character
                            // string sends characters 0 to 31.
                            if (sendBuf.Length < 33)
                            {
                                SwiC4RAD.StartBackgroundWorkerThread();
                                byte trsuc = SwiC4RAD.SetUserMemory(sendBuf);
                                // SetUserMemory signals success with 0, unlike the UMS set calls,
                                // which use 0x01. A nonzero result only shows a message, and the
                                // method then ends normally.
                                if (trsuc != 0)
                                {
                                    CustomMsg1.Show1((string)Application.Current.Resources["Error_FailedMemory"], (string)Application.Current.Resources["txt_OK"], this);
                                    // it failed to write into CP to memory, but continue anyway
                                }
                            }
                            else
                            {
                                byte[] sendBufSub = System.Text.Encoding.ASCII.GetBytes(str.Substring(0, 32));
                                SwiC4RAD.StartBackgroundWorkerThread();
                                byte trsuc = SwiC4RAD.SetUserMemory(sendBufSub);
                                if (trsuc != 0)
                                {
                                    CustomMsg1.Show1((string)Application.Current.Resources["Error_FailedMemory"], (string)Application.Current.Resources["txt_OK"], this);
                                    // it failed to write into CP to memory, but continue anyway
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception from the conversions or the device calls above ends up here and
                // shows the same message as a failed UMS write.
                Console.WriteLine(exp.Message);
                CustomMsg1.Show1((string)Application.Current.Resources["Error_FailedUMS"], (string)Application.Current.Resources["txt_OK"], this);
            }
        }

        /// <summary>
        /// This is to update the CP remapping table during Api run and config files.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendToCPButton_Click(object sender, RoutedEventArgs e)
        {
            // Builds a remap table from the 32 mapping combo boxes and writes it to the device
            // with AMS_setRemapTable. The web codes may also be written first when they differ
            // from the codes stored in the device.
            WriteToLog("Mapping screen SendToCP button is pressed.");

            if (SwiC4RAD.isConnected())
            {

                SwiC4RAD.StartBackgroundWorkerThread();
                // The stored codes and the hardware DIPs are all read up front, so the branches
                // below can choose which pair to build the table from.
                byte OriVehDIP = SwiC4RAD.UMS_getVehicleConfig();
                SwiC4RAD.StartBackgroundWorkerThread();
                byte OriRadDIP = SwiC4RAD.UMS_getRadioConfig();
                byte hwVehDIP = 0, hwRadDIP = 0;
                SwiC4RAD.StartBackgroundWorkerThread();
                SwiC4RAD.USB_getCurrentDipSwitches(ref hwVehDIP, ref hwRadDIP);


                // The SortedDictionary is keyed by int, so RemappingTable sees the entries ordered
                // by key, whatever order SaveComboboxMapping adds them in.
                SortedDictionary<int, string> newmapping = new SortedDictionary<int, string>();
                SaveComboboxMapping(newmapping, new ComboBox[] { configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32 });
                // Both 16-byte arrays start zeroed. Only RemappingTable fills them, so they stay
                // zero when none of the branches below runs.
                byte[] buttonDown = new byte[16];
                byte[] buttonUp = new byte[16];
                byte setVehCfg = 0, setRadCfg = 0;
                // Source order: the web codes when both are set; otherwise the hardware DIPs, when
                // the vehicle bank is not 0xFF and the radio bank is not 0; otherwise the stored
                // codes, when the vehicle bank reads 0xFF and the stored values pass the same
                // tests. If only one web code is set, no branch runs.
                if (webCarDIP != null && webRadioDIP != null)
                {
                    RemappingTable(newmapping, webCarDIP, webRadioDIP, ref buttonDown, ref buttonUp);

                    // The comparison is textual. byte.ToString gives plain decimal, so a stored 5
                    // becomes "5", and a web code of "05" counts as different and is rewritten.
                    if (OriVehDIP.ToString() != webCarDIP || OriRadDIP.ToString() != webRadioDIP)
                    {
                        // send the vehicle config to the CP if it is different from the CP config code
                        SwiC4RAD.StartBackgroundWorkerThread();
                        // Convert.ToByte throws on text that is not a whole number from 0 to 255.
                        setVehCfg = SwiC4RAD.UMS_setVehicleConfig(Convert.ToByte(webCarDIP));
                        SwiC4RAD.StartBackgroundWorkerThread();
                        setRadCfg = SwiC4RAD.UMS_setRadioConfig(Convert.ToByte(webRadioDIP));
                        // This check runs only when the codes were rewritten. When they already
                        // matched, setVehCfg and setRadCfg stay 0 and are never tested.
                        if (setVehCfg != 0x01 || setRadCfg != 0x01)
                        {
                            CustomMsg1.Show1((string)Application.Current.Resources["Error_Unmatched"], (string)Application.Current.Resources["txt_OK"], this);  // this requries CP restart
                            return;
                        }
                    }
                }
                else if (webCarDIP == null && webRadioDIP == null && hwVehDIP != 0xff && hwRadDIP != 0)
                    RemappingTable(newmapping, hwVehDIP.ToString(), hwRadDIP.ToString(), ref buttonDown, ref buttonUp);
                else if (webCarDIP == null && webRadioDIP == null && hwVehDIP == 0xff && OriVehDIP != 0xff && OriRadDIP != 0)
                    RemappingTable(newmapping, OriVehDIP.ToString(), OriRadDIP.ToString(), ref buttonDown, ref buttonUp);

                // Nonzero first entries in both arrays are taken to mean that a table was built.
                // Zeroed arrays show Error_RemapNotValid instead of writing.
                if (buttonDown[0] != 0 && buttonUp[0] != 0)
                {
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte writesuc = SwiC4RAD.AMS_setRemapTable(ref buttonDown, ref buttonUp);
                    // 0x01 shows success and 0x00 shows failure. Any other return value shows no
                    // message.
                    if (writesuc == 0x01)
                        CustomMsg1.Show1((string)Application.Current.Resources["Success_RemappedTable"], (string)Application.Current.Resources["txt_OK"], this);

                    if (writesuc == 0x00)
                        CustomMsg1.Show1((string)Application.Current.Resources["Error_FailedRemappedTable"], (string)Application.Current.Resources["txt_OK"], this);
                }
                else
                {
                    CustomMsg1.Show1((string)Application.Current.Resources["Error_RemapNotValid"], (string)Application.Current.Resources["txt_OK"], this);
                }
            }
            else
            {
                // With no device connected, the warning appears only in Computer mode. In DIPS
                // mode, or with no mode chosen, the click only writes the log line.
                if (deviceProgrammingMode == "Computer")
                    CustomMsg1.Show1((string)Application.Current.Resources["Warning_BoardNotConnected"], (string)Application.Current.Resources["txt_OK"], this);
            }
        }

        /// <summary>
        /// This is to save a local config file when button is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveConfigFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves the current mapping to a local config file. It tries the codes stored in the
            // device first, then the hardware DIPs, then the web codes.
            WriteToLog("Mapping screen Save Config button is pressed.");

            SortedDictionary<int, string> newmapping = new SortedDictionary<int, string>();

            SaveComboboxMapping(newmapping, new ComboBox[] { configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32 });


            SwiC4RAD.StartBackgroundWorkerThread();
            byte OriVehDIP = SwiC4RAD.UMS_getVehicleConfig();
            SwiC4RAD.StartBackgroundWorkerThread();
            byte OriRadDIP = SwiC4RAD.UMS_getRadioConfig();

            // hwVehDIP starts at 0xFF, so if the call does not write to it, the hardware branch's
            // check rejects it.
            byte hwVehDIP = 0xFF, hwRadDIP = 0;
            SwiC4RAD.StartBackgroundWorkerThread();
            SwiC4RAD.USB_getCurrentDipSwitches(ref hwVehDIP, ref hwRadDIP);

            byte[] buttonDown = new byte[16];
            byte[] buttonUp = new byte[16];
            // A code pair is used only when neither value is 0x00 or 0xFF. For example, stored
            // 0x12 and 0x34 are passed as "18" and "52". If no branch matches, nothing is saved
            // and no message is shown.
            if (OriVehDIP != 0xFF && OriRadDIP != 0xFF && OriVehDIP != 0x00 && OriRadDIP != 0x00)
            {
                RemappingTable(newmapping, OriVehDIP.ToString(), OriRadDIP.ToString(), ref buttonDown, ref buttonUp);
                saveConfig(OriVehDIP.ToString(), OriRadDIP.ToString(), buttonDown, buttonUp);
            }
            else if (hwVehDIP != 0xFF && hwRadDIP != 0xFF && hwVehDIP != 0x00 && hwRadDIP != 0x00)
            {
                RemappingTable(newmapping, hwVehDIP.ToString(), hwRadDIP.ToString(), ref buttonDown, ref buttonUp);
                saveConfig(hwVehDIP.ToString(), hwRadDIP.ToString(), buttonDown, buttonUp);
            }
            else if (webCarDIP != null && webRadioDIP != null)
            {
                RemappingTable(newmapping, webCarDIP, webRadioDIP, ref buttonDown, ref buttonUp);
                saveConfig(webCarDIP, webRadioDIP, buttonDown, buttonUp);
            }
        }

        // Summary:
        //     This is to start/stop the learning process.
        private void SWLearnStart_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Learning screen Start button is pressed.");

            string tag = null;
            // The Start button's Tag holds "Start" or "Stop" and selects which half of this
            // handler runs.
            if (SWLearnButtonStart.Tag.ToString() == "Start")
            {
                // The start report differs from the stop and skip reports only in its third to
                // sixth bytes: start sets the third byte, skip the fifth and stop the sixth.
                byte[] reqMsg = new byte[]{0x23, 5, 0x01, 0, 0, 0, 0};

                // Writing report data to the target
                usbConn.detectDevice();

                // When no connection is detected, the button stays on Start and nothing is sent.
                if (usbConn.getConnectionState() == true)
                {
                    SWLearnButtonStart.Background = FillBackground("Resources\\" + themeColor + "\\stop_btn.png");
                    SWLearnButtonStart.Tag = "Stop";
                    // flag is set to 0 when learning starts and to 1 when Skip sends its report.
                    flag = 0;
                    usbConn.writeData(reqMsg);
                    // All 14 learn buttons get the default background and a null Tag before the
                    // thread starts, so marks from an earlier run do not carry over.
                    SWLearnButton1.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton1.Tag = (string) null;
                    SWLearnButton2.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton2.Tag = (string) null;
                    SWLearnButton3.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton3.Tag = (string) null;
                    SWLearnButton4.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton4.Tag = (string) null;
                    SWLearnButton5.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton5.Tag = (string) null;
                    SWLearnButton6.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton6.Tag = (string) null;
                    SWLearnButton7.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton7.Tag = (string) null;
                    SWLearnButton8.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton8.Tag = (string) null;
                    SWLearnButton9.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton9.Tag = (string) null;
                    SWLearnButton10.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton10.Tag = (string) null;
                    SWLearnButton11.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton11.Tag = (string) null;
                    SWLearnButton12.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton12.Tag = (string) null;
                    SWLearnButton13.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
                    SWLearnButton13.Tag = (string) null;
                    SWLearnButton14.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");

                    SWLearnButton14.Tag = (string) null;
                    // The thread field is what the Skip handler checks with IsAlive.
                    thread = new Thread(new ThreadStart(this.LearnModeThread));
                    thread.Start();

                }
            }
            else if (SWLearnButtonStart.Tag.ToString() == "Stop")
            {
                try
                {
                    // radioButtonCount picks the last learn button, which can be 10, 11, 13 or 14.
                    // For any other count tag stays null, and the stop report is sent.
                    if (this.radioButtonCount == 13)
                    {
                        tag = this.SWLearnButton13.Tag.ToString();
                    }
                    else if (this.radioButtonCount == 14)
                    {
                        tag = this.SWLearnButton14.Tag.ToString();
                    } 
                    else if (this.radioButtonCount == 10)
                    {
                        tag = this.SWLearnButton10.Tag.ToString();
                    }
                    else if (this.radioButtonCount == 11)
                    {
                        tag = this.SWLearnButton11.Tag.ToString();
                    }
                    // When the last button is marked "Gray" or "Green", learning has reached the
                    // end, so the completion handler runs instead of the stop report. If that
                    // button's Tag is still null from the reset at Start, ToString throws and the
                    // catch below sends the stop report.
                    if (tag == "Gray" || tag == "Green")
                    {
                        this.bwAsync_RunWorkerCompleted();
                    } else
                    {
                        // This stop report has only the sixth byte set among bytes three to six.
                        // The button returns to Start only if the device is detected.
                        byte[] reqMsg = new byte[] { 0x23, 5, 0x00, 0x00, 0x00, 0x01, 0 };

                        // Writing report data to the target
                        usbConn.detectDevice();

                        if (usbConn.getConnectionState() == true)
                        {
                            SWLearnButtonStart.Background = FillBackground("Resources\\" + themeColor + "\\start_btn.png");
                            SWLearnButtonStart.Tag = "Start";


                            usbConn.writeData(reqMsg);

                        }

                    }
                }
                catch (Exception error2)
                {
                    // The catch repeats the stop path of the else branch, so stopping early still
                    // sends the stop report and resets the button.
                    byte[] reqMsg = new byte[] { 0x23, 5, 0x00, 0x00, 0x00, 0x01, 0 };

                    // Writing report data to the target
                    usbConn.detectDevice();

                    if (usbConn.getConnectionState() == true)
                    {
                        SWLearnButtonStart.Background = FillBackground("Resources\\" + themeColor + "\\start_btn.png");
                        SWLearnButtonStart.Tag = "Start";

                        usbConn.writeData(reqMsg);

                    }

                    System.Console.WriteLine(error2.Message);
                }
                
            }
        }


        private void SWLearnButtonSkip_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Learning screen Skip button is pressed.");

            // Skip only works while the learning thread is running. Otherwise the user is told to
            // start learning first.
            if (thread != null && thread.IsAlive)
            {
                // The wait cursor and the disabled Skip button block repeat clicks during the
                // write. Both are restored whether or not the device was detected.
                this.Cursor = System.Windows.Input.Cursors.Wait;
                SWLearnButtonSkip.IsEnabled = false;
                
                byte[] skipmssg = new byte[] { 0x23, 5, 0x00, 0x00, 0x01, 0x00, 0 };

                // Writing report data to the target
                usbConn.detectDevice();

                if (usbConn.getConnectionState() == true)
                {
                    flag = 1;
                    usbConn.writeData(skipmssg);

                }

                this.Cursor = System.Windows.Input.Cursors.Arrow;
                SWLearnButtonSkip.IsEnabled = true;
            }
            else
                CustomMsg1.Show1("Please start the learning first.",(string)Application.Current.Resources["txt_OK"], this);
        }

        /// <summary>
        /// This function is called by Print button and shows a print dialog.
        /// </summary>
        /// <param name="isWiringWeb"></param>
        /// <param name="isInstallationWeb"></param>
        /// <param name="isDefaultWiring"></param>
        private void showPrintDialog(bool isWiringWeb = false, bool isInstallationWeb = false, bool isDefaultWiring = true)
        {
            // Print the document now that it is fully prepared.
            IHTMLDocument2 doc;
            // The first true flag picks the browser control, and the defaults print
            // DefInstallationWeb. isDefaultWiring does not affect the choice.
            if (isWiringWeb)
            {
                doc = WiringWeb.Document as IHTMLDocument2;
            }
            else if (isInstallationWeb)
            {
                doc = InstallationWeb.Document as IHTMLDocument2;
            }
            else
            {
                doc = DefInstallationWeb.Document as IHTMLDocument2;
            }

            // If the control's Document is not an IHTMLDocument2, the as cast leaves doc null and
            // this call throws a NullReferenceException. Otherwise the MSHTML "Print" command
            // opens the print dialog.
            doc.execCommand("Print", false, null);
        }

        private void InstallButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Installation screen Print button is pressed.");

            // Passing isInstallationWeb true makes InstallationWeb the document that is printed.
            showPrintDialog(false, true);
        }

        private void InstallButtonBack_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Installation screen Back button is pressed.");

            CustomizeButtonsMapping.IsSelected = true;
        }

        private void InstallButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // finalflag is set before the CompletedProgramming tab is selected.
            finalflag = "wiring";
            CompletedProgramming.IsSelected = true;     // Done 
        }

        private void mainWindow_Closed(object sender, EventArgs e)
        {
        }

        private void option3Button3Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Set UI skin Submit button is pressed.");

            // GetCurrentDirectory is the process working directory, so the theme files are written
            // under that directory's Resources folder.
            string newFolder = System.IO.Directory.GetCurrentDirectory();
            MessageBox.Show("AppFolder is " + newFolder);
            // A StreamWriter built from a path overwrites the file. A skincolor other than "blue"
            // or "black" writes nothing and leaves the theme as it is.
            StreamWriter writeColor;
            if (skincolor == "blue")
            {
                writeColor = new System.IO.StreamWriter(newFolder + "\\Resources\\color.txt");
                writeColor.WriteLine("blue");
                writeColor.Close();
                ThemeUpdate();
                menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon.png");
                menu_Optionsbtn.Background = FillBackground("Resources\\" + themeColor + "\\options-icon-hover.png");
                WriteToLog("Blue theme is submitted.");
            }
            if (skincolor == "black")
            {
                writeColor = new System.IO.StreamWriter(newFolder + "\\Resources\\color.txt");
                writeColor.WriteLine("black");
                writeColor.Close();

                // The black theme also saves bgColorImage to bgpath.txt on its own first line.
                StreamWriter writeBGpath = new System.IO.StreamWriter(newFolder + "\\Resources\\bgpath.txt");
                writeBGpath.WriteLine(this.bgColorImage);
                writeBGpath.Close();

                // ThemeUpdate runs after the files are written. The config icon is then reset and
                // the options icon set to hover, because the user is on the options screen.
                ThemeUpdate();
                menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon.png");
                menu_Optionsbtn.Background = FillBackground("Resources\\" + themeColor + "\\options-icon-hover.png");
                WriteToLog("Black theme is submitted.");
            }
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Wiring Diagrams screen Print button is pressed.");

            // isWiringWeb is true, so WiringWeb is the document printed.
            showPrintDialog(true, false, true);
        }

        private void btnPickCustMapping_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnPickProgModeDips_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves both program-mode buttons, which it tells apart by Name. A button
            // with any other name leaves deviceProgrammingMode unchanged.
            Button btn = sender as Button;
            if (btn.Name == "btnPickProgModeDips")
            {
                // the user select device program mode to via DIPs
                deviceProgrammingMode = "DIPS";
            }
            if (btn.Name == "btnPickProgModeApp")
            {
                // the user select device program mode to via APP
                deviceProgrammingMode = "Computer";
            }

            // In Dordevia builds, Computer mode needs a connected device and goes to
            // ShowSuccessProg(0), while DIPS mode goes to the DIP page. Other builds go to
            // create-config in both modes.
            if (isDordevia)
            {
                if (!SwiC4RAD.isConnected() && deviceProgrammingMode == "Computer")
                {
                    CustomMsg1.Show1((string) Application.Current.Resources["Warning_ConnectDevice"], (string)Application.Current.Resources["txt_OK"], this);
                    return;
                }

                if (SwiC4RAD.isConnected() && deviceProgrammingMode == "Computer")
                {
                    ShowSuccessProg(0);
                }
                else if (deviceProgrammingMode == "DIPS")
                    ShowDipsPage();

            }
            else
                ShowCreateConfigure();
        }

        private void btnPickDevBack_click(object sender, RoutedEventArgs e)
        {
            ShowCreateConfigure();
        }

        private void showSupport_Click(object sender, RoutedEventArgs e)
        {
            // Show Support Ticket page.
            menu_Supportbtn_Click(sender, e);
            // The ticket tab is selected before the connectivity check, so it still shows when
            // offline, with the error message on top.
            SupportTicket.IsSelected = true;

            WriteToLog("Submit Support Ticket screen is selected.");
            // Only the message depends on the check. The tab stays selected either way.
            if (!CheckForInternetConnection(globalWebPage + "support&language=" + AppLanguage))
                CustomMsg1.Show1((string)Application.Current.Resources["Error_NoInternet"],(string)Application.Current.Resources["txt_OK"], this);
        }

        private void submitTicket_Click(object sender, RoutedEventArgs e)
        {
            // Submit support ticket.
            if (string.IsNullOrWhiteSpace(txtName.Text) || string.IsNullOrWhiteSpace(txtDescription.Text) || string.IsNullOrWhiteSpace(txtEmail.Text) || string.IsNullOrWhiteSpace(txtPhone.Text))
            {
                // All four fields must contain something other than whitespace before anything is
                // sent.
                CustomMsg1.Show1("Please fill out all fields.", "ok", this);
            }
            else
            {
                // A missing log file is created empty, so the read below returns an empty string
                // rather than failing.
                string logPath = Directory.GetCurrentDirectory() + "\\log.txt";
                if (!File.Exists(logPath))
                    File.Create(logPath).Close();

                string logString = null;
                if (File.Exists(logPath))
                {
                    logString = File.ReadAllText(logPath);
                }
                // Quotes are removed and the text is URL-encoded before trimming, so the
                // 1300-character limit applies to the encoded text.
                logString = logString.Replace("'", "").Replace("\"", "");
                logString = HttpUtility.UrlEncode(logString);
                int logLength = logString.Length;
                // Only the tail of the log is kept. For example, 2000 encoded characters become
                // Substring(700), the last 1300.
                if (logLength > 1300)
                    logString = logString.Substring(logLength - 1300);
                int logLastLength = logString.Length;
                String name = HttpUtility.UrlEncode(txtName.Text);
                String desc = HttpUtility.UrlEncode(txtDescription.Text);
                String email = HttpUtility.UrlEncode(txtEmail.Text);
                String phone = HttpUtility.UrlEncode(txtPhone.Text);
                String product = "C4RAD";
                // Every field travels in the query string, with the text fields URL-encoded and
                // the product fixed as "C4RAD".
                string url = globalWebPagedir + "/savesupportticket.php?client=pc&language=" + AppLanguage + "&texName1=" + name + "&texPhone1=" + phone + "&texEmail1=" + email + "&teaDescription1=" + desc + "&filLogFile1=" + logString + "&product=" + product;
                var httpReq = new WebClient();
                WebRequest request = WebRequest.Create(url);
                // A HEAD request asks the server for headers only. The outcome is read from the
                // final response URI, not from a body.
                request.Method = "HEAD";
                // A failed request leaves responseUri empty, so the problem message shows.
                string responseUri = "";
                try
                {
                    // ResponseUri gives the URI that finally answered the request, so a success
                    // marker added by a redirect shows up here.
                    using (WebResponse response = request.GetResponse())
                        responseUri = response.ResponseUri.AbsoluteUri.ToString();
                }
                catch (WebException ex)
                {
                    Console.WriteLine(ex);
                }
                httpReq.Dispose();
                // Lower-casing makes the match ignore case, so "Success=True" counts. The four
                // fields are cleared only on success.
                if (responseUri.ToLower().Contains("success=true"))
                {
                    CustomMsg1.Show1("Your ticket was submitted successfully.", "ok", this);
                    txtName.Text = "";
                    txtDescription.Text = "";
                    txtEmail.Text = "";
                    txtPhone.Text = "";
                }
                else
                    CustomMsg1.Show1("There was a problem submitting your ticket. Check your internet connection and try again.", "ok", this);
            }
        }

        private void showManuals_Click(object sender, RoutedEventArgs e)
        {
            // Show Product Manuals page.
            menu_Supportbtn_Click(sender, e);
            // The manuals page opens only if the techdocs URL answers. Otherwise the no-internet
            // message shows.
            if (CheckForInternetConnection(globalWebPage + "techdocs"))
            {
                ProductUserManual.IsSelected = true;
                // ellipse5 is shown and the browser hidden until navigation finishes, when
                // userManualWeb_Navigated runs.
                ellipse5.Visibility = Visibility.Visible;
                userManualWeb.Visibility = Visibility.Collapsed;
                userManualWeb.Navigate(globalWebPage + "techdocs&language=" + AppLanguage);
                // Removing the handler before adding it keeps it attached once, even after
                // repeated clicks.
                userManualWeb.Navigated -= userManualWeb_Navigated;
                userManualWeb.Navigated += new NavigatedEventHandler(userManualWeb_Navigated);
            }
            else
                CustomMsg1.Show1((string)Application.Current.Resources["Error_NoInternet"], (string)Application.Current.Resources["txt_OK"], this);
        }

        /// <summary>
        /// This function is to create configure the create configure GUI.
        /// </summary>
        public void ShowCreateConfigure()
        {
            // A connected device sets Computer mode, which overrides an earlier DIPS choice.
            if (SwiC4RAD.isConnected())
            {
                deviceProgrammingMode = "Computer";
            }
            // The menu handler runs before the colors are reset, so the highlight images set after
            // it are the ones that stay.
            menu_Configbtn_Click(null, null);

            InitailButton1to4Color(themeColor);
            InitialButton11to16Color(themeColor);
            menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
            button11.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
            // The Back button is hidden in Dordevia builds, where the create-config screen has no
            // device-pick screen to return to.
            if (isDordevia)
                configure1ButtonBack.Visibility = Visibility.Hidden;
            else
                configure1ButtonBack.Visibility = Visibility.Visible;
            // The make list is loaded before the tab is selected and the make combo box is
            // enabled.
            cb_Make_Load();
            CreateConfiguration.IsSelected = true;
            cb_Make.IsEnabled = true;

        }

        /// <summary>
        /// Returns true only when a product label other than "None" is loaded and a programming
        /// mode is chosen. Otherwise it selects the screen where the missing choice is made and
        /// returns false.
        /// </summary>
        private bool checkTwoButtonSelectionScreen()
        {
            // check if the user didn't load configuration
            if (getProductLabel() == "None")
            {
                // Send user to make selection screen.
                if (isDordevia)
                {
                    // Dordevia builds have no device-pick screen here and go straight to
                    // create-config.
                    ShowCreateConfigure();
                    return false;
                }
                else
                {
                    PickDevice.IsSelected = true;
                    return false;
                }
            }
            else if (String.IsNullOrEmpty(deviceProgrammingMode))
            {
                // Send user to Program screen.
                ProgramMode.IsSelected = true;
                return false;
            }
            else
                return true;
        }

        public ImageBrush FillBackground(string relativePath)
        {
            // Each call builds a new brush. The files' paths use both backslash and forward-slash
            // separators, and RelativeOrAbsolute accepts relative paths.
            return new ImageBrush { ImageSource = new BitmapImage(new Uri(relativePath, UriKind.RelativeOrAbsolute)) };
        }


        /// <summary>
        /// Returns the first line of the file, or null when the file is empty. On any exception it
        /// shows the message and returns null.
        /// </summary>
        public string Readcolor(string path)
        {
            try
            {
                using (System.IO.StreamReader file = new System.IO.StreamReader(path))
                {
                    string read = file.ReadLine();
                    file.Close();
                    return read;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Resets the four menu icons to their non-hover images for the given theme folder.
        /// </summary>
        private void InitailButton1to4Color(string theme)
        {
            menu_Configbtn.Background = FillBackground("Resources\\" + theme + "\\config-icon.png");
            menu_Firmwarebtn.Background = FillBackground("Resources\\" + theme + "\\firmware-icon.png");
            menu_Supportbtn.Background = FillBackground("Resources\\" + theme + "\\tech-icon.png");
            menu_Optionsbtn.Background = FillBackground("Resources\\" + theme + "\\options-icon.png");
        }

        /// <summary>
        /// Resets button11, button12 and button13 to the plain double-line background of the given
        /// theme.
        /// </summary>
        private void InitialButton11to16Color(string theme)
        {
            button11.Background = FillBackground("Resources\\" + theme + "\\button-bg-double-line.png");
            button12.Background = FillBackground("Resources\\" + theme + "\\button-bg-double-line.png");
            button13.Background = FillBackground("Resources\\" + theme + "\\button-bg-double-line.png");
        }

        private void TabControlGridColor(string bgPath)
        {
        }
    }
}
