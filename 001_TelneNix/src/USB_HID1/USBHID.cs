/*
 * Wraps a USBDriver.USBdriver to find a HID interface by vendor and product ID, open it and
 * exchange fixed-size packets with it. Each lookup walks the interface list by index, keeps the
 * index and path of a match, opens it with CT_CreateFile and may read its serial string. The
 * private deviceState flag set at the end of a lookup gates writeData, so one of the detectDevice
 * overloads must run, directly or through a constructor, before anything is sent. sendRecieveHID
 * builds one command packet, writes it through writeData and, when a reply is expected, reads one
 * packet back with readData and checks its command and length bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

using USBDriver;

namespace USB_HID1
{
   /// <summary>
   /// One instance holds one driver object whose HidHandle is shared by every detect, write and
   /// read call, so an instance works with one opened interface at a time.
   /// </summary>
   public class USBHID
   {
       //--== Constants ==--;
       private const int MAX_PKT_SZ = 64;
       /// <summary>
       /// 65 bytes: a leading report ID byte, which writeData sets to zero, ahead of a 64-byte
       /// packet.
       /// </summary>
       private const int TX_MAX_PKT_SZ = MAX_PKT_SZ + 1;
       /// <summary>
       /// 62 is 64 minus the command byte and length byte that sendRecieveHID puts at the front of
       /// each packet.
       /// </summary>
       public const int MAX_DATA_SZ = 62;
       private const int ERROR_NOT_SUPPORTED = 50;
       private const int ERROR_INSUFFICIENT_BUFFER = 0x7a;
       private static int METHOD_BUFFERED = 0;
       private static int FILE_ANY_ACCESS = 0;

       private static int FILE_DEVICE_HAL = 0x00000101;

       /// <summary>
       /// Changed only through setConnectionState by the detectDevice overloads, and writeData
       /// sends nothing while it is false.
       /// </summary>
       private bool deviceState = false;
       /// <summary>
       /// Separate from deviceState: only detectDevice() and this property's setter change it, and
       /// writeData does not read it.
       /// </summary>
       private bool connectedDevice = false;
       /// <summary>
       /// The enumeration index of the last matched interface, the same kind of index that
       /// getDeviceList reports and detectDevice(int) accepts.
       /// </summary>
       public int deviceNumber;
       /// <summary>
       /// Set only by detectDevice(int), from the text between the second and third '&amp;' of the
       /// device path.
       /// </summary>
       public string uid;
       /// <summary>
       /// Used for matching only by the parameterless detectDevice; the other lookups take VID and
       /// PID as arguments.
       /// </summary>
       private string vendorID;
       private string productID;
       private string devicePath;

       private USBDriver.USBdriver usbDriver;

       public bool ConnectedDevice
       {
           get { return connectedDevice; }
           set { connectedDevice = value; }
       }

       //--== Connection Methods ==--;
       public USBHID(string VID, string PID)
       {
           // No lookup happens here, so detectDevice() must succeed before writeData will send.
           vendorID = VID;
           productID = PID;
           usbDriver = new USBDriver.USBdriver();
       }
       public USBHID(string VID, string PID, string serial)
       {
           vendorID = VID;
           productID = PID;
           usbDriver = new USBDriver.USBdriver();
           // The result is not kept, so callers check getConnectionState() to learn whether a
           // device with this serial was found and left open.
           this.detectDevice(VID, PID, serial);
       }

        public USBHID(string VID, string PID, int deviceNumber)
        {
            vendorID = VID;
            productID = PID;
            usbDriver = new USBDriver.USBdriver();
            // Opens the interface at this enumeration index without comparing its path to VID and
            // PID, which are only stored.
            this.detectDevice( deviceNumber );
        }

       //--== Public Methods ==--

       public static int getDeviceList(string vid, string pid, List<int> deviceList, List<string> deviceUid)
       {
           // Uses its own driver object, so it leaves this class's handle and state untouched.
           // Each match appends its enumeration index and uid at the same position in the two
           // lists, and neither list is cleared first.
           int deviceCount = 0;
           USBDriver.USBdriver driver = new USBDriver.USBdriver();
           driver.CT_HidGuid();
           driver.CT_SetupDiGetClassDevs();

           int status = -1;

           int MemberIndex = 0;
           int requiredLength = 0;
           int length = 0;
           // The test runs only at the top of the loop, so the pass in which
           // CT_SetupDiEnumDeviceInterfaces returns 0 still makes the detail calls and the match
           // test before the loop ends.
           while (status != 0)
           {
               status = driver.CT_SetupDiEnumDeviceInterfaces(MemberIndex);

               // Call SetupDiGetDeviceInterfaceDetail the 1st time to get the length
               // of the DeviceInterfaceDetailData buffer.
               driver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, 0);

               // Call SetupDiGetDeviceInterfaceDetail again to get the DevicePath.
               length = requiredLength;
               driver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);

               //--== Check For Device Match ==--;
               string devIdentifiers = vid + "&" + pid;
               // This is a case-sensitive substring test, and the index must be above zero, so a
               // match at the very start of the path does not count. With vid "VID_1234" and pid
               // "PID_5678", the path must contain "VID_1234&PID_5678".
               if (driver.DevicePathName.IndexOf(devIdentifiers) > 0)
               {
                   deviceList.Add(MemberIndex);
                   // Takes the text between the second and third '&'. For a path "a&b&c&d" the uid
                   // is "c". uid_end holds the index of the third '&'. With fewer
                   // than three '&' that index is -1 and Substring throws.
                   int uid_start = driver.DevicePathName.IndexOf('&', driver.DevicePathName.IndexOf('&') + 1) + 1;
                   int uid_end = driver.DevicePathName.IndexOf('&', uid_start);
                   deviceUid.Add(driver.DevicePathName.Substring(uid_start, uid_end - uid_start));
                   deviceCount++;
               }
               MemberIndex++; //increment device index
           }
           driver = null;
           return deviceCount;
       }

       public int getMaxDataSize()
       {
           return MAX_DATA_SZ;
       }

       /// <summary>
       /// Clears both lists, then fills them in step with one serial and one index per matching
       /// interface, and returns their count. Each match is opened only long enough to read its
       /// serial and is then closed, so no handle stays open and deviceState is left as it was;
       /// deviceNumber and devicePath end on the last match.
       /// </summary>
       public int detectNumberOfDevices(string VID, string PID, List<string> serialList, List<int> deviceNumberList)
       {
           int matchCount = 0;

           deviceNumber = 0;
           devicePath = string.Empty;

           usbDriver.CT_HidGuid();
           usbDriver.CT_SetupDiGetClassDevs();

           int status = -1;
           int MemberIndex = 0;
           int requiredLength = 0;
           int length = 0;
           serialList.Clear();
           deviceNumberList.Clear();

           while (status != 0)
           {
               status = usbDriver.CT_SetupDiEnumDeviceInterfaces(MemberIndex);

               // Call SetupDiGetDeviceInterfaceDetail the 1st time to get the length
               // of the DeviceInterfaceDetailData buffer.
               usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, 0);

               // Call SetupDiGetDeviceInterfaceDetail again to get the DevicePath.
               length = requiredLength;
               usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);

               //--== Check For Device Match ==--;

               string devIdentifiers = VID + "&" + PID;
               Console.WriteLine("{0}",usbDriver.DevicePathName);
               if (usbDriver.DevicePathName.IndexOf(devIdentifiers) > 0)
               {
                   matchCount++;

                   this.deviceNumber = MemberIndex;
                   this.devicePath = usbDriver.DevicePathName;

                   usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);

                   length = 0;
                   requiredLength = 0;
                   usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, length);
                   usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);
                   usbDriver.CT_CreateFile(devicePath);

                   // 126 bytes hold up to 63 UTF-16 characters, since PtrToStringAuto reads
                   // Unicode on Windows. A failed read still adds an empty string, which keeps the
                   // two lists aligned.
                   IntPtr buffer = Marshal.AllocHGlobal(126);
                   bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, buffer, 126);
                   string str = serialRead ? Marshal.PtrToStringAuto(buffer) : string.Empty;
                   Marshal.FreeHGlobal(buffer);
                   Console.WriteLine(str);
                   serialList.Add(str);
                   deviceNumberList.Add( MemberIndex );

                   usbDriver.CT_CloseHandle(usbDriver.HidHandle);
               }
               MemberIndex++; //increment device index
           }
           return serialList.Count;
       }

       /// <summary>
       /// Selects the interface purely by enumeration index, such as one from getDeviceList, and on
       /// success leaves its handle open for writeData and readData. deviceNumber and devicePath
       /// are set even when the open fails.
       /// </summary>
       public bool detectDevice(int deviceNumber)
       {
           devicePath = string.Empty;
           usbDriver.CT_HidGuid();
           usbDriver.CT_SetupDiGetClassDevs();

           int handle = -1;
           int requiredLength = 0;
           int length = 0;

           usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);
           usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, 0);
           length = requiredLength;
           usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);

           //--== Match Device ==--;
           this.deviceNumber = deviceNumber;
           this.devicePath = usbDriver.DevicePathName;

           usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);

           length = 0;
           requiredLength = 0;
           usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, length);
           usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);
           handle = usbDriver.CT_CreateFile(devicePath);
           if (handle != -1)
           {
               int uid_start = devicePath.IndexOf('&', devicePath.IndexOf('&') + 1) + 1;
               int uid_end = devicePath.IndexOf('&', uid_start);
               uid = devicePath.Substring(uid_start, uid_end - uid_start);
           }
           // The state is true only when CT_CreateFile opened the interface.
           this.setConnectionState(handle != -1);

           return deviceState;
       }

       /// <summary>
       /// Reads through whatever handle the driver holds now, so it needs an earlier detectDevice
       /// that left a handle open; detectNumberOfDevices closes each handle it opens. Returns an
       /// empty string when the read fails.
       /// </summary>
       public string getSerialNumber()
       {
           IntPtr buffer = Marshal.AllocHGlobal(126);
           bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, buffer, 126);
           string str = serialRead ? Marshal.PtrToStringAuto(buffer) : string.Empty;
           Marshal.FreeHGlobal(buffer);
           return str;
       }

       /// <summary>
       /// Opens each VID/PID match in order to compare its serial. A non-matching device is closed
       /// again, while the matching one stays open and deviceState becomes true. With no match,
       /// deviceNumber and devicePath still hold the last VID/PID match, and deviceState becomes
       /// false.
       /// </summary>
       public bool detectDevice(string VID, string PID, string serial)
       {
           bool foundSerial = false;
           deviceNumber = 0;
           devicePath = string.Empty;

           usbDriver.CT_HidGuid();
           usbDriver.CT_SetupDiGetClassDevs();

           int status = -1;
           int MemberIndex = 0;
           int requiredLength = 0;
           int length = 0;

           while (status != 0)
           {
               status = usbDriver.CT_SetupDiEnumDeviceInterfaces(MemberIndex);

               // Call SetupDiGetDeviceInterfaceDetail the 1st time to get the length
               // of the DeviceInterfaceDetailData buffer.
               usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, 0);

               // Call SetupDiGetDeviceInterfaceDetail again to get the DevicePath.
               length = requiredLength;
               usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);

               //--== Check For Device Match ==--;
               string devIdentifiers = VID + "&" + PID;
               Console.WriteLine("{0}", usbDriver.DevicePathName);
               if (usbDriver.DevicePathName.IndexOf(devIdentifiers) > 0)
               {
                   deviceNumber = MemberIndex;
                   devicePath = usbDriver.DevicePathName;

                   usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);

                   length = 0;
                   requiredLength = 0;
                   usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, length);
                   usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);
                   usbDriver.CT_CreateFile(devicePath);

                   IntPtr buffer = Marshal.AllocHGlobal(126);
                   bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, buffer, 126);
                   string str = serialRead ? Marshal.PtrToStringAuto(buffer) : string.Empty;
                   Marshal.FreeHGlobal(buffer);
                   Console.WriteLine(str);
                   // The first enumerated device whose serial equals the argument wins.
                   if (serialRead && str == serial)
                   {
                       foundSerial = true;
                       break;
                   }
                   usbDriver.CT_CloseHandle(usbDriver.HidHandle);
                   Console.WriteLine("Closed file handle");
               }
               MemberIndex++; //increment device index
           }
           setConnectionState(foundSerial);
           return deviceState;
       }

       /// <summary>
       /// Takes the first interface whose path contains vendorID&amp;productID from the
       /// constructor, with no serial check, and leaves it open; the serial is read only to be
       /// printed.
       /// </summary>
       public bool detectDevice()
       {
           deviceNumber = 0;
           devicePath = string.Empty;
           usbDriver.CT_HidGuid();
           usbDriver.CT_SetupDiGetClassDevs();

           bool MyDeviceDetected = false;
           //initialize error check
           int status = -1;

           int MemberIndex = 0;
           int requiredLength = 0;
           int length = 0;

           while (status != 0)
           {
               status = usbDriver.CT_SetupDiEnumDeviceInterfaces(MemberIndex);

               // Call SetupDiGetDeviceInterfaceDetail the 1st time to get the length
               // of the DeviceInterfaceDetailData buffer.
               usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, 0);

               // Call SetupDiGetDeviceInterfaceDetail again to get the DevicePath.
               length = requiredLength;
               usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);

               //--== Check For Device Match ==--;
               string devIdentifiers = vendorID + "&" + productID;
               if (usbDriver.DevicePathName.IndexOf(devIdentifiers) > 0)
               {
                   deviceNumber = MemberIndex;
                   devicePath = usbDriver.DevicePathName;
                   MyDeviceDetected = true;
                   connectedDevice = true;

                   usbDriver.CT_SetupDiEnumDeviceInterfaces(deviceNumber);

                   length = 0;
                   requiredLength = 0;
                   usbDriver.CT_SetupDiGetDeviceInterfaceDetail(ref requiredLength, length);
                   usbDriver.CT_SetupDiGetDeviceInterfaceDetailx(ref requiredLength, length);
                   usbDriver.CT_CreateFile(devicePath);

                   IntPtr buffer = Marshal.AllocHGlobal(126);
                   bool serialRead = usbDriver.CT__HidD_GetSerialNumberString(usbDriver.HidHandle, buffer, 126);

                   string str = serialRead ? Marshal.PtrToStringAuto(buffer) : string.Empty;
                   Marshal.FreeHGlobal(buffer);
                   Console.WriteLine(str);

                   break;
               }
               MemberIndex++; //increment device index
           }
           Console.WriteLine("Device Found: " + MyDeviceDetected + " Device State: " + deviceState + " Result " + status + " Dev Number " + deviceNumber);
           setConnectionState(MyDeviceDetected);
           return deviceState;
       }

       private void setConnectionState(bool state)
       {
           deviceState = state;
       }

       public bool getConnectionState()
       {
           return deviceState;
       }

       //--== Get Data Methods ==--;
       public bool writeData(byte[] bDataToWrite)
       {
           // Stays false when nothing is sent: when deviceState is false, or when the array is
           // empty and the loop never runs.
           bool bUSBWriteFileState = false;
           if (getConnectionState())
           {
               try
               {
                   // Each report carries 64 data bytes after the report ID, and the last report is
                   // padded with zeros. For 70 bytes, the first report holds bytes 0 to 63 and the
                   // second holds bytes 64 to 69 followed by 58 zeros.
                   int iPacketSize = TX_MAX_PKT_SZ;
                   int iCnt = 0;

                   while (iCnt < bDataToWrite.Length)
                   {
                       byte[] buffer = new byte[iPacketSize];
                       buffer[0] = 0x0;

                       for (int i = 1; i < buffer.Length; i++)
                       {
                           if (iCnt < bDataToWrite.Length)
                           {
                               buffer[i] = bDataToWrite[iCnt];
                               iCnt++;
                           }
                           else
                           {
                               buffer[i] = 0x0;
                           }
                       }

                       int tmpNumberOfBytesWritten = 0;
                       // A failed chunk ends the write, so the return value is false.
                       bUSBWriteFileState = usbDriver.CT_WriteFile(usbDriver.HidHandle, ref buffer[0], buffer.Length, ref tmpNumberOfBytesWritten, 0) != 0;
                       if (!bUSBWriteFileState)
                           break;
                   }
               }

               catch (AccessViolationException e)
               {
                   Console.WriteLine("AccessViolationException", e);
                   bUSBWriteFileState = false;
               }
           }
           else
           {
               Console.WriteLine("Not connected");
               bUSBWriteFileState = false;
           }
           return bUSBWriteFileState;
       }
       public byte[] readData(int length, int timeout)
       {
           // Goes straight to the driver, and sendRecieveHID treats a null result as a failed
           // read.
           return usbDriver.CT_ReadFile(length, timeout);
       }

       public byte[] readData(int length)
       {
           return usbDriver.CT_ReadFile(length);
       }

        /// <summary>
        /// Returns 1 when the write succeeded and, if recLength is above zero, the matching read
        /// succeeded too; otherwise it returns -1. A sendCmd of 0 writes nothing and leaves the
        /// result false, so no read is tried either.
        /// </summary>
        public int sendRecieveHID( byte sendCmd, byte[] sendData, UInt16 sendLength, byte recCmd, byte[] recData, UInt16 recLength)
        {
            bool bReturnValue = false;

            // A 64-byte packet laid out as command, length, then up to 62 data bytes, with
            // writeData adding the report ID byte in front. For example, sendCmd 240 with
            // sendLength 0 gives 240, 0 and 62 zeros.
            byte[] sendReport = Enumerable.Repeat((byte)0, MAX_PKT_SZ).ToArray();

            if (sendCmd != 0)
            {
                sendReport[0] = sendCmd;
                sendReport[1] = sendLength > MAX_DATA_SZ ? (byte)MAX_DATA_SZ : (byte)sendLength;

                if (sendLength > 0)
                    Array.Copy(sendData, 0, sendReport, 2, sendLength);

                bReturnValue = writeData(sendReport);
            }

            if ((recLength > 0) && bReturnValue)
            {
                bReturnValue = false;
                sendReport = readData(MAX_PKT_SZ);
                if( sendReport != null )
                {
                    // The reply is checked one position further along than the request layout:
                    // command at index 1, length at 2 and data from 3. Both must match exactly, so
                    // a reply with the right command but a different length is rejected; on a
                    // match, recLength bytes are copied into recData starting at index 0.
                    if ((sendReport[2] == recLength) && (sendReport[1] == recCmd))
                    {
                        Array.Copy(sendReport, 3, recData, 0, recLength);
                        bReturnValue = true;
                    }
                    else
                    {
                        Console.WriteLine("cmd mismatch exp {0} rec {1}", recCmd, sendReport[1]);
                        Console.WriteLine("length mismatch exp {0} rec {1}", recLength, sendReport[2]);
                        bReturnValue = false;
                    }
                }
                else
                {
                    Console.WriteLine("Null read");
                    bReturnValue = false;
                }
            }
            return bReturnValue ? 1 : -1;
        }
   }
}
