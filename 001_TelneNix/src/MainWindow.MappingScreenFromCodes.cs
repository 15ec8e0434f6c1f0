/*
 * Builds the steering-wheel button mapping screen from a vehicle code and a radio code. It sets up
 * the header and navigation buttons, then downloads the vehicle and radio mapping lists from the
 * web service. It fills 16 vehicle buttons and 32 combo boxes, loading the combo boxes with the
 * radio functions from a second download. Finally it pairs the vehicle and radio texts for
 * ShowDefaultMappingTable2. The wait cursor is set first and set back to the arrow on each return
 * path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TelneNix
{
    public partial class MainWindow
    {
        /// <summary>
        /// car and radio are numeric codes passed as strings; they are used both as integers and
        /// inside the query strings sent to the web service.
        /// </summary>
        private void MappingScreenTriggerFromCodes(string car, string radio)
        {
            this.Cursor = Cursors.Wait;
            ShowMappingHeaders(radio, null);
            // The send button is shown and enabled only while SwiC4RAD reports a connection;
            // otherwise it is disabled and fully transparent.
            if(!SwiC4RAD.isConnected())
            {
                SendToCPButton.IsEnabled = false;
                SendToCPButton.Opacity = 0;
            }
            if(SwiC4RAD.isConnected())
            {
                SendToCPButton.IsEnabled = true;
                SendToCPButton.Opacity = 1;
            }
            // button13 gets the hover image to mark it as the current step, and button14 is
            // disabled at half opacity.
            button12.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
            button12.IsEnabled = true;
            button12.Opacity = 1;
            button13.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");
            button13.IsEnabled = true;
            button13.Opacity = 1;
            button14.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line.png");
            button14.IsEnabled = false;
            button14.Opacity = (double)0.5;
            // Convert.ToInt32 returns 0 for a null string and throws on text that is not a number.
            int carConvert = Convert.ToInt32(car);
            int radioConvert = Convert.ToInt32(radio);
            // A zero code stops here, after the headers and buttons are already set up, so the
            // screen shows no mapping data.
            if (carConvert == 0 || radioConvert == 0)
            {
                this.Cursor = Cursors.Arrow;
                return;
            }

            // These start empty so the code after the download block can still loop over them when
            // the connectivity check fails.
            ArrayList carMapping = new ArrayList();
            ArrayList radioMapping = new ArrayList();
            if (CheckForInternetConnection(globalWebPage + "mappingtable&cardipset=" + car + "&radiodipset=" + radio + "&language=" + AppLanguage))
            {
                string json;
                using (WebClient webClient = new WebClient())
                    json = webClient.DownloadString(globalWebPage + "mappingtable&cardipset=" + car + "&radiodipset=" + radio + "&language=" + AppLanguage);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // JavaScriptSerializer turns JSON arrays into ArrayList and objects into
                // dictionaries, so the dynamic lookups can assign the "car" and "radio" arrays
                // straight to ArrayList.
                var inVehicles = serializer.Deserialize<Dictionary<string, dynamic>>(json);
                carMapping = inVehicles["mapping"]["car"];
                radioMapping = inVehicles["mapping"]["radio"];

                if (carMapping == null || radioMapping == null)
                {
                    string carSize = "";
                    string radioSize = "";
                    // Count on a null list throws, so the catch reports that side's size as "0" in
                    // the warning text.
                    try { carSize = carMapping.Count.ToString(); } catch { carSize = "0"; }
                    try { radioSize = radioMapping.Count.ToString(); } catch { radioSize = "0"; }
                    CustomMsg1.Show1((Application.Current.Resources["Warning_ErrorWithButtonMappingTable"] as string) + "\n" + (Application.Current.Resources["txt_Vehicle"] as string) + ": " + carSize + "\n" + (Application.Current.Resources["txt_Radio"] as string) + ": " + radioSize, (Application.Current.Resources["txt_OK"] as string), this);
                    this.Cursor = Cursors.Arrow;
                    return;
                }

                // The 16 vehicle buttons are filled from carMapping in this order.
                Button[] carButtons = { configure5Button2, configure5Button3, configure5Button4, configure5Button5, configure5Button6, configure5Button7, configure5Button8, configure5Button9, configure5Button10, configure5Button11, configure5Button12, configure5Button13, configure5Button14, configure5Button15, configure5Button16, configure5Button17 };
                ButtonInit(carButtons);
                AddSWButtons(carMapping, new Button[] { configure5Button2, configure5Button3, configure5Button4, configure5Button5, configure5Button6, configure5Button7, configure5Button8, configure5Button9, configure5Button10, configure5Button11, configure5Button12, configure5Button13, configure5Button14, configure5Button15, configure5Button16, configure5Button17 });

                // All 32 combo boxes are set up from carMapping before the radio functions are
                // added to them.
                ComboBoxInit(carMapping, new ComboBox[] { configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32 });
                var radioFunctions = new List<string>();
                string tempLine = null;
                if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + radio + "&language=" + AppLanguage))
                {
                    string radioJson;
                    using (WebClient webClient = new WebClient())
                        radioJson = webClient.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + radio + "&language=" + AppLanguage);
                    if (radioJson != null)
                    {
                        JavaScriptSerializer radioSerializer = new JavaScriptSerializer();
                        var inRadioFunctions = radioSerializer.Deserialize<Dictionary<string, dynamic>>(radioJson);
                        // Filtering the radio function list: the localized "None" entry is placed
                        // first, then each non-null entry that does not start with "1" is added in
                        // order.
                        ArrayList rFun = inRadioFunctions["radio functions"];
                        for (int i = 0; i < rFun.Count; i++)
                        {
                            // "None" is added only when at least one entry exists, so an empty
                            // list from the server leaves radioFunctions empty.
                            if (i == 0)
                            {
                                radioFunctions.Add((Application.Current.Resources["txt_None"] as string));   
                            }
                            // For example, the entries "1x", "A", null give the list "None", "A".
                            if(rFun[i]!=null && !rFun[i].ToString().StartsWith("1"))
                            {
                                tempLine = rFun[i].ToString();
                                radioFunctions.Add(tempLine);
                            }
                        }
                    }
                }
                AddRadioFuntions(carMapping, radioFunctions, new ComboBox[] { configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32 });

                // The binder takes the same 32 combo boxes after their items are filled.
                var pb = new ComboBoxBinder();
                pb.Add(new ComboBox[] { configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8, configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16, configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24, configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32 });
            }

            // Each list gets one leading entry ("position0" for the vehicle, "None" for the
            // radio), so index 1 onward lines up with the mapping entries.
            ArrayList carTexts = new ArrayList();
            ArrayList radioTexts = new ArrayList();
            carTexts.Add("position0");
            radioTexts.Add((Application.Current.Resources["txt_None"] as string));
            // Each element is cast to string in the foreach, so a non-string entry would throw
            // here.
            foreach (string text in carMapping)
            {
                carTexts.Add(text);
            }

            foreach (string text in radioMapping)
            {
                radioTexts.Add(text);
            }

            string[] carTextArray = (string[])carTexts.ToArray(typeof(string));
            string[] radioTextArray = (string[])radioTexts.ToArray(typeof(string));
            // The table is shown only when both lists have the same length. For example, 3 vehicle
            // and 3 radio entries give arrays of 4 and 4, and the table is shown; 3 and 2 give 4
            // and 3, and it is skipped. When the download was skipped, both arrays hold only their
            // leading entry.
            if (carTextArray.Length == radioTextArray.Length)
            {
                ShowDefaultMappingTable2(carTextArray, radioTextArray);
            }
        
            // The cursor is set back to the arrow on the normal path, matching the two early
            // returns above.
            this.Cursor = Cursors.Arrow;
        }
    }
}
