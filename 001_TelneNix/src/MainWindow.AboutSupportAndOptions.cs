/*
 * Fills and drives the main window's About, Support and Options screens. It reads device identity
 * through SwiC4RAD, builds the language picker and stores the chosen culture in user settings.
 * Clicks on the shared sub-menu buttons are routed by comparing each button's current localized
 * caption, so captions must be assigned in the same " " + text form that the handlers test for.
 * Support tickets are sent by catching the web view's navigation to submitticket.php and
 * forwarding its query, plus the tail of log.txt, through WebClient. Folder choices are kept as
 * one-line text files under Resources, and the *_bw helpers let background work reach the UI
 * thread through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Management;
using System.Web;              //for HttpUtility.UrlEncode

using System.Diagnostics;       //for process object

using System.Globalization;     //for CultureInfo
using System.Resources;          //for ResourceSet (listing local resources)

using System.IO;
using System.Web.Script.Serialization;

using System.Collections.Specialized;  //Added for Program-Mode check-stringcollection
using System.Configuration;           //Added for Program-Mode setting

using System.Runtime.InteropServices;  //Added for others

using System.Text.RegularExpressions;     //for regex

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fills the About labels from the device and then selects the About tab; an exception
        /// anywhere in the body still selects the tab but shows the board-not-connected warning
        /// instead of logging the values.
        /// </summary>
        public void ShowAbout()
        {
            try
            {
                // All three device values start as null and stay null when SwiC4RAD reports no
                // connection, so the labels below then show only a single space.
                string ProductName = null;
                string ProductVersion = null;
                string[] Version = null;
                if (SwiC4RAD.isConnected())
                {
                    // Each SwiC4RAD getter is preceded by its own StartBackgroundWorkerThread
                    // call, and the calls are kept in this pairwise order.
                    SwiC4RAD.StartBackgroundWorkerThread();
                    ProductName = SwiC4RAD.getProductName();
                    SwiC4RAD.StartBackgroundWorkerThread();
                    ProductVersion = SwiC4RAD.getProductVersion();
                    SwiC4RAD.StartBackgroundWorkerThread();
                    Version = SwiC4RAD.getBootloaderVersions();
                }


                // String concatenation treats null as empty, so " " + null gives " " rather than
                // throwing.
                AboutLabel1.Content = " " + ProductName;
                AboutLabel2.Content = " " + ProductVersion;

                if (Version != null)
                {
                    // Version is read as at least two entries: index 0 fills the bootloader label
                    // and index 1 the hardware label; a shorter array throws here and falls into
                    // the catch.
                    AboutLabel_BLVer.Content = " " + Version[0];
                    AboutLabel_HWVer.Content = " " + Version[1];
                }

                // Clears both version labels when no versions were read, so values from an earlier
                // visit do not linger.
                if (Version == null)
                {
                    AboutLabel_BLVer.Content = " ";
                    AboutLabel_HWVer.Content = " ";
                }


                // The language picker is shown only when isDordevia is set.
                if  (isDordevia)
                {
                    about_language_rectangle.Visibility = System.Windows.Visibility.Visible;
                    about_language_colon.Visibility = System.Windows.Visibility.Visible;
                    about_language.Visibility = System.Windows.Visibility.Visible;
                    cb_aboutLanguage.Visibility = System.Windows.Visibility.Visible;


                    // The items are rebuilt on every visit so their text comes from whichever
                    // resource dictionary is currently loaded.
                    cb_aboutLanguage.Items.Clear();
                    // The first entry has an empty Value and serves as a placeholder; the
                    // selection handler ignores index 0.
                    cb_aboutLanguage.Items.Add(new ComboboxItem { Text = Application.Current.Resources["language_Select"] as string, Value = "" });
                    cb_aboutLanguage.Items.Add(new ComboboxItem { Text = Application.Current.Resources["language_English"] as string, Value = "en-US" });
                    cb_aboutLanguage.Items.Add(new ComboboxItem { Text = Application.Current.Resources["language_French"] as string, Value = "fr" });
                    cb_aboutLanguage.Items.Add(new ComboboxItem { Text = Application.Current.Resources["language_German"] as string, Value = "de" });
                    cb_aboutLanguage.Items.Add(new ComboboxItem { Text = Application.Current.Resources["language_Spanish"] as string, Value = "es" });
                    cb_aboutLanguage.Items.Add(new ComboboxItem { Text = Application.Current.Resources["language_Italian"] as string, Value = "it" });

                    // Example: with the saved language "de", the values are ["", "en-US", "fr",
                    // "de", "es", "it"] and IndexOf gives 3, selecting German; an unsaved or
                    // unknown code gives -1, which falls back to the placeholder.
                    List<string> val = cb_aboutLanguage.Items.Cast<ComboboxItem>().Select(c => (string)c.Value).ToList();
                    int index = val.IndexOf(Properties.Settings.Default.language);
                    if (index < 0) index = 0;
                    // After Clear the index is -1, so setting a non-zero index here raises
                    // SelectionChanged, and the handler saves the same language again and reloads
                    // the resources.
                    cb_aboutLanguage.SelectedIndex = index;

                }
                else
                {
                    about_language_rectangle.Visibility = System.Windows.Visibility.Hidden;
                    about_language_colon.Visibility = System.Windows.Visibility.Hidden;
                    about_language.Visibility = System.Windows.Visibility.Hidden;
                    cb_aboutLanguage.Visibility = System.Windows.Visibility.Hidden;
                }

                AboutLabelsoftwareVer.Content = " ALNOTRA Firmware Updater";
                // Shows buildNumber as the release number.
                AboutLabelReleaseNumber.Content = buildNumber;

                AboutScreen.IsSelected = true;

                WriteToLog("About Screen is Selected." + "\n" + AboutLabel1.Content + "\n" + AboutLabel2.Content + "\n" + AboutLabel_BLVer.Content + "\n" + AboutLabel_HWVer.Content);
            }
            catch (Exception e)
            {
                // A failed device read leaves the About screen partly filled; it is shown with a
                // message.
                System.Console.WriteLine(e.Message);
                // The tab is still selected so the user sees the partly filled screen behind the
                // warning.
                AboutScreen.IsSelected = true;
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_BoardNotConnected"], (string)Application.Current.Resources["txt_OK"], this);
            }
        }


        /// <summary>
        /// Saves the picked culture code, reloads the resource dictionary through
        /// ChangeResourceFile, and rewrites the Options sub-menu captions.
        /// </summary>
        private void cb_aboutLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the items in ShowAbout raises this event while the list is empty, so that
            // case must return early.
            // Index 0 is the "Select" entry, whose value is empty.
            if (cb_aboutLanguage.Items.Count == 0 || cb_aboutLanguage.SelectedIndex <= 0) return;

            ComboBox cb = (ComboBox)sender;

            //Store the current Language
            TelneNix.Properties.Settings.Default.language = ((ComboboxItem)cb_aboutLanguage.SelectedValue).Value.ToString();
            // Save persists the choice, so the next ShowAbout preselects it.
            TelneNix.Properties.Settings.Default.Save();

            ChangeResourceFile();

            // Captions assigned in code are plain strings and do not follow a resource reload, so
            // they are set again from the new dictionary; button12_Click compares against this
            // exact " " + text form.
            button11.Content = " " + Application.Current.Resources["btn_Options_About"] as string;
            button12.Content = " " + Application.Current.Resources["btn_Options_SetConfigFileLocation"] as string;
            button13.Content = " " + Application.Current.Resources["btn_Options_SetFirmwareFileLocation"] as string;
            
        }

        /// <summary>
        /// Handles each navigation of the support web view: it hides the loading ellipse, shows the
        /// page and, when the URL holds a submitticket.php query, forwards that form data with the
        /// log to savesupportticket.php.
        /// </summary>
        private void SupportTicketWeb_Navigated(object sender, NavigationEventArgs e)
        {
            ellipse1.Visibility = System.Windows.Visibility.Hidden;
            SupportTicketWeb.Visibility = System.Windows.Visibility.Visible;

            string webNavigated = SupportTicketWeb.Source.ToString();
            // Returning to the plain support page needs no submission; this check also ends the
            // extra navigation that the code below starts.
            if (webNavigated == globalWebPage + "support") return; 

            if (webNavigated.Contains("submitticket.php?"))
            {

                char[] request = webNavigated.ToCharArray();

                // Example: for "...submitticket.php?name=A&msg=B&x=1", the start is just after "?"
                // and the length stops one character before the last "x=", dropping the "&" and
                // giving "name=A&msg=B".
                int indexX = webNavigated.IndexOf("?");
                int indexX1 = webNavigated.LastIndexOf("x=");

                // The URL needs an "x=" after the "?"; without one, LastIndexOf returns -1, the
                // length is negative and Substring throws.
                string submitTicketData = webNavigated.Substring(indexX+1 ,indexX1-indexX-2);

                // log.txt lives in the current working directory and is created empty when
                // missing, so the read below always finds a file.
                string workDirtxt = System.IO.Directory.GetCurrentDirectory() + "\\log.txt";

                if (!System.IO.File.Exists(workDirtxt))
                {
                    System.IO.File.Create(workDirtxt).Close();
                }

                string dataRaw1 = null;
                if (System.IO.File.Exists(workDirtxt))dataRaw1 = System.IO.File.ReadAllText(workDirtxt); 

                string data1 = null;

                // Single and double quotes are stripped from the log text before it is encoded.
                dataRaw1 = dataRaw1.Replace("'", "");
                dataRaw1 = dataRaw1.Replace("\"", "");

                int dataRawLen = dataRaw1.Length;

                // Connectivity is checked against the support page before any request is built.
                if (CheckForInternetConnection(globalWebPage + "support"))
                {

                    // Only the last 4000 characters are sent: a 10,000-character log becomes
                    // Substring(6000), keeping characters 6000 to 9999. The limit applies before
                    // URL encoding, so the encoded parameter can be longer.
                    if (dataRawLen < 4000)
                    {
                        // The submitted form fields are passed on exactly as they appeared in the
                        // URL; only the log and the product label are URL-encoded.
                        data1 = globalWebPagedir + "savesupportticket.php?" + submitTicketData
                            + "&filLogFile1=" + HttpUtility.UrlEncode(dataRaw1)
                            + "&product=" + System.Web.HttpUtility.UrlEncode(getProductLabel())
                            + "&client=pc&language=" + AppLanguage;
                    }
                    else
                    {
                         dataRaw1 = dataRaw1.Substring(dataRawLen - 4000);

                        data1 = globalWebPagedir + "savesupportticket.php?" + submitTicketData
                            + "&filLogFile1=" + System.Web.HttpUtility.UrlEncode(dataRaw1)
                            + "&product=" + System.Web.HttpUtility.UrlEncode(getProductLabel())
                           + "&client=pc&language=" + AppLanguage;

                    }

                }
                else
                {
                    // Message: No Internet Connection!
                    CustomMsg1.Show1((string)Application.Current.Resources["Error_InternetNA"], (string)Application.Current.Resources["txt_OK"], this);
                    // Shows the ellipse and blocks the UI thread for one second, then reloads the
                    // support page, which fires this handler again and stops at the early return.
                    ellipse1.Visibility = System.Windows.Visibility.Visible;
                    Thread.Sleep(1000);
                    SupportTicketWeb.Navigate(globalWebPage + "support");
                    return;
                }


                string result = "";
                using (WebClient client = new WebClient())
                {
                    // This request runs on the UI thread, so the window stays blocked until the
                    // server answers. A failed request leaves result empty, so the failure message
                    // shows.
                    try
                    {
                        result = client.DownloadString(data1);
                    }
                    catch (WebException ex)
                    {
                        Console.WriteLine(ex);
                    }
                }


                // Hides the web view while the outcome message is up.
                SupportTicketWeb.Visibility = System.Windows.Visibility.Hidden;

                // Only the exact reply "Success" counts; any other text, including the empty
                // string left by a failed request, takes the failure branch.
                if (result == "Success")
                {
                    // On success log.txt is emptied, and the text that was just sent is passed to
                    // WriteToLog again.
                    System.IO.File.WriteAllText(workDirtxt, string.Empty);
                    writeToLogAfterSubmit(dataRaw1);
                    bool ok =  CustomMsg1.Show1((string)Application.Current.Resources["Success_ticketsubmitted"],(string)Application.Current.Resources["txt_OK"], this);
                    if (ok)
                    {
                        ellipse1.Visibility = System.Windows.Visibility.Visible;
                        Thread.Sleep(1000);
                    }

                }
                else
                {
                    // Message: Ticket submission failed. Please try again.
                    CustomMsg1.Show1((string)Application.Current.Resources["Error_ticketfail"], (string)Application.Current.Resources["txt_OK"], this);
                    ellipse1.Visibility = System.Windows.Visibility.Visible;
                    Thread.Sleep(1000);
                }


                // Source is read again after the dialogs. If the view still shows the submit URL,
                // it goes back to the support page, and that navigation ends at the early return.
                webNavigated = SupportTicketWeb.Source.ToString();
                if (webNavigated.Contains("submitticket.php?")) SupportTicketWeb.Navigate(globalWebPage + "support");



            }
        }

        /// <summary>
        /// Thin wrapper that passes the submitted log text to WriteToLog.
        /// </summary>
        private void writeToLogAfterSubmit(string text)
        {
            WriteToLog(text);  //write it for each submit-ticket
        }

        /// <summary>
        /// button12 serves several menus, so its action is picked by matching its current caption
        /// against localized resource strings; the firmware case uses Contains, while the others
        /// need an exact " " + text match.
        /// </summary>
        private void button12_Click(object sender, RoutedEventArgs e)
        {
            InitialButton11to16Color(themeColor);
            // Resets all sub-menu buttons to their normal look, then marks this one with the hover
            // image.
            button12.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

            if ((string)button12.Content == " " + Application.Current.Resources["btn_Support_ProductVideos"] as string)
            {
                WriteToLog("Product Videos Screen is Selected.");
                if (CheckForInternetConnection(globalWebPage + "support"))
                {
                    ProductVideos.IsSelected = true;
                    ellipse4.Visibility = System.Windows.Visibility.Visible;
                    videoWeb.Visibility = System.Windows.Visibility.Hidden;

                    // The handler is removed before it is added, so repeated clicks never attach
                    // it more than once.
                    videoWeb.Navigate(globalWebPage + "videos&language=" + AppLanguage);
                    videoWeb.Navigated -= videoWeb_Navigated;
                    videoWeb.Navigated += new NavigatedEventHandler(videoWeb_Navigated);
                }
                else
                {
                    // Message: No Internet Connection!
                    CustomMsg1.Show1((string)Application.Current.Resources["Error_InternetNA"], (string)Application.Current.Resources["txt_OK"], this);
                }
            }

            if ((string)button12.Content == " " + Application.Current.Resources["btn_Config_LoadSavedConfig"] as string)
            {
                WriteToLog("Load Saved Config screen is selected.");
                LoadSavedConfig();
            }


            // Contains lets any caption that includes the update text match, whatever surrounds
            // it.
            if (((string)button12.Content).Contains(Application.Current.Resources["btn_Firmware_UpdateC4RAD"] as string))
            {
                WriteToLog("Update ControlPro screen is selected.");

                // Mode 0 with a null path is the same call made after a positive update check.
                updateFirmware(0, null);
                this.Cursor = Cursors.Arrow;
            }

            if ((string)button12.Content == " " + Application.Current.Resources["btn_Options_SetConfigFileLocation"] as string)
            {
                WriteToLog("Set Configure File Location screen is selected.");

                // The chosen folder is written as the only line of Resources\configpath.txt under
                // the working directory, and getConfigDirectory reads that line back. The dialog
                // opens at the Firmware folder.
                string workDirConfig1 = Directory.GetCurrentDirectory();
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog2 = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog2.SelectedPath = Directory.GetCurrentDirectory() + "\\Firmware";

                System.Windows.Forms.DialogResult result1 = folderBrowserDialog2.ShowDialog();
                if (result1 == System.Windows.Forms.DialogResult.OK)
                {
                    string path = folderBrowserDialog2.SelectedPath;
                    using (StreamWriter sw = new StreamWriter(workDirConfig1 + "\\Resources\\configpath.txt"))
                    {
                        sw.WriteLine(path);
                        sw.Close();

                        // Set Configure File Location Success
                        CustomMsg1.Show1((string)Application.Current.Resources["Message_DefaultConfigSet"], (string)Application.Current.Resources["txt_OK"], this);
                    }

                }


            }

            if ((string)button12.Content == " " + Application.Current.Resources["btn_Options_SetFirmwareFileLocation"] as string)
            {
                WriteToLog("Set Firmware File Location screen is selected.");

                string workDirConfig1 = Directory.GetCurrentDirectory();
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog2 = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog2.SelectedPath = Directory.GetCurrentDirectory() + "\\Firmware";
                System.Windows.Forms.DialogResult result1 = folderBrowserDialog2.ShowDialog();
                if (result1 == System.Windows.Forms.DialogResult.OK)
                {
                    string path = folderBrowserDialog2.SelectedPath;
                    // The file name starts with getProductLabel(), so each product keeps its own
                    // firmware folder; getFirmwareDirectory reads it back.
                    StreamWriter sw = new StreamWriter(workDirConfig1 + "\\Resources\\" + getProductLabel() + "_firmwarepath.txt");
                    sw.WriteLine(path);
                    sw.Close();

                    // Set Firmware File Location Success
                    CustomMsg1.Show1((string)Application.Current.Resources["Message_defFirmwareLocationSet"], (string)Application.Current.Resources["txt_OK"], this);
                }
            }
        }

        /// <summary>
        /// Switches the sub-menu to its support captions. Buttons 12 and 13 are hidden, and 14, 15
        /// and the bar are shown; opacity and enabled state are reset on 12 to 14 so a later reveal
        /// looks active.
        /// </summary>
        private void wiringDiagramClick()
        {
            var bc = new BrushConverter();

            menu_Supportbtn.Background = FillBackground("Resources\\" + themeColor + "\\tech-icon-hover.png");
            menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon.png");

            button11.Content = " " + Application.Current.Resources["btn_Support_SubmitSupportTicket"] as string;
            button14.Content = " " + Application.Current.Resources["btn_Support_ProductVideos"] as string;
            button13.Content = " " + Application.Current.Resources["btn_Support_ProductUserManuals"] as string;

            button12.Visibility = System.Windows.Visibility.Hidden;
            button13.Visibility = System.Windows.Visibility.Hidden;

            button14.Visibility = System.Windows.Visibility.Visible;
            button15.Visibility = System.Windows.Visibility.Visible;
            barRectangle5.Visibility = System.Windows.Visibility.Visible;

            button12.Opacity = 1;
            button13.Opacity = 1;
            button14.Opacity = 1;

            button12.IsEnabled = true;
            button13.IsEnabled = true;
            button14.IsEnabled = true;

            button12.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");
            button14.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");
        }

        /// <summary>
        /// Acts on button13's caption: Manual Mode opens the manual programming tab, and Product
        /// User Manuals loads the techdocs page in the language set by AppLanguage.
        /// </summary>
        private void button13_Click(object sender, RoutedEventArgs e)
        {
            InitialButton11to16Color(themeColor);
            button13.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

            var bc = new BrushConverter();

            if (button13.Content as string == " " + Application.Current.Resources["btn_Config_ManualMode"] as string)
            {
                // Resetting both menus clears every highlight, so the config icon and this button
                // are marked again right after.
                InitailButton1to4Color(themeColor);
                InitialButton11to16Color(themeColor);
                menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
                button13.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

                // Button1Press runs before ManualMode, and the tab is selected only after both
                // have returned.
                Button1Press();

                ManualMode();

                WriteToLog("Manual Mode screen is selected.");
                ManualProgMode.IsSelected = true;
            }

            if ((string)button13.Content == " " + (string)Application.Current.Resources["btn_Support_ProductUserManuals"])
            {
                WriteToLog("Product User Manual Screen is Selected.");
                if (CheckForInternetConnection(globalWebPage + "techdocs"))
                {
                    ProductUserManual.IsSelected = true;
                    ellipse5.Visibility = System.Windows.Visibility.Visible;
                    userManualWeb.Visibility = System.Windows.Visibility.Hidden;

                    string url = globalWebPage + "techdocs&language=" + AppLanguage;
                    userManualWeb.Navigate(globalWebPage + "techdocs&language=" + AppLanguage);
                    userManualWeb.Navigated -= userManualWeb_Navigated;
                    userManualWeb.Navigated += new NavigatedEventHandler(userManualWeb_Navigated);
                }
                else
                {
                    // Message: No Internet Connection!
                    CustomMsg1.Show1((string)Application.Current.Resources["Error_InternetNA"], (string)Application.Current.Resources["txt_OK"], this);
                }
            }
        }

        /// <summary>
        /// Like the other *_Navigated handlers, it swaps the loading ellipse for the web view once
        /// a page has arrived.
        /// </summary>
        private void SearchWeb_Navigated(object sender, NavigationEventArgs e)
        {
            ellipse2.Visibility = System.Windows.Visibility.Hidden;
            SearchWeb.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Unlike button13's Manual Mode branch, this calls only ManualMode: it neither runs
        /// Button1Press nor selects a tab.
        /// </summary>
        private void button14_Click(object sender, RoutedEventArgs e)
        {
            InitialButton11to16Color(themeColor);
            button14.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

            if ((string)button14.Content == " " + Application.Current.Resources["btn_Config_ManualMode"] as string)
            {
                WriteToLog("Manual Mode.....Learning Screen is selected.");
                ManualMode();
            }
        }

        private void WiringWeb_Navigated(object sender, NavigationEventArgs e)
        {
            ellipse3.Visibility = System.Windows.Visibility.Hidden;
            WiringWeb.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Sets buttons 11 to 15 to white text; button16 is left as it is.
        /// </summary>
        private void changeSubMenuTextColor()
        {
            var bc = new BrushConverter();
            button11.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");  //white
            button12.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");  //white
            button13.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");  //white
            button14.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");  //white
            button15.Foreground = (Brush)bc.ConvertFrom("#FFFFFFFF");  //white
        }

        /// <summary>
        /// Only moves the hover highlight to button15; no other action is attached here.
        /// </summary>
        private void button15_Click(object sender, RoutedEventArgs e)
        {
            InitialButton11to16Color(themeColor);
            button15.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
        }

        private void videoWeb_Navigated(object sender, NavigationEventArgs e)
        {
            ellipse4.Visibility = System.Windows.Visibility.Hidden;
            videoWeb.Visibility = System.Windows.Visibility.Visible;
        }

        private void userManualWeb_Navigated(object sender, NavigationEventArgs e)
        {
            ellipse5.Visibility = System.Windows.Visibility.Hidden;
            userManualWeb.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Returns the firmware folder: the first line of this product's path file, or Firmware
        /// under the working directory when that line is missing or empty.
        /// </summary>
        public string getFirmwareDirectory()
        {
            string workDirConfig = System.IO.Directory.GetCurrentDirectory();

            string path = "";
            //get default firmware location
            if (File.Exists(workDirConfig + "\\Resources\\" + getProductLabel() + "_firmwarepath.txt"))
            {
                StreamReader sr = new StreamReader(workDirConfig + "\\Resources\\" + getProductLabel() + "_firmwarepath.txt");
                // ReadLine returns null for an empty file, which the check below treats like a
                // missing file.
                path = sr.ReadLine();
                sr.Close();
            }

            if (path == "" || path == null) path = System.IO.Directory.GetCurrentDirectory() + "\\Firmware";
            

            // Example: "C:\Data\Firmware\Files" contains "\firmware\files" in any letter case, so
            // everything from the last "\files" is cut, giving "C:\Data\Firmware".
            if (path.ToLower().Contains("\\firmware\\files"))
            {
                //use last index to remove "\files";
                int id = path.ToLower().LastIndexOf("\\files");
                path = path.Substring(0, id);
            }

            return path;
        }

        /// <summary>
        /// Returns the config folder, creating it on disk if needed. With no saved path it uses
        /// Configs under the firmware folder, e.g. "&lt;cwd&gt;\Firmware\Configs", and records that
        /// in configpath.txt so later calls read it directly.
        /// </summary>
        public string getConfigDirectory()
        {
            string workDirConfig = System.IO.Directory.GetCurrentDirectory();

            string path = "";
            //get default config location
            if (File.Exists(workDirConfig + "\\Resources\\configpath.txt"))
            {
                StreamReader sr = new StreamReader(workDirConfig + "\\Resources\\configpath.txt");
                path = sr.ReadLine();
                sr.Close();
            }

            if (path == "" || path == null)
            {
                path = getFirmwareDirectory() + "\\Configs";

                //record to configpath.txt
                File.Create(workDirConfig + "\\Resources\\configpath.txt").Close();
                StreamWriter sr = new StreamWriter(workDirConfig + "\\Resources\\configpath.txt", false);
                sr.WriteLine(path);
                sr.Close();
            }

            // CreateDirectory also builds any missing parent folders.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return path;
        }


        /// <summary>
        /// Dispatcher.Invoke runs the assignment on the UI thread and waits for it, so worker code
        /// can update a label safely.
        /// </summary>
        public void updateLabel(Label label, String Content)
        {
            Dispatcher.Invoke(() => label.Content = Content);
        }

        public void updateTextBlock(TextBlock current, TextBlock update, String Content)
        {
            // Sets the Text of current on the UI thread, waiting until it is done.
            Dispatcher.Invoke(() => current.Text = Content);
        }

        /// <summary>
        /// Check for new firmware version
        /// </summary>
        /// <param name="alertOverRide"> false = normal ; true = show alert always </param>
        /// <param name="nextStep_runUpdateFirmware"> Bool -true: To update firmware with new updated firmware</param>
        public void checkForUpdate(bool alertOverRide = false, bool nextStep_runUpdateFirmware = false)
        {
            // The bw field is replaced on every call. Its DoWork and completion handlers carry the
            // check result from the worker back to the caller's thread.
            bw = new BackgroundWorker();

            bw.DoWork += new DoWorkEventHandler(bw_checkForUpdate_DoWork);

            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);


            int alertOverRide2 = 0;
            if (alertOverRide == true) alertOverRide2 = 1;
            // RunWorkerAsync takes one object, so the flags travel as strings: (true, false)
            // becomes ["True", "False", "1"], and entries 0 and 1 are parsed back with
            // Convert.ToBoolean.
            string[] myarray = new string[] { alertOverRide.ToString(), nextStep_runUpdateFirmware.ToString(), alertOverRide2.ToString() };
            bw.RunWorkerAsync(myarray);
        }

        /// <summary>
        /// Runs on the worker thread, so anything checkForUpdate_runCheck does on the UI must go
        /// through Dispatcher, as the *_bw helpers do.
        /// </summary>
        private void bw_checkForUpdate_DoWork(object o, DoWorkEventArgs args)
        {
            string[] arguments = (string[])args.Argument;
            bool alertOverRide1 = Convert.ToBoolean(arguments[0]);

            checkResults retResults = checkForUpdate_runCheck(alertOverRide1);

            // The follow-up flag is stored on the result so the completion handler can choose what
            // to run next.
            retResults.runUpdateNext = Convert.ToBoolean(arguments[1]);

            args.Result = retResults;
        }

        private void bw_RunWorkerCompleted(object o, RunWorkerCompletedEventArgs args)
        {
            if ((args.Error == null) && (!(args.Cancelled)))
            {
                checkResults localresult = ((checkResults)args.Result);

                // counter decides the branch. When it is not 1 and runUpdateFW is set, a plain
                // update runs; when it is 1, runUpdateNext is set and a path exists, the update
                // uses that file. An error text starting with "error", in any letter case, blocks
                // both.
                if (localresult.runUpdateFW == true && !(localresult.error.ToLower().StartsWith("error")) && localresult.counter != 1)
                {
                    updateFirmware(0, null);
                }
                else if (localresult.runUpdateNext == true && !string.IsNullOrWhiteSpace(localresult.updateFilePath) && !(localresult.error.ToLower().StartsWith("error")) && localresult.counter == 1)
                { 
                    updateFirmware(1, localresult.updateFilePath);
                }
            }
            else
            {
                // Logs the worker's exception message.
                WriteToLog(args.Error.Message);
            }
        }

        public bool showMessage_bw(string text, string button)
        {
            bool result = false;

            // The dialog's bool is captured by the closure, and Invoke blocks the worker until the
            // user closes it.
            Dispatcher.Invoke(() => result = CustomMsg1.Show1(text, button, this));

            return result;
        }

        public bool showMessage2_bw(string text, string btnOK, string btnCancel)
        {
            bool result = false;

            // Two-button variant: the worker waits for the user's choice between the OK and cancel
            // captions.
            Dispatcher.Invoke(() =>  result = CustomMsg1.Show(text, btnOK, btnCancel, this));

            return result;
        }
    }
}
