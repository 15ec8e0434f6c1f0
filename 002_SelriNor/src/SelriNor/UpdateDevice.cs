/*
 * Flashes one bootloader device from a firmware file on a BackgroundWorker thread and records the
 * outcome as an integer error code. update erases the chip, then sends the file in
 * terminator-delimited chunks read by getNextLine. Along the way it retries failed sends and
 * reports percent progress, and at the end it checks the last reply's status byte and checksum.
 * getNextLine and decryptLine are static, so Bootloader can also use them to read a file's header
 * line.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;

namespace SelriNor
{
    public class UpdateDevice
    {
        BootloaderDevice device;
        Stream fileStream = null;
        /// <summary>
        /// 0 on success. update sets 1 when the device is disconnected, 2 when erase fails, 3 when
        /// the last flash reply reports failure, 4 on a checksum mismatch and 5 after too many
        /// failed sends.
        /// </summary>
        int lastError = 0;
        int deviceNumber = -1;

        public UpdateDevice(BootloaderDevice dev, int devNum, Stream fs)
        {
            deviceNumber = devNum;
            device = dev;
            fileStream = fs;
        }

        /// <summary>
        /// This is the DoWork handler. The worker argument must be the boxed device index, and it
        /// is also set as the result.
        /// </summary>
        public void update(object sender, DoWorkEventArgs e)
        {
            deviceNumber = (int)e.Argument;
            e.Result = deviceNumber;

            if (!device.usbDevice.getConnectionState())
            {
                lastError = 1;
            }
            else
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                // Sent as UserState with every progress report: the device number, then phase 0,
                // which the default handler prints as download.
                byte[] progressState = new byte[2];
                progressState[0] = (byte)deviceNumber;
                progressState[1] = 0x00;

                int maxDataSize = device.usbDevice.getMaxDataSize();
                UInt32 actualChecksum = 0;
                int sendCounter = 0;
                Stopwatch stopWatch = new Stopwatch();
                Stopwatch verifyStopWatch = new Stopwatch();
                stopWatch.Reset();
                verifyStopWatch.Reset();
                stopWatch.Start();
                byte[] sendArray = new byte[maxDataSize];
                byte[] receiveArray = new byte[maxDataSize];
                long length = fileStream.Length;
                Console.WriteLine("file length {0}", fileStream.Length);
                if (device.commandVersion == 1)
                {
                    device.usbDevice.sendRecieveHID((byte)Commands.V1_ERASE_CHIP, null, 0, (byte)Commands.V1_ERASE_CHIP, receiveArray, 1);
                }
                else
                {
                    device.usbDevice.sendRecieveHID((byte)Commands.V2_ERASE_CHIP, null, 0, (byte)Commands.V2_ERASE_CHIP, receiveArray, 1);
                }
                // A nonzero first reply byte is treated as a failed erase, and nothing is written.
                if (receiveArray[0] > 0)
                {
                    Console.WriteLine("Failed to erase the chip");

                    lastError = 2;
                }
                else
                {
                    Console.WriteLine("Erased chip");
                    fileStream.Seek(0, SeekOrigin.Begin);
                    worker.ReportProgress(0, progressState);
                    int lineCounter = 0;

                    int retryCount = 0;
                    int sendLength = 0;
                    while (length > 0)
                    {
                        // A new chunk is read only after the previous one succeeded, so a retry
                        // resends the same bytes.
                        if (retryCount == 0)
                        {
                            sendLength = getNextLine(fileStream, sendArray);
                        }

                        int err;
                        if (device.commandVersion == 1)
                        {
                            err = device.usbDevice.sendRecieveHID((byte)Commands.V1_FLASH_DATA, sendArray, (ushort)sendLength, (byte)Commands.V1_FLASH_DATA_RET, receiveArray, 2);
                        }
                        else
                        {
                            err = device.usbDevice.sendRecieveHID((byte)Commands.V2_FLASH_DATA, sendArray, (ushort)sendLength, (byte)Commands.V2_FLASH_DATA_RET, receiveArray, 2);
                        }
                        if (err < 0)
                        {
                            retryCount++;
                            Console.WriteLine("Failed to write flash data " + retryCount);
                            // Six failed attempts in a row on one chunk end the update with error
                            // 5 and a progress report of -1.
                            if (retryCount > 5)
                            {
                                lastError = 5;
                                worker.ReportProgress(-1, progressState);
                                return;
                            }
                            continue;
                        }
                        else
                        {
                            retryCount = 0;
                            // The remaining length drops by the chunk size, so progress is bytes
                            // sent over file length; 250 of 1000 bytes reports 25%.
                            length -= sendLength;

                            lineCounter++;
                            sendCounter++;
                            worker.ReportProgress((int)((double)(fileStream.Length - length) / fileStream.Length * 100), progressState);
                        }
                    }
                    Console.WriteLine(lineCounter + " lines read");

                    // Only the reply to the last chunk is checked: a zero first byte gives error
                    // 3.
                    if (receiveArray[0] == 0)
                    {
                        Console.WriteLine("Failed to write flash");
                        lastError = 3;
                        return;
                    }
                    else
                    {
                        worker.ReportProgress(100, progressState);
                    }

                    Console.WriteLine("Sent {0} messages", sendCounter);

                    // Bytes 1–4 of that reply form a big-endian 32-bit checksum, which is compared
                    // with actualChecksum.
                    UInt32 receivedChecksum = (UInt32)((receiveArray[1] << 24) + (receiveArray[2] << 16) + (receiveArray[3] << 8) + receiveArray[4]);

                    if (receivedChecksum != actualChecksum)
                    {
                        lastError = 4;
                        return;
                    }
                    else
                    {
                        stopWatch.Stop();
                        Console.WriteLine("Program " + stopWatch.ElapsedMilliseconds + " Verify " + verifyStopWatch.ElapsedMilliseconds);

                        lastError = 0;
                        Console.WriteLine("done..");
                        fileStream.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Reads bytes until the buffer is full, the stream ends, or a 0x20 byte followed by 0x21
        /// is read, and returns the count including that pair. The pair is matched only when the
        /// 0x21 lands at index 2 or later; for example, 'ab' then 0x20 0x21 returns 4. At end of
        /// stream it returns 0.
        /// </summary>
        public static int getNextLine(Stream fileStream, byte[] dataArray)
        {
            Boolean endFound = false;
            int sendLength = 0;
            while (!endFound && sendLength < dataArray.Length)
            {
                int value = fileStream.ReadByte();
                if (value < 0)
                {
                    break;
                }
                dataArray[sendLength] = (byte)value;
                if (sendLength > 1)
                {
                    if (dataArray[sendLength - 1] == 0x20 && dataArray[sendLength] == 0x21)
                    {
                        endFound = true;
                    }
                }
                sendLength++;
            }
            return sendLength;
        }

        /// <summary>
        /// Transforms the whole array in place and also returns it. Each byte at index i is lowered
        /// by 16 + i plus rcrEven % 107, wrapping modulo 256 through the byte cast. Example: 48 at
        /// index 2 becomes 30, and 5 at index 0 becomes 245.
        /// </summary>
        public static byte[] decryptLine(byte[] line)
        {
            int rcrEven = 0;
            for (int i = 0; i < line.Length; i++)
            {
                line[i] = (byte)(line[i] - 16 - i - (rcrEven % 107));
            }
            return line;
        }

        public int getLastError()
        {
            return lastError;
        }

        /// <summary>
        /// Sends the same run command as Bootloader.runDevice for this object's device; the reply
        /// byte is read but not checked.
        /// </summary>
        public void runApplication()
        {
            byte[] run = new byte[1];
            if (device.commandVersion == 1)
            {
                device.usbDevice.sendRecieveHID((byte)Commands.V1_RUN_APP, null, 0, (byte)Commands.V1_RUN_APP, run, 1);
            }
            else
            {
                device.usbDevice.sendRecieveHID((byte)Commands.V2_RUN_APP, null, 0, (byte)Commands.V2_RUN_APP, run, 1);
            }
            Console.WriteLine("Jumped to application");
        }
    }
}
