/*
 * Fills the steering-wheel mapping combo boxes from two remap tables, either the ones passed in
 * or, when their marker bytes rule them out, ones fetched by RemappingFromWeb. It downloads two
 * JSON documents from globalWebPage: the full radio function list for the radio dipset, and a
 * mapping table whose car and radio lists are used as parallel arrays. Each remap entry becomes a
 * radio function name, which is paired with the car function at the same position. That car
 * function goes through CheckBtnText and MappingFunc2 to reach the combo box whose selection is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TelneNix
{
    public partial class MainWindow 
    {
        /// <summary>
        /// remap1 and remap2 are read at indexes 0 to 15, so each must hold at least 16 bytes:
        /// index 0 is a marker and 1 to 15 are slots. If either server check fails the method
        /// returns and no combo box is changed.
        /// </summary>
        private void LoadConfigTable(string dipCar, string dipRadio, byte[] remap1, byte[] remap2)
        {
            if (CheckForInternetConnection(globalWebPage + "radiofunctions&radiodipset=" + dipRadio + "&language="+AppLanguage) == false) return;


            if (CheckForInternetConnection(globalWebPage + "mappingtable&cardipset=" + dipCar + "&radiodipset=" + dipRadio + "&radio=" + radiomake2 + "&language=" + AppLanguage) == false) return;

            string radioResult;
            using (System.Net.WebClient RadioClient = new System.Net.WebClient())
                radioResult = RadioClient.DownloadString(globalWebPage + "radiofunctions&radiodipset=" + dipRadio + "&language=" + AppLanguage);

            System.Web.Script.Serialization.JavaScriptSerializer radioObject = new System.Web.Script.Serialization.JavaScriptSerializer();
            var radioValues = radioObject.Deserialize<Dictionary<string, dynamic>>(radioResult);

            // Deserialize gives JSON arrays as ArrayList, and the later ToArray(typeof(string))
            // copies throw if any element is not a string.
            System.Collections.ArrayList radioFuncs = radioValues["radio functions"];

            String result;
            using (System.Net.WebClient mappingClient = new System.Net.WebClient())
                result = mappingClient.DownloadString(globalWebPage + "mappingtable&cardipset=" + dipCar + "&radiodipset=" + dipRadio + "&radio=" + radiomake2 + "&language=" + AppLanguage);

            string urlADD = globalWebPage + "mappingtable&cardipset=" + dipCar + "&radiodipset=" + dipRadio + "&radio=" + radiomake2 + "&language=" + AppLanguage;

            Console.WriteLine(urlADD);

            System.Web.Script.Serialization.JavaScriptSerializer obj1 = new System.Web.Script.Serialization.JavaScriptSerializer();
            var RATable = obj1.Deserialize<Dictionary<string, dynamic>>(result);
            // The car and radio lists are parallel: the car function at a position is the one
            // mapped to the radio function at the same position, which is how the loops below pair
            // them.
            System.Collections.ArrayList carFuncList = RATable["mapping"]["car"];
            System.Collections.ArrayList radioFuncList = RATable["mapping"]["radio"];
            string[] availableCarFuncs = (string[])carFuncList.ToArray(typeof(string));
            string[] availableRadioFuncs = (string[])radioFuncList.ToArray(typeof(string));

            string[] fullRadioFuncs = (string[])radioFuncs.ToArray(typeof(string));

            //----------------Load Config Remap Table------------------------------

            
            if (remap1[0] != 255 && remap2[0] != 255 
                && remap1[0] != 0 && remap2[0] != 0)
            {
                // The saved tables are used only when neither marker byte is 0 or 255; otherwise
                // the else branch loads them from the web. Slot 0 is skipped, and each slot number
                // from 1 to 15 becomes the SelectedIndex of its combo box.
                for (int i = 1; i < 16; i++)
                {
                    // Codes 1 to 15 are one-based positions in fullRadioFuncs: remap1[3] = 5 looks
                    // up fullRadioFuncs[4], and if that name is at position 2 of
                    // availableRadioFuncs, availableCarFuncs[2] is paired with slot 3. Codes 0, 16
                    // to 143 and above 159 match neither branch, and that slot is left alone.
                    if (remap1[i] < 16 && remap1[i] > 0)
                    {
                        int index = 0;
                        if (availableRadioFuncs.Contains(fullRadioFuncs[remap1[i] - 1]))
                        {
                            // FindIndex returns the first match, so if a radio function appears
                            // twice in the mapping list, the earlier car function is used.
                            index = Array.FindIndex(availableRadioFuncs, s => s == fullRadioFuncs[remap1[i] - 1]);
                            string afunc = availableCarFuncs[index];

                            {
                                string txt = CheckBtnText(afunc,
                                    configure5Button2, configure5Button3, configure5Button4, configure5Button5,
                                    configure5Button6, configure5Button7, configure5Button8, configure5Button9,
                                    configure5Button10, configure5Button11, configure5Button12, configure5Button13,
                                    configure5Button14, configure5Button15, configure5Button16, configure5Button17);

                                // Only the values 0 and 1 go to MappingFunc2; any other remap2
                                // value leaves this slot unset.
                                if (remap2[i] == 0 || remap2[i] == 1)
                                {
                                    ComboBox cb = MappingFunc2(txt, remap2[i]);

                                    cb.SelectedIndex = i;
                                }
                            }
                        }
                    }
                    else if (remap1[i] >= 144 && remap1[i] <= 159)
                    {
                        int index = 0;
                        if (availableRadioFuncs.Contains(((remap1[i].ToString()))))
                        {
                            index = Array.FindIndex(availableRadioFuncs, s => s == remap1[i].ToString());
                            string afunc = availableCarFuncs[index];

                            {
                                string txt = CheckBtnText(afunc,
                                    configure5Button2, configure5Button3, configure5Button4, configure5Button5,
                                    configure5Button6, configure5Button7, configure5Button8, configure5Button9,
                                    configure5Button10, configure5Button11, configure5Button12, configure5Button13,
                                    configure5Button14, configure5Button15, configure5Button16, configure5Button17);

                                if (remap2[i] == 0 || remap2[i] == 1)
                                {
                                    ComboBox cb = MappingFunc2(txt, remap2[i]);

                                    cb.SelectedIndex = i;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //load table from web
                byte[] webTable1 = new byte[16];
                byte[] webTable2 = new byte[16];

                // RemappingFromWeb fills both 16-byte buffers for the same DIP pair. This loop
                // maps codes 1 to 15 only, using the same pairing and remap2 rule as above.
                RemappingFromWeb(dipCar, dipRadio, ref webTable1, ref webTable2);

                for (int i = 1; i < 16; i++)
                {
                    if (webTable1[i] < 16 && webTable1[i] > 0)
                    {
                        int index = 0;
                        if (availableRadioFuncs.Contains(((fullRadioFuncs[webTable1[i] - 1]))))
                        {
                            index = Array.FindIndex(availableRadioFuncs, s => s == fullRadioFuncs[webTable1[i] - 1]);
                            string afunc = availableCarFuncs[index];

                            {
                                string txt = CheckBtnText(afunc,
                                    configure5Button2, configure5Button3, configure5Button4, configure5Button5,
                                    configure5Button6, configure5Button7, configure5Button8, configure5Button9,
                                    configure5Button10, configure5Button11, configure5Button12, configure5Button13,
                                    configure5Button14, configure5Button15, configure5Button16, configure5Button17);

                                if (webTable2[i] == 0 || webTable2[i] == 1)
                                {
                                    ComboBox cb = MappingFunc2(txt, webTable2[i]);

                                    cb.SelectedIndex = i;
                                }
                            }
                        }
                    }

                }
            }
        }
    }
}
