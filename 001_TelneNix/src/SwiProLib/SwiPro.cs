/*
 * Drives a USB HID device through a small framed protocol: sendReceive writes a type byte, a
 * length byte and a payload, and a BackgroundWorker running ReceiveThread reads the reply. The
 * worker and sendReceive share slot 0 of recMsgBuf and the recMsgCount counter. The worker stores
 * one reply and ends, while sendReceive spins on the count, copies the bytes out and lowers it
 * again, so StartBackgroundWorkerThread has to run before each request that waits for a reply. The
 * public request methods build a payload, call sendReceive and read fixed offsets of the stored
 * reply; each first checks the connection and returns early, with a fixed value where it has a
 * result. Learn-mode events only set learnCommand, which learn_getCommand reads and clears, and
 * static tables turn radio and command numbers into display text.
 */
using System;

using System.ComponentModel;
using USB_HID1;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Linq;



namespace SwiProLib
{
    public class SwiPro
    {
        /// <summary>
        /// Types of radio supported.
        /// </summary>
        public enum RadioType : int
        {
            /// <summary>
            /// Numbering starts at 1 so that 0 stays free; the lookup tables below keep row 0 for
            /// that case, and getRadioCmdString takes the same numbers as a byte.
            /// </summary>
            Alpine = 1,
            JVC,
            KENWOOD,
            CLARION,
            VALOR,
            OEM,
            SONY_PIO,
            BLAUPUNKT,
            FUSION,
        }

        /// <summary>
        /// RadioTypeString, RadioTypeMaxNumCommands and the rows of RadioCommandStrings are all
        /// indexed by the same radio number, so the three must keep the same length and order; each
        /// has ten entries, with entry 0 as the unknown or invalid case.
        /// </summary>
        private static string[] RadioTypeString = { "Unknown", "Alpine", "JVC", "KENWOOD", "CLARION", "VALOR", "OEM", "PIONEER", "SONY", "FUSION" };
        /// <summary>
        /// Number of commands available for each radio
        /// </summary>
        private static UInt16[] RadioTypeMaxNumCommands = { 0, 13, 14, 14, 10, 9, 12, 13, 11, 8 };

        /// <summary>
        /// Lookup table for remotes strings
        /// </summary>
        private static string[,] RadioCommandStrings = 
    {
        {"Invalid", "Invalid","Invalid","Invalid","Invalid","Invalid","Invalid","Invalid","Invalid","Invalid", "Invalid","Invalid","Invalid","Invalid","Invalid"},
        {"Button Release","Volume Up","Volume Down","Mute","Preset Up","Preset Down","Source","Track Up","Track Down","Power", "Enter/Play","Band/Pgrm","Recieve","End",""},
        {"Button Release","Volume Up","Volume Down","Mute","Source","Track Up","Track Down","Band/Disc Up","Preset/Disc Down", "Select","Att","Phone Recieve","Phone Reject","Voice Dial","Power"},
        {"Button Release","Volume Up","Volume Down","Att","Source","Play","Track Up","Track Down","Disc/Radio Up","Disc/Radio Down", "Answer","Voice","On Hook","Off Hook","Mute"},
        {"Button Release","Volume Up","Volume Down","Mute","Source","Search Up","Search Down","Band","Send/End","Send", "End","","","",""},
        {"Button Release","Volume Up","Volume Down","Mute","Source","Track Up","Track Down","Up Cursor","Down Cursor",(string)Application.Current.Resources["txt_OK"], "","","","",""},
        {"Button Release","Volume Up","Volume Down","Mute","Source","Next","Previous",(string)Application.Current.Resources["txt_OK"],"Band","Up Cursor", "Down Cursor","Answer","Hang Up","",""},
        {"Button Release","Volume Up","Volume Down","Mute","Preset Up","Preset Down","Source","Track Up","Track Down","Band", "Phone Menu","Answer","End","Voice",""},
        {"Button Release","Volume Up","Volume Down","Mute","Preset Up","Preset Down","Source","Track Up","Track Down","Band", "Source/Reject","Answer/End","","",""},
        {"Button Release","Volume Up","Volume Down","Mute","Source","Track Up","Track Down","Audio","Power","", "","","","",""}
    };

