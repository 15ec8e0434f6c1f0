/*
 * Fills the configuration view for a car/radio pair, sets its header labels and saves the result
 * to disk. Button and radio-function lists are downloaded as JSON from globalWebPage with
 * WebClient and spread over fixed arrays of 16 buttons and 32 combo boxes. Header labels come from
 * the device's DIP switch reading and the selected dropdowns, from a Make/Model/Year memory
 * string, or from a saved file's name. saveConfig writes a small binary .C4RAD file chosen through
 * a save dialog, and failures go to log.txt and a CustomMsg1 message. The window also hooks its
 * Win32 message loop so USB arrival and removal reach Usb_DeviceAdded and Usb_DeviceRemoved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Management;
using System.Linq;

namespace TelneNix
{
    public partial class MainWindow
    {
        // #############################################
        //                UI CONTROLS              
        // #############################################
        #region UI Controls

        private void MappingAddAllButtonsAndFunctions(string car, string radio)
        {
            ArrayList al;

            // A download, parse or UI failure in either half lands in the single catch below,
            // which logs car and radio and shows a generic rendering error; controls filled before
            // the failure keep what they got.
            try
            {
                // al is shared by both halves: it holds the car's button list when the car query
                // runs and stays an empty ArrayList otherwise, so the radio half still gets a
                // list, possibly empty.
                al = new ArrayList();

                // If internet is on, read DB for each car/radio combination, otherwise, don't bind
                if (CheckForInternetConnection(globalWebPage + "carbuttons&cardipset=" + car + "&language=" + AppLanguage))
                {
                    //####### Car Buttons #######
                    // 1. read db
                    string resultCarButton;
                    WebClient wcCarButton = new WebClient();
                    // The same URL is used for the connectivity check and the download, and the
                    // reply must be a JSON object with a "car buttons" key.
                    resultCarButton = wcCarButton.DownloadString(globalWebPage + "carbuttons&cardipset=" +
                        car + "&language=" + AppLanguage);
                    wcCarButton.Dispose();
                    JavaScriptSerializer jssCarButton = new JavaScriptSerializer();
                    // Deserializing into Dictionary<string, dynamic> lets the lookups below
                    // resolve at run time; a missing key throws KeyNotFoundException, which the
                    // catch handles.
                    var dataCarButton = jssCarButton.Deserialize<Dictionary<string, dynamic>>(resultCarButton);

                    // 2. add to result to an ArrayList
                    int carButtonsCount = dataCarButton["car buttons"].Count;
                    // This dynamic assignment works only if the deserialized value is an
                    // ArrayList; otherwise the runtime binder throws and the catch reports it.
                    // ButtonInit then prepares the 16 buttons and AddSWButtons maps al onto them
                    // in the same array order.
                    al = dataCarButton["car buttons"];

                    // 3. Add all buttons to the UI
                    ButtonInit(new Button[]{this.configure5Button2, this.configure5Button3, this.configure5Button4,
                            this.configure5Button5, this.configure5Button6, this.configure5Button7, this.configure5Button8,
                            this.configure5Button9, this.configure5Button10, this.configure5Button11, this.configure5Button12,
                            this.configure5Button13, this.configure5Button14, this.configure5Button15, this.configure5Button16,
                            this.configure5Button17});

                    // 4. assign button functions
                    this.AddSWButtons(al, new Button[]{this.configure5Button2, this.configure5Button3, this.configure5Button4,
                            this.configure5Button5, this.configure5Button6, this.configure5Button7, this.configure5Button8,
                            this.configure5Button9, this.configure5Button10, this.configure5Button11, this.configure5Button12,
                            this.configure5Button13, this.configure5Button14, this.configure5Button15, this.configure5Button16,
                            this.configure5Button17});
                }

                // Checked independently of the car half, so radio functions are loaded even when
                // the car query was skipped, using whatever al holds at that point.
                if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + radio + "&language=" + AppLanguage))
                {
                    //####### Radio Functions #######

                    // 1. Add all comboboxes to the UI
                    ComboBoxInit(al, new ComboBox[]{this.configure5ComboBox1, this.configure5ComboBox2, this.configure5ComboBox3, this.configure5ComboBox4,
                            this.configure5ComboBox5, this.configure5ComboBox6, this.configure5ComboBox7, this.configure5ComboBox8,
                            this.configure5ComboBox9, this.configure5ComboBox10, this.configure5ComboBox11, this.configure5ComboBox12,
                            this.configure5ComboBox13, this.configure5ComboBox14, this.configure5ComboBox15, this.configure5ComboBox16,
                            this.configure5ComboBox17, this.configure5ComboBox18, this.configure5ComboBox19, this.configure5ComboBox20,
                            this.configure5ComboBox21, this.configure5ComboBox22, this.configure5ComboBox23, this.configure5ComboBox24,
                            this.configure5ComboBox25, this.configure5ComboBox26, this.configure5ComboBox27, this.configure5ComboBox28,
                            this.configure5ComboBox29, this.configure5ComboBox30, this.configure5ComboBox31, this.configure5ComboBox32});

                    // 2. read db
                    string resultRadioFunctions;
                    WebClient wcRadioFunctions = new WebClient();
                    // ComboBoxInit has already run with al before this download, so the 32 boxes
                    // are set up even if the download or parse below throws.
                    resultRadioFunctions = wcRadioFunctions.DownloadString(globalWebPage + "radiofunctions&radiodipset=" +
                        radio + "&language=" + AppLanguage);
                    wcRadioFunctions.Dispose();

                    if (resultRadioFunctions != null)
                    {
                        JavaScriptSerializer jssRF = new JavaScriptSerializer();
                        // The reply must hold a "radio functions" array; its elements are read by
                        // index in the loop below.
                        var dataRF = jssRF.Deserialize<Dictionary<string, dynamic>>(resultRadioFunctions);

                        // 3. add to result to an ArrayList
                        int radioFCount = dataRF["radio functions"].Count;
                        var radioF = dataRF["radio functions"];

                        // Add empty string at index 0
                        List<string> radioFList = new List<string>();
                        // Builds the dropdown source with a txt_None entry in front: for functions
                        // f0, f1, f2 the list is [None, f0, f1, f2], so index 0 means no function
                        // and function i sits at index i+1. With an empty array no None entry is
                        // added and the list stays empty.
                        for (int i = 0; i < radioFCount; i++)
                        {
                            if (i == 0)
                            {
                                // first index is default
                                radioFList.Add((string)Application.Current.Resources["txt_None"]);
                            }
                            // var is of system type object, to convert it back to string you must use the proper conversion
                            string val = radioF[i];
                            radioFList.Add(val);

                        }

                        // The combo box array is in the same order as the one passed to
                        // ComboBoxInit, so box n receives the same slot in both calls.
                        this.AddRadioFuntions(al, radioFList, new ComboBox[]{this.configure5ComboBox1, this.configure5ComboBox2, this.configure5ComboBox3, this.configure5ComboBox4,
                            this.configure5ComboBox5, this.configure5ComboBox6, this.configure5ComboBox7, this.configure5ComboBox8,
                            this.configure5ComboBox9, this.configure5ComboBox10, this.configure5ComboBox11, this.configure5ComboBox12,
                            this.configure5ComboBox13, this.configure5ComboBox14, this.configure5ComboBox15, this.configure5ComboBox16,
                            this.configure5ComboBox17, this.configure5ComboBox18, this.configure5ComboBox19, this.configure5ComboBox20,
                            this.configure5ComboBox21, this.configure5ComboBox22, this.configure5ComboBox23, this.configure5ComboBox24,
                            this.configure5ComboBox25, this.configure5ComboBox26, this.configure5ComboBox27, this.configure5ComboBox28,
                            this.configure5ComboBox29, this.configure5ComboBox30, this.configure5ComboBox31, this.configure5ComboBox32});

                    }

                    // A new ComboBoxBinder is created on every call and given the same 32 boxes;
                    // this runs even when resultRadioFunctions was null.
                    ComboBoxBinder comboBoxBinder = new ComboBoxBinder();

                    comboBoxBinder.Add(new ComboBox[]{this.configure5ComboBox1, this.configure5ComboBox2, this.configure5ComboBox3, this.configure5ComboBox4,
                            this.configure5ComboBox5, this.configure5ComboBox6, this.configure5ComboBox7, this.configure5ComboBox8,
                            this.configure5ComboBox9, this.configure5ComboBox10, this.configure5ComboBox11, this.configure5ComboBox12,
                            this.configure5ComboBox13, this.configure5ComboBox14, this.configure5ComboBox15, this.configure5ComboBox16,
                            this.configure5ComboBox17, this.configure5ComboBox18, this.configure5ComboBox19, this.configure5ComboBox20,
                            this.configure5ComboBox21, this.configure5ComboBox22, this.configure5ComboBox23, this.configure5ComboBox24,
                            this.configure5ComboBox25, this.configure5ComboBox26, this.configure5ComboBox27, this.configure5ComboBox28,
                            this.configure5ComboBox29, this.configure5ComboBox30, this.configure5ComboBox31, this.configure5ComboBox32});

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // The log line carries the full exception text, while the console gets only the
                // message.
                WriteToLog("Exception found, MappingAddAllButtonsAndFunctions,  Car =" + car + " Radio = " + radio + " Error = " + e.ToString());
                CustomMsg1.Show1((string)Application.Current.Resources["txt_ErrorRendering"], (string)Application.Current.Resources["txt_OK"], this);

            }
        }

        /// <summary>
        /// Shows the vehicle and radio headers. The radio name is read from the web DB when a connection is available.
        /// </summary>
        private void ShowMappingHeaders(string radio, string memData)
        {

            try
            {
                // Both codes start at 0 and keep it if the USB call leaves them unchanged; 0 never
                // takes the external-read branch below.
                byte car = 0;
                byte radionum = 0;

                SwiC4RAD.StartBackgroundWorkerThread();

                // PC App Can Only Send Car&Radio Code After C4RAD in External Read Mode
                SwiC4RAD.USB_getCurrentDipSwitches(ref car, ref radionum);

                // Dropdown values that begin with "-- " are treated as placeholders, so a box
                // showing one counts as not chosen.
                string dashString = "-- ";

                // External Read Mode (All Dip Off, Current Mode External, Make&Model is Available)
                if (car == 255 && cb_Make.SelectedItem != null && cb_Model.SelectedItem != null && cb_Year.SelectedItem != null && cb_Radio.SelectedItem != null && cb_Option.SelectedItem != null
                    && !cb_Make.SelectedValue.ToString().StartsWith(dashString)
                    && !cb_Model.SelectedValue.ToString().StartsWith(dashString)
                    && !cb_Year.SelectedValue.ToString().StartsWith(dashString)
                    && !cb_Radio.SelectedValue.ToString().StartsWith(dashString)
                    && !cb_Option.SelectedValue.ToString().StartsWith(dashString))
                {
                    // The text comes from the year1, make1, model1, mark1, option1 and radiomake1
                    // fields; the dropdowns only decide that this branch is taken.
                    VehicleLabel.Content = (string)Application.Current.Resources["txt_Vehicle"] + " : " + year1 + "  " +
                    make1 + "  " + model1 + "  " + mark1 + "  " + option1; //USB External Mode

                    RadioLabel.Content = (string)Application.Current.Resources["txt_Radio"] + " : " + radiomake1;

                }
                else    // External Dropdown Mode (Any Dip On, Current Mode No-Read or Internal)
                {
                    // if active internet connection, lookup in db
                    string getRadioMake = null;
                    // The check URL has no language parameter while the download adds it; when
                    // offline getRadioMake stays null and the radio label shows txt_Unavailable.
                    if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + radio))
                    {
                        //####### Get RadioName #######
                        // 1. read db
                        string result;
                        WebClient wc = new WebClient();
                        result = wc.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + radio + "&language=" + AppLanguage);
                        wc.Dispose();
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        var result1 = jss.Deserialize<Dictionary<string, dynamic>>(result);
                        // Assigning the dynamic value to a string throws if "radio" is missing or
                        // not a string, and the outer catch turns that into the rendering error
                        // message.
                        getRadioMake = result1["radio"];
                    }

                    // section to init the vewhicle label
                    #region section to init the vewhicle label
                    if (memData != null)
                    {
                        // memData is read as Make/Model/Year: for "Ford/F-150/2015" the first and
                        // last slashes give Make "Ford", Model "F-150" and Year "2015". With no
                        // slash IndexOf returns -1 and Substring(0, -1) throws; with one slash the
                        // model length is -1 and also throws, so both go to the catch.
                        string makeModelYear = memData;

                        int firstIndexOfSlash = makeModelYear.IndexOf("/");
                        int lastIndexOfSlash = makeModelYear.LastIndexOf("/");
                        string displayMake = makeModelYear.Substring(0, firstIndexOfSlash);
                        string displayModel = makeModelYear.Substring(firstIndexOfSlash + 1, lastIndexOfSlash - firstIndexOfSlash - 1);
                        string displayYear = makeModelYear.Substring(lastIndexOfSlash + 1);

                        string displayVehicle = null;
                        // The label shows the whole string with every slash turned into a space,
                        // so "Ford/F-150/2015" reads "Ford F-150 2015".
                        displayVehicle = makeModelYear.Replace('/', ' ');

                        if (displayVehicle != null)
                            VehicleLabel.Content = (string)Application.Current.Resources["txt_Vehicle"] + " : " + displayVehicle;
                        else
                            VehicleLabel.Content = (string)Application.Current.Resources["txt_Vehicle"] + " : " + displayMake + "  " + displayModel + "  " + displayYear;
                    }
                    else
                    {
                        // With no memory data the vehicle is shown as unavailable, while the radio
                        // name can still come from the web lookup above.
                        VehicleLabel.Content = (string)Application.Current.Resources["txt_Vehicle"] + " : " + (string)Application.Current.Resources["txt_Unavailable"];
                    }
                    #endregion

                    if (getRadioMake != null)
                        RadioLabel.Content = (string)Application.Current.Resources["txt_Radio"] + " : " + getRadioMake;
                    else
                        RadioLabel.Content = (string)Application.Current.Resources["txt_Radio"] + " : " + (string)Application.Current.Resources["txt_Unavailable"];

                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                WriteToLog("Exception found, ShowMappingHeaders,  MemData =" + memData + " Radio = " + radio + " Error = " + e.ToString());
                // The catch leaves both labels as they were before the failing step and reports a
                // generic rendering error.
                CustomMsg1.Show1((string)Application.Current.Resources["txt_ErrorRendering"], (string)Application.Current.Resources["txt_OK"], this);
            }
        }

        private void ShowMappingHeadersfrmLoad(string radio, string filenameNoPath)
        {
            // rname stays null when offline, giving the txt_Unavailable radio label. No try wraps
            // this method, so a download or parse failure propagates to the caller.
            string rname = null;
            //####### Get RadioName #######
            // 1. read db
            if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + radio))
            {
                string result;
                WebClient wc = new WebClient();
                result = wc.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + radio + "&language=" + AppLanguage);
                wc.Dispose();
                JavaScriptSerializer jss = new JavaScriptSerializer();
                var result1 = jss.Deserialize<Dictionary<string, dynamic>>(result);
                rname = result1["radio"];
            }


            // extract MakeModelYear
            Regex r = new Regex("(.+)_(.+)_(.+)_(.+)_");
            // The pattern needs four underscore-terminated fields:
            // "2015_Ford_F150_Radio_2015-01-01" gives groups 2015, Ford, F150 and Radio. The first
            // group is greedy, so extra underscores fold into it: "2015_Ford_F150_Mark_Radio_x"
            // gives "2015_Ford", F150, Mark, Radio.
            Match m = r.Match(filenameNoPath);
            // On a failed match the text is txt_Unavailable and the loop below never runs; on
            // success it starts empty.
            string fileNameOutput = (!m.Success) ? (string)Application.Current.Resources["txt_Unavailable"] : "";
            int ctr = 1;
            // Appends groups 1 to 4, skipping group 0 (the whole match), each followed by a space,
            // so the first example above becomes "2015 Ford F150 Radio ".
            while (m.Success && ctr < 5)
            {
                fileNameOutput += m.Groups[(int)ctr].Value + " ";
                ctr++;
            }

            VehicleLabel.Content = (string)Application.Current.Resources["txt_Vehicle"] + " : " + fileNameOutput;

            if (rname != null)
                RadioLabel.Content = (string)Application.Current.Resources["txt_Radio"] + " : " + rname;
            else
                RadioLabel.Content = (string)Application.Current.Resources["txt_Radio"] + " : " + (string)Application.Current.Resources["txt_Unavailable"];

        }

        #endregion

        /// <summary>
        /// This method will save the current custom configure to a file.
        /// </summary>
        private void saveConfig(string car, string radio, byte[] table1, byte[] table2)
        {
            // writes the directory for config folder to temp file ( use in remove funstion)
            string mydocFirmwarePath = Directory.GetCurrentDirectory();
            // configpath.txt is written only when it is missing: it gets one line, the
            // getFirmwareDirectory path plus \Firmware, and that folder is created if needed. The
            // writer opens in append mode, but since the file then exists it is not appended on
            // later saves.
            if (!File.Exists(mydocFirmwarePath + "\\Resources\\configpath.txt"))
            {
                string path = mydocFirmwarePath + "\\Resources\\configpath.txt";
                string firmwarePath = getFirmwareDirectory() + "\\Firmware";

                using (StreamWriter outputFile = new StreamWriter(path, true))
                {
                    outputFile.WriteLine(firmwarePath);
                }
                if (!Directory.Exists(firmwarePath))
                {
                    Directory.CreateDirectory(firmwarePath);
                }
            }

            // A null config directory selects the first branch, with a dialog rooted at <working
            // dir>\Firmware\Configs; otherwise the returned folder is created if needed and used.
            string myconfigpath = getConfigDirectory();
            string rname = null;
            if (myconfigpath == null)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "ControlPro doc (.C4RAD)|*.C4RAD";

                if (!Directory.Exists(mydocFirmwarePath + "\\Firmware\\Configs"))
                    Directory.CreateDirectory(mydocFirmwarePath + "\\Firmware\\Configs");

                dlg.InitialDirectory = mydocFirmwarePath + "\\Firmware\\Configs";

                //if it's non-Dordevia always reset mark1 to None everytime the folder is empty
                if (!isDordevia)
                    mark1 = (string)Application.Current.Resources["txt_None"];

                // describes the file name with vehicle make, model, year, mark if Dordevia and date
                string configDate = DateTime.Now.ToString("yyyy-MM-dd");
                // mark1 enters the name only for Dordevia. For others it was just reset to
                // txt_None, so it never blocks the check.
                if (year1 != null && make1 != null && model1 != null
                    && radiomake1 != null
                    && mark1 != null)
                {
                    // The suggested name is year_make_model_[mark_]radio_date, with mark1 inserted
                    // only for a Dordevia build and the date in yyyy-MM-dd form.
                    string configFileName = year1 + "_" + make1 + "_" + model1 + "_";
                    if (isDordevia)
                        configFileName += mark1 + "_";
                    configFileName += radiomake1 + "_" + configDate;
                    // Slashes are removed rather than replaced, since they would act as path
                    // separators: "F/150" becomes "F150".
                    while (configFileName.Contains("/"))
                    {
                        int indexOfSlash = configFileName.IndexOf("/");
                        configFileName = configFileName.Remove(indexOfSlash, 1);
                    }
                    dlg.FileName = configFileName;
                }
                else
                {
                    // Falls back to the car code and the radio name taken from RadioLabel by
                    // dropping its first 8 characters, which strips "Radio : " when txt_Radio is
                    // "Radio". A label shorter than 8 characters makes Substring throw, and
                    // nothing in this method catches it.
                    rname = RadioLabel.Content.ToString().Substring(8);
                    dlg.FileName = car + "_" + rname + "_" + configDate;
                }

                // Only a confirmed dialog (true) writes the file; cancelling gives false and
                // nothing is saved.
                Nullable<bool> result = dlg.ShowDialog();
                dlg.DefaultExt = ".C4RAD"; // Default file extension
                if (result == true)
                {
                    BinaryWriter writer = null;
                    string outputFile = dlg.FileName;
                    // Attempt to open the file to text

                    try
                    {
                        // Layout: two fixed header bytes, the car code byte, the radio code byte,
                        // then table1 and table2 back to back, so the file is 4 + table1.Length +
                        // table2.Length bytes. File.Create replaces an existing file of the same
                        // name.
                        writer = new BinaryWriter(File.Create(outputFile));
                        writer.Write(new byte[2] { 0x3C, 0xE9 });
                        // Convert.ToByte parses the decimal string; a non-number or a value
                        // outside 0 to 255 throws here, after the file was created, and the catch
                        // handles it.
                        writer.Write(Convert.ToByte(car));
                        writer.Write(Convert.ToByte(radio));
                        // embed car and radio
                        writer.Write(table1);
                        writer.Write(table2);

                        writer.Flush();
                        writer.Close();
                        CustomMsg1.Show1((string)Application.Current.Resources["Message_SuccessSaveConfigLocally"], (string)Application.Current.Resources["txt_OK"], this);
                    }
                    catch (Exception ex)
                    {
                        // Closing the writer releases the file handle before the failure message
                        // is shown; the exception itself goes only to the console.
                        if (writer != null) writer.Close();
                        CustomMsg1.Show1((string)Application.Current.Resources["Message_FailtoSaveConfigFile"], (string)Application.Current.Resources["txt_OK"], this);
                        Console.WriteLine(ex);
                    }
                }
            }
            else if (myconfigpath != null)
            {
                // create a directory if not exit
                if (!Directory.Exists(myconfigpath))
                {
                    Directory.CreateDirectory(myconfigpath);
                }

                // Checked again after the create call; the dialog appears only if the folder now
                // exists.
                if (Directory.Exists(myconfigpath))
                {
                    SaveFileDialog dlg = new SaveFileDialog();
                    dlg.Filter = "ControlPro doc (.C4RAD)|*.C4RAD";
                    dlg.InitialDirectory = myconfigpath;

                    // describes the file name with vehicle make, model, year, mark if Dordevia and date
                    string configDate = DateTime.Now.ToString("yyyy-MM-dd");
                    // Unlike the branch above, mark1 is not reset here, so a null mark1 sends even
                    // a non-Dordevia save to the fallback name.
                    if (year1 != null && make1 != null && model1 != null
                        && mark1 != null && radiomake1 != null)
                    {
                        string configFileName = year1 + "_" + make1 + "_" + model1 + "_";

                        if (isDordevia)
                        {
                            configFileName += mark1 + "_";
                        }
                        configFileName += radiomake1 + "_" + configDate;
                        while (configFileName.Contains("/"))
                        {
                            int indexOfSlash = configFileName.IndexOf("/");
                            configFileName = configFileName.Remove(indexOfSlash, 1);
                        }
                        dlg.FileName = configFileName;
                    }
                    else
                    {
                        rname = RadioLabel.Content.ToString().Substring(8);
                        // The fallback joins the txt_unavailabe_vehicle text directly to the radio
                        // name taken from RadioLabel, with the same 8-character cut and the same
                        // risk of Substring throwing.
                        dlg.FileName = (string)Application.Current.Resources["txt_unavailabe_vehicle"] + rname + "_" + configDate;
                    }

                    Nullable<bool> result = dlg.ShowDialog();
                    dlg.DefaultExt = ".C4RAD"; // Default file extension
                    if (result == true)
                    {
                        BinaryWriter writer = null;
                        string outputFile = dlg.FileName;
                        // Attempt to open the file to text

                        try
                        {
                            // Same byte layout and error handling as the first branch, so files
                            // from either folder read the same way.
                            writer = new BinaryWriter(File.Create(outputFile));
                            writer.Write(new byte[2] { 0x3C, 0xE9 });
                            writer.Write(Convert.ToByte(car));
                            writer.Write(Convert.ToByte(radio));
                            // embed car and radio
                            writer.Write(table1);
                            writer.Write(table2);

                            writer.Flush();
                            writer.Close();
                            CustomMsg1.Show1((string)Application.Current.Resources["Message_SuccessSaveConfigLocally"], (string)Application.Current.Resources["txt_OK"], this);
                        }
                        catch (Exception ex)
                        {
                            if (writer != null) writer.Close();
                            CustomMsg1.Show1((string)Application.Current.Resources["Message_FailtoSaveConfigFile"], (string)Application.Current.Resources["txt_OK"], this);
                            Console.WriteLine(ex);
                        }


                    }
                }

            }

        }

        #region Util Methods

        public static bool CheckForInternetConnection(string webPage)
        {
            int flag;
            // The result comes only from InternetGetConnectedState; the connection flags it writes
            // to flag are discarded.
            bool connected = InternetGetConnectedState(out flag, 0);
            return connected;
        }

        /// <summary>
        /// This method will write to a file if exception occurs
        /// </summary>
        private void WriteToLog(string logLine)
        {
            try
            {
                // log.txt lives in the current working directory, and each call appends one line
                // prefixed with the local time. Any I/O error is caught and only printed to the
                // console, so a logging failure does not reach the caller.
                string mydocFirmwarePath = Directory.GetCurrentDirectory();
                String filePathLog = mydocFirmwarePath + "\\log.txt";
                using (StreamWriter w = File.AppendText(filePathLog))
                {
                    w.WriteLine(DateTime.Now.ToString() + " " + logLine);
                    w.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        #endregion

        #region
        // this method get request USB Hardware Notification on this wpf form
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from this point, which is why registration happens
            // here. The hook is added before registering so the first device messages already
            // reach HwndHandler, and stopWatcher ends the registration when the window closes.
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source != null)
            {
                var handle = source.Handle;
                source.AddHook(HwndHandler);
                UsbNotification.RegisterUsbDeviceNotification(handle);
            }
        }

        private IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            // Only WM_DEVICECHANGE with the arrival or remove-complete code does work; every other
            // wparam code falls through the switch unchanged.
            if (msg == WmDevicechange)
            {
                switch ((int)wparam)
                {
                    case WmDeviceremovecomplete:
                        Usb_DeviceRemoved();    // will detect change on both add and remove then reloads all buttons that require update
                        break;
                    case WmDevicearrival:
                        Usb_DeviceAdded();      // will detect change on both add and remove then reloads all buttons that require update
                        break;
                }
            }
            // handled stays false so WPF and any other hooks still process every message,
            // including the device changes handled above.
            handled = false;
            return IntPtr.Zero;
        }

        #endregion
    }
}
