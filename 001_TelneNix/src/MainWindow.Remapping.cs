/*
 * Turns the button and combo-box choices on the configure5 page into two parallel 16-byte tables,
 * a function table and a press table, whose slot 0 holds a header value and whose slots 1 to 15
 * hold one entry each, with 0xFE for an in-range slot left empty and 0xFF for slots past the last
 * button. MappingFunc and MappingFunc2 convert between a combo-box name and the button label plus
 * press flag ("0" or "1") that it stands for, and CheckBtnText finds the button showing a given
 * label. RemappingToSend fills the function table from codes and positions read through SwiC4RAD
 * over USB. RemappingTable and RemappingFromWeb build the tables from two JSON documents
 * downloaded from globalWebPage, a list of radio functions and a car-to-radio mapping. All results
 * come back through ref parameters, and the two web methods leave the caller's arrays untouched
 * when their connection check fails.
 */
using System;
using System.Linq;
using System.Web;
using System.Net;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using TelneNix;

namespace TelneNix
{
    public partial class MainWindow : Window
    {

        #region Mapping Area----------------------------------------------------------------------------------------

        /// <summary>
        /// Combo boxes come in pairs per button, configure5Button2 to configure5Button17: the
        /// odd-numbered box gives "0" and the even one "1", so configure5ComboBox5 yields {label of
        /// configure5Button4, "0"} and configure5ComboBox6 the same label with "1". Any other name
        /// returns null, and the table builders below then leave that slot at 0.
        /// </summary>
        private string[] MappingFunc(string a)
        {
            switch (a)
            {
                case "configure5ComboBox1": return (new string[] { ShiftLeft2PositionString(configure5Button2.Content.ToString()), "0" });
                case "configure5ComboBox2": return (new string[] { ShiftLeft2PositionString(configure5Button2.Content.ToString()), "1" });
                case "configure5ComboBox3": return (new string[] { ShiftLeft2PositionString(configure5Button3.Content.ToString()), "0" });
                case "configure5ComboBox4": return (new string[] { ShiftLeft2PositionString(configure5Button3.Content.ToString()), "1" });
                case "configure5ComboBox5": return (new string[] { ShiftLeft2PositionString(configure5Button4.Content.ToString()), "0" });
                case "configure5ComboBox6": return (new string[] { ShiftLeft2PositionString(configure5Button4.Content.ToString()), "1" });
                case "configure5ComboBox7": return (new string[] { ShiftLeft2PositionString(configure5Button5.Content.ToString()), "0" });
                case "configure5ComboBox8": return (new string[] { ShiftLeft2PositionString(configure5Button5.Content.ToString()), "1" });
                case "configure5ComboBox9": return (new string[] { ShiftLeft2PositionString(configure5Button6.Content.ToString()), "0" });
                case "configure5ComboBox10": return (new string[] { ShiftLeft2PositionString(configure5Button6.Content.ToString()), "1" });
                case "configure5ComboBox11": return (new string[] { ShiftLeft2PositionString(configure5Button7.Content.ToString()), "0" });
                case "configure5ComboBox12": return (new string[] { ShiftLeft2PositionString(configure5Button7.Content.ToString()), "1" });
                case "configure5ComboBox13": return (new string[] { ShiftLeft2PositionString(configure5Button8.Content.ToString()), "0" });
                case "configure5ComboBox14": return (new string[] { ShiftLeft2PositionString(configure5Button8.Content.ToString()), "1" });
                case "configure5ComboBox15": return (new string[] { ShiftLeft2PositionString(configure5Button9.Content.ToString()), "0" });
                case "configure5ComboBox16": return (new string[] { ShiftLeft2PositionString(configure5Button9.Content.ToString()), "1" });
                case "configure5ComboBox17": return (new string[] { ShiftLeft2PositionString(configure5Button10.Content.ToString()), "0" });
                case "configure5ComboBox18": return (new string[] { ShiftLeft2PositionString(configure5Button10.Content.ToString()), "1" });
                case "configure5ComboBox19": return (new string[] { ShiftLeft2PositionString(configure5Button11.Content.ToString()), "0" });
                case "configure5ComboBox20": return (new string[] { ShiftLeft2PositionString(configure5Button11.Content.ToString()), "1" });
                case "configure5ComboBox21": return (new string[] { ShiftLeft2PositionString(configure5Button12.Content.ToString()), "0" });
                case "configure5ComboBox22": return (new string[] { ShiftLeft2PositionString(configure5Button12.Content.ToString()), "1" });
                case "configure5ComboBox23": return (new string[] { ShiftLeft2PositionString(configure5Button13.Content.ToString()), "0" });
                case "configure5ComboBox24": return (new string[] { ShiftLeft2PositionString(configure5Button13.Content.ToString()), "1" });
                case "configure5ComboBox25": return (new string[] { ShiftLeft2PositionString(configure5Button14.Content.ToString()), "0" });
                case "configure5ComboBox26": return (new string[] { ShiftLeft2PositionString(configure5Button14.Content.ToString()), "1" });
                case "configure5ComboBox27": return (new string[] { ShiftLeft2PositionString(configure5Button15.Content.ToString()), "0" });
                case "configure5ComboBox28": return (new string[] { ShiftLeft2PositionString(configure5Button15.Content.ToString()), "1" });
                case "configure5ComboBox29": return (new string[] { ShiftLeft2PositionString(configure5Button16.Content.ToString()), "0" });
                case "configure5ComboBox30": return (new string[] { ShiftLeft2PositionString(configure5Button16.Content.ToString()), "1" });
                case "configure5ComboBox31": return (new string[] { ShiftLeft2PositionString(configure5Button17.Content.ToString()), "0" });
                case "configure5ComboBox32": return (new string[] { ShiftLeft2PositionString(configure5Button17.Content.ToString()), "1" });
                default: return null;
            }
        }