        /// <summary>
        /// Display text indexed by button code, with code 0 for a release. This table and
        /// RadioCommandStrings read the txt_OK resource through Application.Current while the class
        /// is initialized, so a WPF Application must already be running when any member of the
        /// class is first used.
        /// </summary>
        private static string[] OeSwcStrings = 
    {
        "Button Released", // 0
        "Volume Up",
        "Volume Down",
        "Seek Up",
        "Seek Down",
        "Track Up",
        "Track Down",
        "Source",
        "Source Up",
        "Source Down",
        "Media",
        "Mute",
        "Preset Up",
        "Preset Down",
        "Preset",
        "Phone",
        "Phone Answer",
        "Phone Hangup",
        "Voice",
        "Prog",
        "Power",
        "End",
        "Btn 1",
        "Btn 2",
        "Btn 3",
        "Btn 4",
        "Rotary Up",
        "Rotary Down",
        "Music",
        "Band",
        "Band Up",
        "Band Down",
        "Temp Up",
        "Temp Down",
        "Scan",
        "Scan Up",
        "Scan Down",
        "Mode",
        "Channel",
        "Channel Up",
        "Channel Down",
        "Back",
        "Mem",
        "Enter",
        "Menu Up",
        "Menu Down",
        (string)Application.Current.Resources["txt_OK"],
        "Arrow Up",
        "Arrow Down",
        "Arrow Left",
        "Arrow Right",
        "Audio",
        "Check",
        "Fan Up",
        "Fan Down",
        "Display",
        "Send",
        "Recall",
        "R/T",
        "Manual",
        "Menu",
        "Menu Left",
        "Menu Right"
    };

        /// <summary>
        /// Gets a string that descibes a button value pressed for a particular radio
        /// </summary>
        /// <param name="radioType">Radio type.  This is the same as the ChoosenRadio type
        /// with "None" equal to 0</param>
        /// <param name="commandNum"></param>
        /// <returns></returns>
        public static string getRadioCmdString(byte radioType, byte commandNum)
        {
            // A radio number of 10 or more has no name and no table row, so it yields an empty
            // string.
            if (radioType >= RadioTypeString.Length)
                return "";
            // The limit is inclusive: for radio 4 it is 10, so command 10 yields End while 11
            // yields an empty string. Every limit is at most 14, which keeps the column index
            // inside the 15 columns of each row.
            if (commandNum > RadioTypeMaxNumCommands[radioType])
                return "";

            return RadioCommandStrings[radioType, commandNum];
        }


        // Objects
        private USBHID usbConn;
        /// <summary>
        /// Runs ReceiveThread; StartBackgroundWorkerThread creates a new worker on each call.
        /// </summary>
        private BackgroundWorker bgWorker;


        /// <summary>
        /// Ten 65-byte reply slots, rebuilt on every worker start; ReceiveThread writes only slot 0
        /// and sendReceive reads only slot 0.
        /// </summary>
        private byte[][] recMsgBuf;
        /// <summary>
        /// Count of stored replies not yet taken. ReceiveThread resets it and raises it after
        /// storing a reply, and sendReceive waits for it to be non-zero and lowers it again;
        /// Interlocked and Volatile are used because the two run on different threads.
        /// </summary>
        private int recMsgCount = 0;
        /// <summary>
        /// Advanced by sendReceive after each reply it takes, wrapping from 9 back to 0.
        /// </summary>
        private UInt16 readPtr = 0;
        private UInt16 writePtr = 0;

        private byte debugAcc = 0;
        private byte debugSwc = 0;
        private byte debugSleep = 0;

        // functions

        public SwiPro()
        {
            // The device is looked up by its vendor and product ID strings; the constructor only
            // detects it and does not start the reply worker.
            usbConn = new USBHID("vid_1234", "pid_0007");
            usbConn.detectDevice();
            if (usbConn.getConnectionState())
            {
                Console.WriteLine("SWI device Connected");

            }
            else
            {
                Console.WriteLine("SWI device not connected");
            }
        }

        ~SwiPro()
        {
        }

        public void deviceChange()
        {            
            // Detection runs again so that isConnected and the connection check in every request
            // method reflect whether the device is attached now.
            usbConn.detectDevice();
            if (usbConn.getConnectionState())
            {                
                Console.WriteLine("SWI device connected");
            }
            else
            {
                Console.WriteLine("SWI device not connected devchange");
            }            
        }


