/*
 * Checks a connected device's firmware, bootloader and bootloader-updater versions against a
 * release web service, downloads any newer files into a per-product release folder, and then
 * flashes them in order through the bootloader. checkForUpdate_runCheck queries the service,
 * stores the downloaded file names and an UpdateFWOnly flag in the exe's app settings, and writes
 * a dated .C4RADupdate file whose first line is the release folder. updateFirmware reads that
 * first line, from a picked or a given file, into initialDir. It checks the stored names against
 * the files on disk, switches the device into bootloader mode and starts the first flash.
 * flashCompleteCallback and startNextUpdateTimer_Tick then chain the remaining steps through
 * nextUpdateStep until it reaches None.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Net;
using System.Windows.Input;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Microsoft.Win32;
using SwiProLib;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs the whole check-and-download pass and reports the outcome in a checkResults. With
        /// alertOverRide true, most dialogs are skipped and the method goes on into downloading
        /// without asking. It returns early at each user "No", at each error and when nothing is
        /// newer. Everything after the bootloader switch sits in one try, so any exception
        /// (network, a missing JSON key, a failed folder check) ends in the catch at the bottom
        /// with Error_DownloadFiles.
        /// </summary>
        public checkResults checkForUpdate_runCheck(bool alertOverRide)
        {
            checkResults cr = new checkResults();
            // cr.counter is set only here, to 1, for silent runs; updateFirmware's counter
            // parameter uses 1 to mean "use the supplied .C4RADupdate path" instead of asking the
            // user to browse.
            if (alertOverRide) cr.counter = 1;
            // Defaults are no flash requested, no path, no update and no error; an early return
            // leaves each of these unless the path it takes overwrites it.
            cr.runUpdateFW = false;
            cr.updateFilePath = "";
            cr.updateFound = false;
            cr.error = "";
            
            WriteToLog("in Check for Update method.");
            updateLabel(lbl_CheckForUpdate, "");
            string CpxUpddirectory = null;
            string firmwareDir = null;
            string firmwarename = null;
            string CpxUpdBLU = null;
            string version = null;
            string update_filepath = null;
            // b, d and s track the bootloader updater, bootloader and firmware through three sets
            // of values: "none" (not offered), then DOWNLOADED/NOTDOWNLOADED after comparing with
            // the stored name, then SUCCESS/FAIL/NONE after the download pass.
            string s = "none";
            string d = "none";
            string b = "none";
            string bootloaderName = null;
            string[] version2 = null;
            string Firmware = null, Bootloader = null, Bootloader_Updater = null, Firmware_URL = null, Firmware_FileName = null, Bootloader_URL = null, Bootloader_FileName = null, Bootloader_Updater_FileName = null, Bootloader_Updater_URL = null;


            StreamWriter file;

            // Two views of the settings are used: appSettings is the cached section used to look
            // up stored file names, while config and settings below are the editable copy that
            // config.Save writes back; RefreshSection after each save makes the cached view see
            // the new values.
            System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;

            // The / in "M/d/yyyy" is the culture's date separator, so Replace turns it into
            // underscores only when that separator is a slash; month 3, day 7 then gives "3_7_"
            // followed by the year, which goes into the .C4RADupdate file name.
            string logDate = DateTime.Now.ToString("M/d/yyyy").Replace('/', '_');
            string release = "";
            bool updateFWOnly = false;
            // prodLabel prefixes every settings key this method touches: a label P gives the keys
            // PFM, PBL, PBLU and PUpdateFWOnly, which keeps products apart in one config file.
            string prodLabel = getProductLabel();

            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;


            //------------------------------
            //check for device and put in bootloader if device is found
            if (SwiC4RADBtldr.isDeviceConnected())
            {
                try
                {
                    Console.WriteLine("in Usb_DeviceAdded.  SwiC4RADBtldr..");
                    // A device found in bootloader mode is started with runDevice(0) first; if
                    // that throws, the user is asked to replug and the check ends with an error
                    // result.
                    SwiC4RADBtldr.runDevice(0);
                }
                catch (Exception btldrE)
                {
                    WriteToLog("Check For Update. Switching to Bootloader Mode: " + btldrE.Message);
                    showMessage_bw(("There was a problem connecting to your device. Please replug in the device and try again."), (string)Application.Current.Resources["txt_OK"]);
                    cr.error = "error: There was a problem connecting to your device. Please replug in the device and try again.";
                    return cr;
                }
                // Waits one second after runDevice before the SwiC4RAD queries below.
                Thread.Sleep(1000);
            }
            //------------------------------

            try
            {
                // Everything else needs the device in normal mode; when it is absent, the else at
                // the bottom clears the labels and cr comes back with its defaults.
                if (SwiC4RAD.isConnected())
                {
                    // StartBackgroundWorkerThread is called before each query: once for the
                    // product version and again for the bootloader versions.
                    SwiC4RAD.StartBackgroundWorkerThread();
                    version = SwiC4RAD.getProductVersion();

                    SwiC4RAD.StartBackgroundWorkerThread();                    
                    version2 = SwiC4RAD.getBootloaderVersions();
                    // Goes on when either version is known, meaning a firmware version other than
                    // "0.0" or a non-null first bootloader entry. A null version2 makes the
                    // indexing throw, and the outer catch reports it. When both versions are
                    // unknown, nothing more happens and cr returns its defaults.
                    if (version != "0.0" || (version2[0] != null))
                    {
                        updateLabel(lbl_UpdateProdName, prodLabel);
                        updateLabel(lbl_UpdateFWVersion, version);
                        updateLabel(lbl_UpdateBLVersion, version2[0]);

                        // The reachability test uses the same release query that is downloaded
                        // next; it carries the current firmware version, the product label and the
                        // first bootloader version.
                        if (CheckForInternetConnection(globalWebPage + @"releases1&firmware=" + version + "&product=" + prodLabel + "&bootloader=" + version2[0]))
                        {
                            //run A WEB CALL in C# to get this file and deserialize it.  must have script
                            //reference.  https://msdn.microsoft.com/en-us/library/system.web.script.serialization.javascriptserializer%28v=vs.110%29.aspx
                            WebClient wc = new WebClient();
                            string webCallMsg = globalWebPage + @"releases1&firmware=" + version + "&product=" + getProductLabel() + "&bootloader=" + version2[0];
                            // The reply is expected to be a flat JSON object with string values;
                            // an empty reply is handled near the end as the server being
                            // unavailable.
                            string jsonString = wc.DownloadString(webCallMsg);
                            wc.Dispose();

                            if (jsonString != "")
                            {
                                JavaScriptSerializer serializer = new JavaScriptSerializer();
                                // The indexers below throw KeyNotFoundException when a key is
                                // absent, so the reply must carry Firmware, Bootloader,
                                // Bootloader_Updater and Release. A JSON null leaves that part's
                                // string null, and the part is then skipped everywhere below.
                                Dictionary<string, string> deserializedJsonDictionary = serializer.Deserialize<Dictionary<string, string>>(jsonString);

                                //converting json with double quotes to dictionary pairs. 
                                Firmware = deserializedJsonDictionary["Firmware"];
                                Bootloader = deserializedJsonDictionary["Bootloader"];
                                Bootloader_Updater = deserializedJsonDictionary["Bootloader_Updater"];
                                release = deserializedJsonDictionary["Release"];

                                //-----------------if Firmware exists, see if firmware exists in server.
                                if (Firmware != null)
                                {
                                    // "no update" is matched case-insensitively; any other
                                    // non-null text means an update, and its file name and URL
                                    // keys must then be present. result_FW, result_BL and
                                    // result_BLUB are not locals and are assigned only when their
                                    // JSON value is non-null.
                                    if (Firmware.ToLower() == "no update")
                                        result_FW = false;

                                    else
                                    {
                                        //convert from json format and grab arrays. 
                                        Firmware_FileName = deserializedJsonDictionary["Firmware_FileName"];
                                        Firmware_URL = deserializedJsonDictionary["Firmware_Url"];

                                        result_FW = true;
                                    }
                                }
                                //-----------------if Firmware exists, see if firmware exists in server.


                                //-----------------if Bootloader exists, see if bl exists in server.                                
                                if (Bootloader != null)
                                {
                                    if (Bootloader.ToLower() == "no update")
                                    {
                                        // A bootloader with nothing new marks the package as
                                        // firmware-only, and so does a bootloader updater with
                                        // nothing new. updateFWOnly stays false only when neither
                                        // reports "no update"; updateFirmware then plans the
                                        // three-step chain.
                                        updateFWOnly = true;
                                        result_BL = false;
                                    }
                                    else
                                    {
                                        //convert from json format and grab arrays. 
                                        Bootloader_FileName = deserializedJsonDictionary["Bootloader_FileName"];
                                        Bootloader_URL = deserializedJsonDictionary["Bootloader_URL"];

                                        result_BL = true;
                                    }
                                }
                                //-----------------if Bootloader exists, see if firmware exists in server.


                                //-----------------if Bootloader_Updater exists, see if firmware exists in server.                                
                                if (Bootloader_Updater != null)
                                {
                                    if (Bootloader_Updater.ToLower() == "no update")
                                    {
                                        updateFWOnly = true;
                                        result_BLUB = false;
                                    }

                                    else
                                    {
                                        //convert from json format and grab arrays. 
                                        Bootloader_Updater_FileName = deserializedJsonDictionary["Bootloader_Updater_FileName"];
                                        Bootloader_Updater_URL = deserializedJsonDictionary["Bootloader_Updater_Url"];

                                        result_BLUB = true;
                                    }
                                }
                                //-----------------if Bootloader_Updater exists, see if firmware exists in server.



                                //---save update firmwareonly setting, if setting updatefw only is null in app.config, add it, else it it exists just change it. 
                                if (settings[prodLabel + "UpdateFWOnly"] == null)
                                    settings.Add(prodLabel + "UpdateFWOnly", updateFWOnly.ToString().ToLower());
                                else
                                    settings[prodLabel + "UpdateFWOnly"].Value = updateFWOnly.ToString().ToLower();

                                // The UpdateFWOnly value set just above changes only the in-memory
                                // settings; it reaches the file when a later download calls
                                // config.Save. Any one of the three flags makes this an update.
                                if (result_FW || result_BLUB || result_BL)
                                {
                                    result = "UPDATE";
                                    updateLabel(lbl_CheckForUpdate, (string)Application.Current.Resources["Message_SoftwareUpdateFound"]);
                                    // Every path past this point treats the check as having found
                                    // an update.
                                    cr.updateFound = true;
                                }


                                else
                                {
                                    result = "NOUPDATE";
                                    updateLabel(lbl_CheckForUpdate, (string)Application.Current.Resources["Message_SoftwareUptoDate"]);
                                    bool result2 = false;
                                    // The Yes/No dialog is raised through Dispatcher.Invoke, and
                                    // result2 is captured in the delegate; Invoke runs
                                    // synchronously, so result2 is set before it is tested.
                                    // Choosing Yes shows the same message again with an OK button.
                                    Dispatcher.Invoke(delegate { result2 = showMessage2_bw(((string)Application.Current.Resources["Message_SoftwareUptoDate"]), (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"]); });
                                    
                                    if (result2) showMessage_bw(((string)Application.Current.Resources["Message_SoftwareUptoDate"]), (string)Application.Current.Resources["txt_OK"]);

                                    cr.updateFound = false;
                                    return cr;
                                }


                                // result is also not a local; it is always "UPDATE" here, because
                                // the other branch returns.
                                if (result.Equals("UPDATE"))
                                {
                                    if (result_BLUB)
                                    {
                                        // An offered part counts as DOWNLOADED when the server's
                                        // file name equals the name stored by an earlier
                                        // successful download. A missing key becomes "Not Found".
                                        // Only names are compared, not whether the file is still
                                        // on disk.
                                        CpxUpdBLU = appSettings[prodLabel + "BLU"] ?? "Not Found";
                                        if (Bootloader_Updater_FileName.Equals(CpxUpdBLU)) b = "DOWNLOADED";
                                        else b = "NOTDOWNLOADED";
                                    }

                                    if (result_BL)
                                    {
                                        bootloaderName = appSettings[prodLabel + "BL"] ?? "Not Found";
                                        if (Bootloader_FileName.Equals(bootloaderName)) d = "DOWNLOADED";
                                        else d = "NOTDOWNLOADED";
                                    }

                                    if (result_FW)
                                    {
                                        firmwarename = appSettings[prodLabel + "FM"] ?? "Not Found";
                                        if (Firmware_FileName.Equals(firmwarename)) s = "DOWNLOADED";
                                        else s = "NOTDOWNLOADED";
                                    }
                                }

                                // No new download is needed when all three parts are offered and
                                // already recorded, or when only firmware is offered and recorded.
                                // Example: updater and bootloader both "No Update" and firmware
                                // "fw2.bin" already stored as PFM give b = "none", d = "none" and
                                // s = "DOWNLOADED", so this branch is taken. With alertOverRide
                                // set, neither inner branch acts and execution falls through to
                                // the download pass, which reuses files already present.
                                if ((b.Equals("DOWNLOADED") && d.Equals("DOWNLOADED") && s.Equals("DOWNLOADED")) || 
                                    (b.Equals("none") && d.Equals("none") && s.Equals("DOWNLOADED")))
                                {
                                    // The device is still connected, so the user is asked to flash
                                    // now; Yes sets runUpdateFW, and either answer returns without
                                    // downloading again.
                                    if (SwiC4RAD.isConnected())
                                    {
                                        if (!alertOverRide)
                                        {
                                            bool result2 = showMessage2_bw(((string)Application.Current.Resources["Message_UpdateNow"]), (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"]);

                                            if (result2)
                                            {
                                                cr.runUpdateFW = true;
                                                return cr;
                                            }
                                            return cr;
                                        }
                                    }
                                    else
                                    {
                                        // The device has gone, so the user is told the files are
                                        // already downloaded and is then offered the update
                                        // anyway; the answer only sets runUpdateFW.
                                        if (!alertOverRide)
                                        {
                                            bool result3 = showMessage_bw(((string)Application.Current.Resources["Message_AlreadyDownloadedUpdate"]), (string)Application.Current.Resources["txt_OK"]);

                                            bool result2 = showMessage2_bw(((string)Application.Current.Resources["Message_AlreadyDownloadedUpdateNow"]), (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"]);

                                            if (result2)
                                            {
                                                cr.runUpdateFW = true;
                                                return cr;
                                            }
                                            return cr;
                                        }
                                    }
                                }

                                else
                                {
                                    // At least one offered file is not recorded yet; an
                                    // interactive run must accept before anything is downloaded,
                                    // while a silent run goes straight on.
                                    if (!alertOverRide)
                                    {
                                        updateLabel(lbl_CheckForUpdate, "Update Found");
                                        cr.updateFound = true;

                                        bool result2 = showMessage2_bw(((string)Application.Current.Resources["Message_FirmwareUpdateAvailable"]), (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"]);
                                        if (!result2)
                                        {
                                            return cr;
                                        }
                                    }
                                }

                                //assuming user accepts update. 
                                update_filepath = getProductLabel() + @"\" + release.Trim(); //assuming bootloader update first

                                string directory = System.IO.Directory.GetCurrentDirectory();
                                string firmwarepath = getFirmwareDirectory();
                                string releaseDir = firmwarepath + @"\" + update_filepath + @"\";
                                // release comes from the server, so the resolved folder must stay
                                // under the firmware directory. With firmwarepath C:\FW, label P
                                // and release "2.1", the folder is C:\FW\P\2.1\ and passes. A
                                // release of "..\..\X" resolves to C:\X\ and throws, which ends in
                                // the outer catch before any download.
                                if (!isInsideFolder(firmwarepath + @"\", releaseDir))
                                    throw new IOException("Release folder is outside the firmware directory: " + release);
                                // firmwareDir always ends in a backslash; the downloads below
                                // append file names to it directly, and updateFirmware's
                                // firmware-only path does the same with the copy it reads back.
                                firmwareDir = releaseDir;
                                Console.WriteLine("FirwmareDirect = " + firmwareDir);
                                if (!Directory.Exists(firmwareDir))
                                    Directory.CreateDirectory(firmwareDir);

                                
                                try
                                {
                                    //create a file in resource folder with the firmware path 
                                    string outputFilenameUSB = directory + @"\Resources\" + (string)Application.Current.Resources["Device2"] + "_firmwarepath.txt";
                                    string updateFilenameUSB = directory + @"\Resources\" + (string)Application.Current.Resources["Device1"] + "_firmwarepath.txt";
                                    string CpxUpdateFirmwarepath = firmwarepath;
                                    // cr.updateFilePath receives the firmware directory before
                                    // \Files\ is appended; a successful download later replaces it
                                    // with the .C4RADupdate path.
                                    cr.updateFilePath = CpxUpdateFirmwarepath;

                                    Console.WriteLine("CpxUpdatefirmwarepath = " + CpxUpdateFirmwarepath);
                                    // The test is a lower-case substring match on "\files", so a
                                    // path containing that segment anywhere is left unchanged.
                                    // Creating this folder here also lets the firmware-only branch
                                    // below create its .C4RADupdate file without making the Files
                                    // folder itself.
                                    if (!CpxUpdateFirmwarepath.ToLower().Contains(@"\files"))
                                        CpxUpdateFirmwarepath += @"\Files\";



                                    Console.WriteLine("CpxUpdatefirmwarepath after \\files ext added = " + CpxUpdateFirmwarepath);
                                    if (!Directory.Exists(CpxUpdateFirmwarepath))
                                        Directory.CreateDirectory(CpxUpdateFirmwarepath);
                                    if (getProductLabel() == (string)Application.Current.Resources["Device2"])
                                    {
                                        using (FileStream fs = File.Create(outputFilenameUSB))
                                        {
                                            // UTF8Encoding(true) affects only GetPreamble;
                                            // GetBytes returns the bare text, so the file holds
                                            // just the path, with no byte-order mark and no
                                            // newline. File.Create overwrites any earlier file.
                                            byte[] title = new System.Text.UTF8Encoding(true).GetBytes(CpxUpdateFirmwarepath);
                                            fs.Write(title, 0, title.Length);
                                        }
                                    }

                                    if (getProductLabel() == (string)Application.Current.Resources["Device1"])
                                    {
                                        using (FileStream fs = File.Create(updateFilenameUSB))
                                        {
                                            byte[] title = new System.Text.UTF8Encoding(true).GetBytes(CpxUpdateFirmwarepath);
                                            fs.Write(title, 0, title.Length);
                                        }
                                    }
                                }
                                catch (Exception eUSB)
                                {
                                    // A failure while writing the path file ends the update with a
                                    // cleared result, before anything is downloaded.
                                    Console.WriteLine(eUSB.ToString());
                                    cr.updateFound = false;
                                    cr.updateFilePath = "";
                                    cr.error = "error: " + eUSB.ToString();
                                    cr.runUpdateFW = false;
                                    return cr;
                                }

                                // The three download blocks run in order: updater, bootloader,
                                // firmware. Each runs only when its JSON value is non-null and not
                                // exactly "No Update", and this comparison is case-sensitive. A
                                // file of the same name already in firmwareDir is reused without
                                // downloading.
                                if (Bootloader_Updater != null)
                                {
                                    //download files button start
                                    if (!Bootloader_Updater.Equals("No Update"))
                                    {
                                        try
                                        {
                                            if (firmwareDir != null) if (!Directory.Exists(firmwareDir)) Directory.CreateDirectory(firmwareDir);
                                            Console.WriteLine("firmwareDir BU download. firmwareDir = " + firmwareDir);
                                            if (!isInsideFolder(firmwareDir, firmwareDir + Bootloader_Updater_FileName))
                                                throw new IOException("Bootloader updater file name is outside the release folder.");
                                            if (!System.IO.File.Exists(firmwareDir + Bootloader_Updater_FileName))
                                            {
                                                using (WebClient c = new WebClient())
                                                {
                                                    c.DownloadFile(Bootloader_Updater_URL, firmwareDir + Bootloader_Updater_FileName);
                                                }
                                            }
                                            // The stored name is what the DOWNLOADED test compares
                                            // against on the next check, and what updateFirmware
                                            // joins with the release folder to find the file.
                                            if (settings[prodLabel + "BLU"] == null)
                                                settings.Add(prodLabel + "BLU", Bootloader_Updater_FileName);
                                            else settings[prodLabel + "BLU"].Value = Bootloader_Updater_FileName;
                                            // Save writes every modified setting, including the
                                            // UpdateFWOnly value set earlier. RefreshSection makes
                                            // ConfigurationManager.AppSettings, which
                                            // updateFirmware reads, see the new names without a
                                            // restart.
                                            config.Save(ConfigurationSaveMode.Modified);
                                            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
                                            b = "SUCCESS";
                                        }
                                        catch (Exception)
                                        {
                                            // Any failure deletes the whole release folder,
                                            // including files fetched by an earlier block; the
                                            // later blocks recreate the folder because each checks
                                            // Directory.Exists first.
                                            b = "FAIL";
                                            Directory.Delete(firmwareDir, true);
                                        }
                                    }
                                    else b = "NONE";
                                }

                                if (Bootloader != null)
                                {
                                    if (!Bootloader.Equals("No Update"))
                                    {
                                        try
                                        {
                                            if (firmwareDir != null) if (!Directory.Exists(firmwareDir)) Directory.CreateDirectory(firmwareDir);
                                            // The bootloader file name must stay inside the
                                            // release folder, by the same rule as the updater
                                            // file.
                                            if (!isInsideFolder(firmwareDir, firmwareDir + Bootloader_FileName))
                                                throw new IOException("Bootloader file name is outside the release folder.");
                                            if (!System.IO.File.Exists(firmwareDir + Bootloader_FileName))
                                            {
                                                using (WebClient c = new WebClient())
                                                {
                                                    c.DownloadFile(Bootloader_URL, firmwareDir + Bootloader_FileName);
                                                }
                                            }
                                            if (settings[prodLabel + "BL"] == null)
                                                settings.Add(prodLabel + "BL", Bootloader_FileName);
                                            else settings[prodLabel + "BL"].Value = Bootloader_FileName;
                                            config.Save(ConfigurationSaveMode.Modified);
                                            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
                                            d = "SUCCESS";
                                        }
                                        catch (Exception e)
                                        {
                                            // The bootloader is marked FAIL and the release folder
                                            // is removed with all its files.
                                            d = "FAIL";
                                            Directory.Delete(firmwareDir, true);
                                        }
                                    }
                                    else d = "NONE";
                                }

                                if (Firmware != null)
                                {
                                    if (!Firmware.Equals("No Update"))
                                    {
                                        try
                                        {
                                            if (firmwareDir != null) if (!Directory.Exists(firmwareDir)) Directory.CreateDirectory(firmwareDir);
                                            // The firmware file name is confined to the release
                                            // folder by the same rule.
                                            if (!isInsideFolder(firmwareDir, firmwareDir + Firmware_FileName))
                                                throw new IOException("Firmware file name is outside the release folder.");
                                            if (!System.IO.File.Exists(firmwareDir + Firmware_FileName))
                                            {
                                                using (WebClient c = new WebClient())
                                                {
                                                    c.DownloadFile(Firmware_URL, firmwareDir + Firmware_FileName);
                                                }
                                            }
                                            if (settings[prodLabel + "FM"] == null)
                                                settings.Add(prodLabel + "FM", Firmware_FileName);
                                            else settings[prodLabel + "FM"].Value = Firmware_FileName;
                                            config.Save(ConfigurationSaveMode.Modified);
                                            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
                                            s = "SUCCESS";
                                        }
                                        catch (Exception e)
                                        {
                                            // The firmware is marked FAIL and the release folder
                                            // is removed with all its files.
                                            s = "FAIL";
                                            Directory.Delete(firmwareDir, true);
                                        }
                                    }
                                    else s = "NONE";
                                }
                                Console.WriteLine("BU Download: " + b + " BL Download " + d + "FW Download " + s);
                                // The three-part package is written only when all three JSON
                                // values are present and none is "No Update"; otherwise the
                                // firmware-only branch handles a firmware update. When neither
                                // case holds, for example when only a bootloader is offered, no
                                // .C4RADupdate file is written, and cr keeps updateFound true with
                                // the firmware directory as its path.
                                if (Bootloader_Updater != null &&
                                    (!Bootloader_Updater.Equals("No Update") && Bootloader != null &&
                                    (!Bootloader.Equals("No Update") && Firmware != null &&
                                    (!Firmware.Equals("No Update")))))
                                {

                                    // All three parts must have downloaded or been found on disk;
                                    // a single FAIL leads to the error branch.
                                    if (b.Equals("SUCCESS") && d.Equals("SUCCESS") && s.Equals("SUCCESS"))
                                    {
                                        CpxUpddirectory = firmwarepath;
                                        Console.WriteLine("Update CpxUpddirectory = " + CpxUpddirectory);
                                        if(!CpxUpddirectory.ToLower().Contains(@"\files"))
                                            CpxUpddirectory = firmwarepath + @"\Files";
                                        
                                        //if folder doesnt exist, create it.
                                        if (!Directory.Exists(CpxUpddirectory))
                                            Directory.CreateDirectory(CpxUpddirectory);

                                        //now make the update file path.
                                        update_filepath = "";

                                        // Example: a Device1 resource of X on month 3, day 7 gives
                                        // X_3_7_<year>.C4RADupdate in the Files folder. A second
                                        // run on the same day overwrites it.
                                        update_filepath = CpxUpddirectory + @"\" + (string)Application.Current.Resources["Device1"] + "_" + logDate + ".C4RADupdate";
                                        cr.updateFilePath = update_filepath;
                                        // Create-and-close makes the file exist; the StreamWriter
                                        // with append false then replaces its content with a
                                        // single line, the release folder, which updateFirmware
                                        // reads back as initialDir.
                                        System.IO.File.Create(update_filepath).Close();

                                        file = new StreamWriter(update_filepath, false);
                                        file.WriteLine(firmwareDir);
                                        file.Close();




                                        if (settings[prodLabel + "UpdateFWOnly"] == null)
                                            settings.Add(prodLabel + "UpdateFWOnly", updateFWOnly.ToString().ToLower());
                                        else
                                            settings[prodLabel + "UpdateFWOnly"].Value = updateFWOnly.ToString().ToLower();

                                        //download files button end
                                        if (!alertOverRide)
                                        {
                                            // Interactive runs ask whether to flash now and
                                            // return. Silent runs fall through to the final
                                            // return, with updateFilePath pointing at the new file
                                            // and runUpdateFW false.
                                            bool result2 = showMessage2_bw(((string)Application.Current.Resources["Success_DownloadedFilesUpdateNow"]), (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"]);

                                            if (result2)
                                            {
                                                cr.runUpdateFW = true;
                                                return cr;
                                            }
                                            cr.runUpdateFW = false;
                                            return cr;
                                        }
                                    }

                                    else
                                    {
                                        // A part failed: the error is shown and recorded, the path
                                        // is cleared and the release folder is deleted, while
                                        // updateFound stays as set earlier.
                                        showMessage_bw(((string)Application.Current.Resources["Error_DownloadFiles"]), (string)Application.Current.Resources["txt_OK"]);
                                        cr.error = (string)Application.Current.Resources["Error_DownloadFiles"];
                                        cr.updateFilePath = "";
                                        Directory.Delete(firmwareDir, true);
                                    }
                                }

                                else if (Firmware != null && !Firmware.Equals("No Update"))
                                {
                                    // Firmware-only package: only the firmware download has to
                                    // have succeeded.
                                    if (s.Equals("SUCCESS"))
                                    {
                                        if (!Directory.Exists(firmwarepath)) //if folder doesnt exist, create it.
                                            Directory.CreateDirectory(firmwarepath);
                                        
                                        update_filepath = "";
                                        // A firmware folder that already is the Files folder is used as it is.
                                        update_filepath = (firmwarepath.ToLower().Contains(@"\files") ? firmwarepath : firmwarepath + @"\Files") + @"\" + (string)Application.Current.Resources["Device1"] + "_" + logDate + ".C4RADupdate";
                                        cr.updateFilePath = update_filepath;
                                        System.IO.File.Create(update_filepath).Close();

                                        file = new StreamWriter(update_filepath, false);
                                        file.WriteLine(firmwareDir);
                                        file.Close();

                                        if (settings[prodLabel + "UpdateFWOnly"] == null)
                                            settings.Add(prodLabel + "UpdateFWOnly", updateFWOnly.ToString().ToLower());
                                        else
                                            settings[prodLabel + "UpdateFWOnly"].Value = updateFWOnly.ToString().ToLower();

                                        if (!alertOverRide)
                                        {
                                            bool result2 = showMessage2_bw(((string)Application.Current.Resources["Success_DownloadedFilesUpdateNow"]), (string)Application.Current.Resources["txt_No"], (string)Application.Current.Resources["txt_Yes"]);

                                            if (result2)
                                            {
                                                cr.runUpdateFW = true;
                                                return cr;
                                            }
                                            cr.runUpdateFW = false;
                                            return cr;
                                        }
                                    }
                                    else
                                    {
                                        // Unlike the full-package error branch, the dialog appears
                                        // only in interactive runs, and the folder is deleted only
                                        // if it still exists.
                                        if (!alertOverRide) showMessage_bw(((string)Application.Current.Resources["Error_DownloadFiles"]), (string)Application.Current.Resources["txt_OK"]);
                                        cr.updateFilePath = "";
                                        cr.error = (string)Application.Current.Resources["Error_DownloadFiles"];
                                        if (Directory.Exists(firmwareDir)) Directory.Delete(firmwareDir, true);
                                    }
                                }
                            }
                            else
                            {
                                // An empty reply counts as the server being down; a silent run
                                // reports nothing, and the final return gives cr with no error.
                                if (!alertOverRide)
                                {
                                    showMessage_bw(((string)Application.Current.Resources["Warning_ServerNotAvailable"]), (string)Application.Current.Resources["txt_OK"]);
                                    cr.updateFilePath = "";
                                    cr.error = "error: " + (string)Application.Current.Resources["Warning_ServerNotAvailable"];
                                    return cr;
                                }
                            }

                        }

                        else
                        {
                            // CheckForInternetConnection failed; as above, the dialog and the
                            // error are set only in interactive runs.
                            if (!alertOverRide)
                            {
                                showMessage_bw(((string)Application.Current.Resources["Error_NoInternet"]), (string)Application.Current.Resources["txt_OK"]);
                                cr.error = "error: " + (string)Application.Current.Resources["Error_NoInternet"];
                                return cr;
                            }
                        }
                    }
                }

                else //if device is not connected.
                {
                    // No device in normal mode: the version labels are cleared and cr returns with
                    // its defaults.
                    updateLabel(lbl_CheckForUpdate, "No Device Detected");
                    updateLabel(lbl_UpdateProdName, "");
                    updateLabel(lbl_UpdateFWVersion, "");
                    updateLabel(lbl_UpdateBLVersion, "");
                }            
            }
            catch (Exception e)
            {
                // Catch-all for the whole check. It removes a partly filled release folder;
                // Directory.Exists is false for a null firmwareDir, so an early failure deletes
                // nothing. It then re-enables the window and reports Error_DownloadFiles.
                Console.WriteLine(e.ToString());
                if (!alertOverRide)
                {
                    showMessage_bw(((string)Application.Current.Resources["Error_DownloadFiles"]), (string)Application.Current.Resources["txt_OK"]);
                }
                if (Directory.Exists(firmwareDir)) Directory.Delete(firmwareDir, true);
                isWindowEnabled(true);
                cr.updateFilePath = "";
                cr.error = "error: " + (string)Application.Current.Resources["Error_DownloadFiles"];
                return cr;
            }
            return cr;
        }

        private void redownloadUpdateFiles()
        {
            // updateFirmware calls this when the stored update files are missing; it starts a
            // fresh checkForUpdate with both flags set to true.
            checkForUpdate(true, true);
        }

        public void isWindowEnabled(bool IsEnabled)
        {
            // Sets IsEnabled through Dispatcher.Invoke so the update code can call it from any
            // thread; Invoke waits until the UI thread has applied the value.
            Dispatcher.Invoke(delegate { this.IsEnabled = IsEnabled; });
        }

        //update firmware: bootloader mode
        private void updateFirmware(int counter = 0, string cpxUpdateFilePath = null)
        {
            // Flashes an update package. With counter 0 the user picks a .C4RADupdate file; with
            // any other value cpxUpdateFilePath is read instead. The first line of that file
            // becomes initialDir. The window is disabled at once and re-enabled on each early
            // return and in the catch; after startUpdate it is left for flashCompleteCallback to
            // re-enable.
            try
            {
                WriteToLog("in Update Firmware Method.");
                isWindowEnabled(false);
                //--------------------------------
                //check for device and runDevice to put in bootloader if device is found. 
                if(SwiC4RADBtldr.isDeviceConnected())
                {
                    try
                    {
                        Console.WriteLine("in Usb_DeviceAdded.  SwiC4RADBtldr..");
                        // Same bootloader-mode handling as in the check: the device is started
                        // with runDevice(0) and given one second before SwiC4RAD is queried.
                        SwiC4RADBtldr.runDevice(0);
                    }
                    catch (Exception btldrE)
                    {
                        WriteToLog("Update Firmware. Switching to Bootloader Mode: " + btldrE.Message);
                        CustomMsg1.Show1(("There was a problem connecting to your device. Please replug in the device and try again."), (string)Application.Current.Resources["txt_OK"], this);
                        isWindowEnabled(true);
                        return;
                    }
                    Thread.Sleep(1000);
                }              

                // The update starts from the device in normal mode; without it, the user is asked
                // to connect it.
                if (!SwiC4RAD.isConnected())
                {
                    CustomMsg1.Show1((string)Application.Current.Resources["Warning_ConnectDevice"], (string)Application.Current.Resources["txt_OK"], this);
                    isWindowEnabled(true);
                    return;
                }

                // The progress bar, the tab and the cursor are changed through Dispatcher.Invoke
                // so these changes run on the UI thread.
                Dispatcher.Invoke(delegate
                {
                    bar1.Value = 0;
                    UpdateControlPro.IsSelected = true;
                });

                updateLabel(updateControlProLabel3, "");
                UpdateControlPRO = true;
                updateLabel(updateControlProLabel3, "Starting Update...");

                Dispatcher.Invoke(delegate
                {
                    lblwarning.Text = "";
                    // The warning is built as a bold "WARNING:" run followed by plain text;
                    // clearing Text first removes any inlines left from an earlier run.
                    Run warningRun = new Run("WARNING:");
                    warningRun.FontWeight = FontWeights.Bold;
                    lblwarning.Inlines.Add(warningRun);
                    lblwarning.Inlines.Add(" Do not unplug your device.");
                    this.Cursor = Cursors.Wait;
                });

                string updateFile = null;
                String prodLabel = getProductLabel();

                if (counter == 0)
                {
                    //ask to browse to file path with firmware files in it, should be in a folder labeled by year/updates
                    string directory = System.IO.Directory.GetCurrentDirectory();
                    string firmwarepath = getFirmwareDirectory();
                    Console.WriteLine("Update setfirmwarePath = " + firmwarepath);
                    // Uses the same "\files" substring rule as the check, so the dialog opens in
                    // the folder where .C4RADupdate files are written.
                    if (!firmwarepath.ToLower().Contains(@"\files"))
                        firmwarepath = getFirmwareDirectory() + @"\Files";
                    Console.WriteLine("Now Update setfirmwarePath = " + firmwarepath);

                    OpenFileDialog openFileDialog1 = new OpenFileDialog();
                    openFileDialog1.Filter = (string)Application.Current.Resources["txt_UpdateFileType"] + " Update Files (*.C4RADupdate)|*.C4RADupdate";
                    if (firmwarepath == null)
                    {
                        openFileDialog1.InitialDirectory = directory + @"\Firmware\Files";
                    }
                    else if (Directory.Exists(firmwarepath))
                    {
                        openFileDialog1.InitialDirectory = firmwarepath;
                    }

                    // If the Files folder does not exist, the dialog keeps its default start
                    // folder. RestoreDirectory puts the process's current directory back after the
                    // dialog closes, which matters because Directory.GetCurrentDirectory is used
                    // to build paths.
                    openFileDialog1.RestoreDirectory = true;
                    if (openFileDialog1.ShowDialog() == true)
                    {
                        updateFile = openFileDialog1.FileName;
                        StreamReader reader = new StreamReader(updateFile);
                        // Only the first line is read; it is the release folder written by
                        // checkForUpdate_runCheck, kept in the initialDir field for the file paths
                        // built in the switch below.
                        initialDir = reader.ReadLine();
                        reader.Close();
                    }
                    else
                    {
                        // Cancelling restarts the device with runDevice(0), marks the update as
                        // cancelled and returns to the update screen before the window is
                        // re-enabled.
                        CustomMsg1.Show1((string)Application.Current.Resources["Message_UpdateCanceled"], (string)Application.Current.Resources["txt_OK"], this);
                        SwiC4RADBtldr.runDevice(0);
                        UpdateControlPRO = false;
                        UpdateCancelorComplete = true;
                        showUpdateScreen();
                        Thread.Sleep(200);
                        isWindowEnabled(true);
                        return;
                    }

                }
                else
                {
                    updateFile = cpxUpdateFilePath;
                    StreamReader reader = new StreamReader(updateFile);
                    initialDir = reader.ReadLine();
                    reader.Close();
                }

                //make sure firmware directory exists
                DirectoryInfo updateDirectory = new DirectoryInfo(initialDir); //if it does, check if files in update log file exist.
                // Reads the cached settings, which RefreshSection updated after each download, so
                // names stored earlier in this session are visible.
                System.Collections.Specialized.NameValueCollection appSettings = ConfigurationManager.AppSettings;
                prodLabel = getProductLabel();

                // UpdateFWOnly sets the plan: "true" means one firmware step, and any other value,
                // including "false" and a missing key, means the three-step updater, bootloader
                // and firmware chain.
                String CpxUpdFWaloneUpdate = appSettings[prodLabel + "UpdateFWOnly"] ?? "Not Found";

                int updateCount = 0;
                if (CpxUpdFWaloneUpdate == "true" && CpxUpdFWaloneUpdate != "Not Found") updateCount = 1;
                else updateCount = 3;

                String firmwarename = appSettings[prodLabel + "FM"] ?? "Not Found";
                String bootloaderName = appSettings[prodLabel + "BL"] ?? "Not Found";
                String bootloaderUpdaterName = appSettings[prodLabel + "BLU"] ?? "Not Found";

                //if bootloader and bootloader updater are in file, means the system is downloaded. 
                int update_existing_files = 0;
                // Decides whether the package on disk is complete. For "true", a missing PFM key
                // or firmware file marks it incomplete; a missing UpdateFWOnly key always does;
                // for "false", any missing key or file does. In the "false" test the names are
                // appended without a separator, which relies on initialDir ending in a backslash,
                // as checkForUpdate_runCheck writes it.
                if (CpxUpdFWaloneUpdate == "true" && (firmwarename == "Not Found" || !System.IO.File.Exists(updateDirectory + @"\" + firmwarename)))
                {
                    update_existing_files = 1;
                }
                else if (CpxUpdFWaloneUpdate == "Not Found")
                {
                    update_existing_files = 1;
                }
                else if (CpxUpdFWaloneUpdate == "false" && (firmwarename == "Not Found" || bootloaderName == "Not Found" ||
                     bootloaderUpdaterName == "Not Found" || !System.IO.File.Exists(updateDirectory + firmwarename) ||
                     !System.IO.File.Exists(updateDirectory + bootloaderName) ||
                     !System.IO.File.Exists(updateDirectory + bootloaderUpdaterName)))
                {
                    update_existing_files = 1;
                }


                //if file doesnt exist, automatically download the corresponding file
                if (update_existing_files == 1)
                {
                    // With a supplied update file (counter 1), missing files are only reported.
                    // After a browse, or with any other counter, the files are fetched again
                    // through redownloadUpdateFiles and this call ends.
                    if (counter == 1) //if direct browse to update, alert with message this is not  a direct browse.
                    {
                        CustomMsg1.Show1((string)Application.Current.Resources["Error_UpdateFilesNotFound"], (string)Application.Current.Resources["txt_OK"], this);
                        isWindowEnabled(true);
                        return;
                    }
                    else
                    {
                        redownloadUpdateFiles(); //redownload, if counter is set to 0, recall updateFirmware again through checkforupdate command.
                        isWindowEnabled(true);
                        return;
                    }
                }

                Dispatcher.Invoke(delegate
                {
                    UpdateControlPro.IsSelected = true;
                    this.Cursor = Cursors.Wait;
                });
                
                UpdateControlPRO = true;
                //-------------------------------
                //if UI device is still connected, runDevice in bootloader mode and run while loop to wait until bootloader device appears in removable drive. 
                if (SwiC4RAD.isConnected())
                {
                    Console.WriteLine("UpdateFirmware: Switching to bootloader mode");
                    SwiC4RAD.StartBackgroundWorkerThread();
                    SwiC4RAD.JumpToBootloader();

                    // After the jump request, the loop polls for the bootloader device for up to
                    // 5000 passes of Thread.Sleep(1), so at least about five seconds. Every 250th
                    // pass calls deviceChange, 20 times in all, and the loop stops as soon as the
                    // device appears.
                    for (int i = 1; i <= 5000; i++)
                    {
                        if (SwiC4RADBtldr.isDeviceConnected())
                        {
                            break;
                        }
                        if (i % 250 == 0)
                        {
                            SwiC4RADBtldr.deviceChange();
                        }

                        Thread.Sleep(1);
                    }
                }

                // Without a bootloader device, because the jump did not happen or no device was
                // present, the update stops here and the window is re-enabled.
                if (!SwiC4RADBtldr.isDeviceConnected())
                {
                    Console.WriteLine("UpdateFirmware: Device did not switch to bootloader mode. Exiting update");
                    isWindowEnabled(true);
                    return;
                }
                //-------------------------------            

                UpdateStep startingStep = UpdateStep.None;
                string startingFirmwareFile = null;
                // NextStep is used for some of the bootloader and firmware updates that require two steps

                SwiC4RADBtldr.setFlashProgressCallback(new Bootloader.ProgressUpdater(workerThread_ProgressChanged));
                // Progress reports go to workerThread_ProgressChanged, and each finished flash
                // goes to flashCompleteCallback, which drives the next step; both are registered
                // before the first flash starts.
                SwiC4RADBtldr.setFlashCompleteCallback(new Bootloader.FlashComplete(flashCompleteCallback));

                // The bootloader device is checked again after the callbacks are registered; if it
                // has dropped away, the label reports a bad connection.
                if (!SwiC4RADBtldr.isDeviceConnected())
                {
                    Console.WriteLine("UpdateFirmware: No devices connected");
                    updateLabel(updateControlProLabel3, " " + (string)Application.Current.Resources["Message_BoardIsNotConnectedProperly"]);
                    isWindowEnabled(true);
                    return;
                }

                //if the new full package version {bootloader update, new bootloader, firmware}
                switch (updateCount)
                {
                    // Full package: all three paths are built with an explicit backslash, and the
                    // chain starts at the bootloader updater. nextUpdateStep holds the step being
                    // flashed, and flashCompleteCallback moves it on to Bootloader and then
                    // Firmware, giving the three flashes counted in NumberOfUpdates.
                    case 3:

                        bootloaderUpdaterFileName = initialDir + @"\" + bootloaderUpdaterName;
                        bootloaderFileName = initialDir + @"\" + bootloaderName;
                        firmwareUpdateFileName = initialDir + @"\" + firmwarename;
                        
                        startingFirmwareFile = bootloaderUpdaterFileName;
                        nextUpdateStep = UpdateStep.BootloaderUpdater;
                        startingStep = UpdateStep.BootloaderUpdater;
                        NumberOfUpdates = 3;

                        break;

                    case 1:
                        // Firmware only: the name is appended straight to initialDir, which ends
                        // in a backslash. nextUpdateStep None makes the first completion finish
                        // the update.
                        firmwareUpdateFileName = initialDir + firmwarename;
                        startingFirmwareFile = firmwareUpdateFileName;
                        nextUpdateStep = UpdateStep.None;
                        startingStep = UpdateStep.Firmware;
                        NumberOfUpdates = 1;
                        break;

                    default:
                        NumberOfUpdates = 1;
                        isWindowEnabled(true);
                        return;

                }

                Console.WriteLine("Starting overall update process");
                // Starts the first flash; the rest continues in the callbacks.
                startUpdate(startingStep);





            }
            catch (Exception e)
            {
                // Any exception while preparing shows a generic dialog, logs the details, returns
                // to the update screen and re-enables the window.
                CustomMsg1.Show1("There was an issue with the update. Check the log for more information.", "OK", this);
                Console.WriteLine(e.ToString());
                WriteToLog("Error Updating: " + e.ToString());
                showUpdateScreen();
                isWindowEnabled(true);
            }
        }
        //flash complete
        private void flashCompleteCallback()
        {
            // Runs when a flash finishes; nextUpdateStep names the step that has just completed.
            // For a full package, after the updater it becomes Bootloader and the timer starts
            // that step; after the bootloader it becomes Firmware; after the firmware it becomes
            // None and the update is marked done. A firmware-only update holds None from the start
            // and goes straight to the final block.
            Console.WriteLine("FlashCompletedCallback: Flash complete.");
            if (nextUpdateStep != UpdateStep.None)
            {
                switch (nextUpdateStep)
                {
                    case UpdateStep.BootloaderUpdater:
                        Console.WriteLine("FlashCompletedCallback: Changed to bootloader step");
                        nextUpdateStep = UpdateStep.Bootloader;
                        // The next flash is not started here; startNextUpdateTimer_Tick starts it
                        // when the timer fires.
                        startNextUpdateTimer.Enabled = true;
                        
                        break;
                    case UpdateStep.Bootloader:
                        Console.WriteLine("FlashCompletedCallback: Changed to firmware step");
                        nextUpdateStep = UpdateStep.Firmware;

                        startNextUpdateTimer.Enabled = true;
                        break;
                    // Firmware, or any other value, ends the chain; the None block below then sets
                    // the done state again and clears the warning.
                    case UpdateStep.Firmware:
                    default:
                        Console.WriteLine("FlashCompletedCallback: Changed to none step");
                        updateLabel(updateControlProLabel3, (string)Application.Current.Resources["txt_Done"]);
                        UpdateControlPRO = false;
                        UpdateCancelorComplete = true;
                        nextUpdateStep = UpdateStep.None;
                        break;
                }
            }
            if (nextUpdateStep == UpdateStep.None)
            {
                updateLabel(updateControlProLabel3, (string)Application.Current.Resources["txt_Done"]);
                UpdateControlPRO = false;
                UpdateCancelorComplete = true;
                isWindowEnabled(true);
                lblwarning.Text = "";
            }

            // The window is re-enabled after every flash, including the intermediate ones.
            isWindowEnabled(true);
        }

        private void startNextUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Runs once for each timer enable: it calls deviceChange, starts the step
            // flashCompleteCallback chose, and switches the timer off after startUpdate returns.
            SwiC4RADBtldr.deviceChange();
            startUpdate(nextUpdateStep);
            startNextUpdateTimer.Enabled = false;
        }

        private static bool isInsideFolder(string baseDir, string path)
        {
            // The base is turned into a full path ending in exactly one backslash, so a sibling
            // such as C:\FW2\a.bin does not count as inside C:\FW. The match is ordinal and
            // ignores case, as Windows paths do. The base folder itself counts only when given
            // with a trailing backslash. GetFullPath throws on malformed paths, and the callers'
            // try blocks turn that into a failure.
            string root = Path.GetFullPath(baseDir).TrimEnd('\\', '/') + @"\";
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }
}
