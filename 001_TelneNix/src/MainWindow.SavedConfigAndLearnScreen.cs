/*
 * Drives three configuration screens: loading a saved remap file, showing a radio's default button
 * list, and preparing the learn screen. Each screen settles on a radio DIP value, taken from a
 * file, a server lookup or the connected device. It then downloads that radio's function list as
 * JSON from globalWebPage and binds it to the UI. LoadSavedConfig hands the file's DIP pair and
 * remap tables to MappingAddAllButtonsAndFunctions and then LoadConfigTable. LearnScreenTrigger
 * passes its list to AddLearningButtons. Fields such as radioDIP, vehDIP, webCarDIP, webRadioDIP
 * and webRadioFunctions carry these values between the steps.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mail;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.IO.Ports;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Management;
using System.Management.Instrumentation;
using System.Net.NetworkInformation;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using TelneNix.Properties;
using System.Resources;

namespace TelneNix
{
    public partial class MainWindow
    {
        /// <summary>
        /// Lets the user pick a .C4RAD file, asks for confirmation, and rebuilds the mapping screen
        /// from a well-formed file. Cancelling the file dialog does nothing, and declining the
        /// confirmation shows a cancelled message.
        /// </summary>
        private void LoadSavedConfig()
        {
            string configLocation = getConfigDirectory();

            Microsoft.Win32.OpenFileDialog ReadInDocument = new Microsoft.Win32.OpenFileDialog();
            ReadInDocument.Filter = "ControlPro doc (.C4RAD)|*.C4RAD";

            // The folder from getConfigDirectory is created if it is missing so the dialog can
            // open in it. With no folder, the dialog starts in Firmware\Configs under the current
            // working directory.
            if(configLocation != null)
            {
                if (!Directory.Exists(configLocation)) Directory.CreateDirectory(configLocation);
                ReadInDocument.InitialDirectory = configLocation;
            }
            else
            {
                ReadInDocument.InitialDirectory = Directory.GetCurrentDirectory()+"\\Firmware\\Configs";
            }

            if (ReadInDocument.ShowDialog() == true)
            {
                int i = File.ReadLines(ReadInDocument.FileName).Count();

                string fullName = ReadInDocument.FileName;
                // The name shown to the user is the part after the last backslash, so a path
                // ending in \Configs\a.C4RAD shows as a.C4RAD.
                int index = fullName.LastIndexOf("\\");
                string configName = fullName.Substring(index + 1);

                bool IfLoadSavedConfig = CustomMsg1.Show((string)Application.Current.Resources["txt_AreYouSureYouWantToLoad"] + configName + " ?", (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"], this);

                if (IfLoadSavedConfig)  // radio selection yes
                {
                    // The whole file is read once for its length check, and a separate reader then
                    // walks the same bytes in order.
                    byte[] AllBytes = System.IO.File.ReadAllBytes(fullName);

                    BinaryReader binReader = new BinaryReader(File.OpenRead(fullName));

                    try
                    {
                        byte[] header = binReader.ReadBytes(2);

                        // A valid file is exactly 36 bytes: the header bytes 0x3C and 0xE9, one
                        // car DIP byte, one radio DIP byte, then two 16-byte remap tables (2 + 1 +
                        // 1 + 16 + 16 = 36). A file with any other length or header is rejected
                        // before anything is changed.
                        if ((AllBytes.Length == 36) && (header[0] == 0x3C) && (header[1] == 0xE9))
                        {
                            byte cardip = binReader.ReadByte();
                            byte radiodip = binReader.ReadByte();
                            byte[] remap1 = binReader.ReadBytes(16);
                            byte[] remap2 = binReader.ReadBytes(16);

                            // The DIP bytes are stored as decimal strings, so 7 becomes "7",
                            // because LoadConfigTable builds its query strings from them.
                            webCarDIP = cardip.ToString(); ;
                            webRadioDIP = radiodip.ToString();

                            #region [Assign Btns]
                            // Buttons and functions are set up for this DIP pair before
                            // LoadConfigTable applies the saved remap on top of them.
                            MappingAddAllButtonsAndFunctions(webCarDIP, webRadioDIP);
                            #endregion

                            LoadConfigTable(webCarDIP, webRadioDIP, remap1, remap2);

                            CustomMsg1.Show1((string)Application.Current.Resources["txt_LoadSavedConfigFileSuccessfully"],(string)Application.Current.Resources["txt_OK"], this);
                        }
                        else
                        {
                            CustomMsg1.Show1((string)Application.Current.Resources["txt_FileFormatIsWrong"], (string)Application.Current.Resources["txt_OK"], this);
                            return;
                        }

                    }
                    catch (Exception e)
                    {
                        // This message covers any exception from reading the file or from the two
                        // loading calls, including failed downloads inside them. The finally block
                        // still closes the reader.
                        CustomMsg1.Show1((string)Application.Current.Resources["txt_FailToLoadConfigFile"], (string)Application.Current.Resources["txt_OK"], this);
                        Console.WriteLine(e);
                        return;
                    }
                    finally
                    {
                        binReader.Close();
                    }



                    // Everything from here runs only when the file loaded; a wrong format or a
                    // failure has returned above, after the reader was closed.
                    InitailButton1to4Color(themeColor);
                    InitialButton11to16Color(themeColor);

                    menu_Configbtn.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
                    button13.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

                    ShowMappingHeadersfrmLoad(webRadioDIP,configName);

                    SWMapping.IsSelected = true;

                    this.Cursor = Cursors.Arrow;

                    //disable manual mode button

                    button14.IsEnabled = false;
                    button14.Opacity = 0.5;

                }
                else
                {
                    CustomMsg1.Show1((string)Application.Current.Resources["txt_LoadConfigCancelled"], (string)Application.Current.Resources["txt_OK"], this);
                }

            }



        }

        /// <summary>
        /// Selects the default button list tab and fills it with the functions of the current
        /// radio. A failed server check at any step shows a warning and returns.
        /// </summary>
        private void DefaultButtonListShow()
        {

            DefaultButtonList.IsSelected = true;

            rtbdefButtonList.Document = Strings.getButtonPage();
            lblDefaultButtonList.Content = manualModeRadio;


            String result = null;

            String productLabel = getProductLabel();

            // The unbraced if wraps the whole inner if, so the lookup runs only when no device is
            // connected and radioDIP is 0 or 15. The server returns the dipset as a string, which
            // Convert.ToByte parses into radioDIP, so "12" becomes 12; a value outside 0 to 255
            // throws.
            if(!SwiC4RAD.isConnected())
                if (radioDIP == 0 || radioDIP == 15)
                {
                    if(CheckForInternetConnection(globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&radio=" + radiomake2 + "&option=" + option2) == true)
                    {
                        var cli = new System.Net.WebClient();
                        string link = globalWebPage + "dipset&year=" + year1 + "&make=" + make1 + "&model=" + model1 + "&radio=" + manualModeRadio + "&option=" + option1 + "&language=" + AppLanguage;
                        result = cli.DownloadString(link); // This is your JSON string
                        cli.Dispose();
                        var obj = new System.Web.Script.Serialization.JavaScriptSerializer();
                        var values = obj.Deserialize<Dictionary<string, dynamic>>(result);
                        radioDIP = Convert.ToByte((string)values["radio dipset"]);
                        cli.Dispose();
                    }
                    else
                    {
                        CustomMsg1.Show1((string)Application.Current.Resources["Warning_ServerNotAvailable"], (string)Application.Current.Resources["txt_OK"], this);
                        return;
                    }

                    
                }

            // && is evaluated left to right, so the server is checked even when radioDIP is 0. In
            // that case the else branch shows the server warning.
            if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + radioDIP) == true && radioDIP > 0)
            {
                var cli = new System.Net.WebClient();

                string link = globalWebPage + "radiofunctions&radiodipset=" + radioDIP + "&language=" + AppLanguage;
                result = cli.DownloadString(link); // This is your JSON string
                cli.Dispose();

                button11.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
                button11.IsEnabled = true;
                button11.Opacity = 1;

                // The JSON holds "radio functions", an array that becomes the list's items and is
                // also kept in webRadioFunctions. It also holds "radio", which replaces
                // manualModeRadio as the label text.
                if (result != null)
                {
                    var obj = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var values = obj.Deserialize<Dictionary<string, dynamic>>(result);
                    webRadioFunctions = values["radio functions"];
                    lblDefaultButtonList.Content = values["radio"];

                    lb_DefaultButtonList.ItemsSource = webRadioFunctions;
                }
            }
            else
            {
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_ServerNotAvailable"], (string)Application.Current.Resources["txt_OK"], this);
                return;
            }
        }

        /// <summary>
        /// Switches to the learn screen. It resets the button colours, greys out the create, manual
        /// and load buttons, reads the DIP switches from the device and fills the learn buttons
        /// with the radio's functions.
        /// </summary>
        private void LearnScreenTrigger()
        {
            var bc = new BrushConverter();

            Button1Press();
            InitailButton1to4Color(themeColor);
            InitialButton11to16Color(themeColor);

            changeMenuTextColor();

            menu_Configbtn.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
            lblConfig.Foreground = (Brush)bc.ConvertFrom("#0076b2");

            button11.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
            button14.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

            SWLearnButton1.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton2.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton3.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton4.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton5.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton6.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton7.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton8.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton9.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton10.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton11.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton12.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton13.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton14.Background = (Brush)FillBackground("Resources/SWcLearning/lear-bt-bg.png");

            SWLearnButtonStart.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\start_btn.png");

            // Each label is added only if it is absent, so calling this again does not duplicate
            // entries in grayButtons.
            if (!grayButtons.Contains((string)Application.Current.Resources["btn_Config_CreateVehicleConfig"]))
                grayButtons.Add((string)Application.Current.Resources["btn_Config_CreateVehicleConfig"]);

            if (!grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))
                grayButtons.Add((string)Application.Current.Resources["btn_Config_ManualMode"]);

            if (!grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
                grayButtons.Add((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]);

            button11.IsEnabled = false;
            button12.IsEnabled = false;
            button13.IsEnabled = false;
            button14.IsEnabled = true;
            button11.Opacity = 0.5;
            button12.Opacity = 0.5;
            button13.Opacity = 0.5;
            button14.Opacity = 1;

            LearnSW.IsSelected = true;

            String result = null;

            SwiC4RAD.StartBackgroundWorkerThread();

            // vehDIP and radioDIP are overwritten by ref with the device's current switch values,
            // and the server check below uses the new radioDIP.
            SwiC4RAD.USB_getCurrentDipSwitches(ref vehDIP, ref radioDIP);

            if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + radioDIP) == true && radioDIP > 0)
            {
                // With vehDIP 0, the function list comes from the switch radioDIP. Otherwise
                // button11 is enabled and the list comes from the DIP returned by
                // UMS_getRadioConfig, which is not compared with radioDIP.
                if(vehDIP == 0)
                {
                    var cli = new System.Net.WebClient();

                    string link = globalWebPage + "radiofunctions&radiodipset=" + radioDIP + "&language=" + AppLanguage;
                    result = cli.DownloadString(link); // This is your JSON string
                    cli.Dispose();
                }
                else
                {
                    button11.Background = (Brush)FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
                    button11.IsEnabled = true;
                    button11.Opacity = 1;

                    SwiC4RAD.StartBackgroundWorkerThread();

                    byte DIP = SwiC4RAD.UMS_getRadioConfig();

                    var cli = new System.Net.WebClient();

                    string link = globalWebPage + "radiofunctions&radiodipset=" + DIP + "&language=" + AppLanguage;
                    result = cli.DownloadString(link); // This is your JSON string
                    cli.Dispose();
                }

                if (result != null)
                {
                    var obj = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var values = obj.Deserialize<Dictionary<string, dynamic>>(result);

                    int rfCount = values["radio functions"].Count;

                    webRadioFunctions = values["radio functions"];

                    // The returned array is stored in LearnButtons and holds only the buttons that
                    // were given a function.
                    LearnButtons = AddLearningButtons(webRadioFunctions, SWLearnButton1,
                        SWLearnButton2, SWLearnButton3, SWLearnButton4,
                        SWLearnButton5, SWLearnButton6, SWLearnButton7,
                        SWLearnButton8, SWLearnButton9, SWLearnButton10,
                        SWLearnButton11, SWLearnButton12, SWLearnButton13, SWLearnButton14);
                    SWLearnLabel1.Content = values["radio"];

                }

            }
            else
            {
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_ServerNotAvailable"], (string)Application.Current.Resources["txt_OK"], this);
                return;
            }


        }
        /// <summary>
        /// Labels the given buttons in order with the entries of rf, each prefixed by two spaces,
        /// and hides every button past the end of rf. In the 14-slot result, slot k holds the
        /// button showing rf[k], and slots from rf.Count onward stay null. With 3 functions and 14
        /// buttons, buttons 1 to 3 show them, buttons 4 to 14 are hidden, and slots 3 to 13 are
        /// null.
        /// </summary>
        private Button[] AddLearningButtons(System.Collections.ArrayList rf, params Button[] Buttons)
        {
            // ------ Add label according to the radio


            Button[] LearnButtons = new Button[14];

            int i = 0;
            foreach (var button in Buttons)
            {
                // Every button is first reset to visible with "  None", so buttons that kept text
                // from an earlier, longer list are cleared before being hidden.
                button.Content = "  None";
                button.Visibility = Visibility.Visible;

                // i advances only when a button takes a function, so it is both the next rf index
                // and the next slot in LearnButtons.
                if (i < rf.Count)
                {
                    button.Content = "  " + rf[i].ToString();
                    LearnButtons[i] = button;
                    ++i;
                }
                else
                {
                    button.Visibility = Visibility.Hidden;
                }

            }

            return LearnButtons;
        }
    }
}
