/*
 * Runs several screens of the main window's tab-based wizard: the wiring popup, manual mode (where
 * the user picks a radio), the default DIP screen with its installation and button-list steps, and
 * the side menu that relabels the shared buttons button11 to button15. Navigation works by setting
 * IsSelected on named tab items, so the last selection made in a handler decides which screen is
 * visible. Window fields such as radiomake1, manualModeRadio, radioDIP, webRadioDIP and
 * grayButtons carry state between handlers. The manual-mode Next handler must set manualModeRadio
 * before DefaultDips and DefaultInstallation read it. The menu handlers write localized labels
 * into the shared buttons, and button11_Click chooses its action by comparing button11's content
 * with those same strings, so the text and its leading space must match in both places.
 */
#region Using Directives
using System;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Documents;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Threading;
using System.Windows.Media.Animation;
#endregion

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Wiring Popup
        /// <summary>
        /// Builds the installation page URL from the vehicle fields and the product label and
        /// checks that it can be reached. If it can, the handler loads the page in InstallationWeb
        /// and switches to InstallationScreen; otherwise it shows the localized
        /// internet-unavailable message and stays on the current screen.
        /// </summary>
        private void wiringshow_click(object sender, RoutedEventArgs e)
        {
            String c4radproduct = "";
            // Dordevia uses a fixed product label
            if (isDordevia)
                c4radproduct = "CP2-UNI";
            else
                c4radproduct = getProductLabel();
            // The reachability check uses a URL built from the raw field values without the
            // language parameter; the URL that is actually loaded is built separately below.
            if (CheckForInternetConnection(globalWebPage + "installation&product=" + c4radproduct + "&radio=" + radiomake1 + "&make=" + make1 + "&model=" + model1 + " &year=" + year1 + "&mark=" + mark1 + "&option=" + option1))
            {
                // Process.Start returns without waiting, so the rundll32 call runs alongside the
                // navigation that follows.
                Process process = Process.Start("rundll32.exe", "InetCpl.cpl,ClearMyTracksByProcess 8");

                String pattern = "&";
                Regex regex = new Regex(pattern);
                // Each "&" inside a value becomes "%26" so it stays part of that query value
                // instead of starting a new parameter; for example a model "A&B" is sent as
                // "A%26B".
                String encode_Model = regex.Replace(model1, "%26");
                String encode_Make = regex.Replace(model1, "%26");
                String encode_Make1 = regex.Replace(make1, "%26");
                String encode_Option = regex.Replace(option1, "%26");
                String encode_Mark = regex.Replace(mark1, "%26");
                // Unlike the check URL above, this one adds the escaped values and AppLanguage, so
                // the page is requested in the current UI language.
                String url = globalWebPage + "installation&product=" + c4radproduct + "&radio=" + radiomake1 + "&make=" + encode_Make1 + "&model=" + encode_Model + " &year=" + year1
                   + "&mark=" + encode_Mark + "&option=" + encode_Option + "&language=" + AppLanguage;
                InstallationWeb.Navigate(url);
                // backFlag stores whether the SWMapping tab was selected when the popup opened: 1
                // if it was, 0 otherwise.
                if (SWMapping.IsSelected)
                    backFlag = 1;
                else
                    backFlag = 0;
                InstallationScreen.IsSelected = true;
                // The fields are joined with no separators, so the logged car detail runs
                // together, for example "2015MakeModel".
                WriteToLog("Installation screen is selected. Car detail: " + year1 + make1 + model1 + mark1 + option1 + radiomake1 + ".");  // Set mark as well.
            }
            else
            {
                var result = CustomMsg1.Show1((string)Application.Current.Resources["Error_InternetNA"], (string)Application.Current.Resources["txt_OK"],this);
            }
        }
        #endregion
        #region Manual Mode

        /// <summary>
        /// Switches to ManualProgMode, themes the Next button, fills the rich text and the radio
        /// list, then preselects a radio. With a device connected, it reads the device's radio DIP
        /// value and looks up the matching radio name on the server; without one, it falls back to
        /// radiomake1.
        /// </summary>
        void ManualMode()
        {
            ManualProgMode.IsSelected = true;
            //Change Manually Mode Page Theme Color
            ManualModeButtonNext.Background = FillBackground("Resources/" + themeColor + "/next_btn.png");
            //Set Manual Rich Text
            ManuModeRichText.Document = Strings.getManualMode();


            // webRadioData is JSON whose "radios" object has radio names as keys. The list is
            // rebuilt on each call, with the localized placeholder at index 0 and selected, so no
            // real radio is chosen until a match below selects one. When webRadioData is null, the
            // combo box keeps its earlier items and selection.
            if (webRadioData != null)
            {
                var jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                dynamic dynObj1 = jsSerializer.Deserialize<Dictionary<string, object>>(webRadioData);

                // JavaScriptSerializer returns nested JSON objects as Dictionary<string, object>,
                // so Keys on the "radios" entry yields the radio names.
                List<string> radiosList = Enumerable.ToList(dynObj1["radios"].Keys);
                radiosList.Insert(0, (string)Application.Current.Resources["txt_SelectRadio"]);
                cb_ManualModeRadio.ItemsSource = radiosList;
                cb_ManualModeRadio.SelectedIndex = 0;
            }

            if (SwiC4RAD.isConnected())
            {
                string radioDIPResult = null;
                byte vDIP = 0;
                string searchForan;
                dynamic dynObj;

                // The two checks run one after the other, not as else-if. A radioDIP still at 0 is
                // first read from the device, and if that read yields 15, the second check
                // replaces it with UMS_getRadioConfig's result in the same call.
                if (radioDIP == 0)
                {
                    SwiC4RAD.StartBackgroundWorkerThread();
                    // vDIP is a local, so the vehicle DIP value read here is thrown away; only
                    // radioDIP is kept in the window field.
                    SwiC4RAD.USB_getCurrentDipSwitches(ref vDIP, ref radioDIP);
                }
                if (radioDIP == 15)
                {
                    SwiC4RAD.StartBackgroundWorkerThread();
                    radioDIP = SwiC4RAD.UMS_getRadioConfig();
                }
                // The radiofunctions lookup for this radioDIP returns JSON with a "radio" entry
                // naming the radio. That entry is selected only when it is non-empty.
                if (CheckForInternetConnection((globalWebPage + "radiofunctions&radiodipset=" + radioDIP)))
                {
                    // A failed download, bad JSON or a missing "radio" key (which throws
                    // KeyNotFoundException) is written to the console only, and the placeholder or
                    // earlier selection stays in place.
                    try
                    {
                        using (WebClient client = new WebClient())
                            searchForan = client.DownloadString((globalWebPage + "radiofunctions&radiodipset=" + radioDIP + "&language=" + AppLanguage));

                        var jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                        dynObj = jsSerializer.Deserialize<Dictionary<string, object>>(searchForan);
                        radioDIPResult = dynObj["radio"];
                        if (!string.IsNullOrEmpty(radioDIPResult))
                            cb_ManualModeRadio.SelectedItem = radioDIPResult;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
            }
            else
            {
                // With no device, the radio chosen on the main screen is used;
                // ManualProdModeShow_Click copies it into radiomake1 before calling ManualMode.
                if (!string.IsNullOrEmpty(radiomake1))
                    cb_ManualModeRadio.SelectedItem = radiomake1;
            }
        }

        /// <summary>
        /// Copies the main screen's radio choice into radiomake1 so ManualMode's no-device fallback
        /// can preselect it. With nothing selected, radiomake1 keeps whatever value it already
        /// held.
        /// </summary>
        private void ManualProdModeShow_Click(object sender, RoutedEventArgs e)
        {
            if (cb_Radio.SelectedItem != null)
                radiomake1 = cb_Radio.SelectedItem.ToString();

            ManualMode();
        }
        /// <summary>
        /// Blocks the move to the default DIP screen until a real radio is chosen. It stores the
        /// choice in manualModeRadio, which DefaultDips and DefaultInstallation then read.
        /// </summary>
        private void ManualProdModeNext_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 is the "select radio" placeholder inserted in ManualMode; -1 is no selection.
            if (cb_ManualModeRadio.SelectedIndex <= 0)
            {
                var result = CustomMsg1.Show1((string)Application.Current.Resources["Warning_RadioRequired"], (string)Application.Current.Resources["txt_OK"], this);
            }
            else
            {
                // Without a SelectedValuePath, SelectedValue is the item itself, here the radio
                // name string taken from the list built in ManualMode.
                manualModeRadio = cb_ManualModeRadio.SelectedValue.ToString();
                DefaultDips();
            }
        }
        #endregion

        #region Default DIP Config
        /// <summary>
        /// Shows DefaultDIPScreen first, then fills its labels and loads the default configuration
        /// from the server. It resets all twelve DIP buttons to the up image and draws buttons 9 to
        /// 12 down according to the low four bits of webRadioDIP. Any exception shows the no-data
        /// warning. Because the screen was selected at the start, the user stays on it with
        /// whatever was set before the throw.
        /// </summary>
        private void DefaultDips()
        {
            DefaultDIPScreen.IsSelected = true;
            // Manual mode has no vehicle, so the car label shows the localized not-found text.
            DefaultDIPLabelCar.Content = (string)Application.Current.Resources["txt_NotFound"]; // "N/A";
            DefaultDIPLabelRadio.Content = manualModeRadio;
            if (isDordevia)
                DIPSpartname.Visibility = System.Windows.Visibility.Visible;
            else
                DIPSpartname.Visibility = System.Windows.Visibility.Hidden;

            // The model number text is set even when the label is hidden, so it is current
            // whenever isDordevia shows it.
            DIPSpartname.Content = (string)Application.Current.Resources["txt_ModelNumber"] + ": " + getProductLabel();

            try
            {
                // This call runs before webConfigData and webRadioDIP are read below. If it
                // throws, the button images are not reset and the catch shows the warning.
                getDefConfigValueFromServer();
                DefaultDIPButton1.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton2.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton3.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton4.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton5.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton6.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton7.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton8.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton9.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton10.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton11.Background = FillBackground("Resources/DIP/button-up.png");
                DefaultDIPButton12.Background = FillBackground("Resources/DIP/button-up.png");

                // SwiC4RAD is replaced with a new SwiPro instance each time this screen opens, so
                // later calls such as isConnected in ManualMode go to this instance.
                SwiC4RAD = new SwiProLib.SwiPro();
                // Without config data the warning appears, but the screen stays selected with all
                // twelve buttons shown up.
                if (webConfigData != null)
                {
                    WriteToLog("User selected " + year1 + make1 + model1 + mark1 + option1 + radiomake1);

                    // A webRadioDIP value that cannot be converted throws here, which the catch
                    // below turns into the no-data warning.
                    var radiodip = Convert.ToInt32(webRadioDIP);
                    // Bits 1 to 8 are tested, but only bits 1 to 4 have a branch, drawing buttons
                    // 9 to 12 down. For example, webRadioDIP 5 (binary 0101) sets bits 1 and 3, so
                    // buttons 9 and 11 show down while 10 and 12 stay up.
                    for (int bit = 1; bit < 9; bit++)
                    {
                        // Bit n is tested with the mask 1 << (n - 1); for bit 3 the mask is 4.
                        bool isSet = !((radiodip & (1 << (bit - 1))) == 0);
                        if (isSet && bit == 1)
                        {
                            DefaultDIPButton9.Background = (ImageBrush)Application.Current.Resources["dipdown"];
                        }
                        if (isSet && bit == 2)
                        {
                            DefaultDIPButton10.Background = (ImageBrush)Application.Current.Resources["dipdown"];
                        }
                        if (isSet && bit == 3)
                        {
                            DefaultDIPButton11.Background = (ImageBrush)Application.Current.Resources["dipdown"];
                        }
                        if (isSet && bit == 4)
                        {
                            DefaultDIPButton12.Background = (ImageBrush)Application.Current.Resources["dipdown"];
                        }
                    }
                    DefaultDIPScreen.IsSelected = true;
                    WriteToLog("Default DIP screen is selected.");
                }
                else
                    CustomMsg1.Show1((string)Application.Current.Resources["Warning_NoDataWebsite"], (string)Application.Current.Resources["txt_OK"], this);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_NoDataWebsite"], (string)Application.Current.Resources["txt_OK"], this);
            }
        }

        /// <summary>
        /// Re-runs ManualMode, which can reset the radio choice to the placeholder or to whatever
        /// the device or radiomake1 lookup matches, rather than keeping the earlier manual pick.
        /// </summary>
        private void DefaultDIPButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ManualMode();
        }

        private void DefaultDIPButtonNext_Click(object sender, RoutedEventArgs e)
        {
            DefaultInstallation();
        }

        #endregion

        #region Default DIP Config - Installation
        /// <summary>
        /// Loads the default installation page for the product label and the radio stored in
        /// manualModeRadio, in the current UI language. manualModeRadio is put into the URL as is.
        /// </summary>
        void DefaultInstallation()
        {
            DefaultInstallationScreen.IsSelected = true;

            DefInstallationWeb.Navigate(globalWebPage + "installationdefault&product=" + getProductLabel() + "&radio=" + manualModeRadio + "&language=" + AppLanguage);
        }
        private void btnDefInstallButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Default Wiring Diagrams screen Print button is pressed.");
            showPrintDialog(false, false, true);
        }
        /// <summary>
        /// The default flow's Back and Next handlers form a chain: DefaultDips, then
        /// DefaultInstallation, then DefaultButtonListShow, then CompletedProgramming.
        /// </summary>
        private void DefInstallScreenBack_click(object sender, RoutedEventArgs e)
        {
            // Go to Previous Screen
            DefaultDips();
        }
        private void DefInstallScreenNext_click(object sender, RoutedEventArgs e)
        {
            DefaultButtonListShow();
        }
        private void DefaultButtonListButtonBack_click(object sender, RoutedEventArgs e)
        {
            DefaultInstallation();
        }
        private void DefaultButtonListButtonNext_click(object sender, RoutedEventArgs e)
        {
            // finalflag is set before CompletedProgramming is selected, so when that screen
            // appears it names this default button-list route.
            finalflag = "DefaultButtonList";
            CompletedProgramming.IsSelected = true;
        }
        #endregion
        #region Save Program

        /// <summary>
        /// Back from the successful-programming screen returns to the create-configuration flow
        /// through ShowCreateConfigure.
        /// </summary>
        private void SuccessfulProgButtonBack_Click(object sender, RoutedEventArgs e)
        {
            ShowCreateConfigure();
        }

        private void SuccessfulProgButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // A car DIP of "0" goes on to the learn screen that LearnScreenTrigger set up. Otherwise
            // non-Dordevia always goes to button customizing. Dordevia goes there only on the
            // universal route; otherwise it opens the button mapping screen.
            if (webCarDIP == "0")
            {
                LearnSW.IsSelected = true;
            }
            else if (!isDordevia)
            {
                CustomizeButtonsMapping.IsSelected = true;
            }
            else
            {
                if (!universalRoute)
                    buttonmappingshow_click(sender, e);
                else
                    CustomizeButtonsMapping.IsSelected = true;
            }
        }
        #endregion

        #region Menu Buttons

        #region Menu and Toolbar

        /// <summary>
        /// Resets all menu icons and sub-buttons to the theme defaults, then highlights the
        /// Configure icon and label. It puts three configure labels on button11 to button13 and
        /// disables and dims each one whose label is in grayButtons. It shows those three buttons
        /// with two bar rectangles and fills the menu header through MainMenuClick.
        /// </summary>
        private void menu_Configbtn_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Configure button is pressed.");

            BrushConverter bc = new BrushConverter();
            InitailButton1to4Color(themeColor);
            InitialButton11to16Color(themeColor);
            changeMenuTextColor();
            menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
            lblConfig.Foreground = (Brush)bc.ConvertFrom("#0076b2");
            // The leading space is part of the label; button11_Click compares against " " plus the
            // same resource string.
            button11.Content = " " + (string)Application.Current.Resources["btn_Config_CreateVehicleConfig"];
            button12.Content = " " + (string)Application.Current.Resources["btn_Config_LoadSavedConfig"];
            button13.Content = " " + (string)Application.Current.Resources["btn_Config_ManualMode"];
            // To detect no radio form selected
            if ((getProductLabel() == (string)Application.Current.Resources["txt_None"]) && (!(grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))))
                grayButtons.Add((string)Application.Current.Resources["btn_Config_ManualMode"]);

            // grayButtons holds localized label texts, not button references. A listed label makes
            // its button disabled at opacity 0.5; an unlisted one is enabled at full opacity.
            if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_CreateVehicleConfig"]))
            {
                button11.IsEnabled = false;
                button11.Opacity = 0.5;
            }
            else
            {
                button11.IsEnabled = true;
                button11.Opacity = 1;
            }
            if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
            {
                button12.IsEnabled = false;
                button12.Opacity = 0.5;
            }
            else
            {
                button12.IsEnabled = true;
                button12.Opacity = 1;
            }
            if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))
            {
                button13.IsEnabled = false;
                button13.Opacity = 0.5;
            }
            else
            {
                button13.IsEnabled = true;
                button13.Opacity = 1;
            }
            button11.Visibility = Visibility.Visible;
            button12.Visibility = Visibility.Visible;
            button13.Visibility = Visibility.Visible;
            button14.Visibility = Visibility.Hidden;
            button15.Visibility = Visibility.Hidden;
            barRectangle3.Visibility = Visibility.Visible;
            barRectangle4.Visibility = Visibility.Visible;
            barRectangle5.Visibility = Visibility.Hidden;
            barRectangle6.Visibility = Visibility.Hidden;

            // MainMenuClick uses the sender's Name to pick the header. It must contain "menu_" and
            // match one of its cases.
            var source = sender as Button;
            if (source != null)
                MainMenuClick(source.Name);
        }
        /// <summary>
        /// Highlights the Firmware icon and label and shows two firmware labels on button11 and
        /// button12, each grayed by grayButtons. It hides button13 to button15 and all four bar
        /// rectangles. button11's visibility is not set here.
        /// </summary>
        private void menu_Firmwarebtn_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Firmware button is pressed.");

            BrushConverter bc = new BrushConverter();
            InitailButton1to4Color(themeColor);
            InitialButton11to16Color(themeColor);
            changeMenuTextColor();
            lblFirmware.Foreground = (Brush)bc.ConvertFrom("#0076b2");
            menu_Firmwarebtn.Background = FillBackground("Resources\\" + themeColor + "\\firmware-icon-hover.png");
            button11.Content = " " + (string)Application.Current.Resources["btn_Firmware_CheckForUpdate"];
            button12.Content = " " + (string)Application.Current.Resources["btn_Firmware_UpdateC4RAD"];

            if (grayButtons.Contains((string)Application.Current.Resources["btn_Firmware_CheckForUpdate"]))
            {
                button11.IsEnabled = false;
                button11.Opacity = 0.5;
            }
            else
            {
                button11.IsEnabled = true;
                button11.Opacity = 1;
            }
            if (grayButtons.Contains((string)Application.Current.Resources["btn_Firmware_UpdateC4RAD"]))
            {
                button12.IsEnabled = false;
                button12.Opacity = 0.5;
            }
            else
            {
                button12.IsEnabled = true;
                button12.Opacity = 1;
            }
            button12.Visibility = Visibility.Visible;
            button13.Visibility = Visibility.Hidden;
            button14.Visibility = Visibility.Hidden;
            button15.Visibility = Visibility.Hidden;
            barRectangle3.Visibility = Visibility.Hidden;
            barRectangle4.Visibility = Visibility.Hidden;
            barRectangle5.Visibility = Visibility.Hidden;
            barRectangle6.Visibility = Visibility.Hidden;

            var source = sender as Button;
            MainMenuClick(source.Name);
        }
        /// <summary>
        /// Highlights the Support icon and shows only button11 with the support-ticket label.
        /// button12 and button13 keep their old content and are hidden, although their enabled
        /// state is still set from the product video and manual labels in grayButtons.
        /// </summary>
        private void menu_Supportbtn_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Support button is pressed.");

            BrushConverter bc = new BrushConverter();
            InitailButton1to4Color(themeColor);
            InitialButton11to16Color(themeColor);
            changeMenuTextColor();
            menu_Supportbtn.Background = FillBackground("Resources\\" + themeColor + "\\tech-icon-hover.png");
            lblSupport.Foreground = (Brush)bc.ConvertFrom("#0076b2");
            button11.Content = " " + (string)Application.Current.Resources["btn_Support_SubmitSupportTicket"];

            if (grayButtons.Contains((string)Application.Current.Resources["btn_Support_SubmitSupportTicket"]))
            {
                button11.IsEnabled = false;
                button11.Opacity = 0.5;
            }
            else
            {
                button11.IsEnabled = true;
                button11.Opacity = 1;
            }
            if (grayButtons.Contains((string)Application.Current.Resources["btn_Support_ProductVideos"]))
            {
                button12.IsEnabled = false;
                button12.Opacity = 0.5;
            }
            else
            {
                button12.IsEnabled = true;
                button12.Opacity = 1;
            }
            if (grayButtons.Contains((string)Application.Current.Resources["btn_Support_ProductUserManuals"]))
            {
                button13.IsEnabled = false;
                button13.Opacity = 0.5;
            }
            else
            {
                button13.IsEnabled = true;
                button13.Opacity = 1;
            }
            button11.Visibility = Visibility.Visible;
            button12.Visibility = Visibility.Hidden;
            button13.Visibility = Visibility.Hidden;
            button14.Visibility = Visibility.Hidden;
            button15.Visibility = Visibility.Hidden;
            barRectangle3.Visibility = Visibility.Hidden;
            barRectangle4.Visibility = Visibility.Hidden;
            barRectangle5.Visibility = Visibility.Hidden;
            barRectangle6.Visibility = Visibility.Hidden;

            var source = sender as Button;
            MainMenuClick(source.Name);
        }

        /// <summary>
        /// Highlights the Options icon and puts the About and firmware-location labels on button11
        /// and button12. These two are always enabled at full opacity, whatever grayButtons holds.
        /// </summary>
        private void menu_Optionbtn_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Option button is pressed.");

            BrushConverter bc = new BrushConverter();
            InitailButton1to4Color(themeColor);
            InitialButton11to16Color(themeColor);
            changeMenuTextColor();
            menu_Optionsbtn.Background = FillBackground("Resources\\" + themeColor + "\\options-icon-hover.png");
            lblOption.Foreground = (Brush)bc.ConvertFrom("#0076b2");
            button11.Content = " " + (string)Application.Current.Resources["btn_Options_About"];
            button12.Content = " " + (string)Application.Current.Resources["btn_Options_SetFirmwareFileLocation"];
            button11.IsEnabled = true;
            button12.IsEnabled = true;
            button11.Opacity = 1;
            button12.Opacity = 1;
            button12.Visibility = Visibility.Visible;
            button13.Visibility = Visibility.Visible;
            button13.Visibility = Visibility.Hidden;
            button14.Visibility = Visibility.Hidden;
            button15.Visibility = Visibility.Hidden;
            barRectangle3.Visibility = Visibility.Hidden;
            barRectangle4.Visibility = Visibility.Hidden;
            barRectangle5.Visibility = Visibility.Hidden;
            barRectangle6.Visibility = Visibility.Hidden;

            var source = sender as Button;
            MainMenuClick(source.Name);
        }
        /// <summary>
        /// Maps a menu button name to a header text, an image resource key and an info-text
        /// resource key, then selects MainMenuHolder and fills it. Names that are blank or lack
        /// "menu_" return before any screen change.
        /// </summary>
        void MainMenuClick(string buttonName)
        {
            if (String.IsNullOrWhiteSpace(buttonName) || !buttonName.Contains("menu_")) return;


            string imgSource = "";
            string headLabel = "";
            string txtData = "";

            // A name that contains "menu_" but matches no case leaves imgSource and txtData empty.
            // The Resources lookup then yields null text, and FindResource throws because no
            // resource has an empty key.
            switch (buttonName)
            {
                case "menu_Configbtn":
                    headLabel = (string)Application.Current.Resources["configureMenuImage_text"] + " " + (string)Application.Current.Resources["txt_Menu"];
                    imgSource = "configMenuImage";
                    txtData = "mainmenu_Configure_info";
                    break;
                case "menu_Firmwarebtn":
                    headLabel = (string)Application.Current.Resources["firmwareMenuImage_text"] + " " + (string)Application.Current.Resources["txt_Menu"];
                    imgSource = "firmwareMenuImage";
                    txtData = "mainmenu_Firmware_info";
                    break;
                case "menu_Supportbtn":
                    headLabel = (string)Application.Current.Resources["suppportMenuImage_text"] + " " + (string)Application.Current.Resources["txt_Menu"];
                    imgSource = "suppportMenuImage";
                    txtData = "mainmenu_Support_info";
                    break;
                case "menu_Optionsbtn":
                    headLabel = (string)Application.Current.Resources["optionsMenuImage_text"] + " " + (string)Application.Current.Resources["txt_Menu"];
                    imgSource = "optionsMenuImage";
                    txtData = "mainmenu_Options_info";
                    break;
            }

            MainMenuHolder.IsSelected = true;
            MainMenuHolderHeader.Content = headLabel;
            MainMenuHolderButtonText.Text = (string)Application.Current.Resources[txtData];
            MainMenuHolderImage.Source = (ImageSource)this.FindResource(imgSource);
        }

        /// <summary>
        /// button11 is shared by all four menus, so its action is chosen by comparing its current
        /// label with each menu's resource string. The checks are separate ifs, and at most one
        /// label can match at a time.
        /// </summary>
        private void button11_Click(object sender, RoutedEventArgs e)
        {
            #region Config
            if (button11.Content.ToString() == " " + (string)Application.Current.Resources["btn_Config_CreateVehicleConfig"])
            {
                SetLabel(null);

                if (SwiC4RAD.isConnected())
                {
                    SwiC4RAD.StartBackgroundWorkerThread();
                    // The connected device's DIP switches are read into the vehDIP and radioDIP
                    // window fields before the configure flow continues.
                    SwiC4RAD.USB_getCurrentDipSwitches(ref vehDIP, ref radioDIP);

                    // Only a vehDIP of 255 lets the flow continue; any other value shows the
                    // all-DIPs-down message and leaves the current screen unchanged.
                    if (vehDIP == 255)
                    {
                        WriteToLog("Create config screen is selected. Pick Device.");
                    }
                    else
                    {
                        CustomMsg1.Show1((string)Application.Current.Resources["Message_AllDipsDown"], (string)Application.Current.Resources["txt_OK"], this);
                        return;
                    }
                }


                // Dordevia goes straight to the create-configuration screen; every other product
                // first passes through PickDevice.
                if (isDordevia)
                    ShowCreateConfigure();
                else
                    PickDevice.IsSelected = true;
            }


            #endregion


            #region Firmware
            // These two lines run for every label, including the Config branch above, so button11
            // always gets the hover background after a click.
            InitialButton11to16Color(themeColor);
            button11.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
            if (button11.Content.ToString() == " " + (string)Application.Current.Resources["btn_Firmware_CheckForUpdate"])
            {
                WriteToLog("Check For Update screen is selected.");
                // Sleep blocks the UI thread for 500 ms before the screen switches, and nothing
                // redraws during that time.
                System.Threading.Thread.Sleep(500);
                InitailButton1to4Color(themeColor);
                changeMenuTextColor();
                BrushConverter bc = new BrushConverter();
                lblFirmware.Foreground = (Brush)bc.ConvertFrom("#0076b2");
                menu_Firmwarebtn.Background = FillBackground("Resources\\" + themeColor + "\\firmware-icon-hover.png");
                VisualStateManager.GoToState(button11, "Focused", true);
                // The firmware menu highlight is drawn again and button11 is put into its Focused
                // state before the update check runs on the CheckForUpdate screen.
                CheckForUpdate.IsSelected = true;
                checkForUpdate(false, false);
            }
            #endregion

            #region Support

            if (button11.Content.ToString() == " " + (string)Application.Current.Resources["btn_Support_SubmitSupportTicket"])
            {
                WriteToLog("Submit Support Ticket screen is selected.");

                // The support page is checked for reachability before showSupport_Click opens it;
                // if it cannot be reached, the internet-unavailable message is shown instead.
                if (CheckForInternetConnection(globalWebPage + "support"))
                {
                    showSupport_Click(sender, e);
                }
                else
                    CustomMsg1.Show1((string)Application.Current.Resources["Error_InternetNA"], (string)Application.Current.Resources["txt_OK"], this);
            }
            #endregion

            #region Options
            if (button11.Content.ToString() == " " + (string)Application.Current.Resources["btn_Options_About"])
            {
                ShowAbout();
            }
            #endregion
        }
        #endregion
        #endregion
    }
}