        /// <summary>
        /// Inverse of MappingFunc, for example ("configure5Button4", 1) gives configure5ComboBox6.
        /// An unknown name returns null, and so does a known name with b other than 0 or 1, because
        /// the inner test does not return and no later name matches.
        /// </summary>
        private ComboBox MappingFunc2(string a, byte b)
        {
            if (a == "configure5Button2")
            { if (b == 0)   { return configure5ComboBox1;   } else if (b == 1) { return configure5ComboBox2; } }
            if (a == "configure5Button3")
            { if (b == 0)   { return configure5ComboBox3;   } else if (b == 1) { return configure5ComboBox4; } }
            if (a == "configure5Button4")
            { if (b == 0)   { return configure5ComboBox5;   } else if (b == 1) { return configure5ComboBox6; } }
            if (a == "configure5Button5")
            { if (b == 0)   { return configure5ComboBox7;   } else if (b == 1) { return configure5ComboBox8; } }
            if (a == "configure5Button6")
            { if (b == 0)   { return configure5ComboBox9;   } else if (b == 1) { return configure5ComboBox10; } }
            if (a == "configure5Button7")
            { if (b == 0)   { return configure5ComboBox11;  } else if (b == 1) { return configure5ComboBox12; } }
            if (a == "configure5Button8")
            { if (b == 0)   { return configure5ComboBox13;  } else if (b == 1) { return configure5ComboBox14; } }
            if (a == "configure5Button9")
            { if (b == 0)   { return configure5ComboBox15;  } else if (b == 1) { return configure5ComboBox16; } }
            if (a == "configure5Button10")
            { if (b == 0)   { return configure5ComboBox17;  } else if (b == 1) { return configure5ComboBox18; } }
            if (a == "configure5Button11")
            { if (b == 0)   { return configure5ComboBox19;  } else if (b == 1) { return configure5ComboBox20; } }
            if (a == "configure5Button12")
            { if (b == 0)   { return configure5ComboBox21;  } else if (b == 1) { return configure5ComboBox22; } }
            if (a == "configure5Button13")
            { if (b == 0)   { return configure5ComboBox23;  } else if (b == 1) { return configure5ComboBox24; } }
            if (a == "configure5Button14")
            { if (b == 0)   { return configure5ComboBox25;  } else if (b == 1) { return configure5ComboBox26; } }
            if (a == "configure5Button15")
            { if (b == 0)   { return configure5ComboBox27;  } else if (b == 1) { return configure5ComboBox28; } }
            if (a == "configure5Button16")
            { if (b == 0)   { return configure5ComboBox29;  } else if (b == 1) { return configure5ComboBox30; } }
            if (a == "configure5Button17")
            { if (b == 0)   { return configure5ComboBox31;  } else if (b == 1) { return configure5ComboBox32; } }
            return null;
        }