        /// <summary>
        /// Lets us know that a learn command happened
        /// 0 - noting
        /// 1 - starting
        /// 2 - goto next
        /// 3 - skip
        /// 4 - stopping
        /// </summary>
        byte learnCommand = 0;

        public void StartBackgroundWorkerThread()
        {
            // Buffers are allocated anew on every start, so a reply left in slot 0 by an earlier
            // run is dropped.
            recMsgBuf = new byte[10][];
            for (byte a = 0; a < 10; a++)
            {
                recMsgBuf[a] = new byte[65];
            }

            bgWorker = new BackgroundWorker();

            bgWorker.DoWork += ReceiveThread;

            // The worker reads until it stores one reply and then ends, so each request that waits
            // for a reply needs this call before it; otherwise sendReceive has no reply to take.
            bgWorker.RunWorkerAsync(this);


        }

        /// <summary>
        /// Reads learn-mode events in a loop, setting learnCommand the same way ReceiveThread does
        /// but also showing a message box for start, next and end.
        /// </summary>
        private void LearnModeReceiveThread()
        {
            while (true)
            {
                byte[] readbuffer = usbConn.readData(64);


                if (readbuffer != null)
                {
                    switch (readbuffer[1])
                    {
                        case (byte)MsgTypes.USB_MSG_LEARN_MODE:
                            if (readbuffer[3] != 0)
                            {
                                learnCommand = 1;
                                Console.WriteLine("Starting manual programming mode");
                                MessageBox.Show("start");
                            }
                            else if (readbuffer[4] != 0)
                            {
                                learnCommand = 2;
                                Console.WriteLine("Goto next button");
                                MessageBox.Show("next");
                            }
                            else if (readbuffer[5] != 0)
                            {
                                learnCommand = 3;
                                Console.WriteLine("Skip button pushed");
                            }
                            else if (readbuffer[6] != 0)
                            {
                                learnCommand = 4;
                                Console.WriteLine("Finished manual programming mode");
                                MessageBox.Show("end");
                            }
                            break;
                        case (byte)MsgTypes.USB_MSG_LEARN_MODE_REPLY:
                            if (readbuffer[3] != 0)
                            {
                                learnCommand = 1;
                                Console.WriteLine("Starting manual programming mode");
                                MessageBox.Show("start");
                            }
                            else if (readbuffer[4] != 0)
                            {
                                learnCommand = 2;
                                Console.WriteLine("Goto next button");
                                MessageBox.Show("next");
                            }
                            else if (readbuffer[5] != 0)
                            {
                                learnCommand = 3;
                                Console.WriteLine("Skip button pushed");
                            }
                            else if (readbuffer[6] != 0)
                            {
                                learnCommand = 4;
                                Console.WriteLine("Finished manual programming mode");
                                MessageBox.Show("end");
                            }
                            break;
                        default:
                            // Messages of any other type are discarded, and continue skips the
                            // exit test below so reading goes on.
                            continue;
                    }
                }

                // The loop carries on only after a learn event whose next flag in byte 4 is set;
                // any other learn event or reply ends it.
                if (!((readbuffer[1] == (byte)MsgTypes.USB_MSG_LEARN_MODE) && (readbuffer[4] != 0)))
                    break;
            }
        }
        /// <summary>
        /// Learn events (0x23 and 0x24) only set learnCommand and are never stored as replies, so
        /// the worker reads on until a reply comes. Any other message type is copied from index 1
        /// into slot 0, so slot byte 0 is the type, byte 1 the length and the payload starts at
        /// byte 2; the worker then ends, as it does when a read fails.
        /// </summary>
        private void ReceiveThread(object sender, DoWorkEventArgs e)
        {
            // Cleared on each start so the count covers only replies stored by this run.
            recMsgCount = 0;
            while (true)
            {
                byte[] readbuffer = usbConn.readData(64);

                if (readbuffer != null)
                {
                    // Byte 1 of the read buffer holds the message type. For learn events, bytes 3
                    // to 6 are the start, next, skip and stop flags, and the first non-zero flag
                    // in that order picks the value 1 to 4 stored in learnCommand.
                    switch (readbuffer[1])
                    {
                        case (byte)MsgTypes.USB_MSG_LEARN_MODE:                            
                            if(readbuffer[3] != 0)
                            {
                                learnCommand = 1;
                                Console.WriteLine("Starting manual programming mode");
                            }
                            else if (readbuffer[4] != 0)
                            {
                                learnCommand = 2;
                                Console.WriteLine("Goto next button");
                            }
                            else if (readbuffer[5] != 0)
                            {
                                learnCommand = 3;
                                Console.WriteLine("Skip button pushed");
                            }
                            else if (readbuffer[6] != 0)
                            {
                                learnCommand = 4;
                                Console.WriteLine("Finished manual programming mode");
                            }                      
                            break;
                        // Learn replies are handled exactly like learn events.
                        case (byte)MsgTypes.USB_MSG_LEARN_MODE_REPLY:                            
                            if(readbuffer[3] != 0)
                            {
                                learnCommand = 1;
                                Console.WriteLine("Starting manual programming mode");
                            }
                            else if (readbuffer[4] != 0)
                            {
                                learnCommand = 2;
                                Console.WriteLine("Goto next button");
                            }
                            else if (readbuffer[5] != 0)
                            {
                                learnCommand = 3;
                                Console.WriteLine("Skip button pushed");
                            }
                            else if (readbuffer[6] != 0)
                            {
                                learnCommand = 4;
                                Console.WriteLine("Finished manual programming mode");
                            }                      
                            break;
                        default:
                            Array.Copy(readbuffer, 1, recMsgBuf[0], 0, 64);                            
                            // The count rises only after the copy, so sendReceive never sees a
                            // reply before its bytes are in slot 0.
                            System.Threading.Interlocked.Increment(ref recMsgCount);
                            return;
                    }
                }                
                else
                    return;
                
            }
        }
        /// <summary>
        /// Sends one frame of type byte, length byte and outLength payload bytes, so a one-byte
        /// payload goes out as three bytes; when returnData is given it then blocks until the
        /// worker has stored a reply and copies it out.
        /// </summary>
        private void sendReceive(Int32 outMsgType, byte[] outMsg, Int32 outLength, byte[] returnData)
        {
            // A type of 0 skips the write entirely, so the call only collects the next reply.
            if (outMsgType != 0)                    
            {
                byte[] ubuffer = new byte[2 + outLength];
                ubuffer[0] = (byte)outMsgType;
                ubuffer[1] = (byte)outLength;
                // With no payload, outMsg is never read and may be null.
                if (outLength > 0)
                {
                    Array.Copy(outMsg, 0, ubuffer, 2, outLength);
                }

                usbConn.writeData(ubuffer);
            }


            // A null returnData makes the call send-only, as LearnMode and JumpToBootloader use
            // it.
            if (returnData != null)
            {
                byte[] ubuffer = Enumerable.Repeat((byte)0, 64).ToArray();                

                // Busy-waits on the worker's count; Volatile.Read makes each pass see the
                // increment made on the worker thread.
                do { } while (System.Threading.Volatile.Read(ref recMsgCount) == 0);
                // The caller's array length sets how many bytes are copied: a 64-byte buffer gets
                // the type, the length and 62 payload bytes, while Erase_Chip's 8-byte buffer gets
                // only the first 8.
                for (Int32 a = 0; a < returnData.Length; a++)
                {
                    returnData[a] = recMsgBuf[0][a];
                }
                readPtr++;
                readPtr %= 10;
                // Dropping the count back to 0 leaves the next request waiting for a newly stored
                // reply.
                System.Threading.Interlocked.Decrement(ref recMsgCount);
            }
        }

