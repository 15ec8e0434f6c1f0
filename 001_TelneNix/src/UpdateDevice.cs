/*
 * Flashes a firmware file into a bootloader device from a BackgroundWorker: update erases the
 * chip, rewinds the stream, then sends the file one line at a time, each line ending in a space
 * and an exclamation mark, through the device's HID send-and-receive call. The V1 or V2 command
 * set is chosen by device.commandVersion. Progress goes out as the percentage of file bytes sent,
 * or -1 when a line cannot be read or written. The outcome stays in lastError for getLastError: 0
 * success, 1 no connection, 2 erase failed, 3 bad line or failed last reply, 4 checksum mismatch,
 * 5 too many write failures.
 */
using System;
using System.Linq;

using SwiProLib;

namespace TelneNix
{
    public class UpdateDevice
    {
        BootloaderDevice device;
        System.IO.Stream fileStream = null;
        int lastError = 0;
        int deviceNumber = -1;

        public UpdateDevice(BootloaderDevice dev, int devNum, System.IO.Stream fs)
        {
            deviceNumber = devNum;
            device = dev;
            fileStream = fs;
        }
        public void update(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The device number comes from the worker argument, which must be a boxed int, and is
            // placed in e.Result so the completed event identifies the device whatever the
            // outcome.
            deviceNumber = (int)e.Argument;
            e.Result = deviceNumber;
            if (!device.usbDevice.getConnectionState())
            {
                lastError = 1;
                return;
            }

            // ReportProgress is called below, so sender must be a BackgroundWorker with
            // WorkerReportsProgress set.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            // Progress user state: the device number followed by 0.
            byte[] reportBuffer = new byte[2];
            reportBuffer[0] = (byte)deviceNumber;
            reportBuffer[1] = 0;


            // Each line is read into a buffer of the HID's maximum data size, so a longer line
            // fails with error 3.
            int numBytes = device.usbDevice.getMaxDataSize();
            int verifyCheckSum = 0;
            int numMessages = 0;

            System.Diagnostics.Stopwatch programTimer = new System.Diagnostics.Stopwatch();
            System.Diagnostics.Stopwatch verifyTimer = new System.Diagnostics.Stopwatch();
            programTimer.Reset();
            verifyTimer.Reset();

            programTimer.Start();

            long remainingLength;
            byte[] data = new byte[numBytes];
            byte[] receiveData = new byte[numBytes];

            remainingLength = fileStream.Length;
            Console.WriteLine("file length {0}", fileStream.Length);
            int returnVal=0; 
            //First, erase the chip
            if (device.commandVersion == 1)
            {
                // Erasing expects the call to return 1; commandVersion 1 selects the V1 commands
                // and any other value V2.
                returnVal = device.usbDevice.sendRecieveHID((byte)Commands.V1_ERASE_CHIP, null, 0, (byte)Commands.V1_ERASE_CHIP, receiveData, 1);
            }
            else
            {
                returnVal = device.usbDevice.sendRecieveHID((byte)Commands.V2_ERASE_CHIP, null, 0, (byte)Commands.V2_ERASE_CHIP, receiveData, 1);
            }
            if (returnVal != 1)
            {
                Console.WriteLine("Failed to erase the chip");
                lastError = 2;
                return;
            }

            Console.WriteLine("Erased chip : {0}", returnVal);

            // The stream is rewound so that flashing starts from its first byte.
            if (fileStream.Position != 0)
            {
                fileStream.Seek(0, System.IO.SeekOrigin.Begin);
            }

            //Proceed to flash the chip

            worker.ReportProgress(0, reportBuffer);

            
            int lines = 0;
            int failCount = 0;
            int lineLength = 0;
            while (remainingLength > 0)
            {
                returnVal = 0;
                // A new line is read only after a success; after a failure the same data is sent
                // again.
                if (failCount == 0)
                {
                    lineLength = getNextLine(fileStream, data);
                    if (lineLength <= 0)
                    {
                        Console.WriteLine("Failed to read firmware line");
                        lastError = 3;
                        worker.ReportProgress(-1, reportBuffer);
                        return;
                    }
                }

                if (device.commandVersion == 1)
                {
                    returnVal = device.usbDevice.sendRecieveHID((byte)Commands.V1_FLASH_DATA, data, (ushort)lineLength, (byte)Commands.V1_FLASH_DATA_RET, receiveData, 2);
                }
                else
                {
                    returnVal = device.usbDevice.sendRecieveHID((byte)Commands.V2_FLASH_DATA, data, (ushort)lineLength, (byte)Commands.V2_FLASH_DATA_RET, receiveData, 2);
                }
                Console.WriteLine(" flash data : {0} and {1} ", receiveData[0], receiveData[1]);
                // A write counts as failed when the HID call fails or the reply is not 1, 0.
                if (returnVal != 1 || receiveData[0] != 1 || receiveData[1] != 0)
                {
                    failCount++;
                    Console.WriteLine("Failed to write flash data " + failCount);
                    // The sixth failure in a row on one line aborts with error 5, so each line
                    // gets at most six attempts.
                    if(failCount > 5)
                    {
                        lastError = 5;
                        worker.ReportProgress(-1, reportBuffer);
                        return;
                    }
                }
                else
                {
                    failCount = 0;
                    // Progress is counted in bytes: for a 1000-byte file with 250 bytes sent the
                    // report is 25.
                    remainingLength -= lineLength;
                    lines++;
                    numMessages++;
                    worker.ReportProgress((int)((double)(fileStream.Length - remainingLength) / fileStream.Length * 100.0), reportBuffer);
                }

            }

            Console.WriteLine(lines + " lines read");

            // The status and the four bytes after it come from the last flash reply.
            if (receiveData[0] == 0)
            {
                Console.WriteLine("Failed to write flash");
                lastError = 3;
            }
            else
            {
                worker.ReportProgress(100, reportBuffer);
                Console.WriteLine("Sent {0} messages", numMessages);
                //Determine verify checksum
                long checkRead = ((receiveData[1] << 24) + (receiveData[2] << 16) + (receiveData[3] << 8) + receiveData[4]);
                // The 32-bit value is built from reply bytes 1 to 4, high byte first, so 0, 0, 1,
                // 2 gives 258; a mismatch sets error 4.
                if (checkRead != verifyCheckSum)
                {
                    lastError = 4;
                }
                else
                {
                    programTimer.Stop();
                    Console.WriteLine("Program " + programTimer.ElapsedMilliseconds + " Verify " + verifyTimer.ElapsedMilliseconds);
                    lastError = 0;
                    Console.WriteLine("done..");
                    // The stream is closed only on success; on any error it stays open.
                    fileStream.Close();
                }
            }
        }
        /// <summary>
        /// Reads a line from the file.  It continues to read until it finds the " !" that ends a line.
        /// </summary>
        /// <param name="fileStream"></param>
        /// <param name="dataArray"></param>
        /// <returns></returns>


