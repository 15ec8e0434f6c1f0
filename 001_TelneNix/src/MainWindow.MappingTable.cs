/*
 * Fills the configure5 combo boxes from a remap table. ShowMappingTable downloads the radio
 * function list and a car/radio mapping table from globalWebPage (in AppLanguage) and reads a pair
 * of 16-byte remap tables from SwiC4RAD, falling back to a table from RemappingFromWeb when the
 * device table is unset. For each table position it turns the byte into a radio function, the
 * function into a car button text, and that text into a combo box whose SelectedIndex becomes the
 * position. ShowDefaultMappingTable2 instead matches caller-supplied arrays against the shifted
 * button captions. Both methods catch every exception, show a message box and write the exception
 * to the log.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Net;
using System.Linq;
using System.IO.Compression;
using System.Collections;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Shell;
using System.Web.Script.Serialization;
using System.Web;
namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Needs a working connection and a device reachable through SwiC4RAD; a missing JSON key,
        /// a failed cast, an out-of-range index or a download error all end in the catch at the
        /// bottom rather than propagating.
        /// </summary>
        private void ShowMappingTable(string dipCar, string dipRadio)
        {
            try
            {
                // The check uses the same mapping table URL that is downloaded below; when it
                // reports false the method returns without touching any control and without
                // showing a message.
                if (!CheckForInternetConnection(globalWebPage + "mappingtable&cardipset=" + dipCar + "&radiodipset=" + dipRadio + "&language=" + AppLanguage)) return;

                string radioFunctionsJson;
                using (WebClient webClient = new WebClient())
                    radioFunctionsJson = webClient.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + dipRadio + "&language=" + AppLanguage);

                JavaScriptSerializer radioFunctionsSerializer = new JavaScriptSerializer();

                System.Collections.Generic.Dictionary<string, dynamic> radioFunctionsData = radioFunctionsSerializer.Deserialize<System.Collections.Generic.Dictionary<string, dynamic>>(radioFunctionsJson);

                // JavaScriptSerializer turns JSON arrays into ArrayList, which is why the dynamic
                // value can be assigned to an ArrayList on the next line.
                dynamic funcList = radioFunctionsData["radio functions"];

                ArrayList radioFunctionList = funcList;

                string mappingJson;
                using (WebClient webClient = new WebClient())
                    mappingJson = webClient.DownloadString(globalWebPage + "mappingtable&cardipset=" + dipCar + "&radiodipset=" + dipRadio + "&language=" + AppLanguage);

                JavaScriptSerializer mappingSerializer = new JavaScriptSerializer();

                System.Collections.Generic.Dictionary<string, dynamic> mappingData = mappingSerializer.Deserialize<System.Collections.Generic.Dictionary<string, dynamic>>(mappingJson);

                // "mapping" is a nested JSON object, deserialized as a dictionary, holding the
                // "car" and "radio" arrays read below.
                dynamic mappingTable = mappingData["mapping"];

                ArrayList carEntries = mappingTable["car"];
                ArrayList radioEntries = mappingTable["radio"];

                // mappedCarButtons and mappedRadioFunctions are parallel: the car text at an index
                // belongs to the radio function at the same index. ToArray throws if any element is
                // not a string, and the catch below handles it.
                string[] mappedCarButtons = (string[])carEntries.ToArray(typeof(string));

                string[] mappedRadioFunctions = (string[])radioEntries.ToArray(typeof(string));
              
                // The full ordered function list: a table byte n in 1..15 refers to entry n - 1
                // here, so byte 1 means fullRadioFuncs[0].
                string[] fullRadioFuncs = (string[])radioFunctionList.ToArray(typeof(string));

                byte[] remap1 = new Byte[16];

                byte[] remap2 = new Byte[16];

                // The worker thread is started before the table is read, and the read must come
                // after it.
                SwiC4RAD.StartBackgroundWorkerThread();

                SwiC4RAD.AMS_getRemapTable(ref remap1, ref remap2); // check before remap, old remap table

                // The device table is used only when the first byte of both arrays is neither 0xff
                // nor 0; if either array starts with one of those values, the web table in the
                // else branch is used instead.
                if (remap1[0] != 0xff && remap2[0] != 0xff &&
                    remap1[0] != 0 && remap2[0] != 0)  // 0xff: all remapping function become originally factory set  
                {
                    // Holds the car text of the latest match; each use reassigns it first, so
                    // nothing leaks from one position to the next.
                    string txt_function2 = "";

                    for (int i = 1; i < 16; ++i) //begin with 2nd position(i=1)
                    {
                        // Example: remap1[3] = 5 selects fullRadioFuncs[4]; if that string is
                        // mappedRadioFunctions[2], the car text is mappedCarButtons[2]. Positions
                        // whose function is not in the mapping table are skipped.
                        if (remap1[i] < 16 && remap1[i] > 0)
                        {
                            int indexer = 0;

                            if (mappedRadioFunctions.Contains(fullRadioFuncs[remap1[i] - 1]))
                            {
                                indexer = Array.FindIndex(mappedRadioFunctions, row => row == fullRadioFuncs[remap1[i] - 1]);
                                txt_function2 = mappedCarButtons[indexer];
                                string cardTxt = txt_function2;
                                // CheckBtnText takes the car text and the sixteen configure5
                                // buttons and returns the key that MappingFunc2 uses to pick a
                                // combo box.
                                string strLeft = CheckBtnText(cardTxt, configure5Button2, configure5Button3, configure5Button4, configure5Button5,
                                                              configure5Button6, configure5Button7, configure5Button8, configure5Button9,
                                                              configure5Button10, configure5Button11, configure5Button12, configure5Button13,
                                                              configure5Button14, configure5Button15, configure5Button16, configure5Button17);

                                // Only remap2 values 0 and 1 are passed to MappingFunc2; any other
                                // value leaves the position unset. The position i itself, 1..15,
                                // is written as the combo's SelectedIndex.
                                if (remap2[i] == 0 || remap2[i] == 1) MappingFunc2(strLeft, remap2[i]).SelectedIndex = i;
                            }
                        }
                        else if (remap1[i] >= 144 && remap1[i] <= 159)
                        {
                            int indexer = 0;

                            // Bytes 144..159 are not indexes into fullRadioFuncs; their decimal
                            // text is looked up directly, so remap1[i] = 150 matches the mapping
                            // entry "150".
                            if (mappedRadioFunctions.Contains(remap1[i].ToString()))
                            {
                                indexer = Array.FindIndex(mappedRadioFunctions, row => row == remap1[i].ToString());
                                txt_function2 = mappedCarButtons[indexer];
                                string cardTxt = txt_function2;

                                string strLeft = CheckBtnText(cardTxt, configure5Button2, configure5Button3, configure5Button4, configure5Button5,
                                                              configure5Button6, configure5Button7, configure5Button8, configure5Button9,
                                                              configure5Button10, configure5Button11, configure5Button12, configure5Button13,
                                                              configure5Button14, configure5Button15, configure5Button16, configure5Button17);

                                if (remap2[i] == 0 || remap2[i] == 1) MappingFunc2(strLeft, remap2[i]).SelectedIndex = i;

                            }
                        }
                    }
                }
                else
                {
                    // Device table unset or reset: the arrays are filled from the web for the same
                    // car and radio dip sets instead.
                    byte[] webTable1 = new Byte[16];

                    byte[] webTable2 = new Byte[16];

                    RemappingFromWeb(dipCar, dipRadio, ref webTable1, ref webTable2);

                    for (int i = 1; i < 16; ++i) //begin with 2nd position(i=1)
                    {
                        // Only bytes 1..15 are handled in this branch; values 144..159 in the web
                        // table select nothing.
                        if (webTable1[i] < 16 && webTable1[i] > 0)
                        {
                            int indexer = 0;

                            if (mappedRadioFunctions.Contains(fullRadioFuncs[webTable1[i] - 1]))
                            {
                                indexer = Array.FindIndex(mappedRadioFunctions, row => row == fullRadioFuncs[webTable1[i] - 1]);

                                string txt_function1 = mappedCarButtons[indexer];

                                string cardTxt = txt_function1;

                                string strLeft = CheckBtnText(cardTxt, configure5Button2, configure5Button3, configure5Button4, configure5Button5,
                                                             configure5Button6, configure5Button7, configure5Button8, configure5Button9,
                                                             configure5Button10, configure5Button11, configure5Button12, configure5Button13,
                                                             configure5Button14, configure5Button15, configure5Button16, configure5Button17);

                                // A null key from CheckBtnText skips this position, so no combo
                                // box is looked up for it.
                                if (webTable2[i] == 0 || webTable2[i] == 1) if (strLeft != null) MappingFunc2(strLeft, webTable2[i]).SelectedIndex = i;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One generic message covers every failure above; the log line carries the full
                // exception text.
                CustomMsg1.Show1("Fail to map table.", ((string)Application.Current.Resources["txt_OK"]), this);
                WriteToLog("Fail to map table." + ex.ToString());
                Console.WriteLine(ex.Message);
            }
           
        }
        /// <summary>
        /// a1 holds shifted button captions and a2 the value to select for the caption at the same
        /// index; a2 must be at least as long as a1, or the index read throws and lands in the
        /// catch.
        /// </summary>
        private void ShowDefaultMappingTable2(string[] a1, string[] a2)
        {
            try
            {
                // Index 0 of both arrays is never read. Each button is tested against every entry,
                // so when two entries match the same button the later index wins.
                for (int i = 1; i < a1.Length; ++i)
                {
                    // Button k drives combo box 2k - 3: Button2 pairs with ComboBox1, Button3 with
                    // ComboBox3, up to Button17 with ComboBox31. The caption is passed through
                    // ShiftLeft2PositionString before the comparison.
                    if (ShiftLeft2PositionString(configure5Button2.Content.ToString()) == a1[i])
                    {
                        // A null value or one starting with "1" resets the combo to its first
                        // entry; an empty string makes Substring throw, which ends the whole loop
                        // in the catch.
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox1.SelectedIndex = 0;
                        else
                        {
                            // Any other value is selected by content, so it has to equal an item
                            // of the combo box to pick it.
                            configure5ComboBox1.SelectedItem = a2[i];
                        }
                    }
                    if (ShiftLeft2PositionString(configure5Button3.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox3.SelectedIndex = 0;
                        else
                            configure5ComboBox3.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button4.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox5.SelectedIndex = 0;
                        else
                            configure5ComboBox5.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button5.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox7.SelectedIndex = 0;
                        else
                            configure5ComboBox7.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button6.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox9.SelectedIndex = 0;
                        else
                            configure5ComboBox9.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button7.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox11.SelectedIndex = 0;
                        else
                            configure5ComboBox11.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button8.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox13.SelectedIndex = 0;
                        else
                            configure5ComboBox13.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button9.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox15.SelectedIndex = 0;
                        else
                            configure5ComboBox15.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button10.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox17.SelectedIndex = 0;
                        else
                            configure5ComboBox17.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button11.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox19.SelectedIndex = 0;
                        else
                            configure5ComboBox19.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button12.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox21.SelectedIndex = 0;
                        else
                            configure5ComboBox21.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button13.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox23.SelectedIndex = 0;
                        else
                            configure5ComboBox23.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button14.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox25.SelectedIndex = 0;
                        else
                            configure5ComboBox25.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button15.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox27.SelectedIndex = 0;
                        else
                            configure5ComboBox27.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button16.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox29.SelectedIndex = 0;
                        else
                            configure5ComboBox29.SelectedItem = a2[i];
                    }
                    if (ShiftLeft2PositionString(configure5Button17.Content.ToString()) == a1[i])
                    {
                        if (a2[i] == null || a2[i].Substring(0, 1) == "1")
                            configure5ComboBox31.SelectedIndex = 0;
                        else
                            configure5ComboBox31.SelectedItem = a2[i];
                    }
                }
            }
            catch (Exception ex)
            {
                // Same message as ShowMappingTable; the log text names this method so the two
                // failures can be told apart.
                CustomMsg1.Show1("Fail to map table.", ((string)Application.Current.Resources["txt_OK"]), this);
                WriteToLog("Fail to map table in ShowDefaultMappingTable2" + ex.ToString());
                Console.WriteLine(ex.Message);
            }
        }
    }
}