        public bool isConnected()
        {
            return usbConn.getConnectionState();
        }
        public String getProductName()
        {
            // With no device the resource text txt_None is returned in place of a name.
            if (!usbConn.getConnectionState())
                return (String)Application.Current.Resources["txt_None"];

            byte[] ubufferRec = new byte[64];
            sendReceive((int)MsgTypes.USB_MSG_GET_PRODUCT_NAME, null, 0, ubufferRec);           


            // The name is the first 8 payload bytes. The regular expression keeps the first run of
            // letters, digits and hyphens, so AB-12 followed by zero bytes comes back as AB-12; if
            // nothing matches, all 8 decoded characters are returned.
            String fwname = Encoding.UTF8.GetString(ubufferRec, 2, 8);
            String pattern = @"([A-Za-z0-9-]+)";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            Match m = r.Match(fwname);
            if (m.Success)
                fwname = m.Groups[0].ToString();

            return fwname;
        }
        public String getProductVersion()
        {
            if (!usbConn.getConnectionState())
                return "0.0";

            byte[] ubufferRec = new byte[64];
            sendReceive((int)MsgTypes.USB_MSG_GET_PRODUCT_VERSION, null, 0, ubufferRec);


            string verString = "";
            // A first byte above 1 is returned alone as a number; otherwise three bytes form a
            // dotted version with two digits each, so 1, 4, 9 gives 01.04.09.
            if (ubufferRec[2] > 1)
                verString = ubufferRec[2].ToString();
            else
                verString = ubufferRec[2].ToString("D2") + "." + ubufferRec[3].ToString("D2") + "." + ubufferRec[4].ToString("D2");

            return verString;

        }
        public String[] getBootloaderVersions()
        {
            if (!usbConn.getConnectionState())
                return null;

            byte[] ubufferRec = new byte[64];
            sendReceive((int)MsgTypes.USB_MSG_GET_BOOTLOADER_VERSIONS, null, 0, ubufferRec);
            String[] versions = new String[2];

            // The first version follows the same rule as getProductVersion; the second is payload
            // byte 3 as a plain number.
            if (ubufferRec[2] > 1)
                versions[0] = ubufferRec[2].ToString();
            else
                versions[0] = ubufferRec[2].ToString("D2") + "." + ubufferRec[3].ToString("D2") + "." + ubufferRec[4].ToString("D2");
            versions[1] = ubufferRec[5].ToString();

            return versions;
        }
        public String getUserMemory()
        {
            if (!usbConn.getConnectionState())
                return "None";

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_GET_USER_MEM, null, 0, ubufferRec);

