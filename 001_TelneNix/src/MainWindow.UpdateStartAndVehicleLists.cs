/*
 * Runs a device update one step at a time, shows its progress, and fills the vehicle-setup drop
 * downs (make, model, year, mark, option, radio) from JSON text taken from a server. startUpdate
 * picks the file and label text for the current UpdateStep and passes the file to
 * SwiC4RADBtldr.updateDevice. workerThread_ProgressChanged then maps the percentage each step
 * reports onto one shared progress bar. The drop downs share the webCarData and webRadioData
 * strings: each loader parses webCarData again and keeps the "cars" records that match the choices
 * made above it, and index 0 of every list is a prompt item. The selection handlers go through
 * selectionChange_VehConfigDropDown, which loads the next level and disables the levels below it;
 * isDordevia adds a mark level between year and option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;
using System.Management;
using System.ComponentModel;
using System.Windows.Input;
using System.Net;
using System.Windows.Threading;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Chooses the file for one update step and starts the device update. With UpdateStep.None
        /// it returns at once. If no case sets the path, update stays null.
        /// </summary>
        private void startUpdate(UpdateStep type)
        {
            string update = null;
            switch (type){
                case UpdateStep.None:
                    return;
                case UpdateStep.BootloaderUpdater:
                    // fileToUpdate is the label prefix that workerThread_ProgressChanged puts in
                    // front of the percentage, so it must be set before progress arrives.
                    this.fileToUpdate = (string)System.Windows.Application.Current.Resources["txt_Update_bootloader_1of3"];
                    update = this.bootloaderUpdaterFileName;
                    Console.WriteLine("startUpdate: bootloader updater update");
                    break;
                case UpdateStep.Bootloader:
                    this.fileToUpdate = (string)System.Windows.Application.Current.Resources["txt_Update_bootloader_2of3"];
                    update = this.bootloaderFileName;
                    Console.WriteLine("startUpdate: bootloader update");
                    break;
                case UpdateStep.Firmware:
                    // When NumberOfUpdates is 3, firmware is the last of a three-step chain
                    // (updater, bootloader, firmware) and the label says 3 of 3. Otherwise
                    // firmware is the only step and the label says 1 of 1.
                    if (NumberOfUpdates == 3)
                        this.fileToUpdate = (string)System.Windows.Application.Current.Resources["txt_Update_bootloader_3of3"];
                    else
                        this.fileToUpdate = (string)System.Windows.Application.Current.Resources["txt_Update_firmware_1of1"];
                    update = this.firmwareUpdateFileName;
                    Console.WriteLine("startUpdate: firmware update");
                    break;
                default:
                    break;
            }
            // File.Exists returns false for a null path as well as a missing file. So the default
            // case, which leaves update null, also ends at the error message, and no update is
            // started.
            if(!File.Exists(update))
            {
                Console.WriteLine("startUpdate: filename null");
                CustomMsg1.Show1((string)System.Windows.Application.Current.Resources["Error_filenotfound"], (string)System.Windows.Application.Current.Resources["txt_OK"], this);
            }else
                SwiC4RADBtldr.updateDevice(update, true); // start up the update
        }

		/// <summary>
		/// ProgressChanged Event
		/// </summary>
		public void workerThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState holds a byte array. info[0] is the index of the bar in pBarList to move,
            // and info[1] decides below whether the label text is updated. The array needs at
            // least two bytes.
            byte[] info = (byte[])e.UserState;
            // bar1 is a field, and the Dispatcher lambdas below read it when they run, so it must
            // be assigned before they are invoked.
            bar1 = pBarList[info[0]];

            // A negative percentage is taken as failure. Only the label changes; the bar keeps its
            // last value.
            if (e.ProgressPercentage < 0)
            {
                this.updateLabel(updateControlProLabel3, (string)Application.Current.Resources["txt_Failed"]);
            }
            else
            {
                // In a three-step chain, each step's own 0 to 100 is squeezed into one third of
                // the bar, chosen by nextUpdateStep. With any other count the percentage goes
                // straight onto the bar.
                if (this.NumberOfUpdates == 3)
                {
                    switch (this.nextUpdateStep)
                    {
                        case UpdateStep.BootloaderUpdater:
                            // 100 snaps to the end of the first third. Below that, integer
                            // division applies: 45% becomes 15.
                            if (e.ProgressPercentage == 100)
                                this.Dispatcher.Invoke(() => { bar1.Value = 33; });// need to invoke here so that ui not locked
                            else
                            {
                                // Integer division drops the remainder, so 1% and 2% both give 0
                                // here.
                                int tempPercent = e.ProgressPercentage / 3;
                                this.Dispatcher.Invoke(() =>{bar1.Value = tempPercent;});
                            }
                            break;
                        case UpdateStep.Bootloader:
                            // The bootloader step fills 33 to 66. On completion it snaps to
                            // exactly 66.
                            if (e.ProgressPercentage == 100)
                                this.Dispatcher.Invoke(() => { bar1.Value = 66; }); // need to invoke here so that ui not locked
                            else
                            {
                                // Example: 45% becomes 45/3 + 33 = 48. 99% becomes 33 + 33 = 66.
                                int tempPercent = (e.ProgressPercentage / 3) + 33;
                                this.Dispatcher.Invoke(() => { bar1.Value = tempPercent; });
                            }
                            break;
                        case UpdateStep.Firmware:
                        default:
                            // The firmware step, and any unlisted step, fills 66 to 100. The
                            // explicit 100 matters because 100/3 + 66 would only reach 99.
                            if (e.ProgressPercentage == 100)
                                this.Dispatcher.Invoke(() => { bar1.Value = 100; }); // need to invoke here so that ui not locked
                            else
                            {
                                // Example: 60% becomes 20 + 66 = 86.
                                int tempPercent = (e.ProgressPercentage/3 ) + 66;
                                this.Dispatcher.Invoke(() => { bar1.Value = tempPercent; });
                            }
                            break;
                    }
                }
                else
                    this.Dispatcher.Invoke(() => { bar1.Value = e.ProgressPercentage; });//need to invoke here so that ui not locked

                // The label is written only when info[1] is zero. Other progress reports move the
                // bar but leave the label text alone.
                if (info[1] == 0)//detects firmware updates
                {
                    // Below 100 the label shows fileToUpdate, two spaces and the percentage, for
                    // example "<label text>  45%". At 100 it shows the wait text instead.
                    if (e.ProgressPercentage == 100)//tells the UI thread (user) that the firmware update is finishing up.
                    {
                        updateLabel(updateControlProLabel3, (string)Application.Current.Resources["txt_PleaseWait"]);
                        // The cursor is reset on the UI thread through the Dispatcher, because
                        // this handler changes window state.
                        Dispatcher.Invoke(() => { this.Cursor = Cursors.Arrow; });
                    }
                    else
                        this.updateLabel(updateControlProLabel3, this.fileToUpdate + "  " + e.ProgressPercentage + "%");
                }
            }
        }

        // Load all the drop downs
        private void cb_Make_Load()
        {
            // Each drop down first gets a fresh one-item list with its prompt text. The variable
            // is reused, but each assignment makes a new list, so no two drop downs share a list.
            List<string> AllMakes = new List<string>();

            AllMakes.Add((string)Application.Current.Resources["txt_Make"]);
            cb_Make.ItemsSource = AllMakes;
            cb_Make.SelectedIndex = 0;

            AllMakes = new List<string>();
            AllMakes.Add((string)Application.Current.Resources["txt_Model"]);
            cb_Model.ItemsSource = AllMakes;
            cb_Model.SelectedIndex = 0;

            AllMakes = new List<string>();
            AllMakes.Add((string)Application.Current.Resources["txt_Year"]);
            cb_Year.ItemsSource = AllMakes;
            cb_Year.SelectedIndex = 0;

            // Only with isDordevia is the mark level used. Otherwise the mark box is hidden and
            // the option box is moved to the margin (86, 251, 0, 0) to take its place.
            if (isDordevia)
            {
                AllMakes = new List<string>();
                AllMakes.Add((string)Application.Current.Resources["txt_Mark"]);
                cb_Mark.ItemsSource = AllMakes;
                cb_Mark.SelectedIndex = 0;
            }
            else
            {
                this.cb_Option.Margin = new Thickness(86, 251, 0, 0);
                this.cb_Mark.Visibility = Visibility.Hidden;
            }

            AllMakes = new List<string>();
            AllMakes.Add((string)Application.Current.Resources["txt_Option"]);
            cb_Option.ItemsSource = AllMakes;
            cb_Option.SelectedIndex = 0;


            // Only make stays enabled. The lower levels are enabled later, by their loaders, as
            // choices are made above them.
            this.cb_Option.IsEnabled = this.cb_Mark.IsEnabled = this.cb_Year.IsEnabled = this.cb_Model.IsEnabled = false;
        
            // Empty or whitespace-only car data shows a server warning. Make then keeps only its
            // prompt, and the radio list is not loaded from here.
            if(!String.IsNullOrWhiteSpace(this.webCarData))
            {
                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Expects a JSON object whose "cars" array holds objects with string values under
                // keys such as make, model, year, mark and option. The Dictionary indexer throws
                // if "cars" or a record's key is missing.
                var data = serializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(webCarData);
                List<Dictionary<string, string>> carValue = data["cars"];
                // create list to store the model  names in as we add more
                List<string> modelNames = new List<string>();

                // Builds a distinct list of makes. Contains is case-sensitive, so "Ford" and
                // "FORD" would both be listed.
                foreach (Dictionary<string, string> dict in carValue)
                {
                    // only add car names to the list if it's not already in the list
                    if (!modelNames.Contains(dict["make"]))
                        modelNames.Add(dict["make"]);
                }
                // sort the list and insert make section at the beginning
                modelNames.Sort();
                // The prompt is placed at index 0 after sorting. Every loader treats SelectedIndex
                // 0 as "nothing chosen".
                modelNames.Insert(0, (string)Application.Current.Resources["txt_Make"]);
                // setup the drop down list
                cb_Make.ItemsSource = modelNames;
                cb_Make.SelectedIndex = 0;
                // Radios are loaded only on this path, after car data was present. cb_Radio_Load
                // may download both data sets again.
                cb_Radio_Load(); // add radio loading here , as its already being done.
            }
            else
                CustomMsg1.Show1((string)Application.Current.Resources["Warning_ServerNotAvailable"], (string)System.Windows.Application.Current.Resources["txt_OK"], this);

            // setup text in databox if found
            if (!String.IsNullOrEmpty(make1) && !make1.Contains((string)Application.Current.Resources["txt_Select"]))
            {
                // Restores the saved selections one level at a time, from make down to option.
                // Each call loads the next level's list before that level's saved value is
                // applied, so the order of these blocks matters. Values that contain the select
                // prompt text are skipped.
                cb_Make.SelectedValue = make1;
                selectionChange_VehConfigDropDown("cb_Make");
            }

            if (!String.IsNullOrEmpty(model1) && !model1.Contains((string)Application.Current.Resources["txt_Select"]))
            {
                cb_Model.SelectedValue = model1;
                selectionChange_VehConfigDropDown("cb_Model");
            }

            if (!String.IsNullOrEmpty(year1) && !year1.Contains((string)Application.Current.Resources["txt_Select"]))
            {
                cb_Year.SelectedValue = year1;
                selectionChange_VehConfigDropDown("cb_Year");
            }

            if (!String.IsNullOrEmpty(mark1) && !mark1.Contains((string)Application.Current.Resources["txt_Select"]))
            {
                cb_Mark.SelectedValue = mark1;
                selectionChange_VehConfigDropDown("cb_Mark");
            }

            if (!String.IsNullOrEmpty(option1) && !option1.Contains((string)Application.Current.Resources["txt_Select"]))
            {
                cb_Option.SelectedValue = option1;
                selectionChange_VehConfigDropDown("cb_Option");
            }

            if (!String.IsNullOrEmpty(radiomake1) && !radiomake1.Contains((string)Application.Current.Resources["txt_Select"]))
            {
                cb_Radio.SelectedValue = radiomake1;
                // "cb_Radio" has no case in selectionChange_VehConfigDropDown, so that call only
                // reaches the default branch.
                selectionChange_VehConfigDropDown("cb_Radio");
            }

        }

        // use data from the server to populate the drop down
        private void cb_Models_Loaded()
        {
            // Rebuilds the model list for the current make. Unlike cb_Model_Load, it has no guard
            // for a placeholder or null make selection, and it does not enable cb_Model.
            cb_Model.ItemsSource = null;

            // Only null is tested here, whereas cb_Make_Load also rejects empty or whitespace
            // text.
            if (webCarData != null)
            {
                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                var data = serializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(webCarData);
                List<Dictionary<string, string>> carValue = data["cars"];
                // create list to store the model  names in as we add more
                List<string> modelNames = new List<string>();

                foreach (Dictionary<string, string> dict in carValue)
                {
                    // The make match is exact string equality against the text of the selected
                    // item.
                    string makeSelected = cb_Make.SelectedItem.ToString();
                    if (dict["make"] == makeSelected)
                    {
                        // only add car names to the list if it's not already in the list
                        if (!modelNames.Contains(dict["model"]))
                            modelNames.Add(dict["model"]);
                    }
                }

                // sort the list and insert models section at the beginning
                modelNames.Sort();


                modelNames.Insert(0, (string)Application.Current.Resources["txt_Model"]);
                // setup the drop down list
                this.cb_Model.ItemsSource = modelNames;
                this.cb_Model.SelectedIndex = 0;

            }
        }
        
        private void cb_Radio_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// vehcile configuration selection change
            // Reacting only while the list is open means that selections set in code
            // (SelectedIndex, ItemsSource, SelectedValue) do not start the cascade again. Those
            // code paths call selectionChange_VehConfigDropDown themselves.
            if (this.cb_Radio.IsDropDownOpen)
                selectionChange_VehConfigDropDown("cb_Radio");
        }

        private void cb_Model_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// vehcile configuration selection change
            if (this.cb_Model.IsDropDownOpen)
                selectionChange_VehConfigDropDown("cb_Model");
        }

        private void cb_Year_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// vehcile configuration selection change
            if (this.cb_Year.IsDropDownOpen)
                selectionChange_VehConfigDropDown("cb_Year");
        }

        private void cb_Option_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// vehcile configuration selection change
            if (this.cb_Option.IsDropDownOpen)
                selectionChange_VehConfigDropDown("cb_Option");
        }

        private void cb_Mark_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {// vehcile configuration selection change
            if (this.cb_Mark.IsDropDownOpen)
                selectionChange_VehConfigDropDown("cb_Mark");
        }

        private void cb_Make_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // list for other drop downs
            List<string> otherDropDowns = new List<string>();
            // A make picked from the open list resets model, year, mark and option to single
            // prompt items and disables them. Then the models for the new make are loaded.
            if (this.cb_Make.IsDropDownOpen)
            {
                otherDropDowns.Clear();
                otherDropDowns.Add((string)Application.Current.Resources["txt_Model"]);
                this.cb_Model.ItemsSource = otherDropDowns;
                this.cb_Model.SelectedIndex = 0;

                otherDropDowns = new List<string>();
                otherDropDowns.Add((string)Application.Current.Resources["txt_Year"]);
                this.cb_Year.ItemsSource = otherDropDowns;
                this.cb_Year.SelectedIndex = 0;

                otherDropDowns = new List<string>();
                otherDropDowns.Add((string)Application.Current.Resources["txt_Mark"]);
                this.cb_Mark.ItemsSource = otherDropDowns;
                this.cb_Mark.SelectedIndex = 0;

                otherDropDowns = new List<string>();
                otherDropDowns.Add((string)Application.Current.Resources["txt_Option"]);
                this.cb_Option.ItemsSource = otherDropDowns;
                this.cb_Option.SelectedIndex = 0;

                this.cb_Option.IsEnabled = this.cb_Mark.IsEnabled = this.cb_Year.IsEnabled = this.cb_Model.IsEnabled = false;

                // This runs after the reset, so cb_Model_Load fills a cleared model box and
                // enables it.
                this.selectionChange_VehConfigDropDown("cb_Make");
            }


        }

        /// <summary>
        /// Handles vehicle configuration selection changes
        /// </summary>
        /// <param name="button">Button that changed selection</param>
        private void selectionChange_VehConfigDropDown(string button)
        {
            // Routes on the drop down's name. Each level loads the level below it and disables the
            // deeper ones. Those deeper boxes keep their old items until they are reloaded.
            switch (button)
            {
                case "cb_Make":
                    // make changed, get the models
                    cb_Model_Load();
                    // After a make change, year, mark and option stay disabled until a model is
                    // chosen.
                    this.cb_Year.IsEnabled = this.cb_Mark.IsEnabled = this.cb_Option.IsEnabled = false;
                    break;
                case "cb_Model":
                    //model changed, get the years
                    cb_Year_Load();
                    this.cb_Mark.IsEnabled = this.cb_Option.IsEnabled = false;
                    break;
                // With isDordevia, a year leads to marks, and options wait for a mark. Without it,
                // the year goes straight to options.
                case "cb_Year":
                    // year has changed, get the marks
                    if (isDordevia)
                    {
                        this.cb_Option.IsEnabled = false;
                        cb_Mark_Load();
                    }
                    else
                        cb_Option_Load();
                    break;
                case "cb_Mark":
                    // mark has been chanegd , get the options
                    cb_Option_Load();
                    break;
                // Option is the last level, so nothing further is loaded.
                case "cb_Option":
                    break;
                // Any other name, including "cb_Radio", does nothing.
                default:
                    //invalid type name
                    break;
            }
        }

        // Loads the Models
        private void cb_Model_Load()
        {
            // Index 0 is the prompt item, so no models are loaded until a real make is chosen.
            if (cb_Make.SelectedItem == null || cb_Make.SelectedIndex == 0)
                return;

            if (webCarData != null)
            {
                cb_Model.ItemsSource = null;
                // The box is enabled only when car data exists. Otherwise it keeps its current
                // items and enabled state.
                cb_Model.IsEnabled = true;

                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                var data = serializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(webCarData);
                List<Dictionary<string, string>> carValue = data["cars"];
                // create list to store the model  names in as we add more
                List<string> modelNames = new List<string>();

                foreach (Dictionary<string, string> dict in carValue)
                {
                    // The selected make is read again for every record, and compared by exact
                    // string match.
                    string makeSelected = cb_Make.SelectedItem.ToString();
                    if (dict["make"] == makeSelected)
                    {
                        // only add car names to the list if it's not already in the list
                        if (!modelNames.Contains(dict["model"]))
                            modelNames.Add(dict["model"]);
                    }
                }
                // sort the list and insert models section at the beginning
                modelNames.Sort();


                modelNames.Insert(0, (string)Application.Current.Resources["txt_Model"]);
                // setup the drop down list
                cb_Model.ItemsSource = modelNames;
                cb_Model.SelectedIndex = 0;

            }
        }

        // Loads the Years
        private void cb_Year_Load()
        {
            // Years need a real make and a real model. Index 0 of either means only the prompt is
            // selected.
            if (cb_Make.SelectedItem == null || cb_Model.SelectedItem == null || cb_Make.SelectedIndex == 0 || cb_Model.SelectedIndex == 0)
                return;

            if (webCarData != null)
            {
                cb_Year.ItemsSource = null;
                cb_Year.IsEnabled = true;

                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                var data = serializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(webCarData);
                List<Dictionary<string, string>> carValue = data["cars"];
                // create list to store the model  names in as we add more
                List<string> modelYears = new List<string>();

                foreach (Dictionary<string, string> dict in carValue)
                {
                    string modelSelected = cb_Model.SelectedItem.ToString();
                    string makeSelected = cb_Make.SelectedItem.ToString();

                    // A record counts only when both make and model match, so models of the same
                    // name under other makes are kept out.
                    if (dict["make"] == makeSelected && dict["model"] == modelSelected)
                    {
                        // only add car names to the list if it's not already in the list
                        if (!modelYears.Contains(dict["year"]))
                            modelYears.Add(dict["year"]);
                    }
                }

                // sort the years in descending order
                modelYears = modelYears.OrderByDescending(x => x).ToList<string>();

                // The years were sorted as strings in descending order. For example, {"2019",
                // "2021", "2020"} becomes 2021, 2020, 2019, and the prompt goes in front.
                modelYears.Insert(0, (string)Application.Current.Resources["txt_Year"]);

                cb_Year.ItemsSource = modelYears;
                cb_Year.SelectedIndex = 0;
            }
        }

        // loads the marks
        private void cb_Mark_Load()
        {
            // Marks exist only with isDordevia. Otherwise this returns without touching the mark
            // box.
            if (!isDordevia)
                return;

            // Needs a real make, model and year, none of them at prompt index 0.
            if (cb_Make.SelectedItem == null || cb_Model.SelectedItem == null || cb_Year.SelectedItem == null || cb_Make.SelectedIndex == 0 || cb_Model.SelectedIndex == 0 || cb_Year.SelectedIndex == 0)
                return;


            if (webCarData != null)
            {
                cb_Mark.ItemsSource = null;
                cb_Mark.IsEnabled = true;

                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                var data = serializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(webCarData);
                List<Dictionary<string, string>> carValue = data["cars"];
                // create list to store the model  names in as we add more
                List<string> marks = new List<string>();

                foreach (Dictionary<string, string> dict in carValue)
                {
                    string yearSelected = cb_Year.SelectedItem.ToString();
                    string modelSelected = cb_Model.SelectedItem.ToString();
                    string makeSelected = cb_Make.SelectedItem.ToString();

                    // Only records matching all three choices above give marks. Duplicates are
                    // dropped by the Contains check.
                    if (dict["model"] == modelSelected && dict["make"] == makeSelected && dict["year"] == yearSelected)
                    {
                        if (!marks.Contains(dict["mark"]))
                            marks.Add(dict["mark"]);
                    }
                }

                // With several marks, the user must choose, so a prompt is put in front. With
                // none, a not-applicable entry is shown. With exactly one, that mark is selected
                // at index 0. In both of these last cases the box is disabled.
                if (marks.Count > 1)
                {
                    marks.Insert(0, (string)Application.Current.Resources["txt_Mark"]);
                }
                else if (marks.Count == 0)
                {
                    marks.Add((string)Application.Current.Resources["txt_NotApplicable"]);
                    this.cb_Mark.IsEnabled = false; // disable the mark dropdown
                }else if(marks.Count == 1)
                    this.cb_Mark.IsEnabled = false; // disable the mark dropdown

                cb_Mark.ItemsSource = marks;
                cb_Mark.SelectedIndex = 0;


                // With 0 or 1 marks, the item at index 0 is not the mark prompt, so
                // cb_Option_Load's guard can pass and options load at once. With several marks,
                // options wait for the user's pick.
                if(marks.Count <=1) // if there are 0 or 1 options, go to the next layer
                    cb_Option_Load();
            }
        }

        // Loads the Options
        private void cb_Option_Load()
        {
            // In the isDordevia check, a mark at index 0 is rejected only if its text contains the
            // mark prompt (compared in lower case). A single auto-selected mark, or the
            // not-applicable entry, is accepted.
            if (isDordevia)
            {
                if (cb_Make.SelectedItem == null || cb_Model.SelectedItem == null || cb_Year.SelectedItem == null || cb_Mark.SelectedItem == null || cb_Make.SelectedIndex == 0 || cb_Model.SelectedIndex == 0 || cb_Year.SelectedIndex == 0 || (cb_Mark.SelectedIndex == 0 && (cb_Mark.SelectedValue.ToString().ToLower().Contains(((string)Application.Current.Resources["txt_Mark"]).ToLower()))))
                    return;
            }
            else
            {
                if (cb_Make.SelectedItem == null || cb_Model.SelectedItem == null || cb_Year.SelectedItem == null || cb_Make.SelectedIndex == 0 || cb_Model.SelectedIndex == 0 || cb_Year.SelectedIndex == 0)
                    return;
            }

            if (webCarData != null)
            {
                cb_Option.ItemsSource = null;
                cb_Option.IsEnabled = true;

                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                var data = serializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(webCarData);
                List<Dictionary<string, string>> carValue = data["cars"];
                // create list to store the model  names in as we add more
                List<string> options = new List<string>();

                // The selections are read once, before the loop, unlike the other loaders.
                string yearSelected = cb_Year.SelectedItem.ToString();
                string modelSelected = cb_Model.SelectedItem.ToString();
                string makeSelected = cb_Make.SelectedItem.ToString();
                // The mark list is filled only when isDordevia is set.
                string markSelected = isDordevia ? cb_Mark.SelectedItem.ToString() : null;

                foreach (Dictionary<string, string> dict in carValue)
                {
                    if (isDordevia)
                    {
                        // With isDordevia the mark must match too. If the not-applicable entry is
                        // selected, only records whose mark equals that text would match.
                        if (dict["model"] == modelSelected && dict["make"] == makeSelected && dict["mark"] == markSelected && dict["year"] == yearSelected)
                        {
                            if (!options.Contains(dict["option"]))
                                options.Add(dict["option"]);
                        }
                    }
                    else
                    {
                        if (dict["model"] == modelSelected && dict["make"] == makeSelected && dict["year"] == yearSelected)
                        {
                            if (!options.Contains(dict["option"]))
                                options.Add(dict["option"]);
                        }
                    }
                }

                // Several options get a prompt and stay enabled. Zero or one leave the box
                // disabled, with the single option, or the no-option entry, selected at index 0.
                // Example: options {"A"} gives the list ["A"], selected and disabled.
                if (options.Count > 1)
                    options.Insert(0, (string)Application.Current.Resources["txt_Option"]);
                else
                {
                    this.cb_Option.IsEnabled = false; // disable the options dropdown
                }

                if (options.Count == 0)
                    options.Add((string)Application.Current.Resources["txt_NoOption"]);

              

                cb_Option.ItemsSource = options;
                cb_Option.SelectedIndex = 0;

            }
        }

        // load the radio drop down
        private void cb_Radio_Load()
        {
            // Downloads only when no radio data is held yet and the connection check on the radios
            // address succeeds. Both address strings are made by appending the resource name and
            // "&language=" plus AppLanguage to globalWebPage.
            if (webRadioData == null && CheckForInternetConnection(globalWebPage + "radios"))
            {
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        // This also replaces webCarData, which cb_Make_Load has already parsed.
                        // Later loaders read the new text.
                        webCarData = wc.DownloadString(globalWebPage + "cars" + "&language=" + AppLanguage);
                        webRadioData = wc.DownloadString(globalWebPage + "radios" + "&language=" + AppLanguage);
                    }
                }
                catch (WebException ex)
                {
                    // A WebException is only written to the console. If the first download
                    // succeeded, webCarData may be updated while webRadioData stays null.
                    Console.WriteLine(ex);
                }
            }

            // With no radio data, the radio box keeps whatever items it had.
            if (webRadioData != null)
            {

                cb_Radio.ItemsSource = null;

                // create object to parse through json data
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Expects a JSON object whose "radios" value is itself an object. Its keys become
                // the radio names, in the order the deserializer returns them, with no sorting.
                var data = serializer.Deserialize<Dictionary<string, object>>(webRadioData);
                // create list to store the model  names in as we add more
                List<string> modelNames = ((Dictionary<string,object>)data["radios"]).Keys.ToList();


                // insert the select radio entry at the beginning
                modelNames.Insert(0, (string)Application.Current.Resources["txt_SelectRadio"]);
                // setup the drop down list
                cb_Radio.ItemsSource = modelNames;
                // The select-radio prompt at index 0 is selected, so no radio counts as chosen
                // until the user picks one.
                cb_Radio.SelectedIndex = 0;

            }
        }
    }
}
