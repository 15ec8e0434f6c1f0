/*
 * Enumerates USB HID bootloader devices that match a fixed VID/PID, asks each one for its command
 * version and version information, and flashes a firmware file to all of them in parallel. The
 * constructor builds deviceList, and deviceChange reconciles that list with a fresh enumeration by
 * uid. updateParrallelDevices starts one BackgroundWorker per device, each running
 * UpdateDevice.update on its own FileStream. flashCompleted collects each result, refreshes that
 * device's versions, optionally sends the run command, and fires the flash-complete callback once
 * no worker is busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using USB_HID;

namespace SelriNor
{
    public class Bootloader
    {
        /// <summary>
        /// Only devices matching this VID/PID pair are enumerated and opened.
        /// </summary>
        const string btldrVid = "vid_1234";
        const string btldrPid = "pid_0006";

        /// <summary>
        /// The signature matches ProgressChangedEventHandler, so a handler can be attached directly
        /// to a worker's ProgressChanged event.
        /// </summary>
        public delegate void ProgressUpdater(object sender, ProgressChangedEventArgs e);
        public delegate void FlashComplete();
        
        private ProgressUpdater progressFunc = null;
        private FlashComplete flashCompleteFunc = null;
        
        private List<BootloaderDevice> deviceList;
        /// <summary>
        /// Filled in reverse device order by updateParrallelDevices, so entry k belongs to device
        /// Count-1-k. It is set to null once every worker has finished.
        /// </summary>
        private List<BootloaderUpdateDevice> workerList;
        
        /// <summary>
        /// Copied from the updateParrallelDevices argument and read in flashCompleted to decide
        /// whether to send the run command.
        /// </summary>
        private bool runAfterUpdate = false;
        
        /// <summary>
        /// Chains to the parameterless constructor, so devices are enumerated before the progress
        /// handler is stored.
        /// </summary>
        public Bootloader(ProgressUpdater func) : this()
        {
            progressFunc = func;
        }

        public Bootloader()
        {
            List<int> indexList = new List<int>();
            List<string> uidList = new List<string>();

            // Fills indexList and uidList in parallel, one entry per matching device, and returns
            // the count.
            int count = USBHID.getDeviceList(btldrVid, btldrPid, indexList, uidList);

            Console.WriteLine("Bootloader: Found " + count + " devices");
            deviceList = new List<BootloaderDevice>(count);

            for (int i = 0; i < count; i++)
            {
                BootloaderDevice device = new BootloaderDevice();
                device.usbDevice = new USBHID(btldrVid, btldrPid, indexList[i]);
                // The command version must be read first, because getVersions picks V1 or V2
                // commands from it.
                device.commandVersion = getCommandVersion(device);
                device.descSerialNumber = device.usbDevice.getSerialNumber();

                // The private getVersions fills slot 0 with the hardware revision, 1 with the
                // bootloader version, 2 with the firmware version, 3 with the product name and 4
                // with the serial number.
                String[] versions = new String[5];
                getVersions(device, versions);
                device.btldrVer = versions[1];
                device.firmVer = versions[2];
                device.hwRev = versions[0];
                device.productName = versions[3];
                device.devSerial = versions[4];
                deviceList.Add(device);
            }
        }
        public void setFlashCompleteCallback(FlashComplete func)
        {
            flashCompleteFunc = func;
        }
        /// <summary>
        /// Re-enumerates the devices and makes deviceList match. Entries whose uid is gone are
        /// dropped, matched ones keep their place, and new enumeration entries are opened and
        /// appended. Returns true if anything was added or removed. Example: list uids A,B and
        /// enumeration B,C remove A, keep B and add C.
        /// </summary>
        public bool deviceChange()
        {
            List<int> indexList = new List<int>();
            List<string> uidList = new List<string>();
            int count = 0;
            bool update = false;

            count = USBHID.getDeviceList(btldrVid, btldrPid, indexList, uidList);

            // Walking backwards keeps RemoveAt(i) from shifting entries not yet visited.
            for (int i = deviceList.Count - 1; i >= 0; i--)
            {
                if (uidList.Contains(deviceList[i].usbDevice.uid))     // Device already added at correct position
                {
                    // The index entry is removed before the uid so that IndexOf still points at
                    // the matching position. After the loop, indexList holds only new devices.
                    indexList.RemoveAt(uidList.IndexOf(deviceList[i].usbDevice.uid));
                    uidList.Remove(deviceList[i].usbDevice.uid);
                }
                else                                                        // Device needs to be removed
                {
                    Console.WriteLine(deviceList[i].usbDevice.uid + " removed");
                    update = true;
                    deviceList.RemoveAt(i);
                }
            }

            Console.WriteLine("{0} devices remaining to search through", indexList.Count);
            if (indexList.Count > 0)
            {
                foreach (int index in indexList)
                {
                    Console.WriteLine("New device found");
                    BootloaderDevice device = new BootloaderDevice();
                    update = true;
                    device.usbDevice = new USBHID(btldrVid, btldrPid, index);
                    device.commandVersion = getCommandVersion(device);
                    device.descSerialNumber = device.usbDevice.getSerialNumber();

                    String[] versions = new String[5];
                    getVersions(device, versions);
                    device.btldrVer = versions[1];
                    device.firmVer = versions[2];
                    device.hwRev = versions[0];
                    device.productName = versions[3];
                    device.devSerial = versions[4];

                    deviceList.Add(device);
                }
            }

            return update;
        }
        public int getNumOfDevices()
        {
            return deviceList.Count;
        }
        /// <summary>
        /// Copies one device's cached strings in a different order from the private overload:
        /// product name, hardware revision, bootloader version, firmware version, serial. Returns 1
        /// for an array shorter than 5, 2 for a device number past the end, and 0 on success.
        /// Negative numbers are not checked and throw from the list indexer.
        /// </summary>
        public ushort getVersions(int devNum, string[] versions)
        {
            if (versions.Length < 5)
            {
                return 1;
            }

            if (devNum >= deviceList.Count)
            {
                return 2;
            }

            versions[0] = deviceList[devNum].productName;
            versions[1] = deviceList[devNum].hwRev;
            versions[2] = deviceList[devNum].btldrVer;
            versions[3] = deviceList[devNum].firmVer;
            versions[4] = deviceList[devNum].devSerial;
            return 0;
        }
        /// <summary>
        /// There is no range check; an invalid index throws ArgumentOutOfRangeException from the
        /// list.
        /// </summary>
        public string getDescSn(int dev)
        {
            return deviceList[dev].descSerialNumber;
        }
        /// <summary>
        /// Returns 1 for a null array and 2 for one shorter than 5. Otherwise it queries the device
        /// and returns 0 without checking the reply codes.
        /// </summary>
        private ushort getVersions(BootloaderDevice updateDevice, String[] versions)
        {
            byte[] versionsArray = new byte[16];

            if (versions == null)
            {
                return 1;
            }
            if (versions.Length < 5)
            {
                return 2;
            }

            if (updateDevice.commandVersion == 1)
            {
                updateDevice.usbDevice.sendRecieveHID((byte)Commands.V1_GET_VERSIONS, null, 0, (byte)Commands.V1_GET_VERSIONS, versionsArray, (ushort)versionsArray.Length);
            }
            else
            {
                updateDevice.usbDevice.sendRecieveHID((byte)Commands.V2_GET_VERSIONS, null, 0, (byte)Commands.V2_GET_VERSIONS, versionsArray, (ushort)versionsArray.Length);
            }
            // Bytes 0–1 give the hardware revision and bytes 2–4 the bootloader version, each as
            // two-digit fields; for example, bytes 1, 2, 3 format as 01.02.03.
            versions[0] = String.Format("{0:00}.{1:00}", versionsArray[0], versionsArray[1]);
            versions[1] = String.Format("{0:00}.{1:00}.{2:00}", versionsArray[2], versionsArray[3], versionsArray[4]);
            versions[2] = String.Format("{0:00}.{1:00}.{2:00}", versionsArray[13], versionsArray[14], versionsArray[15]);
            // Bytes 5–12 are taken as one character each, giving an eight-character product name.
            versions[3] = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}", Convert.ToChar(versionsArray[5]), Convert.ToChar(versionsArray[6]), Convert.ToChar(versionsArray[7]), Convert.ToChar(versionsArray[8]), Convert.ToChar(versionsArray[9]), Convert.ToChar(versionsArray[10]), Convert.ToChar(versionsArray[11]), Convert.ToChar(versionsArray[12]));

            byte[] serialNumberArray = new byte[16];
            if (updateDevice.commandVersion == 1)
            {
                updateDevice.usbDevice.sendRecieveHID((byte)Commands.V1_GET_SERIAL_NUMBER, null, 0, (byte)Commands.V1_GET_SERIAL_NUMBER_REPLY, serialNumberArray, (ushort)serialNumberArray.Length);
            }
            else
            {
                updateDevice.usbDevice.sendRecieveHID((byte)Commands.V2_GET_SERIAL_NUMBER, null, 0, (byte)Commands.V2_GET_SERIAL_NUMBER_REPLY, serialNumberArray, (ushort)serialNumberArray.Length);
            }
            // Each of the 16 serial bytes becomes two uppercase hex digits, 32 characters in
            // total.
            versions[4] = String.Format("{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}{6:X02}{7:X02}{8:X02}{9:X02}{10:X02}{11:X02}{12:X02}{13:X02}{14:X02}{15:X02}", serialNumberArray[0], serialNumberArray[1], serialNumberArray[2], serialNumberArray[3], serialNumberArray[4], serialNumberArray[5], serialNumberArray[6], serialNumberArray[7], serialNumberArray[8], serialNumberArray[9], serialNumberArray[10], serialNumberArray[11], serialNumberArray[12], serialNumberArray[13], serialNumberArray[14], serialNumberArray[15]);

            return 0;
        }
        /// <summary>
        /// Chooses V1 or V2 command codes for a device from its bootloader version.
        /// </summary>
        private ushort getCommandVersion(BootloaderDevice updateDevice)
        {
            byte[] btldrVerArray = new byte[16];
            int err;
            uint btldrVersion;
            ushort commandVersion = 0;

            // The V2 request is sent first. When it returns 0, a V1 request follows and its reply
            // overwrites the buffer.
            err = updateDevice.usbDevice.sendRecieveHID((byte)Commands.V2_GET_VERSIONS, null, 0, (byte)Commands.V2_GET_VERSIONS, btldrVerArray, (ushort)btldrVerArray.Length);
            if (err == 0)
            {
                err = updateDevice.usbDevice.sendRecieveHID((byte)Commands.V1_GET_VERSIONS, null, 0, (byte)Commands.V1_GET_VERSIONS, btldrVerArray, (ushort)btldrVerArray.Length);
            }

            // Bytes 2–4 pack into one number with the first in the top byte. For example, 1, 1, 0
            // gives 0x010100, which is below 0x010101 and selects version 1, while 1, 1, 1 selects
            // version 2.
            btldrVersion = (uint)((btldrVerArray[2] << 16) + (btldrVerArray[3] << 8) + btldrVerArray[4]);
            Console.WriteLine("Command version: bootloader version is " + btldrVersion);
            if (btldrVersion < 0x010101)
            {
                Console.WriteLine("Command version: using command version 1");
                commandVersion = 1;
            }
            else
            {
                Console.WriteLine("Command version: using command version 2");
                commandVersion = 2;
            }
            return commandVersion;
        }
        /// <summary>
        /// Starts one background worker per device, each with its own FileStream on the same file
        /// so the workers read independently. It uses the constructor's progress handler when one
        /// was given, otherwise the console one. It returns at once; results arrive through
        /// flashCompleted.
        /// </summary>
        public void updateParrallelDevices(string filePath, bool runAfterUpdate)
        {
            ProgressUpdater progressHandler;
            if (progressFunc != null)
            {
                progressHandler = progressFunc;
            }
            else
            {
                progressHandler = progressUpdate;
            }
            this.runAfterUpdate = runAfterUpdate;
            workerList = new List<BootloaderUpdateDevice>(deviceList.Count);

            for (int i = deviceList.Count - 1; i >= 0; i--)
            {
                Stream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                UpdateDevice updateDevice = new UpdateDevice(deviceList[i], i, fs);
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerReportsProgress = true;
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += new DoWorkEventHandler(updateDevice.update);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(flashCompleted);
                worker.ProgressChanged += new ProgressChangedEventHandler(progressHandler);

                // The device index is passed as the worker argument, and UpdateDevice.update reads
                // it back as its device number and progress tag.
                worker.RunWorkerAsync(i);

                BootloaderUpdateDevice bootloaderDevice = new BootloaderUpdateDevice();
                bootloaderDevice.updateDevice = updateDevice;
                bootloaderDevice.worker = worker;
                workerList.Add(bootloaderDevice);
            }
        }

        /// <summary>
        /// UserState is the two-byte array built in UpdateDevice.update: the device number, then 0
        /// for download or any other value for verify.
        /// </summary>
        public void progressUpdate(object sender, ProgressChangedEventArgs e)
        {
            byte[] array = (byte[])e.UserState;
            Console.WriteLine("Default: Dev " + array[0] + ": " + e.ProgressPercentage + "% for " + (array[1] == 0 ? "download" : "verify"));
        }

        private void flashCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            int err;
            // Maps the worker's list position back to its device. With three devices,
            // workerList[0] is device 2, so FindIndex 0 gives devNum 2, and the next line uses the
            // same position to reach that worker's UpdateDevice.
            int devNum = workerList.Count - 1 - workerList.FindIndex(w => w.worker == sender);
            err = workerList[workerList.Count - 1 - devNum].updateDevice.getLastError();
            Console.WriteLine("Dev " + devNum + " done. Status " + err);
            // A nonzero UpdateDevice error code or an exception thrown in the worker both count as
            // failure, and the device is then neither re-read nor run.
            if (err != 0 || e.Error != null)
            {
                Console.WriteLine("FlashComplete: Failed");
            }
            else
            {
                // After a good flash, the four version fields are re-read from the device; the
                // serial string is left unchanged.
                String[] versions = new String[5];
                getVersions(deviceList[devNum], versions);
                BootloaderDevice device = deviceList[devNum];
                device.btldrVer = versions[1];
                device.firmVer = versions[2];
                device.hwRev = versions[0];
                device.productName = versions[3];
                deviceList[devNum] = device;
                Console.WriteLine(deviceList[devNum].productName);

                if (runAfterUpdate)
                {
                    Console.WriteLine("Running device " + devNum);
                    runDevice(devNum);
                }
                else
                {
                    Console.WriteLine("Not running device " + devNum);
                }
            }

            // The flash-complete callback fires only when no worker in the list is still busy, and
            // the list is then set to null.
            if (workerList.Count > 0)
            {
                Boolean complete = true;
                for (int i = 0; i < workerList.Count; i++)
                {
                    if (workerList[i].worker.IsBusy)
                    {
                        complete = false;
                        break;
                    }
                }
                if (complete)
                {
                    workerList = null;
                    Console.WriteLine("Flashing completed");
                    if (flashCompleteFunc != null)
                    {
                        flashCompleteFunc();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the run-application command in the device's command version and logs the first
        /// reply byte; devNum is not range-checked.
        /// </summary>
        public void runDevice(int devNum)
        {
            byte[] runArray = new byte[1];

            if (deviceList[devNum].commandVersion == 1)
            {
                deviceList[devNum].usbDevice.sendRecieveHID((byte)Commands.V1_RUN_APP, null, 0, (byte)Commands.V1_RUN_APP, runArray, 1);
            }
            else
            {
                deviceList[devNum].usbDevice.sendRecieveHID((byte)Commands.V2_RUN_APP, null, 0, (byte)Commands.V2_RUN_APP, runArray, 1);
            }
            Console.WriteLine(string.Format("Run device {0}: {1}", devNum, runArray[0]));
        }

        /// <summary>
        /// Reads the file's first line and undoes the byte transform. The stream is rewound both
        /// before and after, so callers can read it again from the start.
        /// </summary>
        public string[] getFileInfo(Stream fileStream)
        {
            byte[] dataArray = new byte[64];

            fileStream.Seek(0, SeekOrigin.Begin);
            int length = UpdateDevice.getNextLine(fileStream, dataArray);
            UpdateDevice.decryptLine(dataArray);
            fileStream.Seek(0, SeekOrigin.Begin);

            // A header line starts with '%'. The slice drops that byte and the last two, which are
            // the 0x20 0x21 terminator when getNextLine found one, then splits the rest on commas.
            // For example, a 10-byte line yields 7 characters taken from index 1. Any other first
            // line returns null.
            if (dataArray[0] == '%' && length >= 3)
            {
                string firstLine = Encoding.Default.GetString(dataArray, 1, length - 1 - 2);

                String[] array = firstLine.Split(',');
                foreach (String val in array)
                {
                    Console.WriteLine(val);
                }
                return array;
            }
            else
            {
                return null;
            }

        }
    }

}