            Int32 length = 0;
            // Scans the 32 payload bytes and counts those that are neither 0x00 nor 0xFF. The
            // count is then used as a length from the start, so ABC followed by 29 bytes of 0xFF
            // gives 3 and returns ABC.
            for (Int32 i = 2; i < 34; i++)
            {
                if ((ubufferRec[i] != 0xff) && (ubufferRec[i] != 0x00))
                    length++;
            }

            // Empty memory yields null, unlike the None returned when no device is attached.
            if (length == 0)
                return null;

            return Encoding.UTF8.GetString(ubufferRec, 2, length);
        }
        public byte SetUserMemory(byte[] sentToMemory)
        {
            if (!usbConn.getConnectionState())
                return 1;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];

            // The caller's array replaces the blank buffer, and its full length is sent as the
            // payload, written into the frame as a single length byte.
            ubufferSend = sentToMemory;
            Int32 i = sentToMemory.Length;

            sendReceive((int)MsgTypes.USB_MSG_SET_USER_MEM, ubufferSend, i, ubufferRec);

            // The first reply payload byte is returned as the status; 1 is also the value returned
            // when no device is attached.
            return ubufferRec[2];

        }
        public byte UMS_getVehicleConfig()
        {
            // With no device this returns 0, while the other configuration calls here return 255.
            if (!usbConn.getConnectionState())
                return 0;

            byte[] ubufferRec = new byte[64];
            sendReceive((int)MsgTypes.USB_MSG_UMS_GET_VEH_CFG, null, 0, ubufferRec);

            return ubufferRec[2];

        }
        public byte UMS_setVehicleConfig(byte vehCfg)
        {
            if (!usbConn.getConnectionState())
                return 255;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];
            // The configuration byte is the whole payload; with a length of 1 the rest of the
            // 64-byte buffer is not sent.
            ubufferSend[0] = vehCfg;
            sendReceive((int)MsgTypes.USB_MSG_UMS_SET_VEH_CFG, ubufferSend, 1, ubufferRec);
            return ubufferRec[2];

        }
        public byte UMS_getRadioConfig()
        {
            if (!usbConn.getConnectionState())
                return 255;

            byte[] ubufferRec = new byte[64];
            sendReceive((int)MsgTypes.USB_MSG_UMS_GET_RADIO_CFG, null, 0, ubufferRec);
            return ubufferRec[2];
        }
        public byte UMS_setRadioConfig(byte radioCfg)
        {
            if (!usbConn.getConnectionState())
                return 255;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];

            ubufferSend[0] = radioCfg;
            sendReceive((int)MsgTypes.USB_MSG_UMS_SET_RADIO_CFG, ubufferSend, 1, ubufferRec);
            return ubufferRec[2];

        }
        public void LMS_getLearnTable(ref byte[] table)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];
            sendReceive((int)MsgTypes.USB_MSG_LMS_GET_ANALOG_VALUES, null, 0, ubufferRec);
            // Payload bytes 2 to 63 of the first reply fill table entries 0 to 61, so table must
            // hold 62 entries plus the length of the second part.
            for (byte a = 0; a < 62; a++)
            {
                table[a] = ubufferRec[a + 2];
            }
            // Type 0 sends nothing and reads the next reply, the second part of the table. Its
            // length byte sets how many more bytes follow. The worker ends after each stored
            // reply, so it is started again to read this one.
            StartBackgroundWorkerThread();
            sendReceive((int)MsgTypes.USB_MSG_RSVD, null, 0, ubufferRec);
            // The second reply's length byte bounds this copy, which places its payload from table
            // entry 62 on.
            for (byte a = 0; a < ubufferRec[1]; a++)
            {
                table[a + 62] = ubufferRec[a + 2];
            }

        }

        /// <summary>
        /// Sets the learn mode table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public byte LMS_setLearnTable(ref byte[] table)
        {

            if (!usbConn.getConnectionState())
                return 1;



            return 0;

        }
        public void AMS_getRemapTable(ref byte[] function, ref byte[] pressType)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_AMS_GET_REMAP_TABLE, null, 0, ubufferRec);
            // The reply carries 16 function bytes at offsets 2 to 17 and 16 press-type bytes right
            // after them at 18 to 33, so both arrays need at least 16 entries.
            for (byte a = 0; a < 16; a++)
            {
                function[a] = ubufferRec[a + 2];
            }
            for (byte a = 0; a < 16; a++)
            {
                pressType[a] = ubufferRec[a + 16 + 2];
            }

        }

        public byte AMS_setRemapTable(ref byte[] function, ref byte[] pressType)
        {
            if (!usbConn.getConnectionState())
                return 0;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];

            // The payload follows the layout AMS_getRemapTable reads: functions in bytes 0 to 15
            // and press types in 16 to 31, 0x20 bytes in all.
            for (byte a = 0; a < 16; a++)
            {
                ubufferSend[a] = function[a];
            }
            for (byte a = 0; a < 16; a++)
            {
                ubufferSend[a + 16] = pressType[a];
            }
            sendReceive((int)MsgTypes.USB_MSG_AMS_SET_REMAP_TABLE, ubufferSend, 0x20, ubufferRec);
            return ubufferRec[2];

        }
        public void AMS_getLongPressDelays(ref UInt16 thresholdDelay, ref UInt16 repeatDelay)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_AMS_GET_LONG_PRESS_DELAY, null, 0, ubufferRec);

            // Each delay arrives low byte first: payload bytes F4 then 01 give 0x01F4, which is
            // 500.
            thresholdDelay = (UInt16)((ubufferRec[3] << 8) + ubufferRec[2]);
            repeatDelay = (UInt16)((ubufferRec[5] << 8) + ubufferRec[4]);

        }
        public void AMS_setLongPressDelays(UInt16 thresholdDelay, UInt16 repeatDelay)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];


            //Send message
            ubufferSend[0] = (byte)((thresholdDelay & 0xff00) >> 8);
            // Each delay is sent high byte first, so 500 goes out as 01 then F4.
            ubufferSend[1] = (byte)(thresholdDelay & 0x00ff);
            ubufferSend[2] = (byte)((repeatDelay & 0xff00) >> 8);
            ubufferSend[3] = (byte)(repeatDelay & 0x00ff);

            // The reply is waited for but not inspected.
            sendReceive((int)MsgTypes.USB_MSG_AMS_SET_LONG_PRESS_DELAY, ubufferSend, 4, ubufferRec);

        }
        public byte AMS_getVehicleSwitches()
        {
            if (!usbConn.getConnectionState())
                return 0;
            //Send Message


            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_AMS_GET_VEHICLE_SWITCHES, null, 0, ubufferRec);
            return ubufferRec[2];

        }
        public byte AMS_getRadioSwitches()
        {
            if (!usbConn.getConnectionState())
                return 0;
            //Send Message

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_AMS_GET_RADIO_SWITCHES, null, 0, ubufferRec);
            return ubufferRec[2];

        }
        public void USB_getAvailableOeSwc(ref byte[] oeSwc, ref byte[] oeSwcRadio)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_GET_AVAILABLE_OE_SWC_BTNS, null, 0, ubufferRec);
            // Two 31-byte lists fill the payload: offsets 2 to 32 go to oeSwc and 33 to 63 to
            // oeSwcRadio, so each array needs 31 entries.
            for (byte a = 0; a < 31; a++)
            {
                oeSwc[a] = ubufferRec[a + 2];
            }
            for (byte a = 0; a < 31; a++)
            {
                oeSwcRadio[a] = ubufferRec[a + 31 + 2];
            }

        }
        public void USB_getCurrentDipSwitches(ref byte vehicleSwitches, ref byte radioSwitches)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_GET_CURRENT_DIP_SWITCHES, null, 0, ubufferRec);
            vehicleSwitches = ubufferRec[2];
            radioSwitches = ubufferRec[3];

        }
        public byte Debug_getDebugMode()
        {
            if (!usbConn.getConnectionState())
                return 0;

            byte[] ubufferRec = new byte[64];

            sendReceive((int)MsgTypes.USB_MSG_GET_DEBUG_MODE, null, 0, ubufferRec);
            // Any non-zero mode byte in the reply is reported as 1.
            return (ubufferRec[2] > 0) ? (byte)1 : (byte)0;
        }
        public void Debug_setDebugMode(byte mode)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];

            //Send message

            if (mode > 0)
            {
                // Any non-zero mode is sent as 1.
                ubufferSend[0] = 1;
            }
            else
            {
                ubufferSend[0] = 0;
            }

            sendReceive((int)MsgTypes.USB_MSG_SET_DEBUG_MODE, ubufferSend, 1, ubufferRec);
        }
        public void LearnMode(byte type)
        {
            if (!usbConn.getConnectionState())
                return;

            byte[] ubufferRec = new byte[64];
            byte[] ubufferSend = new byte[64];

            // Type n sets payload byte n, one of five flag bytes; the receive side reads the first
            // four of these positions as start, next, skip and stop. Any other type returns
            // without sending.
            switch (type)
            {
                case 0:
                    ubufferSend[0] = 1;
                    break;
                case 1:
                    ubufferSend[1] = 1;
                    break;
                case 2:
                    ubufferSend[2] = 1;
                    break;
                case 3:
                    ubufferSend[3] = 1;
                    break;
                case 4:
                    ubufferSend[4] = 1;
                    break;
                default:
                    return;
            }


            // The call does not wait; learn events come back later through the worker and
            // learnCommand.
            sendReceive((int)MsgTypes.USB_MSG_LEARN_MODE, ubufferSend, 5, null);
        }

        public void TestUnknownHeader()
        {
            if (!usbConn.getConnectionState())
            {
                return;
            }
            byte[] ubufferRec = new byte[64];

            // Sends type 0x7D with no payload and waits for any reply, which is then discarded.
            sendReceive(0x7D, null, 0, ubufferRec);
        }

        public void JumpToBootloader()
        {
            if (!usbConn.getConnectionState())
            {
                return;
            }

            // No reply is awaited.
            sendReceive((int)MsgTypes.USB_MSG_JUMP_BOOTLOADER, null, 0, null);
        }

        public Int32 Erase_Chip()
        {
            Int32 ret;
            byte[] ubufferRec = new byte[8];
            if (!usbConn.getConnectionState())
            {
                return 1;
            }
            // The erase command value is used as the message type. Only the first 8 bytes of the
            // reply are copied, and byte 1 of the stored reply, the length byte in the slot
            // layout, is what the method returns.
            sendReceive((int)Commands.V2_ERASE_CHIP, null, 0, ubufferRec);
            ret = ubufferRec[1];
            return ret;
        }

        public byte learn_getCommand()
        {
            // Read and clear: each learn event is reported once, and 0 means none has arrived
            // since the last call.
            byte ret = learnCommand;
            learnCommand = 0;
            return ret;
        }
    }
}