        /// <summary>
        /// Fills slots 1 to 15 by looking up each selected label's code in OeSwcStrings, finding
        /// that code in the list read over USB and storing the matching position byte. The
        /// comboboxDict keys are slot numbers and its values are combo-box names as MappingFunc
        /// expects.
        /// </summary>
        private void RemappingToSend(SortedDictionary<int, string> comboboxDict, ref byte[] functionTable, ref byte[] pressTable)
        {
            // Both arrays are replaced on every call, so if the guard below fails the caller gets
            // two all-zero tables.
            functionTable = new byte[16];
            pressTable = new byte[16];
            int numberOfMappedButtons = 0;
            // The item count of the first combo box sets where 0xFF padding starts and the header
            // value written at the end.
            int numberOfButtons = configure5ComboBox1.Items.Count;
            // Parallel 31-entry buffers: a match at index k of oeSwcFunctions selects the byte at
            // index k of oeSwcPositions.
            byte[] oeSwcFunctions = new byte[31];
            byte[] oeSwcPositions = new byte[31];

            SwiC4RAD.StartBackgroundWorkerThread();
            SwiC4RAD.USB_getAvailableOeSwc(ref oeSwcFunctions, ref oeSwcPositions);

            // Needs a label on the first button and at least 3 items, which also keeps the header
            // numberOfButtons - 1 from going negative in Convert.ToByte.
            if ((configure5Button2.Content != null) && (configure5ComboBox1.Items.Count >= 3))
            {
                for (int j = 1; j < 16; j++)
                {
                    // With 5 items, slots 1 to 4 are filled from comboboxDict or set to 0xFE, and
                    // slots 5 to 15 get 0xFF.
                    if (j < numberOfButtons)
                    {
                        if (comboboxDict.ContainsKey(j))
                        {
                            string builderString = comboboxDict[j];
                            string[] funcButtonName = MappingFunc(builderString);
                            if (funcButtonName != null)
                            {
                                // The label's index in OeSwcStrings, cast to byte, is the code
                                // searched for in oeSwcFunctions. A label missing from either list
                                // leaves the slot at 0.
                                int indexString = Array.FindIndex(OeSwcStrings, oeSwcString => oeSwcString == funcButtonName[0]);
                                if (indexString != -1)
                                {
                                    int indexFunc = Array.FindIndex(oeSwcFunctions, byteFunc => byteFunc == (byte)indexString);
                                    if (indexFunc != -1)
                                    {
                                        byte indexPos = oeSwcPositions[indexFunc];
                                        functionTable[j] = indexPos;
                                        // The press flag "0" or "1" from MappingFunc becomes byte
                                        // 0 or 1.
                                        pressTable[j] = Convert.ToByte(funcButtonName[1]);
                                        numberOfMappedButtons++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A slot within the button range that has no combo-box choice is
                            // marked 0xFE.
                            functionTable[j] = 0xFE;
                            pressTable[j] = 0xFE;
                        }
                    }
                    else if ((j >= numberOfButtons) && (j < 16))
                    {
                        // Slots at or past the item count are marked 0xFF.
                        functionTable[j] = 0xFF;
                        pressTable[j] = 0xFF;
                    }
                    else
                    {
                        break;
                    }
                }
                // The header is the item count minus one, so 5 items give 4. Convert.ToByte throws
                // OverflowException above 256 items.
                functionTable[0] = Convert.ToByte(numberOfButtons - 1);
                pressTable[0] = Convert.ToByte(numberOfButtons - 1);
            }
        }

        /// <summary>
        /// Builds the tables from the web: each chosen label is looked up in the car list of the
        /// mapping table, and the radio entry at the same index becomes a 1-based radio function
        /// number.
        /// </summary>
        private void RemappingTable(SortedDictionary<int, string> comboboxDict,
            string car, string radio,
            ref byte[] functionTable,
            ref byte[] pressTable)
        {
            // When the check fails, the method returns without touching functionTable or
            // pressTable.
            if (!CheckForInternetConnection(globalWebPage + "onlinesupport")) { }
            else
            {
                functionTable = new byte[16];
                pressTable = new byte[16];

                string jsonRadioFunctions;
                using (var client = new WebClient())
                    jsonRadioFunctions = client.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + radio + "&language=" + AppLanguage);

                var jss = new JavaScriptSerializer();
                var dictRadio = jss.Deserialize<Dictionary<string, dynamic>>(jsonRadioFunctions);
                // A missing "radio functions" key throws KeyNotFoundException.
                ArrayList arrayRadio = dictRadio["radio functions"];

                string jsonMapping;
                using (var clientMapping = new WebClient())
                    jsonMapping = clientMapping.DownloadString(globalWebPage + "mappingtable&cardipset=" + car + "&radiodipset=" + radio + "&language=" + AppLanguage);

                var jssFromWeb = new JavaScriptSerializer();
                var dictMappingFromWeb = jssFromWeb.Deserialize<Dictionary<string, dynamic>>(jsonMapping);
                // "car" and "radio" are parallel lists: entry k of car maps to entry k of radio,
                // so the radio list must be at least as long as the car list for the index lookup
                // below.
                ArrayList arrayMappingCar = dictMappingFromWeb["mapping"]["car"];
                ArrayList arrayMappingRF = dictMappingFromWeb["mapping"]["radio"];

                // ArrayList.ToArray(typeof(string)) throws InvalidCastException if any JSON
                // element is not a string.
                string[] stringArrayCarFuncWeb = (string[])arrayMappingCar.ToArray(typeof(string));
                string[] mappedRadioFuncs = (string[])arrayMappingRF.ToArray(typeof(string));
                string[] stringArrayRadio = (string[])arrayRadio.ToArray(typeof(string));

                int numberOfMappedButtons = 0;
                // Uses the same item count as RemappingToSend to split in-range slots from 0xFF
                // padding.
                int numberOfButtons = configure5ComboBox1.Items.Count;
                for (int i = 1; i < 16; i++)
                {
                    if (i < numberOfButtons)
                    {
                        if (comboboxDict.ContainsKey(i))
                        {
                            string stringFromCombobox = comboboxDict[i];
                            string[] funcButtonName = MappingFunc(stringFromCombobox);
                            // A label missing from the car list leaves the slot unmapped (0).
                            if (funcButtonName != null && stringArrayCarFuncWeb.Contains(funcButtonName[0]))
                            {
                                int indexFindFromWeb = 0;
                                if (stringArrayCarFuncWeb.Contains(funcButtonName[0]))
                                {
                                    // This index into the car list is reused as an index into
                                    // mappedRadioFuncs.
                                    indexFindFromWeb = Array.FindIndex(stringArrayCarFuncWeb, mappedRadioFunc => mappedRadioFunc == funcButtonName[0]);
                                }

                                // Trace: car ["A","B"], radio ["X","3"], radio functions
                                // ["W","X"]. "A" maps to "X", found at index 1, giving table value
                                // 2. "B" maps to "3", not in the list, so 3 - 1 = 2 and the value
                                // is 3.
                                int radioFind = 0;
                                // Exception is Bypass options
                                if (stringArrayRadio.Contains(mappedRadioFuncs[indexFindFromWeb]))
                                {
                                    radioFind = Array.FindIndex(stringArrayRadio, mappedRadioFunc => mappedRadioFunc == mappedRadioFuncs[indexFindFromWeb]);
                                }
                                else
                                {
                                    // An entry that is not a known function name is read as a
                                    // 1-based number and passes through unchanged. A non-numeric
                                    // entry throws FormatException.
                                    radioFind = Convert.ToInt32(mappedRadioFuncs[indexFindFromWeb]) - 1;
                                }

                                // Adding 1 makes the value 1-based, so the first radio function is
                                // stored as 1.
                                functionTable[i] = Convert.ToByte(radioFind + 1);
                                pressTable[i] = Convert.ToByte(funcButtonName[1]);
                                // Stores the slot index rather than a count, so the header is the
                                // highest mapped slot. If slots 2 and 7 are mapped, it is 7.
                                numberOfMappedButtons = i;
                            }
                        }
                        else
                        {
                            functionTable[i] = 0xFE;
                            pressTable[i] = 0xFE;
                        }
                    }
                    else if ((i >= numberOfButtons) && (i < 16))
                    {
                        functionTable[i] = 0xFF;
                        pressTable[i] = 0xFF;
                    }
                    else
                    {
                        break;
                    }
                }
                // The header is 0 when no slot was mapped.
                functionTable[0] = Convert.ToByte(numberOfMappedButtons);
                pressTable[0] = Convert.ToByte(numberOfMappedButtons);
            }
        }

        /// <summary>
        /// Ignores the combo boxes: every radio function named in the mapping's radio list is
        /// placed in the slot equal to its 1-based position in the radio function list. dipCar only
        /// affects the mapping URL.
        /// </summary>
        private void RemappingFromWeb(
            string dipCar, string dipRadio,
            ref byte[] table1,
            ref byte[] table2)
        {
            // The check uses the radio-functions URL itself, and a failure leaves table1 and
            // table2 unchanged.
            if (!CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + dipRadio + "&language=" + AppLanguage)) { }
            else
            {
                string jsonRadioFunctions;
                using (var client = new WebClient())
                    jsonRadioFunctions = client.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + dipRadio + "&language=" + AppLanguage);

                var jss = new JavaScriptSerializer();
                var dictRadio = jss.Deserialize<Dictionary<string, dynamic>>(jsonRadioFunctions);
                ArrayList arrayRadio = dictRadio["radio functions"];

                string jsonMapping;
                using (var clientMapping = new WebClient())
                    jsonMapping = clientMapping.DownloadString(globalWebPage + "mappingtable&cardipset=" + dipCar + "&radiodipset=" + dipRadio + "&language=" + AppLanguage);

                var jssFromWeb = new JavaScriptSerializer();
                var dictMappingFromWeb = jssFromWeb.Deserialize<Dictionary<string, dynamic>>(jsonMapping);
                ArrayList arrayMappingCar = dictMappingFromWeb["mapping"]["car"];
                ArrayList arrayMappingRF = dictMappingFromWeb["mapping"]["radio"];

                string[] stringArrayCarFuncWeb = (string[])arrayMappingCar.ToArray(typeof(string));
                string[] stringArrayMappingRF = (string[])arrayMappingRF.ToArray(typeof(string));
                string[] stringArrayRadio = (string[])arrayRadio.ToArray(typeof(string));

                // The arrays are replaced only after both downloads and conversions succeed.
                table1 = new byte[16];
                table2 = new byte[16];
                // initialize all 16 buttons of the device to "non existant" internally
                for (int i = 0; i < 16; i++) { table1[i] = 0xFE; table2[i] = 0xFE; }

                // Trace: functions ["Vol+","Vol-","Mute"] and mapped ["Mute","Vol+"] give slot 3 =
                // 3 and slot 1 = 1, slot 2 stays 0xFE, the header becomes 3 and slots 4 to 15
                // become 0xFF.
                foreach (string f in stringArrayMappingRF)
                {
                    // Entries not in the radio list, including null, are skipped, and so are those
                    // past slot 15, the last in the table.
                    if (stringArrayRadio.Contains(f) && f != null && Array.IndexOf(stringArrayRadio, f) < 15)
                    {
                        int idxButton = Array.FindIndex(stringArrayRadio, a => a == f) + 1;
                        // Slot number and stored value are equal, and the press flag is always 0.
                        table1[idxButton] = Convert.ToByte(idxButton);
                        table2[idxButton] = 0;
                    }
                }

                // find the number of legit buttons:
                int num_buttons = 0;
                // Scans down from slot 15 to find the highest slot that received a function.
                for (int i = 15; i > 0; i--) { if (table1[i] != 0xFE) { num_buttons = i; break; } }
                // update the contents of the table to reflect that number:
                if (num_buttons != 0)
                {
                    table1[0] = Convert.ToByte(num_buttons);
                    table2[0] = Convert.ToByte(num_buttons);
                    for (int i = 0; i < 16; i++)
                    {
                        // Slots above the highest filled one become 0xFF, while empty slots below
                        // it keep 0xFE.
                        if (i > num_buttons) { table1[i] = 0xFF; table2[i] = 0xFF; }
                    }
                }
            }

        }

        /// <summary>
        /// Compares a with each button's content passed through ShiftLeft2PositionString. The loop
        /// does not stop at a match, so the last matching button's Name wins. The result is null
        /// when nothing matches or no buttons are given, and a button with null Content throws
        /// NullReferenceException.
        /// </summary>
        private string CheckBtnText(string a, params Button[] buttons)
        {
            string matchedButtonName = null;
            foreach (Button button in buttons)
            {
                if (ShiftLeft2PositionString(button.Content.ToString()) == a){ matchedButtonName = button.Name; }
            }
            return matchedButtonName;
        }

        #endregion
    }
}
