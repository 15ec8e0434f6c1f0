/*
 * Wraps one HID connection around the USBdriver helper. SetupDi enumeration finds interfaces whose
 * path contains the "VID&PID" text, CreateFile opens one, and WriteFile and ReadFile move 64-byte
 * reports. The scanning methods walk interface indices from 0 until enumeration returns 0 or a
 * match ends the scan. The matched path, index and handle stay in the driver and in the fields for
 * later reads and writes. deviceState is set only through setConnectionState and gates writeData.
 * sendRecieveHID and sendReceive frame a command byte, a length byte and data, then read one reply
 * packet.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using USBDriver;

namespace USB_HID
{
    public class USBHID
    {
        /************
         * Fields
         ************/
        private const int MAX_PKT_SZ = 64;
        /// <summary>
        /// One report-ID byte plus 64 data bytes; this is the size of every report that writeData
        /// and testSendReport send.
        /// </summary>
        private const int TX_MAX_PKT_SZ = 65;
        /// <summary>
        /// sendRecieveHID spends byte 0 of its 64-byte packet on the command and byte 1 on the
        /// length, which leaves 62 bytes for data.
        /// </summary>
        public const int MAX_DATA_SZ = 62;
        /// <summary>
        /// Enumeration index of the chosen interface. detectNumberOfDevices leaves it at the last
        /// match found.
        /// </summary>
        public int deviceNumber;
        /// <summary>
        /// Only detectDevice(int) sets this, and only when CreateFile succeeds.
        /// </summary>
        public string uid;
        string vendorID;
        string productID;
        string devicePath;
        private bool deviceState = false;
        private USBdriver usbDriver;
        /// <summary>
        /// Always this instance; sendReceive writes through it.
        /// </summary>
        private USBHID usbConn;

        /// <summary>
        /// Ring of ten reply slots. writePtr and readPtr wrap modulo 10, and recMsgCount counts the
        /// slots not yet read.
        /// </summary>
        byte[][] recMsgBuf = new byte[10][];
        ushort recMsgCount = 0;
        ushort readPtr = 0;
        ushort writePtr = 0;
        /// <summary>
        /// Fill byte for testSendReport. It starts at 10 and, being a byte, wraps from 255 to 0.
        /// </summary>
        byte testReportValue = 10;


        /*******
         * Constructors
         **********/
        //USB v3.0
        public USBHID(string VID, string PID)
        {
            vendorID = VID;
            productID = PID;
            usbConn = this;
            // Nothing is opened here and deviceState stays false, so writeData refuses until
            // detectDevice() succeeds.
            usbDriver = new USBdriver();
        }

        //USB v3.1 with Serial Number
        public USBHID(string VID, string PID, string serial)
        {
            vendorID = VID;
            productID = PID;
            usbConn = this;
            usbDriver = new USBdriver();
            // Opens the first matching device whose serial string equals serial, and sets the
            // connection state from the result.
            detectDevice(VID, PID, serial);
        }

        //USB v3.1 with Device Number
        public USBHID(string VID, string PID, int deviceNumber)
        {
            vendorID = VID;
            productID = PID;
            usbConn = this;
            usbDriver = new USBdriver();
            // Opens the interface at this index directly, with no VID or PID check.
            detectDevice(deviceNumber);
        }

        /// <summary>
        /// Uses its own driver instance and opens no device. It appends to the caller's lists
        /// without clearing them and returns how many paths contained the "vid&amp;pid" text. The
        /// text must start after position 0, because the test is IndexOf &gt; 0.
        /// </summary>
        static public int getDeviceList(string vid, string pid, List<int> deviceList, List<string> deviceUid)
        {
            int retval = 0;
            USBdriver drv = new USBdriver();
            drv.CT_HidGuid();
            drv.CT_SetupDiGetClassDevs();
            int status = -1;
            int count = 0;
            int bufferSize = 0;
            int requiredSize = 0;
            while (status != 0)
            {
                status = drv.CT_SetupDiEnumDeviceInterfaces(count);
                // The call with buffer size 0 fills requiredSize. That size is then given to the
                // second call, after which DevicePathName is read.
                drv.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, 0);

                bufferSize = requiredSize;

                drv.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);
                string vidPid = vid + "&" + pid;

                Console.WriteLine("{0}", drv.DevicePathName);
                if (drv.DevicePathName.IndexOf(vidPid) > 0)
                {
                    deviceList.Add(count);
                    // Takes the text between the second and third '&'. For "a&b&c&d", uidStart is
                    // 4 and uidEnd is 5, which gives "c".
                    int uidStart = drv.DevicePathName.IndexOf('&', (drv.DevicePathName.IndexOf('&') + 1)) + 1;
                    int uidEnd = drv.DevicePathName.IndexOf('&', uidStart);
                    deviceUid.Add(drv.DevicePathName.Substring(uidStart, uidEnd - uidStart));
                    retval++;
                }
                count += 1;
            }

            return retval;
        }

        /// <summary>
        /// Clears both lists first. For each match it briefly opens the device, reads its serial
        /// string and closes it again, so no handle is left open and deviceState is untouched. Both
        /// lists grow together, so the returned serialList.Count equals count. A serial that cannot
        /// be read is stored as an empty string.
        /// </summary>
        public int detectNumberOfDevices(string VID, string PID, List<string> serialList, List<int> deviceNumberList)
        {
            int count = 0;
            deviceNumber = 0;
            devicePath = string.Empty;
            usbDriver.CT_HidGuid();
            usbDriver.CT_SetupDiGetClassDevs();
            int status = -1;
            int deviceIndex = 0;
            int bufferSize = 0;
            int requiredSize = 0;
            serialList.Clear();
            deviceNumberList.Clear();
            while (status != 0)
            {
                status = usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceIndex);
                usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, 0);

                bufferSize = requiredSize;

                usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);
                string vidPid = VID + "&" + PID;

                Console.WriteLine("{0}", usbDriver.DevicePathName);
                if (usbDriver.DevicePathName.IndexOf(vidPid) > 0)
                {
                    count++;
                    deviceNumber = deviceIndex;
                    devicePath = usbDriver.DevicePathName;
                    usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);
                    bufferSize = 0;
                    requiredSize = 0;
                    usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, bufferSize);
                    usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);

                    usbDriver.CT_CreateFile(devicePath);

                    /**********
                     * Get Serial Number
                     ***********/
                    IntPtr serialBuffer = Marshal.AllocHGlobal(126);

                    // The 126-byte buffer holds up to 63 UTF-16 characters. PtrToStringAuto reads
                    // up to the terminating null; on a failed read the buffer is ignored.
                    bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, serialBuffer, 126);

                    string serial = serialRead ? Marshal.PtrToStringAuto(serialBuffer) : string.Empty;
                    Marshal.FreeHGlobal(serialBuffer);

                    Console.WriteLine(serial);
                    serialList.Add(serial);
                    deviceNumberList.Add(deviceIndex);
                    // Closed so that the next match can be probed and no handle outlives this
                    // scan.
                    usbDriver.CT_CloseHandle(usbDriver.HidHandle);
                }
                deviceIndex++;
            }

            return serialList.Count;
        }

        /// <summary>
        /// Sets the connection state from the CreateFile result; an index with no device opens
        /// nothing.
        /// </summary>
        public bool detectDevice(int deviceNumber)
        {
            devicePath = string.Empty;
            usbDriver.CT_HidGuid();
            usbDriver.CT_SetupDiGetClassDevs();
            int status1 = -1;
            int bufferSize = 0;
            int requiredSize = 0;
            // Same two-call detail lookup as the scans, but only for the given index; the
            // resulting path is used as is.
            usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);
            usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, 0);
            bufferSize = requiredSize;
            usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);

            this.deviceNumber = deviceNumber;
            devicePath = usbDriver.DevicePathName;

            usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);
            bufferSize = 0;
            requiredSize = 0;
            usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, bufferSize);
            usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);

            status1 = usbDriver.CT_CreateFile(devicePath);

            // Only a CreateFile result other than -1 counts as opened, and only then is uid
            // derived, as in getDeviceList.
            if (status1 != -1)
            {
                int uidStart = devicePath.IndexOf('&',(devicePath.IndexOf('&')+1))+1;
                int uidEnd = devicePath.IndexOf('&', uidStart);
                uid = devicePath.Substring(uidStart, uidEnd - uidStart);
            }

            setConnectionState(status1 != -1);

            return deviceState;
        }

        /// <summary>
        /// Reads from whichever handle the driver currently holds, so a detect call must have
        /// opened one. It returns an empty string when the read fails.
        /// </summary>
        public string getSerialNumber()
        {
            /**********
                  * Get Serial Number
                  ***********/
            IntPtr serialBuffer = Marshal.AllocHGlobal(126);

            bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, serialBuffer, 126);

            string serial = serialRead ? Marshal.PtrToStringAuto(serialBuffer) : string.Empty;
            Marshal.FreeHGlobal(serialBuffer);
            return serial;
        }

        /// <summary>
        /// Keeps the first match whose serial equals serial, and leaves its handle open. Each
        /// non-matching handle is closed before the next index.
        /// </summary>
        public bool detectDevice(string VID, string PID, string serial)
        {
            bool rval = false;
            deviceNumber = 0;
            devicePath = string.Empty;
            usbDriver.CT_HidGuid();
            usbDriver.CT_SetupDiGetClassDevs();
            int status = -1;
            int deviceIndex = 0;
            int bufferSize = 0;
            int requiredSize = 0;
            while (status != 0)
            {
                status = usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceIndex);
                usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, 0);
                bufferSize = requiredSize;
                usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);
                string vidPid = VID + "&" + PID;

                if (usbDriver.DevicePathName.IndexOf(vidPid) > 0)
                {
                    deviceNumber = deviceIndex;
                    devicePath = usbDriver.DevicePathName;
                    usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);
                    bufferSize = 0;
                    requiredSize = 0;
                    usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, bufferSize);
                    usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);

                    usbDriver.CT_CreateFile(devicePath);
                    /**********
                      * Get Serial Number
                      ***********/
                    IntPtr serialBuffer = Marshal.AllocHGlobal(126);

                    bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, serialBuffer, 126);

                    string readSerial = serialRead ? Marshal.PtrToStringAuto(serialBuffer) : string.Empty;
                    Marshal.FreeHGlobal(serialBuffer);
                    Console.WriteLine(readSerial);

                    // A failed read never matches, even when serial is empty, because serialRead
                    // is tested first.
                    if (serialRead && readSerial == serial)
                    {
                        rval = true;
                        // Leaving here keeps the handle open and keeps deviceNumber and devicePath
                        // on the matching device.
                        break;
                    }

                    usbDriver.CT_CloseHandle(usbDriver.HidHandle);
                    Console.WriteLine("Closed file handle");
                }
                deviceIndex++;
            }
            // With no match, deviceNumber and devicePath still hold the last VID and PID match,
            // but deviceState is false.
            setConnectionState(rval);
            return deviceState;
        }

        /// <summary>
        /// Uses the vendorID and productID given to the constructor and opens the first matching
        /// interface. It reports success on the path match alone; the CreateFile result is not
        /// consulted, and the serial is only printed.
        /// </summary>
        public bool detectDevice()
        {
            bool rval = false;
            deviceNumber = 0;
            devicePath = string.Empty;
            usbDriver.CT_HidGuid();
            usbDriver.CT_SetupDiGetClassDevs();
            int status = -1;
            int deviceIndex = 0;
            int bufferSize = 0;
            int requiredSize = 0;
            while (status != 0)
            {
                status = usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceIndex);
                usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, 0);
                bufferSize = requiredSize;
                usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);
                string vidPid = vendorID + "&" + productID;

                Console.WriteLine("{0}", usbDriver.DevicePathName);
                if (usbDriver.DevicePathName.IndexOf(vidPid) > 0)
                {
                    deviceNumber = deviceIndex;
                    devicePath = usbDriver.DevicePathName;
                    rval = true;

                    usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);
                    bufferSize = 0;
                    requiredSize = 0;
                    usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredSize, bufferSize);
                    usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredSize, bufferSize);
                    usbDriver.CT_CreateFile(devicePath);

                    /**********
                     * Get Serial Number
                     ***********/
                    IntPtr serialBuffer = Marshal.AllocHGlobal(126);

                    bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, serialBuffer, 126);

                    string serial = serialRead ? Marshal.PtrToStringAuto(serialBuffer) : string.Empty;
                    Marshal.FreeHGlobal(serialBuffer);
                    Console.WriteLine(serial);
                    break;
                }
                deviceIndex++;
            }
            setConnectionState(rval);
            return deviceState;
        }

        /// <summary>
        /// The only place where deviceState is written.
        /// </summary>
        private void setConnectionState(bool state)
        {
            deviceState = state;
        }

        public bool getConnectionState()
        {
            return deviceState;
        }

        /// <summary>
        /// Splits the data into 65-byte reports, each a zero report ID plus 64 data bytes, with the
        /// last one padded with zeros. A failed write ends it and false is returned.
        /// </summary>
        public bool writeData(Byte[] bDataToWrite)
        {
            bool status = false;

            if (getConnectionState())
            {
                try
                {
                    // For example, 100 bytes go out as two reports: the first carries bytes 0 to
                    // 63, and the second carries 36 bytes followed by 28 zeros. An empty array
                    // sends nothing and returns false.
                    int maxLen = TX_MAX_PKT_SZ;

                    int i = 0;
                    while (i<bDataToWrite.Length)
                    {
                        Byte[] txBuf = new Byte[maxLen];
                        txBuf[0] = 0;
                        for (var j = 1; j < txBuf.Length; j++)
                        {
                            if (i < bDataToWrite.Length)
                            {
                                txBuf[j] = bDataToWrite[i];
                                i++;
                            }
                            else
                            {
                                txBuf[j] = 0;
                            }
                        }
                        int bytes_written = 0;
                        // A nonzero WriteFile result means success, so on return status reflects
                        // the last report attempted.
                        status = usbDriver.CT_WriteFile(usbDriver.HidHandle, ref txBuf[0], txBuf.Length, ref bytes_written, 0) != 0;
                        if (!status)
                        {
                            break;
                        }
                    }

                }
                catch (AccessViolationException)
                {
                    Console.WriteLine("AccessViolationException");
                    status = false;
                }
            }
            else
            {
                Console.WriteLine("Not connected");
                status = false;
            }
            return status;
        }
        /// <summary>
        /// sendRecieveHID treats a null result as a failed read.
        /// </summary>
        public Byte[] readData(int length)
        {
            return usbDriver.CT_ReadFile(length);
        }

        /// <summary>
        /// Builds a 64-byte packet of [command, length, data], which writeData turns into one
        /// 65-byte report. It expects a reply with the command at index 1, the length at index 2
        /// and data from index 3. It returns 1 on success and -1 otherwise. With recLength 0 a
        /// successful send alone returns 1.
        /// </summary>
        public int sendRecieveHID(byte sendCmd, byte[] sendData, UInt16 sendLength, byte recCmd, byte[] recData, UInt16 recLength)
        {
            bool sendStatus = false;

            Byte[] outData = Enumerable.Repeat<byte>(0, MAX_PKT_SZ).ToArray();
            if (sendCmd != (byte)Commands.V1_RSVD)
            {
                outData[0] = sendCmd;
                // Caps the length at 62. A sendLength of 100 copies and announces only 62 bytes.
                outData[1] = (sendLength > MAX_DATA_SZ)? (byte)MAX_DATA_SZ:(byte)sendLength;
                if (sendLength > 0)
                    Array.Copy(sendData, 0, outData, 2, outData[1]);
                sendStatus = writeData(outData);
            }

            // sendStatus starts false, so a V1_RSVD sendCmd skips both the send and the read and
            // returns -1.
            if (recLength > 0 && sendStatus)
            {
                sendStatus = false;
                outData = readData(MAX_PKT_SZ);
                if (outData != null)
                {
                    // The reply must match both the expected command and the expected length;
                    // otherwise nothing is copied into recData.
                    if ((outData[2] == recLength) && (outData[1] == recCmd))
                    {
                        Array.Copy(outData, 3, recData, 0, recLength);
                        sendStatus = true;
                    }
                    else
                    {
                        Console.WriteLine("cmd mismatch exp {0} rec {1}", recCmd, outData[1]);
                        Console.WriteLine("length mismatch exp {0} rec {1}", recLength, outData[2]);
                        sendStatus = false;
                    }
                }
                else
                {
                    Console.WriteLine("Null read");
                    sendStatus = false;
                }

            }

            return sendStatus ? 1 : -1;
        }

        /// <summary>
        /// Writes through usbConn (this connection), then reads the reply into the next slot of
        /// recMsgBuf when none is waiting, and copies the oldest one into returnData.
        /// </summary>
        public void sendReceive(int outMsgType, Byte[] outMsg, int outLength, Byte[] returnData)
        {
            if (outMsgType != (int)Commands.V1_RSVD)
            {
                // The length is not capped here. An outLength of 70 makes 72 bytes, which
                // writeData sends as two reports.
                byte[] data = new byte[2 + outLength];

                data[0] = (byte)outMsgType;
                data[1] = (byte)outLength;

                if (outLength > 0)
                {
                    Array.Copy(outMsg, 0, data, 2, outLength);
                }
                usbConn.writeData(data);
            }

            if (returnData != null)
            {
                // Each call with returnData reads one slot only when none is waiting and then
                // consumes one, so recMsgCount is 0 on entry. In effect every call reads exactly
                // one new packet.
                if (recMsgCount == 0)
                {
                    recMsgBuf[writePtr] = readData(MAX_PKT_SZ);
                    writePtr = (ushort)((writePtr + 1) % recMsgBuf.Length);
                    recMsgCount++;
                }
                for (int i = 0; i < returnData.Length; i++)
                {
                    // Copies from offset 0 of the raw reply, so the header bytes come with it,
                    // unlike in sendRecieveHID.
                    returnData[i] = recMsgBuf[readPtr][i];
                }
                readPtr++;
                if (readPtr >= recMsgBuf.Length)
                {
                    readPtr = 0;
                }
                recMsgCount--;
            }            
        }

        public int getMaxDataSize()
        {
            // The same 62-byte data cap that sendRecieveHID applies.
            return MAX_DATA_SZ;
        }

        /// <summary>
        /// Sends a 65-byte report filled with testReportValue after the zero report ID. Type 0 uses WriteFile
        /// and any other type uses SetOutputReport. testReportValue goes up after each call and wraps after
        /// 255.
        /// </summary>
        public void testSendReport(uint type)
        {
            Byte []txBuf = Enumerable.Repeat(testReportValue, TX_MAX_PKT_SZ).ToArray();
            bool sent=false;
            int bytes_written=0;
            txBuf[0] = 0;
            if(type==0)
            {
                sent = usbDriver.CT_WriteFile(usbDriver.HidHandle, ref txBuf[0], txBuf.Length, ref bytes_written, 0) != 0;
                Console.WriteLine("writeFile {0} {1} {2}", testReportValue, sent, bytes_written);
            }
            else
            {
                sent = usbDriver.CT_HidD_SetOutputReport(usbDriver.HidHandle, ref txBuf[0], txBuf.Length);
                // bytes_written is not passed to SetOutputReport, so this path always prints 0 for
                // it.
                Console.WriteLine("setRpt {0} {1} {2}", testReportValue, sent, bytes_written);
            }
            testReportValue++;
        }
    }
}
