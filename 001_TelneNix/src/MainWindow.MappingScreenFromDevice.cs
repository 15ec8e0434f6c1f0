/*
 * Fills the steering-wheel mapping screen for the unit reached through SwiC4RAD: it reads the
 * unit's vehicle and radio config bytes, its remap table and its user memory, then fills the
 * configure5 buttons and combo boxes from JSON lists downloaded from globalWebPage. When the
 * config bytes are invalid it falls back first to the unit's current DIP switches and then to
 * webCarDIP and webRadioDIP chosen from the selection combos. Otherwise it shows headers with no
 * radio value. It finally chooses between wizard navigation and Send-to-CP, depending on whether
 * every vehicle selection combo holds a real choice. Any exception shows a localized error, writes
 * to the log and returns to the create-configure screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Web;
using System.Net;
using System.Web.Script.Serialization;
using System.Timers;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
{
        private void MappingScreenTrigger()
        {
            Console.Write("---- IN mapping screen trigger");
            WriteToLog("In mapping screen trigger");
            try
            {
                // The wait cursor is reset after the try/catch, so both the normal path and a
                // handled exception return the cursor to an arrow.
                this.Cursor = Cursors.Wait;
                // The navigation branch at the end enables Send-to-CP only while a unit is connected.
                if (SwiC4RAD.isConnected() == false)
                {
                    SendToCPButton.IsEnabled = false;
                    SendToCPButton.Opacity = 0.5;
                }

                if (SwiC4RAD.isConnected() == true)
                {
                    SendToCPButton.IsEnabled = true;
                    SendToCPButton.Opacity = 1;
                }

                // Of these three buttons, button13 alone gets the hover image, and button14 is
                // disabled at half opacity, as the controls not in use are elsewhere in this
                // method.
                button12.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
                button12.IsEnabled = true;
                button12.Opacity = 1;
                button13.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
                button13.IsEnabled = true;
                button13.Opacity = 1;
                button14.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
                button14.IsEnabled = false;
                button14.Opacity = 0.5;

                // StartBackgroundWorkerThread is called again before each SwiC4RAD query below, so
                // every device read is preceded by its own call.
                SwiC4RAD.StartBackgroundWorkerThread();
                // V and R are checked below, where 0 and 255 both count as no valid configuration.
                byte V = SwiC4RAD.UMS_getVehicleConfig();
                SwiC4RAD.StartBackgroundWorkerThread();
                byte R = SwiC4RAD.UMS_getRadioConfig();

                byte[] input;
                byte[] output;
                // Both remap buffers are 16 bytes and filled by reference; only their first bytes
                // are inspected later.
                input = new byte[16];
                output = new byte[16];
                SwiC4RAD.StartBackgroundWorkerThread();
                SwiC4RAD.AMS_getRemapTable(ref input, ref output);

                SwiC4RAD.StartBackgroundWorkerThread();
                // UserMemory is read before branching because every header call below, in all
                // three outcomes, needs it.
                String UserMemory = SwiC4RAD.getUserMemory();
                // Example: V=12 and R=3 take this branch, while V=255 or R=0 falls through to the
                // DIP-switch fallback.
                if (V != 255 && R != 255 && V != 0 && R != 0)
                {
                    ShowMappingHeaders(R.ToString(), UserMemory);
                    
                    // The list starts empty, so if the car-buttons request is skipped,
                    // ComboBoxInit and AddRadioFuntions receive no car buttons.
                    ArrayList functionArrayList = new ArrayList();
                    // The same URL is probed first and then downloaded, so an unreachable server
                    // skips the button setup instead of throwing. With V=12 the query part is
                    // "carbuttons&cardipset=12&language=" plus AppLanguage.
                    if (CheckForInternetConnection(globalWebPage + "carbuttons&cardipset=" + V + "&language=" + AppLanguage) == true)
                    {
                        String strResult;
                        using (WebClient wc = new WebClient())
                            strResult = wc.DownloadString(globalWebPage + "carbuttons&cardipset=" + V + "&language=" + AppLanguage);
                        var javaScriptSerializer = new JavaScriptSerializer();
                        // JavaScriptSerializer turns JSON arrays into ArrayList when the target is
                        // object, which is why the "car buttons" entry can be assigned to
                        // functionArrayList. A missing key throws and lands in the catch.
                        dynamic jsonObject = javaScriptSerializer.Deserialize<Dictionary<string, object>>(strResult);

                        int i = jsonObject["car buttons"].Count;
                        functionArrayList = jsonObject["car buttons"];

                        // ButtonInit runs over the same sixteen buttons before AddSWButtons fills
                        // them from the downloaded list.
                        ButtonInit(configure5Button2, configure5Button3, configure5Button4, configure5Button5, configure5Button6, configure5Button7, configure5Button8, configure5Button9, configure5Button10, configure5Button11, configure5Button12, configure5Button13, configure5Button14, configure5Button15, configure5Button16, configure5Button17);
                        AddSWButtons(functionArrayList, configure5Button2, configure5Button3, configure5Button4, configure5Button5, configure5Button6, configure5Button7, configure5Button8, configure5Button9, configure5Button10, configure5Button11, configure5Button12, configure5Button13, configure5Button14, configure5Button15, configure5Button16, configure5Button17);
                    }

                    if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + R + "&language=" + AppLanguage) == true)
                    {
                        dynamic radioJsonObject;
                        // The combo boxes are initialised with the car-button list before the
                        // radio functions are fetched, and are then filled by AddRadioFuntions.
                        ComboBoxInit(functionArrayList, configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32);

                        WebClient wc = new WebClient();
                        String strResult = wc.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + R + "&language=" + AppLanguage);
                        wc.Dispose();

                        // The null check guards only the parse. A failed download throws from
                        // DownloadString and goes to the catch.
                        if (strResult != null)
                        {
                            var javaScriptSerializer = new JavaScriptSerializer();
                            radioJsonObject = javaScriptSerializer.Deserialize<Dictionary<string, object>>(strResult);

                            int i = radioJsonObject["radio functions"].Count;
                            dynamic jsonObject = radioJsonObject["radio functions"];
                            var listItems = new List<string>();

                            // The localized "None" entry is put in front of the first function.
                            // Example: JSON ["Vol+","Mute"] yields [None, Vol+, Mute]. An empty
                            // array leaves listItems empty, without even the None entry.
                            for (int j = 0; j < i; j++)
                            {
                                if (j == 0)
                                {
                                    listItems.Add((string)System.Windows.Application.Current.Resources["txt_None"]);
                                }
                                String item = jsonObject[j];
                                listItems.Add(item);
                            }

                            AddRadioFuntions(functionArrayList, listItems, configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32);
                        }
                        // The binder is built only after the combos hold their items, and it is
                        // registered over all 32 of them.
                        ComboBoxBinder functionBinder = new ComboBoxBinder();
                        functionBinder.Add(configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32);
                    }

                    // The two conditions are exact complements, so exactly one ShowMappingTable
                    // call runs with V and R, whatever the remap table's first bytes are.
                    if (input[0] != 255 && output[0] != 255 && input[0] != 0 && output[0] != 0)
                        ShowMappingTable(V.ToString(), R.ToString());

                    if (input[0] == 255 || output[0] == 255 || input[0] == 0 || output[0] == 0)
                    {
                        ShowMappingTable(V.ToString(), R.ToString());
                    }
                }
                else
                {
                    // The fallback asks the unit for its current DIP switches, which are written
                    // into these two bytes by reference.
                    byte vehicle = 0;
                    byte interface_dipset = 0;
                    SwiC4RAD.StartBackgroundWorkerThread();
                    SwiC4RAD.USB_getCurrentDipSwitches(ref vehicle, ref interface_dipset);
                    // A vehicle value of 255 or an interface value of 0 means the switches are
                    // unusable. Example: vehicle=7 and interface=2 take this path.
                    if (vehicle != 255 && interface_dipset != 0)
                    {
                        // This path adds the buttons and functions before building the table and
                        // the headers, while the device path above shows the headers first.
                        MappingAddAllButtonsAndFunctions(vehicle.ToString(), interface_dipset.ToString());
                        ShowMappingTable(vehicle.ToString(), interface_dipset.ToString());
                        ShowMappingHeaders(interface_dipset.ToString(), UserMemory);
                    }
                    else if (webCarDIP != null && webRadioDIP != null && cb_Option.SelectedItem != null && cb_Radio.SelectedItem != null)
                    {
                        // The DIP values picked through the web selection are used only when both
                        // are set and the radio and option combos have a selection.
                        MappingAddAllButtonsAndFunctions(webCarDIP, webRadioDIP);
                        ShowMappingTable(webCarDIP, webRadioDIP);
                        ShowMappingHeaders(webRadioDIP, UserMemory);
                    }
                    else
                    {
                        // With no usable vehicle or radio source, the headers are shown with a
                        // null radio value.
                        ShowMappingHeaders(null, UserMemory);
                    }
                }

                // Both strings come from the application resources, so the checks below work in
                // whichever language is loaded. The select text is prefixed with "-- " to match
                // the placeholder entry.
                string unavailableForLang = (string)System.Windows.Application.Current.Resources["txt_Unavailable"];
                string selectForLang = "-- " + (string)System.Windows.Application.Current.Resources["txt_Select"];
                // All five combos need a selection whose value lacks the placeholder text, and the
                // vehicle label must not show the unavailable text. Only then does the wizard
                // navigation appear.
                if (cb_Make.SelectedItem != null && cb_Model.SelectedItem != null && cb_Year.SelectedItem != null && cb_Radio.SelectedItem != null && cb_Option.SelectedItem != null && !VehicleLabel.Content.ToString().Contains(unavailableForLang) && !cb_Make.SelectedValue.ToString().Contains(selectForLang) && !cb_Model.SelectedValue.ToString().Contains(selectForLang) && !cb_Year.SelectedValue.ToString().Contains(selectForLang) && !cb_Radio.SelectedValue.ToString().Contains(selectForLang) && !cb_Option.SelectedValue.ToString().Contains(selectForLang))
                {
                    // A complete selection turns on Next and Back, centres the save button and
                    // hides Send-to-CP, whatever the connection state.
                    btnSWMappingNext.IsEnabled = true;
                    btnSWMappingBack.IsEnabled = true;
                    btnSWMappingNext.Opacity = 1;
                    btnSWMappingNext.Visibility = Visibility.Visible;
                    btnSWMappingBack.Visibility = Visibility.Visible;
                    SaveConfigFileButton.HorizontalAlignment = HorizontalAlignment.Center;
                    SaveConfigFileButton.Margin = new Thickness(0, 0, 0, 10);
                    SendToCPButton.IsEnabled = false;
                    SendToCPButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    // An incomplete selection hides the navigation, moves the save button to the
                    // left margin and shows Send-to-CP, enabled only when the unit is connected.
                    btnSWMappingNext.IsEnabled = false;
                    btnSWMappingBack.IsEnabled = false;
                    btnSWMappingNext.Visibility = Visibility.Hidden;
                    btnSWMappingBack.Visibility = Visibility.Hidden;
                    SaveConfigFileButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    SaveConfigFileButton.Margin = new Thickness(73, 0, 0, 7);
                    SendToCPButton.IsEnabled = SwiC4RAD.isConnected();
                    SendToCPButton.Visibility = Visibility.Visible;
                }
            } catch (Exception e) {
                // Resource strings supply the localized error text and OK label for the dialog
                // owned by this window.
                CustomMsg1.Show1((string)System.Windows.Application.Current.Resources["Error_FailedRemappedTable"], (string)System.Windows.Application.Current.Resources["txt_OK"],this);
                WriteToLog("Fail to map table in MappingScreenTrigger" + e.ToString());
                System.Console.WriteLine(e.Message);
                // After the error is reported, the screen returns to the create-configure view
                // instead of leaving a half-filled mapping screen.
                this.ShowCreateConfigure();
            }
       this.Cursor = Cursors.Arrow;
        }
    }
}
