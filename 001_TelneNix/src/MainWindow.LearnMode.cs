/*
 * Runs the learn mode of the window over a USB HID connection and prepares the switch buttons and
 * combo boxes that go with it. LearnModeThread polls the board once a second and answers a 0x23
 * request with a fixed reply. Each learn report marks the next SWLearnButton gray or green, and an
 * end report calls bwAsync_RunWorkerCompleted, which resets the start button, shows a completion
 * message and aborts the stored thread. The helpers label or hide buttons from an ArrayList, reset
 * combo boxes, fill the first two per entry with function names, and collect the chosen indexes
 * into a sorted map. State shared with the rest of the class includes usbConn, learningCounter,
 * flag, webRadioFunctions, thread and themeColor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Management;
using USB_HID1;
using System.Resources;
using System.Windows.Media.Effects;
using System.Web.Script.Serialization;
using System.Linq;
using System.Threading;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Polling loop for learn mode. It only ever leaves through the break on an end report or
        /// through an exception, so it must run off the window's dispatcher thread. Every control
        /// change inside it is queued with Dispatcher.BeginInvoke rather than made directly.
        /// </summary>
        private void LearnModeThread()
        {
            // Any exception, including a short read from the board, ends the loop here and is only
            // written to the console.
            try
            {

                // The connection state is checked once on entry; if no board is present the user
                // gets a message box and no polling happens.
                if (usbConn.getConnectionState())
                {
                    // The counter restarts at zero on every run, so the first learn report always
                    // maps to SWLearnButton1.
                    learningCounter = 0;
                    // Records the function count in a class field; the range check below reads
                    // webRadioFunctions.Count directly instead.
                    radioButtonCount = webRadioFunctions.Count;
                    byte[] readData_usb = new byte[64];
                // There is no timeout, so the loop keeps polling until the board sends an end
                // report or a read fails.
                while(true)
                {
                   
                        // The one-second sleep sets the polling rate, so at most one report is
                        // examined per second.
                        Thread.Sleep(1000);
                        // The 64-byte buffer allocated above is replaced by whatever readData
                        // returns. The checks below index up to byte 6, so a returned array
                        // shorter than seven bytes throws and ends the loop through the catch.
                        readData_usb = usbConn.readData(64);
                       
                        // A 0x23 in byte 1 is answered with the reply below. This test is separate
                        // from the learn check, so one report can both get a reply and count as a
                        // learn step.
                        if (readData_usb[1] == 0x23)
                        {
                            // Fixed seven-byte reply sent to the board whenever a 0x23 request
                            // arrives.
                            byte[] learnModeReply = { 0x24, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00 };
                            // Runs device detection again before writing, so the reply is sent
                            // only if the board is still reported as connected.
                            usbConn.detectDevice();
                            if (usbConn.getConnectionState())
                            {
                                usbConn.writeData(learnModeReply);

                            }
                        }

                        
                         // Byte 4 equal to 1 with byte 6 equal to 0 is a learn report, and byte 6
                         // equal to 1 ends learning. Reports matching neither are ignored, apart
                         // from the 0x23 reply.
                         if (readData_usb[4] == 1 && readData_usb[6] == 0)
                        {
                            // Each learn report advances to the next button. For example, the
                            // third such report gives learningCounter 3 and changes
                            // SWLearnButton3.
                            learningCounter++;
                            // Reports beyond the number of web radio functions still raise the
                            // counter but change no button. With 4 functions, the fifth report
                            // gives 5 and falls outside the range. Counter values above 14 match
                            // no branch below.
                            if (learningCounter > 0 && learningCounter <= webRadioFunctions.Count)
                            {

                                // Every branch below follows the same pattern for one of
                                // SWLearnButton1 to SWLearnButton14. The Tag string mirrors the
                                // brush so other code can read the state without comparing
                                // brushes.
                                if (learningCounter == 1) {

                                    // The flag is set outside this method. When it is 1, the
                                    // current button is painted gray and the flag is cleared, so
                                    // only that one report is shown gray and later reports turn
                                    // green.
                                    if (flag == 1)
                                    {
                                        // Background and Tag are queued as two separate dispatcher
                                        // operations and run in the order posted, after this loop
                                        // iteration has moved on.
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton1.Background = Brushes.Gray;
                                        }));

                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton1.Tag = "Gray";
                                        }));
                                        // Clearing the flag here, on the worker side, means the
                                        // next learn report takes the green branch.
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        // With flag 0 the button turns LimeGreen and its Tag
                                        // becomes "Green". The flag is left unchanged, so
                                        // following reports stay green.
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton1.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton1.Tag = "Green";
                                        }));

                                    }
                                }
                                else if (learningCounter == 2) {
                                    // Same gray-or-green rule as the first button, applied to
                                    // SWLearnButton2.
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton2.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton2.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton2.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton2.Tag = "Green";
                                        }));
                                    }
                                }

                                else if (learningCounter == 3)
                                {
                                    if (flag == 1)
                                    {

                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton3.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton3.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton3.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton3.Tag = "Green";
                                        }));
                                    }

                                }
                                else if (learningCounter == 4)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton4.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton4.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton4.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton4.Tag = "Green";
                                        }));
                                    }
                                 

                                }
                                else if (learningCounter == 5)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton5.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton5.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton5.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton5.Tag = "Green";
                                        }));

                                    }
                                }
                                else if(learningCounter == 6)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton6.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton6.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton6.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton6.Tag = "Green";
                                        }));
                                    }
                                }
                                else if (learningCounter == 7)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton7.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton7.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton7.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton7.Tag = "Green";
                                        }));
                                    }
                                   

                                }
                                else if (learningCounter == 8)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton8.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton8.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton8.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton8.Tag = "Green";
                                        }));
                                    }
                                }
                                else if(learningCounter == 9)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton9.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton9.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton9.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton9.Tag = "Green";
                                        }));

                                    }

                                }
                                else if ( learningCounter == 10)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton10.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton10.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton10.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton10.Tag = "Green";
                                        }));
                                    }
                                }
                                else if (learningCounter == 11)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton11.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton11.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton11.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton11.Tag = "Green";
                                        }));

                                    }
                                }
                                else if (learningCounter == 12)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton12.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton12.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton12.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton12.Tag = "Green";
                                        }));
                                    }
                                }
                                else if (learningCounter == 13)
                                {
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton13.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton13.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton13.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton13.Tag = "Green";
                                        }));

                                    }
                                }
                                else if (learningCounter == 14)
                                {
                                    // Last handled position. A counter of 15 or more passes the
                                    // range check only if there are more than 14 functions, and
                                    // even then it changes nothing.
                                    if (flag == 1)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton14.Background = Brushes.Gray;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton14.Tag = "Gray";
                                        }));
                                        flag = 0;
                                    }
                                    else if (flag == 0)
                                    {
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton14.Background = Brushes.LimeGreen;
                                        }));
                                        this.Dispatcher.BeginInvoke(new Action(delegate ()
                                        {
                                            this.SWLearnButton14.Tag = "Green";
                                        }));

                                    }
                                }

                              

                            }
                            // The buffer reference is dropped after a learn report; the read at
                            // the top of the next pass assigns a new array before any index is
                            // checked.
                            readData_usb = null;
                        }
                        else if ( readData_usb[6] == 1 )
                        {
                            // Sets the start button back to "Start" before the completion handler
                            // queues the same Tag change along with the new background.
                            this.Dispatcher.BeginInvoke(new Action(delegate ()
                            {
                                this.SWLearnButtonStart.Tag = "Start";
                            }));
                            // The completion handler runs on this polling thread itself. It posts
                            // its UI updates and then aborts the stored thread; the break only
                            // matters if control returns here.
                            bwAsync_RunWorkerCompleted();
                            break;
                        }
                 


                    }
                   
                }
                else MessageBox.Show("Board is not detected.");
              
            }
            catch (Exception e)
            {
                // Only the message is printed. The method then returns, so learn mode stops on any
                // failure without resetting the start button.
                Console.WriteLine(e.Message);
                
            }

        }

        /// <summary>
        /// Completion step called from the polling loop once the board reports the end of learning.
        /// It first queues three UI updates: start button image, Tag and completion dialog. Then it
        /// aborts the stored thread and clears the reference.
        /// </summary>
        private void bwAsync_RunWorkerCompleted()
        {

            // The UI changes are posted before the abort, so they are already in the dispatcher
            // queue whatever the abort does to the calling code.
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                // The image path depends on the current theme. With themeColor "Blue", for
                // example, it becomes Resources\Blue\start_btn.png.
                this.SWLearnButtonStart.Background = FillBackground("Resources\\" + themeColor + "\\start_btn.png");
            }));
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                this.SWLearnButtonStart.Tag = "Start";
            }));
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                // Message text is fixed, but the button caption comes from the txt_OK application
                // resource, so it follows the loaded language resources.
                CustomMsg1.Show1("Learning is completed.", (String)System.Windows.Application.Current.Resources["txt_OK"], mainWindow);
            }));
            Console.WriteLine("Processing is complete.");
            // Abort is applied to whatever the thread field holds. Setting the field to null
            // afterwards means a later run must store a new thread before this handler is reached
            // again.
            thread.Abort();
            thread = null;
            GC.Collect();
        }


        /// <summary>
        /// Resets every given button to the localized "None" label and makes it visible. This
        /// undoes any hiding done by AddSWButtons on an earlier load.
        /// </summary>
        public void ButtonInit(params Button[] buttons)
        {
        
             buttons.ToList().ForEach(button =>

            {
                // The two leading spaces match the padding AddSWButtons puts in front of real
                // labels, so ShiftLeft2PositionString strips both kinds alike.
                button.Content = ("  " + (String)System.Windows.Application.Current.Resources["txt_None"]);
                button.Visibility = Visibility.Visible;
            });
           
        }

        /// <summary>
        /// Pairs buttons with entries of the list by position. Button j shows "  " plus the j-th
        /// entry, and any button past the end of the list is hidden.
        /// </summary>
        public void AddSWButtons(ArrayList a, params Button[] buttons)
        {
          
            int j = 0;
            foreach (Button button in buttons)
            {
                // j rises in both branches, so it always equals the position of the current
                // button. With 3 entries and 5 buttons, buttons 0 to 2 get labels and buttons 3
                // and 4 are hidden.
                if (j >= a.Count)
                {
                    button.Visibility = Visibility.Hidden;
                    j++;
                }
                else
                {
                    // Labeled buttons keep their current visibility, so ButtonInit has to run
                    // first if they might have been hidden before.
                    button.Content = "  " + a[j];
                    j++;
                }

            }

        }
        /// <summary>
        /// Clears every given combo box and makes it visible. Only the first two boxes per list
        /// entry get the "None" text; the rest keep an empty text.
        /// </summary>
        private void ComboBoxInit(ArrayList a, params ComboBox[] comboboxes)
        {
            int i = 1;
            foreach (ComboBox combobox in comboboxes)
            {
                combobox.Visibility = Visibility.Visible;
                // Text and selection are cleared before the items, so no stale selection remains
                // pointing at an item that is about to be removed.
                combobox.Text = null;
                combobox.SelectedItem = null;
                combobox.Items.Clear();
                // The counter starts at 1, so with 3 entries boxes 1 to 6 show "None". The factor
                // of two gives each list entry a pair of boxes.
                if (i <= (a.Count * 2))
                    combobox.Text = (String)System.Windows.Application.Current.Resources["txt_None"];
                i++;
            }



        }
       
        /// <summary>
        /// Fills the first two combo boxes per switch button with every radio function name, then
        /// hides any box with fewer than two items.
        /// </summary>
        private void AddRadioFuntions(ArrayList swcButtons,  List<String> radioFnum, params ComboBox[] comboboxes)
        {
         
            int i = 1;
            foreach (ComboBox combobox in comboboxes)
            {
                // The loop stops at twice the switch-button count. With 2 switch buttons, only the
                // first 4 boxes receive names; later boxes keep whatever items they already had.
                if (i > (swcButtons.Count * 2)) break;
                foreach (String str in radioFnum)
                    combobox.Items.Add(str);
                i++;
            }
           
        
            // A box with fewer than two items is hidden. This covers boxes past the limit that
            // ComboBoxInit left empty, and every box when radioFnum has only one name.
            foreach (ComboBox combobox in comboboxes)
            {
                if (combobox.Items.Count < 2)
                {
                    combobox.Visibility = Visibility.Hidden;
                }
            }

        }

        /// <summary>
        /// Builds a map from selected index to combo box name in the caller's dictionary and
        /// returns how many boxes contributed an entry.
        /// </summary>
        private int SaveComboboxMapping(SortedDictionary<int, String> functionNameSet, params ComboBox[] comboboxes)
        {
            int i = 0;
            // Key 0 always holds a "0position" entry. SortedDictionary.Add throws on a duplicate
            // key, so the dictionary passed in must not already contain 0.
            functionNameSet.Add(0, "0position" );

            foreach (ComboBox combobox in comboboxes)
            {
                // Boxes with no selection (-1) or on the first item (0) are skipped. Two boxes on
                // the same index make the second Add throw an ArgumentException.
                if (combobox.SelectedIndex != -1 && combobox.SelectedIndex != 0)
                {
                    functionNameSet.Add(combobox.SelectedIndex, combobox.Name);
                    i++;
                }
            }
            // The post-increment returns the value before it is raised, so the result is the
            // number of boxes added, not counting the key-0 entry. For selections -1, 2 and 5, the
            // map becomes {0, 2, 5} and the method returns 2.
            return i++;
        }
        /// <summary>
        /// Drops the first two characters, which removes the two-space padding added to button
        /// labels; for example, "  Radio" becomes "Radio".
        /// </summary>
        string ShiftLeft2PositionString(String t)
        {
            // Strings of length two or less give null rather than an empty string, so "ab" returns
            // null. A null argument throws when Length is read.
            if (t.Length > 2)
                return t.Substring(2, t.Length - 2);
            else
                return null;
        }

        /// <summary>
        /// Copies the UTF-16 code units of the string into a byte array without any encoding step
        /// or byte-order mark.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            // Each char takes two bytes, so "AB" gives a 4-byte array.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            // BlockCopy keeps memory order, so on a little-endian machine "AB" becomes 0x41, 0x00,
            // 0x42, 0x00.
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
    }  
   
}
