/*
 * Handles startup and device connection for the main window. The constructor loads the string
 * dictionary and, when the web service answers, downloads the vehicle and radio lists. It then
 * warns about the OS edition, builds the controls, and treats an already attached device as if it
 * had just been plugged in. Window_Loaded reads the device's DIP switches and stored configuration
 * to choose the first configuration screen and which buttons start enabled, then launches the
 * external updater and shows the update screen. The grayButtons caption list is the shared state
 * that the loader, the USB handlers and the device picker read and edit to decide which buttons
 * stay dimmed. ChangeResourceFile must run before any Application.Current.Resources lookup, and
 * InitializeComponent before any named control is touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Drawing;
using System.Net;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Management;
using System.Windows.Threading;
using System.Threading;
using System.Web;
using System.Diagnostics;

using SwiProLib;
using System.ComponentModel;
using System.Resources;
using Microsoft.Win32;
using System.Windows.Automation;
using Timer = System.Windows.Forms.Timer;
using USB_HID1;


namespace TelneNix
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built by a field initializer from vendor and product ID strings, so it exists before the
        /// constructor body runs.
        /// </summary>
        USBHID usbConn = new USBHID("vid_1234", "pid_0007");
        /// <summary>
        /// Base query address ending in "message="; the constructor appends "cars" or "radios", and
        /// for downloads also "&amp;language=" plus AppLanguage, giving for example
        /// "...message=cars&amp;language=en".
        /// </summary>
        string globalWebPage = "";
          public  string globalWebPagedir = "";
          string URL_bootloaderUpdater = null;
        string URL_bootloader = null;
        string URL_firmware = null;
        string dirName = null;
        string themeColor = null;
        string initialDir = null;
        /// <summary>
        /// Captions of buttons to keep dimmed. Entries are either localized resource strings such
        /// as btn_Config_ManualMode or fixed English names such as "Live Support", so a lookup only
        /// matches text added the same way.
        /// </summary>
        List<string> grayButtons = new List<string>();
        string bgColorImage = null;
        bool isWiringDiagram = false;
        string firmwareUpdateFileName = null;
        string bootloaderUpdaterFileName = null;
        string bootloaderFileName = null;
        UpdateStep nextUpdateStep = UpdateStep.None;
        /// <summary>
        /// While this is true and the UpdateControlPro tab is selected, both USB handlers leave the
        /// window untouched. Usb_DeviceAdded also skips its silent update check whenever this is
        /// true.
        /// </summary>
        bool UpdateControlPRO = false;
        bool UpdateCancelorComplete = false;
        int NumberOfUpdates = 1;
        /// <summary>
        /// Starts at 255, so until the device reports its switches Window_Loaded takes the branch
        /// that decides the screen from the stored vehicle and radio configuration.
        /// </summary>
        byte vehDIP = 255;
        byte radioDIP = 0;
        /// <summary>
        /// Set to "Computer" by Usb_DeviceAdded when a programmed device is attached;
        /// PickCustomizeButtonsBack_click uses it to choose the screen that Back returns to.
        /// </summary>
        string deviceProgrammingMode = null;
        string manualModeRadio = null;
        /// <summary>
        /// Product text chosen in PickDevice_Click. Outside Dordevia, SetLabel prefers it to its
        /// own argument, and Usb_DeviceRemoved resets it to the localized txt_None text.
        /// </summary>
        string deviceProgramming = null;
        /// <summary>
        /// Raw responses from the "cars" and "radios" queries, left null when either endpoint was
        /// unreachable at startup.
        /// </summary>
        string webCarData = null;
        string webRadioData = null;
        /// <summary>
        /// Selections for the first vehicle and radio; buttonmappingshow_click builds the mapping
        /// screen labels from the "1" set.
        /// </summary>
        string year1 = null;
        string model1 = null;
        string make1 = null;
        string mark1 =null;
        string option1 = null;
        string radiomake1 = null;
        string year2 = null;
        string model2 = null;
        string make2 = null;
        string option2 = null;
        string mark2=null;
        string radiomake2 = null;
        string webConfigData = null;
        /// <summary>
        /// Part number shown for a Dordevia build, taken from the first entry of universal or
        /// vehiclespecific when that list has one.
        /// </summary>
        public string PartNameDordevia = null;
        int flag = 0;
        int backFlag = 0;
        string FWID = null;
        string BLId = null;
        string BLUID = null;
        string fileToUpdate = null;
        public string manufacturer = "";
        public bool isDordevia = false;
        public string AppLanguage = "";
        string micro_icid = "";

        /// <summary>
        /// Reset to false on every device pick and set to true only when a Dordevia build picks the
        /// C4RAD button.
        /// </summary>
        public bool universalRoute = false;
        BackgroundWorker bw = new BackgroundWorker();

        /// <summary>
        /// Part lists read by PickDevice_Click: universal for the C4RAD button, vehiclespecific for
        /// the Cp5 button.
        /// </summary>
        CP2partNames universal = new CP2partNames();
        CP2partNames vehiclespecific = new CP2partNames();

        string finalflag = "";

        /// <summary>
        /// The order of steps matters: resources load before any message box reads strings, and
        /// controls are created before anything touches lblFirmware, bar1 or the device handlers.
        /// </summary>
        public MainWindow()
        {
            manufacturer = TelneNix.Properties.Settings.Default.manufacturer;


            // Assigned here rather than at the field so the value is set before the connection
            // checks and downloads below use it.
            globalWebPage = "http://services.example/controlpro/webservices_prod/controlpro.php?client=pc&message=";//global variable for external web server
            globalWebPagedir = "http://services.example/controlpro/webservices_prod";//Directory path of webservice
            isDordevia = false;

            WriteToLog("ControlPro App started.");

            // Runs before the first Resources lookup below. Because isDordevia was just set to
            // false, it always loads the PAC dictionary and sets AppLanguage to "en" before the
            // downloads append it.
            ChangeResourceFile();

            // The bootloader and the normal device interface are created before the splash screen,
            // so the connection checks at the end of the constructor can use them.
            SwiC4RADBtldr = new Bootloader();
            SwiC4RAD = new SwiPro();
            Console.WriteLine("Splash Screen...");
            splashScreen = new SplashWindow();

            splashScreen.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Show is not modal, so construction continues while the splash is visible; message
            // boxes raised during startup use it as their owner.
            splashScreen.Show();

            // Both queries must answer before either download is tried, so webCarData and
            // webRadioData are either both filled or both left null.
            if (CheckForInternetConnection(globalWebPage + "cars") && CheckForInternetConnection(globalWebPage + "radios"))
            {
                using (WebClient wc = new WebClient())
                {
                    // DownloadString blocks the constructor until the service replies; an
                    // exception here propagates out of the constructor.
                    webCarData = wc.DownloadString(globalWebPage + "cars&language=" + AppLanguage);
                    webRadioData = wc.DownloadString(globalWebPage + "radios&language=" + AppLanguage);
                }
            }
            else
            {
                // With no service, startup continues with no vehicle or radio data after the user
                // dismisses the message.
                CustomMsg1.Show1((string)Application.Current.Resources["Error_NoInternet"], (string)Application.Current.Resources["txt_OK"], splashScreen);
            }
            Console.WriteLine("CheckForInternetConnection...");

            // A general connectivity probe, separate from the service check, that controls only
            // the online help buttons named below.
            if (CheckForInternetConnection("http://www.google.com"))
            {
                // Each removal is guarded by Contains, so a name that is not listed is skipped;
                // these fixed English names match the ones Window_Loaded adds when offline.
                if (grayButtons.Contains("Submit Support Ticket"))
                    grayButtons.Remove("Submit Support Ticket");

                if (grayButtons.Contains("Live Support"))
                    grayButtons.Remove("Live Support");

                if (grayButtons.Contains("Search"))
                    grayButtons.Remove("Search");

                if (grayButtons.Contains("Wiring Diagrams"))
                    grayButtons.Remove("Wiring Diagrams");

                if (grayButtons.Contains("Product Videos"))
                    grayButtons.Remove("Product Videos");

                if (grayButtons.Contains("Product User Manuals"))
                    grayButtons.Remove("Product User Manuals");

            }

            string edition = string.Empty;
            // WMI query; only the first returned row's Caption is read, and edition stays empty if
            // no row comes back.
            using (ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
            using (ManagementObjectCollection results = searchProcedure.Get())
            foreach (ManagementObject item in results)
            {
                edition = item["Caption"].ToString();
                break;
            }

            // Substring match, so any caption starting with "Microsoft Windows 8" triggers the
            // warning, including 8.1 editions.
            if (edition.Contains("Microsoft Windows 8"))
            {
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_Windows8"], (string)Application.Current.Resources["txt_OK"], splashScreen);
            }

            splashScreen.Close();

            // Named controls are null until this call, so every later line that uses lblFirmware,
            // bar1 or the buttons depends on it.
            InitializeComponent();
            Console.WriteLine("finished initialize...");

            // Windows Forms timer: ticks on the UI thread every 5000 ms once enabled. It is
            // created disabled, so startNextUpdateTimer_Tick does not fire until other code
            // enables it.
            startNextUpdateTimer = new Timer();
            startNextUpdateTimer.Interval = 5000;	// 5 seconds
            startNextUpdateTimer.Tick += new System.EventHandler(startNextUpdateTimer_Tick);
            startNextUpdateTimer.Enabled = false;

            BrushConverter bc = new BrushConverter();
            lblFirmware.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#0076b2");
            pBarList = new List<ProgressBar>();
            // bar1 is the only bar registered in pBarList here, with a 0 to 100 range so
            // percentage values map directly onto it.
            pBarList.Add(bar1);
            bar1.Minimum = 0;
            bar1.Maximum = 100;

            // A device already attached at launch raises no USB event, so the added handler is
            // called directly. The normal interface is checked first, so the bootloader branch
            // runs only when no normal device answers.
            if (SwiC4RAD.isConnected())
            {
                Usb_DeviceAdded();
            }

            else if (SwiC4RADBtldr.isDeviceConnected())
            {
                Usb_DeviceAdded();
                // Called a second time after Usb_DeviceAdded, which already calls runDevice(0) for
                // a connected bootloader unless an update is in progress.
                SwiC4RADBtldr.runDevice(0);
            }
            Console.WriteLine("finished main...");
        }

         /// <summary>
         /// Moves to the Check For Update tab and starts a silent update check; Window_Loaded and
         /// Usb_DeviceRemoved use it as their final step.
         /// </summary>
         public void showUpdateScreen()
         {
             // Invoke waits for the UI thread, so the tab switch has finished before the update
             // check below starts, even when called from another thread.
             this.Dispatcher.Invoke(new System.Action(() =>
             {
                 VisualStateManager.GoToState(button11, "Focused", true);
                 VisualStateManager.GoToState(button12, "Unfocused", true);
                CheckForUpdate.IsSelected = true;
             }
             ));
             // These two calls run on the caller's thread, outside the Invoke above.
             isWindowEnabled(true);
             checkForUpdate(false, false);
        }


        /// <summary>
        /// Merged dictionaries are cleared and then one is added, so every string and style lookup
        /// afterwards comes from this single dictionary. When isDordevia is false the language
        /// setting is ignored: the PAC dictionary is always used, in English. An unrecognised or empty
        /// culture falls back to the English Dordevia dictionary.
        /// </summary>
        public void ChangeResourceFile()
        {
            string resourcePath = "";
            bool isDordeViaCulture = false;

            List<string> DordeViaSpanish = new List<String>() { "es" };
            List<string> DordeViaGerman = new List<String>() { "de" };
            List<string> DordeViaFrench = new List<String>() { "fr" };
            List<string> DordeViaItalian = new List<String>() { "it" };
            List<string> DordeViaUS = new List<String>() { "en-US", "en", "en-GB" };

            // Language matters only for Dordevia; the PAC branch below pins AppLanguage to "en"
            // regardless of the saved setting.
            if (isDordevia == true)
            {
                string current_culture = TelneNix.Properties.Settings.Default.language;


                // AppLanguage keeps the raw setting even when the switch falls to its default, so
                // an unlisted culture such as "pt" loads English strings but still sends "pt" to
                // the web service.
                AppLanguage = current_culture;

                switch (current_culture)
                {
                    case "es":
                        resourcePath = "/Resources/Styles/DictionaryDordevia_spanish.xaml";
                        break;
                    case "de":
                        resourcePath = "/Resources/Styles/DictionaryDordevia_german.xaml";
                        break;
                    case "fr":
                        resourcePath = "/Resources/Styles/DictionaryDordevia_french.xaml";
                        break;
                    case "it":
                        resourcePath = "/Resources/Styles/DictionaryDordevia_italian.xaml";
                        break;
                    case "en-US":
                    case "en":
                    case "en-GB":
                        resourcePath = "/Resources/Styles/DictionaryDordevia.xaml";
                        isDordeViaCulture = true;
                        break;
                    default:
                        resourcePath = "/Resources/Styles/DictionaryDordevia.xaml";
                        isDordeViaCulture = true;
                        break;
                }
            }
            else
            {
                resourcePath = "/Resources/Styles/DictionaryPAC.xaml";
                AppLanguage = "en";
            }

            // A relative URI that LoadComponent resolves as a resource of the application
            // assembly.
            Uri resourceLocater = new Uri(resourcePath, System.UriKind.Relative);
            // The "as" cast gives null if the XAML root is not a ResourceDictionary.
            ResourceDictionary dict = Application.LoadComponent(resourceLocater) as ResourceDictionary;
            // Clearing before adding stops an earlier dictionary from shadowing keys, so switching
            // language fully replaces every string and style.
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Repositions the four main menu buttons and their captions to fit the caption lengths of
        /// each language.
        /// </summary>
        public void sizeMainMenuButtons()
        {
            // Returns quietly if called before InitializeComponent has created the menu controls.
            if (menu_Firmwarebtn == null)
                return;

            // Thickness order is left, top, right, bottom; only left changes between languages,
            // with buttons at top 19 and captions at top 64.
            Thickness firmware_btn_size = new Thickness(16, 19, 0, 0);
            Thickness firmware_lbl_size = new Thickness(11, 64, 0, 0);

            Thickness support_btn_size = new Thickness(148, 19, 0, 0);
            Thickness support_lbl_size = new Thickness(147, 64, 0, 0);

            Thickness option_btn_size = new Thickness(82, 19, 0, 0);
            Thickness option_lbl_size = new Thickness(82, 64, 0, 0);

            Thickness config_btn_size = new Thickness(213, 19, 0, 0);
            Thickness config_lbl_size = new Thickness(209, 64, 0, 0);

            int firmware_size = 62;
            int support_size = 62;
            int config_size = 62;
            int option_size = 62;

            // Reads the saved setting directly, not AppLanguage. English, Spanish and any unlisted
            // culture keep the default layout.
            string current_culture = TelneNix.Properties.Settings.Default.language;
            switch (current_culture)
            {
                // German moves the Config button left from 213 to 174 and shifts the Support and
                // Config captions.
                case "de":
                    config_btn_size = new Thickness(174, 19, 0, 0);

                    support_lbl_size = new Thickness(156, 64, 0, 0);

                    config_lbl_size = new Thickness(205, 64, 0, 0);

                    break;
                case "en-GB":
                case "en":
                case "en-US":
                    break;
                case "es":
                    break;
                // French widens the Config caption from 62 to 98 and moves the Firmware button to
                // 84 and the Options button to 213, reordering them on the bar.
                case "fr":
                    config_size = 98;
                    support_btn_size = new Thickness(158, 19, 0, 0);
                    option_btn_size = new Thickness(213, 19, 0, 0);
                    firmware_btn_size = new Thickness(84, 19, 0, 0);
                    firmware_lbl_size = new Thickness(62, 64, 0, 0);
                    support_lbl_size = new Thickness(156, 64, 0, 0);
                    option_lbl_size = new Thickness(220, 64, 0, 0);
                    config_btn_size = new Thickness(218, 19, 0, 0);
                    break;
                case "it":
                    support_btn_size = new Thickness(146, 19, 0, 0);
                    break;
            }

            // Any exception while assigning margins or widths is swallowed, leaving whatever
            // layout was already applied.
            try
            {
                menu_Firmwarebtn.Margin = firmware_btn_size;
                menu_Optionsbtn.Margin = option_btn_size;
                menu_Supportbtn.Margin = support_btn_size;
                menu_Configbtn.Margin = config_btn_size;
                lblFirmware.Margin = firmware_lbl_size;
                lblFirmware.Width = firmware_size;
                lblSupport.Margin = support_lbl_size;
                lblSupport.Width = support_size;
                lblConfig.Width = config_size;
                lblConfig.Margin = config_lbl_size;
                lblOption.Margin = option_lbl_size;
                lblOption.Width = option_size;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Label priority: a connected device's own name wins. Next comes setProduct when
        /// isDordevia, then deviceProgramming, then setProduct, then txt_None. Outside Dordevia a set
        /// deviceProgramming hides the argument: SetLabel("X") with deviceProgramming "Device1"
        /// shows "Device1".
        /// </summary>
        public void SetLabel(string setProduct = null)
        {
            // Stays empty unless a device is connected, so any manually chosen label always gets
            // the "not connected" image below.
            string productName = "";

            if (SwiC4RAD.isConnected())
            {
                // The background worker is started before the name is read from the device.
                SwiC4RAD.StartBackgroundWorkerThread();
                productName = SwiC4RAD.getProductName();
                lbldevConnected.Text = productName;

            }

            else if (isDordevia && setProduct != null)
            {
                lbldevConnected.Text = setProduct;
            }
            else if (!string.IsNullOrEmpty(deviceProgramming))
            {
                lbldevConnected.Text = deviceProgramming;
            }
            else if (setProduct != null)
            {
                lbldevConnected.Text = setProduct;
            }
            else
            {
                lbldevConnected.Text = (string)Application.Current.Resources["txt_None"];
            }

            // ToLower makes the match case-insensitive: a product name of "C4RAD-2" becomes
            // "c4rad-2", contains "c4rad" and gets the "connected" image.
            if (productName.ToLower().Contains("c4rad") &&  SwiC4RAD.isConnected())
                imgDevConnected.Source = new BitmapImage(new Uri(@"/TelneNix;component/Resources/blue/deviceconnected_yes.png", UriKind.Relative));
            else
                imgDevConnected.Source = new BitmapImage(new Uri(@"/TelneNix;component/Resources/blue/deviceconnected_no.png", UriKind.Relative));
        }

        // When the application first loads, check to see if it needs to go to the Search screen
        // or the create vehicle config screen.
        // If search is needed, look to see if the device is in manual mode.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs first because the button backgrounds below are built from themeColor paths.
            ThemeUpdate();
            // Start at 10, neither 0 nor 0xFF. When the switches are read but the stored configs
            // are not, the later checks see 10: not 0, so button14 is disabled by the "not 0xFF
            // and radio not 0" case.
            byte vehicleConfig = 10;
            byte radioConfig = 10;

            this.SetLabel();

            if (SwiC4RAD.isConnected())
            {
                if (!SwiC4RAD.isConnected())
                {
                    return;
                }
                SwiC4RAD.StartBackgroundWorkerThread();

                // Fills vehDIP and radioDIP by reference; the branches below depend on these
                // values.
                SwiC4RAD.USB_getCurrentDipSwitches(ref vehDIP, ref radioDIP);

                button11.IsEnabled = true;
                button12.IsEnabled = true;
                button13.IsEnabled = false;
                button14.IsEnabled = false;
                button15.IsEnabled = false;

                button11.Opacity = 1.0;
                button12.Opacity = 1.0;
                button13.Opacity = 1.0;
                button14.Opacity = 1.0;
                button15.Opacity = 1.0;
                Button1Press();
                SwiC4RAD.StartBackgroundWorkerThread();

                // A stored vehicle config of 0 goes straight to manual mode and returns. That
                // return skips the offline button list, the language prompt, the updater launch
                // and showUpdateScreen.
                if (SwiC4RAD.UMS_getVehicleConfig().ToString() == "0") // this means there is no current vehicle configuration
                {
                    button11.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line.png");
                    button11.IsEnabled = true;
                    button11.Opacity = 1.0;
                    button12.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line.png");
                    button12.IsEnabled = false;
                    button12.Opacity = 0.5;
                    button13.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line.png");
                    button13.IsEnabled = false;
                    button13.Opacity = 0.5;
                    ManualMode();

                    return;
                }

                // Switch value 255 means the screen is chosen from the stored configuration rather
                // than the switches.
                if (vehDIP == 255)
                {
                    InitailButton1to4Color(themeColor);
                    InitialButton11to16Color(themeColor);
                    Button1Press();

                    SwiC4RAD.StartBackgroundWorkerThread();
                    vehicleConfig = SwiC4RAD.UMS_getVehicleConfig();
                    SwiC4RAD.StartBackgroundWorkerThread();
                    radioConfig = SwiC4RAD.UMS_getRadioConfig();

                    // Config 0 goes to manual mode; any other config except 0xFF with a nonzero
                    // radio config goes to mapping. All other cases fall to Create Config; for
                    // example, vehicle 0xFF opens Create Config.
                    if (vehicleConfig.ToString() == "0")
                    {
                        button14.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line-hover.png");

                        ManualMode();
                    }

                    else if (vehicleConfig != 0xFF && radioConfig != 0x00)
                    {
                        menu_Configbtn.Background = FillBackground(@"Resources\" + themeColor + "\\config-icon-hover.png");
                        button13.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line-hover.png");
                        MappingScreenTrigger();
                        SWMapping.IsSelected = true;
                        WriteToLog("Mapping screen is selected based on UMS. DIP=255");

                        button14.IsEnabled = false;
                        button14.Opacity = 0.5;
                    }

                    else
                    {
                        menu_Configbtn.Background = FillBackground(@"Resources\" + themeColor + "\\config-icon-hover.png");
                        button11.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line-hover.png");
                        showUpdateScreen();
                        WriteToLog("Create Config screen is selected. DIP=255");
                    }
                }
                else if (vehDIP == 0x00)
                {
                    // Switches at 0 go to manual mode. The return below skips the shared button
                    // setup, the updater launch and showUpdateScreen.
                    ManualMode();

                    // The localized caption is the lookup key, so these checks match only entries
                    // added from the same resource strings.
                    if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_CreateVehicleConfig"]))
                    {
                        button11.IsEnabled = false;
                        button11.Opacity = 0.5;
                    }

                    if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
                    {
                        button12.IsEnabled = false;
                        button12.Opacity = 0.5;
                    }

                    if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))
                    {
                        button13.IsEnabled = false;
                        button13.Opacity = 0.5;
                    }

                    else
                    {
                        button13.IsEnabled = true;
                        button13.Opacity = 1.00;
                    }
                    WriteToLog("Learning screen is selected.DIP=0");
                    return;
                }

                else if (vehDIP != 0x00 && vehDIP != 0xFF && radioDIP != 0x00)
                {
                    // Nonzero switches with a nonzero radio switch open mapping. Nonzero vehicle
                    // switches with radio switch 0 match no branch and go straight to the shared
                    // setup below.
                    InitailButton1to4Color(themeColor);
                    InitialButton11to16Color(themeColor);
                    menu_Configbtn.Background = FillBackground(@"Resources\" + themeColor + "\\config-icon-hover.png");
                    button13.Background = FillBackground(@"Resources\" + themeColor + "\\button-bg-double-line-hover.png");

                    SWMapping.IsSelected = true;
                    MappingScreenTrigger();
                    WriteToLog("Mapping screen is selected based on DIP switches.");

                    button14.IsEnabled = false;
                    button14.Opacity = 0.5;
                }
            }
            else
            {
                // With no device, Load Saved Config is marked gray once; the Contains guard stops
                // duplicate entries on later loads.
                WriteToLog("ControlPro is not connected when app starts. Default to Create Config screen.");
                Button1Press();
                if (!grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
                    grayButtons.Add((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]);
            }

            // The Firmware menu is enabled whether or not a device is connected; only its update
            // button is grayed when none is attached.
            if (SwiC4RAD.isConnected() == true)
            {
                menu_Firmwarebtn.IsEnabled = true;
                menu_Firmwarebtn.Opacity = 1.0;
                lblFirmware.Opacity = 1.0;
                if (vehicleConfig.ToString() == "0")
                {
                    if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
                    {
                        button12.IsEnabled = false;
                        button12.Opacity = 0.5;
                    }
                }
                else
                {
                    if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
                    {
                        button12.IsEnabled = true;
                        button12.Opacity = 1.0;
                    }
                }

                // Button14 is enabled only for a stored vehicle config of 0 and disabled for a
                // real config with a nonzero radio. Values of 0xFF leave it as set earlier.
                if (vehicleConfig.ToString() == "0")
                {
                    button14.IsEnabled = true;
                    button14.Opacity = 1.00;
                }
                else if (vehicleConfig != 0xFF && radioConfig != 0x00)
                {
                    button14.IsEnabled = false;
                    button14.Opacity = 0.5;
                }
            }
            else
            {
                menu_Firmwarebtn.IsEnabled = true;
                menu_Firmwarebtn.Opacity = 1.0;
                lblFirmware.Opacity = 1.0;
                // Without a device, firmware update and manual mode are marked gray, and
                // Usb_DeviceAdded later checks the firmware caption.
                if (!grayButtons.Contains((string)Application.Current.Resources["btn_Firmware_UpdateC4RAD"]))
                    grayButtons.Add((string)Application.Current.Resources["btn_Firmware_UpdateC4RAD"]);

                if (!grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))
                    grayButtons.Add((string)Application.Current.Resources["btn_Config_ManualMode"]);

                if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_LoadSavedConfig"]))
                {
                    button12.IsEnabled = false;
                    button12.Opacity = 0.5;
                }

                if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))
                {
                    button13.IsEnabled = false;
                    button13.Opacity = 0.5;
                }
            }

            // Offline, the six online buttons are grayed by their fixed English names. No Contains
            // guard is used here, unlike the localized entries above.
            if (!CheckForInternetConnection("http://www.google.com"))
            {
                grayButtons.Add("Submit Support Ticket");
                grayButtons.Add("Live Support");
                grayButtons.Add("Search");
                grayButtons.Add("Wiring Diagrams");
                grayButtons.Add("Product Videos");
                grayButtons.Add("Product User Manuals");
            }

            // A Dordevia build with no stored language prompts the user and opens About when they
            // confirm.
            if (isDordevia == true)
            {
                // A Dordevia build with no saved language asks the user, and confirming opens
                // About.
                string current_language = TelneNix.Properties.Settings.Default.language;

                if (string.IsNullOrEmpty(current_language))
                {
                    bool msg_result = CustomMsg1.Show1((string)Application.Current.Resources["language_Message"], (string)Application.Current.Resources["txt_OK"], this);

                    if (msg_result == true)
                    {
                        ShowAbout();
                    }
                }
            }
            // Sleeps the calling thread for one second and then launches the updater; failures are
            // only logged.
            StartSilentAppUpdateCheck();
            // Runs last, so on every path that reaches it the Check For Update tab is selected and
            // a silent update check starts.
            showUpdateScreen();
        }

        /// <summary>
        /// Sets all four menu captions to the same gray, clearing a highlight such as the blue set
        /// on lblFirmware in the constructor.
        /// </summary>
        private void changeMenuTextColor()
        {
            BrushConverter bc = new BrushConverter();
            lblConfig.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#737373");
            lblFirmware.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#737373");
            lblSupport.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#737373");
            lblOption.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#737373");
        }

        /// <summary>
        /// Reads the device label through the dispatcher so worker threads can call it.
        /// </summary>
        public string getProductLabel()
        {
            string product = "";
            // Invoke is synchronous, so the captured local is filled before the return below.
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                product = lbldevConnected.Text;
            }));
            return product;
        }

        /// <summary>
        /// Button names are matched as case-sensitive substrings, "C4RAD" and "Cp5". A connected
        /// device outside Dordevia takes its label from the device, whichever button was pressed.
        /// </summary>
        private void PickDevice_Click(object sender, RoutedEventArgs e)
        {
            // The device is chosen from the button's Name, not its caption, so renaming a button
            // in XAML changes which branch runs.
            Button btn = sender as Button;
            string btnName = btn.Name;
            // Cleared on every click so only the Dordevia C4RAD path leaves it set.
            universalRoute = false;

            // Outside Dordevia a connected device wins: its current label is copied into
            // deviceProgramming and SetLabel then shows the device's own name.
            if (SwiC4RAD.isConnected() && !isDordevia)
            {
                // get the device manually connected
                deviceProgramming = this.getProductLabel();
                SetLabel();
            }
            // if pushing the "C4RAD" button
            else if (btnName.Contains("C4RAD"))
            {
                if (!isDordevia)
                {
                    deviceProgramming = (string)Application.Current.Resources["Device1"];
                    SetLabel((string)Application.Current.Resources["Device1"]);
                }
                else
                {
                    // Inside Dordevia the C4RAD choice shows the connected device's name,
                    // otherwise the first universal part number, otherwise the Device1 text.
                    universalRoute = true;
                    if (SwiC4RAD.isConnected())
                    {
                        deviceProgramming = this.getProductLabel();
                        SetLabel();
                    }
                    else
                        if (universal.part_list.ElementAtOrDefault(0) != null)
                        {
                            // ElementAtOrDefault(0) gives null for an empty list, so only a list
                            // with at least one part reaches this line.
                            PartNameDordevia = universal.part_list[0].partnumber;
                            SetLabel(universal.part_list[0].partnumber);
                        }
                        else
                        {
                            PartNameDordevia = (string)Application.Current.Resources["Device1"];
                            SetLabel((string)Application.Current.Resources["Device1"]);
                        }
                }
            }
            // if pushing the "CP5" button
            else if (btnName.Contains("Cp5"))
            {
                // Set before the Dordevia check, so the Cp5 choice records Device2 even when a
                // part number is shown on the label.
                deviceProgramming = (string)Application.Current.Resources["Device2"];

                if (isDordevia)
                {
                    if (vehiclespecific.part_list.ElementAtOrDefault(0) != null)
                    {
                        PartNameDordevia = vehiclespecific.part_list[0].partnumber;
                        SetLabel(vehiclespecific.part_list[0].partnumber);
                    }
                    else
                        SetLabel((string)Application.Current.Resources["Device2"]);

                }
                else
                    SetLabel((string)Application.Current.Resources["Device2"]);
            }

            // Any real product selection un-grays manual mode. Button13 is re-enabled only when
            // its content is the localized caption with one leading space; for a caption "Manual
            // Mode" the content must be " Manual Mode".
            if (getProductLabel() != (string)Application.Current.Resources["txt_None"])
            {
                if (grayButtons.Contains((string)Application.Current.Resources["btn_Config_ManualMode"]))
                {
                    grayButtons.Remove((string)Application.Current.Resources["btn_Config_ManualMode"]);
                    if (button13.Content.ToString() == " " + (string)Application.Current.Resources["btn_Config_ManualMode"])
                    {
                        button13.IsEnabled = true;
                        button13.Opacity = 1.00;
                    }
                }
            }
            // A connected Dordevia device skips the programming-mode screen and goes straight to
            // the success screen.
            if (isDordevia && SwiC4RAD.isConnected())
                ShowSuccessProg(0);
            else
                ProgramMode.IsSelected = true;

        }

        /// <summary>
        /// "Computer" means a device was attached over USB, so Back returns to the success screen
        /// instead of the DIP switch screen.
        /// </summary>
        private void PickCustomizeButtonsBack_click(object sender, RoutedEventArgs e)
        {
            if (deviceProgrammingMode == "Computer")
                SuccessfulProg.IsSelected = true;
            else
                DIPScreen.IsSelected = true;
        }

        private void buttonmappingshow_click(object sender, RoutedEventArgs e)
        {
            try
            {
                WriteToLog("DIP screen next button is pressed.");
                // Builds the mapping screen from webCarDIP and webRadioDIP before the tab is
                // selected; an exception from any step lands in the catch below.
                MappingScreenTriggerFromCodes( webCarDIP,  webRadioDIP);
                InitailButton1to4Color(themeColor);
                InitialButton11to16Color(themeColor);
                menu_Configbtn.Background = FillBackground(@"Resources\" + themeColor + @"\config-icon-hover.png");
                Button1Press();
                SWMapping.IsSelected = true;
                WriteToLog("Mapping screen is selected.");

                // Null fields concatenate as empty text, leaving extra spaces in the label. The
                // mark is shown only for Dordevia.
                string vehicleLabel = (string)Application.Current.Resources["txt_Vehicle"] + " : " + year1 + "  " + make1 + "  " + model1;

                if (isDordevia)
                    vehicleLabel += ("  " + mark1);

                vehicleLabel += ("  " + option1);

                VehicleLabel.Content = vehicleLabel;

                RadioLabel.Content = (string)Application.Current.Resources["txt_Radio"] + " : " + radiomake1;
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                // Logs the full exception with its stack trace, shows a rendering error, and
                // restores the cursor just as the success path does.
                WriteToLog("Exception found, button mapping " + ex.ToString());
                CustomMsg1.Show1((string)Application.Current.Resources["txt_ErrorRendering"], (string)Application.Current.Resources["txt_OK"], this);
                this.Cursor = Cursors.Arrow;
            }
        }

        #region Firmware Update

        /// <summary>
        /// Shared by the constructor and the USB arrival event. It disables the window while it
        /// works and re-enables it on each exit from the else branch.
        /// </summary>
        void Usb_DeviceAdded()
        {
            WriteToLog("Usb_DeviceAdded");
            Console.WriteLine("-----  in Usb_DeviceAdded...");
            // Both interfaces are told about the change before either is asked whether a device is
            // present.
            SwiC4RADBtldr.deviceChange();
            SwiC4RAD.deviceChange();
            // During a running firmware update on that tab, arrivals are ignored so the update
            // keeps control of the device.
            if (UpdateControlPro.IsSelected && UpdateControlPRO == true)
            {
            
            }
            else
            {
                mainWindow.IsEnabled = false;

                Console.WriteLine("-----  in Usb_DeviceAdded. Check dev type..");

                if (SwiC4RADBtldr.isDeviceConnected())
                {

                    try
                    {
                        Console.WriteLine("in Usb_DeviceAdded.  SwiC4RADBtldr..");
                        // A bootloader device is told to run; failures reach only the console, and
                        // the window is re-enabled below.
                        SwiC4RADBtldr.runDevice(0);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else if (SwiC4RAD.isConnected())
                {
                    try
                    {

                        Console.WriteLine("------in Usb_DeviceAdded.. SwiC4RAD.");
                        // Set before the early return below, so the Back button on the customize
                        // screen goes to the success screen.
                        deviceProgrammingMode = "Computer";

                        // If button13 or button14 is already usable and firmware update is not
                        // grayed, the current screen is kept and nothing else is reset.
                        if (button13.IsEnabled == true || button14.IsEnabled == true)
                        {
                            if (!grayButtons.Contains((string)Application.Current.Resources["btn_Firmware_UpdateC4RAD"]))
                            {
                                mainWindow.IsEnabled = true;
                                return;
                            }
                        }

                        // Forces the stored-configuration path for later decisions that read
                        // vehDIP, replacing any switch value read earlier.
                        vehDIP = 0xFF;

                        SetLabel();
                        menu_Firmwarebtn.IsEnabled = true;
                        menu_Firmwarebtn.Opacity = 1.0;
                        lblFirmware.Opacity = 1.0;
                        // Clearing grayButtons lifts every restriction, including the offline help
                        // buttons, until Window_Loaded or another handler adds them again.
                        grayButtons.Clear();

                        button11.IsEnabled = true;
                        button12.IsEnabled = true;
                        button13.IsEnabled = true;
                        button14.IsEnabled = true;
                        button15.IsEnabled = true;

                        button11.Opacity = 1.0;
                        button12.Opacity = 1.0;
                        button13.Opacity = 1.0;
                        button14.Opacity = 1.0;
                        button15.Opacity = 1.0;
                        grayButtons.Clear();

                        // No silent update check starts while an update is running.
                        if (UpdateControlPRO == false)
                            checkForUpdate(false, false); // check for update silently.
                        mainWindow.IsEnabled = true;
                        return;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                        WriteToLog(e.ToString());
                    }
                }
                // Reached after a bootloader run or after an exception in the device branch, so
                // the window is never left disabled on those paths.
                mainWindow.IsEnabled = true;
            }
        }

        /// <summary>
        /// USB removal handler; it mirrors Usb_DeviceAdded and ignores events while an update is
        /// running on the UpdateControlPro tab.
        /// </summary>
        void Usb_DeviceRemoved()
        {
            
            // The localized "none" text is not empty, so SetLabel's deviceProgramming branch shows
            // it when no argument is passed.
            deviceProgramming = (string)Application.Current.Resources["txt_None"];

            SwiC4RADBtldr.deviceChange();
            SwiC4RAD.deviceChange();
            if (UpdateControlPro.IsSelected && UpdateControlPRO == true)
            {
               
            }
            else
            {

                // If the bootloader is still attached, the removal changes nothing in the window.
                if (SwiC4RADBtldr.isDeviceConnected())
                {
                    return;
                }
                else
                {
                    mainWindow.IsEnabled = false;

                    // If a normal device is still attached, the window is only disabled and
                    // re-enabled.
                    if (!SwiC4RAD.isConnected())
                    {
                        SetLabel((string)Application.Current.Resources["txt_None"]);
                        // When firmware update is grayed, the screen is left at the "none" label
                        // without moving to the update screen.
                        if (grayButtons.Contains((string)Application.Current.Resources["btn_Firmware_UpdateC4RAD"]))
                        {
                            mainWindow.IsEnabled = true;
                            return;
                        }
                        // Called again without an argument, so the label text comes from
                        // deviceProgramming, which is the txt_None text set above.
                        SetLabel();
                        showUpdateScreen();
                    }
                    mainWindow.IsEnabled = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Starts the external updater in check mode without waiting for it to finish.
        /// </summary>
        public void StartSilentAppUpdateCheck()
        {
            try
            {
                // Blocks the calling thread, which is the UI thread when called from
                // Window_Loaded.
                Thread.Sleep(1000); // allow the app to load first
                // Built from the current working directory, which may differ from the executable's
                // folder if the app was started from elsewhere.
                string filePath = System.Environment.CurrentDirectory + "\\updater.exe";
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(filePath, "/checknow -minuseractions");
                // Close releases this process handle only; the updater keeps running on its own.
                p.Close();
                WriteToLog("App Checked for Updates.");
            }
            catch
            {
                // Any exception, such as a missing updater.exe, is only logged, so startup
                // continues.
                WriteToLog("App Update Check Failed.");
            }
        }
    }
}