        static public int getNextLine(System.IO.Stream fileStream, byte[] dataArray)
        {
            // Bytes are stored as read, and after each one the last two are tested for a space
            // followed by an exclamation mark, from index 2 on; the line AB followed by a space
            // and the mark returns 4, terminator included.
            bool lineGood = false;
            int recordLength = 0;
            while (!lineGood)
            {
                // A full buffer before a terminator gives -1, which update reports as error 3.
                if (recordLength >= dataArray.Length)
                {
                    return -1;
                }

                int value = fileStream.ReadByte();
                if (value < 0)
                {
                    // At end of stream the bytes read so far are returned, 0 if there are none.
                    return recordLength;
                }

                dataArray[recordLength] = (byte)value;
                if (recordLength >= 2)
                {
                    if (dataArray[recordLength - 1] == ' ' && dataArray[recordLength] == '!')
                    {
                        lineGood = true;

                    }
                }
                recordLength++;

            }

            return recordLength;
            
        }

        static public byte[] decryptLine(byte[] line)
        {
            Int32 i;
            int j = 0;
            for (i = 0; i < line.Length; i++)
            {
                // Works in place and returns the same array; the byte cast wraps the subtraction
                // modulo 256, so 0x20 at index 2 becomes 0x0E.
                line[i] = (byte)(line[i] - 0x10 - i - (j % 0x6B));
            }
            return line;
        }
        public int getLastError()
        {
            return lastError;
        }
    }
}
