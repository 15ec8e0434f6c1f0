/*
 * Runs the vehicle-configuration flow of the main window. The user's box selections lead to a
 * server lookup of DIP-switch values. The result is either a DIP-switch picture the user sets by
 * hand or direct programming of a connected unit. The Next handlers copy the selections into the
 * *1 fields, used for labels, and into the *2 fields, which have "&" replaced and are used in
 * every server URL. getConfigValueFromServer fills webConfigData, webCarDIP and webRadioDIP, and
 * ShowDipsPage and sendConfigProgramming read them afterwards, so the fetch must come first. When
 * isDordevia is set, a mark field is added and the flow goes through ShowPickDevice;
 * universalRoute then picks the back and next targets of the DIP and mapping tabs.
 */
using TelneNix.Properties;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Markup;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Management;
using System.Linq;
using UpdateTimer = System.Timers.Timer;
namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /////////////////////////////////////Configure Page//////////////////////////////////////////////

        private void configure1Button1_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("Installation screen NEXT button is pressed.");
            // The reachability probe is built from the *2 fields as they stood before this click,
            // because they are only refreshed further down. When the probe fails, only the warning
            // is shown and no field or tab changes.
            if (!CheckForInternetConnection(globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&radio=" + radiomake2 + "&mark=" + mark2 + "&option=" + option2))
            {
                CustomMsg1.Show1(Application.Current.Resources["Warning_ServerNotAvailable"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
            }
            else
            {
                // detected stays false unless every required box has a selection, so the
                // SelectedItem.ToString calls below never run on an empty box.
                bool detected = false;
                string dipsetPagePartlabel;
                StringBuilder oldValue;
                // The isDordevia layout adds the mark box, which must also be filled in.
                if (isDordevia)
                {
                    if (cb_Mark.SelectedItem != null && cb_Make.SelectedItem != null && cb_Model.SelectedItem != null && cb_Year.SelectedItem != null && cb_Radio.SelectedItem != null && cb_Option.SelectedItem != null)
                    {
                        detected = true;
                    }
                }
                else
                {
                    if (cb_Make.SelectedItem != null && cb_Model.SelectedItem != null && cb_Year.SelectedItem != null && cb_Radio.SelectedItem != null && cb_Option.SelectedItem != null)
                    {
                        detected = true;
                    }
                }
                if (detected)
                {
                    // mark1 is not read from cb_Mark in this handler; it keeps whatever value an
                    // earlier handler stored, and that value goes into the label and into mark2.
                    make1 = cb_Make.SelectedItem.ToString();
                    model1 = cb_Model.SelectedItem.ToString();
                    year1 = cb_Year.SelectedItem.ToString();
                    radiomake1 = cb_Radio.SelectedItem.ToString();
                    option1 = cb_Option.SelectedItem.ToString();
                    // The label joins the parts with two spaces each. For year Y, make M, model D
                    // and option O it reads "Y  M  D  O". With isDordevia the mark is placed
                    // before the option.
                    dipsetPagePartlabel = year1 + "  " + make1 + "  " + model1 ;
                    if (isDordevia)
                    {
                        dipsetPagePartlabel = dipsetPagePartlabel + "  " + mark1;
                    }
                    dipsetPagePartlabel = dipsetPagePartlabel + "  " + option1;
                    DIPLabel1.Content = dipsetPagePartlabel;
                    DIPLabel2.Content = radiomake1;
                    // The *2 fields start as plain copies. Each block below replaces "&" only in
                    // the copy, so labels keep the text as shown while URLs get a form where "&"
                    // cannot split the query string into extra parameters.
                    year2 = year1; make2 = make1; model2 = model1; radiomake2 = radiomake1; option2 = option1; mark2 = mark1;

                    // Example: a year text "A&B" becomes "A0x3CE9B" in year2, while year1 stays
                    // "A&B". A value without "&" is left as the plain copy made above.
                    if (year1.Contains("&"))
                    {
                        oldValue = new StringBuilder(year1);
                        oldValue.Replace("&", "0x3CE9");
                        year2 = oldValue.ToString();
                        oldValue.Clear();
                        oldValue = null;
                    }
                    if (make1.Contains("&"))
                    {
                        oldValue = new StringBuilder(make1);
                        oldValue.Replace("&", "0x3CE9");
                        make2 = oldValue.ToString();
                        oldValue.Clear();
                        oldValue = null;
                    }
                    if (model1.Contains("&"))
                    {
                        oldValue = new StringBuilder(model1);
                        oldValue.Replace("&", "0x3CE9");
                        model2 = oldValue.ToString();
                        oldValue.Clear();
                        oldValue = null;
                    }
                    if (mark1.Contains("&"))
                    {
                        oldValue = new StringBuilder(mark1);
                        oldValue.Replace("&", "0x3CE9");
                        mark2 = oldValue.ToString();
                        oldValue.Clear();
                        oldValue = null;
                    }
                    if (option1.Contains("&"))
                    {
                        oldValue = new StringBuilder(option1);
                        oldValue.Replace("&", "0x3CE9");
                        option2 = oldValue.ToString();
                        oldValue.Clear();
                        oldValue = null;
                    }
                    if (radiomake1.Contains("&"))
                    {
                        oldValue = new StringBuilder(radiomake1);
                        oldValue.Replace("&", "0x3CE9");
                        radiomake2 = oldValue.ToString();
                        oldValue.Clear();
                        oldValue = null;
                    }
                    // In "DIPS" mode the DIP page opens. In "Computer" mode only the not-connected
                    // message can appear; with a unit connected, or with no mode set, this handler
                    // changes no tab.
                    if (deviceProgrammingMode == "DIPS")
                    {
                        ShowDipsPage();
                    }
                    else if (deviceProgrammingMode == "Computer")
                    {
                        if (!SwiC4RAD.isConnected())
                        {
                            CustomMsg1.Show1(Application.Current.Resources["Message_connectyourdevice"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                        }
                    }
                }
                else
                {
                    // Shown when any required box, including the mark box under isDordevia, has no
                    // selection.
                    CustomMsg1.Show1(Application.Current.Resources["Message_filloutallboxes"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                }
            }
        }
        /// <summary>
        /// Returns the part list for the current *2 selection and AppLanguage. When the probe fails
        /// or the reply is blank, it returns a freshly built cp2parts whose part list may be null.
        /// Download and JSON errors are not caught here and pass to the caller.
        /// </summary>
        public cp2parts getPartname()
        {
            cp2parts javaScript = new cp2parts();
            string webconfigdata = "";
            // The probe uses the bare cp2uni_partnames query; only the real request adds client,
            // color and the selection parameters.
            if (CheckForInternetConnection(globalWebPage + "cp2uni_partnames"))
            {
                string uri = globalWebPage + "cp2uni_partnames&client=pc&color=blue&make=" + make2 + "&model=" + model2 + "&year=" + year2 + "&mark=" + mark2 + "&option=" + option2 + "&language=" + AppLanguage;
                using (WebClient webClient = new WebClient())
                    webconfigdata = webClient.DownloadString(uri);
            }
            // A blank reply leaves the default object in place, so callers always get a non-null
            // result; ShowPickDevice then checks parts.part for null.
            if (!string.IsNullOrWhiteSpace(webconfigdata))
            {
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                javaScript = javaScriptSerializer.Deserialize<cp2parts>(webconfigdata);
            }
            return javaScript;
        }
        /// <summary>
        /// Fills the DIP tab from the server values for the current selection: the label, the
        /// optional model number, and twelve switch pictures. It then selects the tab. Any
        /// exception, including failures inside getConfigValueFromServer, shows the no-data
        /// warning, and the tab is then not selected.
        /// </summary>
        public void ShowDipsPage()
        {
            try
            {
                // Same label layout as the Next handlers, rebuilt here so the page is also right
                // when it is reached by another path.
                string dipsetPagePartlabel = year1 + "  " + make1 + "  " + model1 ;
                if (isDordevia)
                {
                    dipsetPagePartlabel = dipsetPagePartlabel + "  " + mark1;
                }
                dipsetPagePartlabel = dipsetPagePartlabel + "  " + option1;
                DIPLabel1.Content = dipsetPagePartlabel;
                DIPLabel2.Content = radiomake1;
                if (isDordevia)
                {
                    // PartNameDordevia is the part number chosen in ShowPickDevice; it is shown
                    // only in the isDordevia layout.
                    DIPSpartname.Visibility = Visibility.Visible;
                    DIPSpartname.Content = Application.Current.Resources["txt_ModelNumber"].ToString() + ": " + PartNameDordevia;
                }
                else
                    DIPSpartname.Visibility = Visibility.Hidden;
                // Refreshes webConfigData, webCarDIP and webRadioDIP. A null webConfigData means
                // the server check failed and a warning was already shown, so the page is left as
                // it is.
                getConfigValueFromServer();
                if (webConfigData != null)
                {
                    var bc = new BrushConverter();
                    this.button13.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

                    // The log line joins the selection with no separators, including mark1 and
                    // radiomake1.
                    WriteToLog("User selected " + year1 + make1 + model1 + mark1 + option1 + radiomake1);

                    // The JSON values arrive as dynamic, either a number or a string.
                    // Convert.ToInt32 accepts both. Text that is not a number throws, and the
                    // catch below shows the no-data warning, so the DIP tab is not selected.
                    int carDipsValue = Convert.ToInt32(webCarDIP);
                    int radioDipsValue = Convert.ToInt32(webRadioDIP);

                    // All twelve switches are first set to "dipup", so no switch stays down from a
                    // previous vehicle; the loops below then set only the bits that are on.
                    ImageBrush brush = (ImageBrush)Application.Current.Resources["dipup"];
                    DIPButton1.Background = brush;
                    DIPButton2.Background = brush;
                    DIPButton3.Background = brush;
                    DIPButton4.Background = brush;
                    DIPButton5.Background = brush;
                    DIPButton6.Background = brush;
                    DIPButton7.Background = brush;
                    DIPButton8.Background = brush;
                    DIPButton9.Background = brush;
                    DIPButton10.Background = brush;
                    DIPButton11.Background = brush;
                    DIPButton12.Background = brush;

                    // Bit i-1 of the car value drives DIPButton i. Example: carDipsValue 5 is
                    // binary 101, so bits 0 and 2 are set and DIPButton1 and DIPButton3 show
                    // "dipdown". Only the low eight bits are read, so a value of 256 shows every
                    // switch up.
                    for (int i = 1; i < 9; i++)
                    {
                        bool isSet = ((carDipsValue & (1 << (i - 1))) != 0);

                        if (isSet && i == 1)
                        {
                            DIPButton1.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 2)
                        {
                            DIPButton2.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 3)
                        {
                            DIPButton3.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 4)
                        {
                            DIPButton4.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 5)
                        {
                            DIPButton5.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 6)
                        {
                            DIPButton6.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 7)
                        {
                            DIPButton7.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                        if (isSet && i == 8)
                        {
                            DIPButton8.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }

                    }

                    // The radio value uses the same loop but maps only bits 0 to 3, onto
                    // DIPButton9 to DIPButton12. Example: radioDipsValue 10 is binary 1010, so
                    // bits 1 and 3 set DIPButton10 and DIPButton12. Bits 4 to 7 are tested but
                    // change nothing.
                    for (int i = 1; i < 9; i++)
                    {
                        bool isSet = ((radioDipsValue & (1 << (i - 1))) != 0);
                        if (isSet && i == 1)
                        {
                            DIPButton9.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }
                        if (isSet && i == 2)
                        {
                            DIPButton10.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }
                        if (isSet && i == 3)
                        {
                            DIPButton11.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }
                        if (isSet && i == 4)
                        {
                            DIPButton12.Background = Application.Current.Resources["dipdown"] as ImageBrush;
                        }
                    }
                    // The tab is selected only after both values have converted and every picture
                    // is set.
                    DIPScreen.IsSelected = true;
                    WriteToLog("DIP screen is selected.");

                }
            }
            catch (Exception ex)
            {
                // The message goes only to the console. The user sees the generic no-data warning
                // whatever the cause, whether a download error, a missing JSON key, a failed
                // conversion or a missing resource.
                Console.WriteLine(ex.Message);
                CustomMsg1.Show1(Application.Current.Resources["Warning_NoDataWebsite"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
            }
        }

        /// <summary>
        /// Requests the dipset record for the current *2 selection and keeps the raw reply in
        /// webConfigData, plus the car and radio values in webCarDIP and webRadioDIP. Callers test
        /// webConfigData for null to see whether the request ran.
        /// </summary>
        private void getConfigValueFromServer()
        {
            string webConfigUrl = "";
            if (isDordevia)
            {
                // Under isDordevia the mark parameter is added between model and radio; otherwise
                // the query carries no mark.
                webConfigUrl = globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&mark=" + mark2 + "&radio=" + radiomake2 + "&option=" + option2 + "&language=" + AppLanguage;
            }
            else
            {
                webConfigUrl = globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&radio=" + radiomake2 + "&option=" + option2 + "&language=" + AppLanguage;
            }
            // When the server is unreachable, the method warns and clears webConfigData, so no
            // earlier vehicle's webCarDIP and webRadioDIP are used.
            if (CheckForInternetConnection(webConfigUrl))
            {
                // The same URL that passed the probe is downloaded. The WebClient is disposed
                // after this single request.
                using (WebClient webClient = new WebClient())
                    webConfigData = webClient.DownloadString(webConfigUrl);
                var javaScriptSerializer = new JavaScriptSerializer();
                // The reply must be a JSON object. If it lacks "car dipset" or "radio dipset", the
                // dictionary indexer throws KeyNotFoundException, which this method does not
                // catch.
                var data = javaScriptSerializer.Deserialize<Dictionary<string, dynamic>>(webConfigData);

                // The values stay dynamic; ShowDipsPage and sendConfigProgramming convert them
                // with Convert.ToInt32 or Convert.ToByte when they use them.
                webCarDIP = data["car dipset"];
                webRadioDIP = data["radio dipset"];
            }
            else
            {
                webConfigData = null;
                CustomMsg1.Show1(Application.Current.Resources["Warning_ServerNotAvailable"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
            }
        }

        /// <summary>
        /// Works like getConfigValueFromServer, but sends manualModeRadio as the radio parameter
        /// and updates only webRadioDIP. webCarDIP keeps the value from an earlier request.
        /// webConfigData is still replaced by this reply, or set to null when the probe fails.
        /// </summary>
        private void getDefConfigValueFromServer()
        {
            string webConfigUrl = "";
            if (isDordevia)
            {
                // Here the mark parameter comes after option, unlike in getConfigValueFromServer;
                // the rest of the query matches the non-mark form.
                webConfigUrl = globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&radio=" + manualModeRadio + "&option=" + option2 + "&mark=" + mark2 + "&language=" + AppLanguage;
            }
            else
            {
                webConfigUrl = globalWebPage + "dipset&year=" + year2 + "&make=" + make2 + "&model=" + model2 + "&radio=" + manualModeRadio + "&option=" + option2 + "&language=" + AppLanguage;
            }
            
            if (CheckForInternetConnection(webConfigUrl))
            {
                using (WebClient webClient = new WebClient())
                    webConfigData = webClient.DownloadString(webConfigUrl);
                var javaScriptSerializer = new JavaScriptSerializer();
                var data = javaScriptSerializer.Deserialize<Dictionary<string, dynamic>>(webConfigData);
                // Only the "radio dipset" key is read, so a reply without "car dipset" still
                // succeeds here.
                webRadioDIP = data["radio dipset"];
            }
            else
            {
                webConfigData = null;
                CustomMsg1.Show1(Application.Current.Resources["Warning_ServerNotAvailable"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
            }
        }
        private void ProgrammingModeBack_Click(object sender, RoutedEventArgs e)
        {
            // Goes back to the PickDevice tab without saving any selection.
            PickDevice.IsSelected = true;
        }

        /// <summary>
        /// Saves the current box selections into both the *1 and *2 fields before leaving, without
        /// the "&amp;" replacement the Next handlers apply, so the *2 fields hold raw text until
        /// Next runs again. SelectedItem.ToString is called on each box, so each needs a selection,
        /// and cb_Mark does too when isDordevia is set.
        /// </summary>
        private void selectionPageBack_Click_1(object sender, RoutedEventArgs e)
        {
            make1 = cb_Make.SelectedItem.ToString(); make2 = cb_Make.SelectedItem.ToString();
            model1 = cb_Model.SelectedItem.ToString(); model2 = cb_Model.SelectedItem.ToString();
            year1 = cb_Year.SelectedItem.ToString(); year2 = cb_Year.SelectedItem.ToString();
            option1 = cb_Option.SelectedItem.ToString(); option2 = cb_Option.SelectedItem.ToString();
            radiomake1 = cb_Radio.SelectedItem.ToString(); radiomake2 = cb_Radio.SelectedItem.ToString();
            year1 = year2;
            if (isDordevia)
            {
                mark1 = cb_Mark.SelectedItem.ToString(); mark2 = cb_Mark.SelectedItem.ToString();
            }
            // This handler serves two back buttons and picks the target tab by the Name of the
            // clicked button. Any other name only saves the selections.
            var button = sender as Button;
            if (button.Name == "configure1ButtonBack")
            {
                ProgramMode.IsSelected = true;
            }
            else if (button.Name == "btnPickProgModeButtonBack")
            {
                PickDevice.IsSelected = true;
            }
        }

        /// <summary>
        /// Validates the selection boxes, stores the values the same way as
        /// configure1Button1_Click, then chooses the next step from isDordevia,
        /// deviceProgrammingMode and whether a unit is connected.
        /// </summary>
        private void configure1Button1_Click_1(object sender, RoutedEventArgs e)
        {
            // warningflag set to true means all required boxes are filled; false leads to the
            // fill-out message at the end.
            bool warningflag = false;
            if (isDordevia)
            {
                // Index 0 of make, model, year and radio does not count as a choice, and the
                // option must differ from the txt_Option resource text. Under isDordevia the mark
                // box must also have a selection.
                if (cb_Make.SelectedIndex != 0 && cb_Model.SelectedIndex != 0 && cb_Year.SelectedIndex != 0 && cb_Radio.SelectedIndex != 0 && cb_Option.SelectedItem != null && cb_Mark.SelectedItem != null && cb_Option.SelectedValue != (string)Application.Current.Resources["txt_Option"])
                {
                    warningflag = true;
                }

            }
            else
            {
                if (cb_Make.SelectedIndex != 0 && cb_Model.SelectedIndex != 0 && cb_Year.SelectedIndex != 0 && cb_Radio.SelectedIndex != 0 && cb_Option.SelectedItem != null && cb_Option.SelectedValue != (string)Application.Current.Resources["txt_Option"])
                {
                    warningflag = true;

                }
            }

            if (warningflag)
            {
                make1 = cb_Make.SelectedItem.ToString();
                model1 = cb_Model.SelectedItem.ToString();
                year1 = cb_Year.SelectedItem.ToString();
                option1 = cb_Option.SelectedItem.ToString();
                radiomake1 = cb_Radio.SelectedItem.ToString();
                if (isDordevia)
                {
                    mark1 = cb_Mark.SelectedItem.ToString();
                    mark2 = mark1;
                }
                else
                    mark1 = "";

                // The *2 fields are copies first; the blocks below put "0x3CE9" in place of each
                // "&" in the copy only, the same rule as the other Next handler.
                year2 = year1; make2 = make1; model2 = model1; radiomake2 = radiomake1; option2 = option1;

                if (year1.Contains("&"))
                {
                    var oldValue = new StringBuilder(year1);
                    oldValue.Replace("&", "0x3CE9");
                    year2 = oldValue.ToString();
                    oldValue.Clear();
                    oldValue = null;

                }
                if (make1.Contains("&"))
                {
                    var oldValue = new StringBuilder(make1);
                    oldValue.Replace("&", "0x3CE9");
                    make2 = oldValue.ToString();
                    oldValue.Clear();
                    oldValue = null;
                }
                if (model1.Contains("&"))
                {
                    var oldValue = new StringBuilder(model1);
                    oldValue.Replace("&", "0x3CE9");
                    model2 = oldValue.ToString();
                    oldValue.Clear();
                    oldValue = null;
                }
                if (mark1.Contains("&"))
                {
                    var oldValue = new StringBuilder(mark1);
                    oldValue.Replace("&", "0x3CE9");
                    mark2 = oldValue.ToString();
                    oldValue.Clear();
                    oldValue = null;
                }
                if (option1.Contains("&"))
                {
                    var oldValue = new StringBuilder(option1);
                    oldValue.Replace("&", "0x3CE9");
                    option2 = oldValue.ToString();
                    oldValue.Clear();
                    oldValue = null;
                }
                if (radiomake1.Contains("&"))
                {
                    var oldValue = new StringBuilder(radiomake1);
                    oldValue.Replace("&", "0x3CE9");
                    radiomake2 = oldValue.ToString();
                    oldValue.Clear();
                    oldValue = null;
                }
                // When no mode is chosen yet and no isDordevia, "Computer" is picked if a unit is
                // connected. Otherwise the ProgramMode tab opens and none of the branches below
                // run.
                if (deviceProgrammingMode != "DIPS" && deviceProgrammingMode != "Computer" && !isDordevia)
                {
                    if (!SwiC4RAD.isConnected())
                        ProgramMode.IsSelected = true;
                    else
                        deviceProgrammingMode = "Computer";
                }

                // With isDordevia set, every path goes through ShowPickDevice first, whatever the
                // programming mode.
                if (isDordevia)
                {
                    // ShowPickDevice fetches the part list and decides between the universal route
                    // and the PickDevice tab.
                    ShowPickDevice();
                }
                else if (deviceProgrammingMode == "DIPS")
                {
                    // In this branch ShowDipsPage fetches the DIP values and opens the DIP tab.
                    if (!isDordevia)
                        ShowDipsPage();
                    else
                        PickDevice.IsSelected = true;
                }
                else if (deviceProgrammingMode == "Computer")
                {
                    // In Computer mode with a unit connected, ShowSuccessProg(0) runs
                    // sendConfigProgramming and then shows the result tab.
                    if (!SwiC4RAD.isConnected())
                    {
                        CustomMsg1.Show1(Application.Current.Resources["Message_connectyourdevice"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                    }
                    else
                    {
                        if (isDordevia)
                            ShowPickDevice();
                        else
                            ShowSuccessProg(0);
                    }
                }
            }
            else
                CustomMsg1.Show1(Application.Current.Resources["Message_filloutallboxesConfigScreen"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
        }

        /// <summary>
        /// Only the universal-only case, with at least one CP2-UNI part and no vehicle-specific
        /// part, skips PickDevice. That case sets PartNameDordevia and universalRoute. Every other
        /// combination, including none, opens PickDevice.
        /// </summary>
        private void ShowPickDevice()
        {
            // Without isDordevia no part list is fetched and PickDevice opens directly.
            if (!isDordevia)
            {
                PickDevice.IsSelected = true;
            }
            else
            {
                // Empty defaults stand in when the server lists no matching entry, so the
                // part_list and count reads below have an object to use.
                universal = new CP2partNames();
                vehiclespecific = new CP2partNames();
                cp2parts parts = getPartname();
                if (parts.part != null)
                {
                    // Find returns the first entry whose producttype contains the text, or null;
                    // the ?? keeps the empty default in that case.
                    universal = parts.part.Find(x => x.producttype.Contains("CP2-UNI")) ?? universal;
                    vehiclespecific = parts.part.Find(x => x.producttype.Contains("VEHICLE_SPECIFIC")) ?? vehiclespecific;
                }

                string univsalPn = "";
                string vPN = "";
                // ElementAtOrDefault(0) returns null for an empty list, which leaves the part
                // number empty. Only the first part number of each list is used.
                if (universal.part_list.ElementAtOrDefault(0) != null) univsalPn = universal.part_list[0].partnumber;
                if (vehiclespecific.part_list.ElementAtOrDefault(0) != null) vPN = vehiclespecific.part_list[0].partnumber;

                // The decision reads each entry's count field, not the length of its part_list.
                // Example: universal count 2 with vehicle-specific count 0 takes the universal
                // route; counts 1 and 1 open PickDevice.
                if (universal.count >= 1 && vehiclespecific.count == 0)
                {
                    // SetLabel receives the universal part number only when no unit is connected.
                    if (!SwiC4RAD.isConnected())
                        SetLabel(univsalPn);
                    PartNameDordevia = univsalPn;
                    ProgramMode.IsSelected = true;
                    // universalRoute sends the DIP and mapping Next and Back handlers down their
                    // CustomizeButtonsMapping and wiring paths.
                    universalRoute = true;
                }
                else if (universal.count == 0 && vehiclespecific.count >= 1)
                {
                    PickDevice.IsSelected = true;
                }
                else
                    PickDevice.IsSelected = true;
            }
        }

        /// <summary>
        /// isUpdated 0 programs the unit now, 1 reports success, and -1 reports failure; any other
        /// value also shows failure, because the flag stays false.
        /// </summary>
        private void ShowSuccessProg(int isUpdated = 0)
        {
            bool CheckifSuccessprogramming = false;
            if (isUpdated == 0)
                CheckifSuccessprogramming = sendConfigProgramming();
            else if (isUpdated == 1)
                CheckifSuccessprogramming = true;
            else if (isUpdated == -1)
                CheckifSuccessprogramming = false;
            // This runs after sendConfigProgramming, so this tab is shown in place of the LearnSW or
            // SWMapping tab that method may have selected. For car DIP "0" Next leads on to LearnSW.
            SuccessfulProg.IsSelected = true;
            var bitmap = new BitmapImage();
            if (CheckifSuccessprogramming)
            {
                // Both result images come from the blue resource folder whatever themeColor is set
                // to; the text and its colour tell success from failure.
                bitmap = new BitmapImage(new Uri(@"/TelneNix;component/Resources/blue/successfulprogram_yes.png", UriKind.Relative));
                successfullyprogimg.Source = bitmap;
                txt_SuccessfulProg.Text = Application.Current.Resources["Success_programmingdevice"].ToString();
                successfullyprogResult.Text = Application.Current.Resources["txt_SuccessfullyProgrammed"].ToString(); successfullyprogResult.Foreground = Brushes.Green;
            }
            else
            {
                bitmap = new BitmapImage(new Uri(@"/TelneNix;component/Resources/blue/successfulprogram_no.png", UriKind.Relative));
                successfullyprogimg.Source = bitmap;
                txt_SuccessfulProg.Text = Application.Current.Resources["Failure_programmingdevice"].ToString();
                successfullyprogResult.Text = Application.Current.Resources["txt_FailureProgrammed"].ToString(); successfullyprogResult.Foreground = Brushes.Red;
            }
        }

        /// <summary>
        /// Programs a connected unit with the server's DIP values. It reads the unit, fetches the
        /// values, requires the switches to read 0xFF, writes both settings, stores a text label,
        /// and moves to LearnSW or SWMapping. It returns true only when reading back both settings
        /// gives the written values. Without a connected unit it returns false with no message.
        /// </summary>
        private bool sendConfigProgramming()
        {
            bool success = false;
            try
            {
                if (SwiC4RAD.isConnected())
                {
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte vehValue = SwiC4RAD.UMS_getVehicleConfig();
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte radioValue = SwiC4RAD.UMS_getRadioConfig();

                    // The server fetch runs after the first device reads. A failed probe has
                    // already shown its warning, so the method returns false without another
                    // message.
                    getConfigValueFromServer();
                    if (webConfigData == null)
                        return success;
                    InitailButton1to4Color(themeColor);
                    InitialButton11to16Color(themeColor);
                    menu_Configbtn.Background = FillBackground("Resources\\" + themeColor + "\\config-icon-hover.png");
                    // Convert.ToByte throws for text that is not a number or for a value above
                    // 255. The catch below then returns false without showing a message.
                    byte newVehicleDips = Convert.ToByte(webCarDIP);
                    byte newRadioDips = Convert.ToByte(webRadioDIP);

                    /////////////////////////Check Dips Down or UP//////////////////////

                    SwiC4RAD.StartBackgroundWorkerThread();
                    // The current switch positions are written into the vehDIP and radioDIP fields
                    // through ref.
                    SwiC4RAD.USB_getCurrentDipSwitches(ref vehDIP, ref radioDIP);

                    // Only vehDIP is checked. Any value other than 0xFF shows the
                    // Warning_PutDipsDown2 message and returns before anything is written.
                    if (vehDIP != 0xFF)
                    {
                        CustomMsg1.Show1(Application.Current.Resources["Warning_PutDipsDown2"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                        success = false;
                        return success;

                    }
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte vehicleWrite = SwiC4RAD.UMS_setVehicleConfig(newVehicleDips);
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte radioWriteStatus = SwiC4RAD.UMS_setRadioConfig(newRadioDips);

                    // Both writes must report 0x01. If either one reports anything else, the
                    // method returns false, even when the other write took effect.
                    if (vehicleWrite != 0x01 || radioWriteStatus != 0x01)
                    {
                        CustomMsg1.Show1(Application.Current.Resources["Error_FailedUMS"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                        success = false;
                        return success;
                    }
                    else
                    {
                        // info requires the label parts to be non-null. When info is false, no
                        // label or tab change happens, but the read-back below still decides the
                        // result.
                        bool info = false;
                        if (isDordevia)
                        {
                            if (year1 != null && make1 != null && model1 != null && mark1 != null && option1 != null)
                                info = true;
                        }
                        else
                        {
                            if (year1 != null && make1 != null && model1 != null && option1 != null)
                                info = true;
                        }
                        if (info)
                        {
                            // The label has the form year/make/model, plus /mark when isDordevia is
                            // set. The unit takes at most 32 bytes, so a 40-character label is cut
                            // to its first 32 characters. Encoding.ASCII turns each non-ASCII
                            // character into '?', which keeps one byte per character.
                            String userValue = year1 + "/" + make1 + "/" + model1;
                            if (isDordevia)
                                userValue = userValue + "/" + mark1;
                            if (userValue != null)
                            {
                                byte[] convertStr = Encoding.ASCII.GetBytes(userValue);
                                if (convertStr.Length < 33)
                                {
                                    SwiC4RAD.StartBackgroundWorkerThread();
                                    byte memoryStatus = SwiC4RAD.SetUserMemory(convertStr);
                                    // A failed memory write only shows a message; it does not
                                    // change the returned result, which depends on the read-back
                                    // alone.
                                    if (memoryStatus != 0x0)
                                    {
                                        CustomMsg1.Show1(Application.Current.Resources["Error_FailedMemory"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                                    }
                                }
                                else
                                {
                                    byte[] convertStr1 = Encoding.ASCII.GetBytes(userValue.Substring(0, 32));
                                    SwiC4RAD.StartBackgroundWorkerThread();
                                    byte memoryStatus = SwiC4RAD.SetUserMemory(convertStr1);
                                    if (memoryStatus != 0x0)
                                    {
                                        CustomMsg1.Show1(Application.Current.Resources["Error_FailedMemory"].ToString(), Application.Current.Resources["txt_OK"].ToString(), this);
                                    }
                                }
                            }

                            // The car value is compared as text. A car value of "0" leads to
                            // LearnSW; any other value leads to the mapping tab with a remap
                            // table.
                            if (webCarDIP.ToString() == "0")
                            {
                                this.button14.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
                                LearnScreenTrigger();
                                LearnSW.IsSelected = true;
                            }
                            else
                            {
                                this.button13.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
                                Button1Press();
                                SWMapping.IsSelected = true;
                                // RemappingFromWeb fills two 16-byte tables from the decimal text
                                // of the new DIP bytes, for example "12" and "3". The tables are
                                // then sent to the unit before the mapping screen is set up.
                                byte[] firstEightRemapTable = new byte[16];
                                byte[] secondEightRemapTable = new byte[16];
                                RemappingFromWeb(newVehicleDips.ToString(), newRadioDips.ToString(), ref firstEightRemapTable, ref secondEightRemapTable);
                                SwiC4RAD.StartBackgroundWorkerThread();
                                SwiC4RAD.AMS_setRemapTable(ref firstEightRemapTable, ref secondEightRemapTable);
                                MappingScreenTrigger();
                                WriteToLog("Mapping screen is selected.");
                                string labelForMapping = year1 + "  " + make1 + "  " + model1;
                                if (isDordevia)
                                {
                                    labelForMapping = labelForMapping + "  " + mark1;
                                }
                                labelForMapping = labelForMapping + "  " + option1;
                                // The mapping tab labels use the unreplaced *1 values, so "&"
                                // shows as typed.
                                VehicleLabel.Content = "Vehicle: " + labelForMapping;
                                RadioLabel.Content = "Radio: " + radiomake1;
                            }
                        }
                    }
                    // The read-back runs on every path that reaches it, including when info was
                    // false, and success requires both values to equal the bytes that were
                    // written.
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte CarValue = SwiC4RAD.UMS_getVehicleConfig();
                    SwiC4RAD.StartBackgroundWorkerThread();
                    byte RadioValue = SwiC4RAD.UMS_getRadioConfig();
                    if (newVehicleDips == CarValue && RadioValue == newRadioDips)
                        success = true;
                    else
                        success = false;
                }
            }
            catch (Exception ex)
            {
                // Errors from the device calls, the download or the conversions end up here. They
                // are written to the console only, and the method returns false.
                Console.WriteLine(ex.Message);
            }
            return success;
        }
        private void CompletedProgrammingButtonBack_Click(object sender, RoutedEventArgs e)
        {
            // finalflag records where CompletedProgramming was reached from. SWMappingNext_click
            // sets it to "swmapping"; any unknown value returns to CustomizeButtonsMapping.
            if (finalflag == "wiring")
                wiringshow_click(sender, e);
            else if (finalflag == "DefaultButtonList")
                DefaultButtonListShow();
            else if (finalflag == "swmapping")
                SWMapping.IsSelected = true;
            else
                CustomizeButtonsMapping.IsSelected = true;
        }
        private void btnSWMappingBack_Click(object sender, RoutedEventArgs e)
        {
            // The isDordevia vehicle-specific route goes back along the way it came: to the result
            // tab when a unit is connected, to the DIP tab in "DIPS" mode, and to ProgramMode
            // otherwise.
            if (isDordevia && !universalRoute)
            {
                if (SwiC4RAD.isConnected())
                    SuccessfulProg.IsSelected = true;
                else if (deviceProgrammingMode == "DIPS")
                    DIPScreen.IsSelected = true;
                else
                    ProgramMode.IsSelected = true;
            }
            else
                CustomizeButtonsMapping.IsSelected = true;
        }
        private void SWMappingNext_click(object sender, RoutedEventArgs e)
        {
            // The mapping is sent first on both routes; only the following tab depends on
            // isDordevia and universalRoute.
            SendToCPButton_Click(sender, e);
            if (isDordevia && !universalRoute)
            {

                // Recording "swmapping" lets the Back button on CompletedProgramming return to the
                // mapping tab.
                finalflag = "swmapping";
                CompletedProgramming.IsSelected = true;
            }
            else
                wiringshow_click(sender, e);
        }
        private void DIPButtonNext_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("DIP screen next button is pressed.");
            // On the isDordevia vehicle-specific route, Next goes to the button-mapping step; on
            // every other route it opens CustomizeButtonsMapping.
            if (isDordevia && !universalRoute)
            {
                buttonmappingshow_click(sender, e);
            }
            else
                CustomizeButtonsMapping.IsSelected = true;
        }
        private void DIPButton13_Click(object sender, RoutedEventArgs e)
        {
            // With isDordevia set, the return button goes to ProgramMode and writes no log line;
            // otherwise it logs and reopens the configure screen.
            if (isDordevia)
            {
                ProgramMode.IsSelected = true;
            }
            else { WriteToLog("DIP screen return button is pressed."); ShowCreateConfigure(); }
        }

        private void DIPButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            WriteToLog("DIP screen 'Print' button is selected.");
            // ShowDialog is never called, so PrintVisual sends DIPScreenGrid to the dialog's
            // default print queue under the given job description.
            System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
            printDialog.PrintVisual(DIPScreenGrid as Visual, "DIP switches printing");
        }


    }

}
