using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using USB_HID1;

namespace TelneNix
{
	internal class Bootloader
    {
		public delegate void FlashComplete();
        public delegate void ProgressUpdater(object sender, ProgressChangedEventArgs e);


        private ProgressUpdater progressFunc = null;
        private FlashComplete flashCompleteFunc = null;

        const string btldrVid = "vid_1234";
		const string btldrPid = "pid_0006";
		private List<BootloaderDevice> deviceList;
		private List<BootloaderUpdateDevice> workerList;

		byte[] recMsgBuf;
		volatile ushort recMsgCount = 0;

		BackgroundWorker bgWorker;

		private bool runAfterUpdate = false;

		USBHID usbConn;
		BootloaderDevice BootloaderDev;
		Stream fileStream = null;

		private int	lastError = 0;

		/// <summary>
		/// The chained constructor runs device detection first, then stores the callback.
		/// </summary>
		public Bootloader (ProgressUpdater func) :this () {
            this.progressFunc = func;
        }

		/// <summary>
		/// Calls detect device to find the device.
		/// </summary>
        public Bootloader()
		{
            BootloaderDev = new BootloaderDevice();
			usbConn = new USBHID(btldrVid, btldrPid);
			usbConn.detectDevice();
			if (usbConn.getConnectionState ())	{
				System.Console.WriteLine("Bootloader device connected");
                BootloaderDev.usbDevice = usbConn;
			} else {
				System.Console.WriteLine("Bootloader device not connected");
                BootloaderDev.usbDevice = null;

            }
        }
		/// <summary>
		/// Repeats detection and refreshes BootloaderDev.usbDevice, which is null whenever no
		/// device is found.
		/// </summary>
		public bool deviceChange() {
			usbConn.detectDevice();
			if (usbConn.getConnectionState()) {
				System.Console.WriteLine("Bootloader device connected");
				BootloaderDev.usbDevice = usbConn;
			} else {
				System.Console.WriteLine("Bootloader device not connected");
				BootloaderDev.usbDevice = null;

			}
			return (usbConn.getConnectionState());

		}
        public void setFlashCompleteCallback(FlashComplete func)
        {
            this.flashCompleteFunc = func;
        }
        public void setFlashProgressCallback(ProgressUpdater func)
        {
            this.progressFunc = func;
        }

        public bool isDeviceConnected() {
			return usbConn.getConnectionState();
		}

		/// <summary>
		/// Gets the device serial number
		/// </summary>
		/// <returns>The sn.</returns>
		/// <param name="dev">Dev.</param>

		public string getDescSn(int dev) {
			return BootloaderDev.descSerialNumber;
		}
        /// <summary>
        /// Opens the firmware file here. flashCompleted closes it, whatever the update's result.
        /// The console progressUpdate is used when no progress callback has been set.
        /// </summary>
        public void updateDevice(string filePath, bool runAfterUpdate)
        {
            ProgressUpdater progressFunc;

            if (this.progressFunc != null)
            {
                progressFunc = this.progressFunc;
            }
            else
            {
                progressFunc = progressUpdate;
            }


            this.runAfterUpdate = runAfterUpdate;

			// start the update of the device.
			fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			BackgroundWorker worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += new DoWorkEventHandler(update);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(flashCompleted);

            worker.ProgressChanged += new ProgressChangedEventHandler(progressFunc);
			worker.RunWorkerAsync(0);
		}
        public void progressUpdate(object sender, ProgressChangedEventArgs e)
        {
            byte[] param = (byte[])e.UserState;
            System.Console.WriteLine("Default: Dev " + param[0] + ": " + e.ProgressPercentage + "% for " + ((param[1] == 0) ? "download" : "verify"));

        }
		/// <summary>
		/// Starts the device only when the update ended with lastError 0 and runAfterUpdate was
		/// set; an update that threw counts as failed (3). The completion callback is called in
		/// every case.
		/// </summary>
		private void flashCompleted(object sender, RunWorkerCompletedEventArgs e)
		{

            int devNum = 0;
            fileStream.Close();
            if (e.Error != null && this.lastError == 0)
            {
                this.lastError = 3;
            }



            System.Console.WriteLine("Dev " + devNum + " done. Status " + lastError);

            if (lastError != 0)
			{
				System.Console.WriteLine("FlashComplete: Failed");
			}
			else
			{



                if (runAfterUpdate)
				{
					System.Console.WriteLine("Running device " + devNum);
					runDevice(devNum);

				}
				else
				{
					System.Console.WriteLine("Not running device " + devNum);

				}
            }
            System.Console.WriteLine("Flashing completed");
            if (flashCompleteFunc != null)
            {
                flashCompleteFunc();
            }

        }


		// Run the device
		public void runDevice(int devNum)
		{
			System.Console.WriteLine("In runDevice.......");

			byte[] returnData = new byte[64];

			StartBackgroundWorkerThread();
			if (BootloaderDev.commandVersion == 1)
			{
				sendReceive((int)Commands.V1_RUN_APP, null, 0, returnData);
			}
			else
			{
				sendReceive((int)Commands.V2_RUN_APP, null, 0, returnData);
			}

			System.Console.WriteLine(String.Format("Run device {0}", returnData[2]));
			System.Console.WriteLine("==============================================================================================================================================================");
			System.Console.WriteLine("==============================================================================================================================================================");
		}




		// get the info about a file as a comma delimited string
		public String[] getFileInfo(string fileName)
		{
			Stream inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			String[] parse = null;
			try
			{
				if (inputStream != null)
				{
					parse = getFileInfo(inputStream);

				}
			}
			catch (Exception e)
			{
				System.Console.WriteLine("GetFileInfo: File Exception " + e.ToString());

			}
			finally
			{
				inputStream.Close();
			}

			return parse;




		}


		/// <summary>
		/// Gets the file info from the firmware file
		/// </summary>

		public String[] getFileInfo(Stream fileStream)
		{

			byte[] infoData = new byte[64];



					/* the returned record in decoded ascii, the maximum length is 64 bytes. */ 

		fileStream.Seek(0, SeekOrigin.Begin);

			
				int dataLength = UpdateDevice.getNextLine(fileStream, infoData);
				
					UpdateDevice.decryptLine(infoData);
				
				// Rewinds so that a later read of the same stream starts at the first line again.
				fileStream.Seek(0, SeekOrigin.Begin);

				
				
				// Parse firmware file information.
				if (infoData[0] == '%')
				{

					
			/* parse the info line into indiviual strings based on commas */

			string line = System.Text.Encoding.Default.GetString(infoData, 1, dataLength - 1 - 2);
					var strings = line.Split(',');
					
					
					
					foreach (string st in strings)
					{
						System.Console.WriteLine(st);
					}
					
					return strings;
				}
			
			
			{

				return null;	// failure.
				
			}

			
		}		

        // Start the worker thread
        // This thread should only return when the device is found, or when the backgroundworker is cancelled.
        public void StartBackgroundWorkerThread(int timeout)
		{
			recMsgBuf = new byte[65];
			recMsgCount = 0;

			bgWorker = new BackgroundWorker();
			bgWorker.DoWork += new DoWorkEventHandler(ReceiveThread);
			bgWorker.RunWorkerAsync(timeout);

		}

		public void StartBackgroundWorkerThread()
		{
			StartBackgroundWorkerThread(500);
		}


		/// <summary>
		/// Performs a single read per start. A message sets recMsgCount to 1 and a timeout sets it
		/// to 255; sendReceive spins until one of these appears.
		/// </summary>
		private void ReceiveThread(object sender, DoWorkEventArgs e)
		{
			// Extract the argument.
			int maxTimeout = (int)e.Argument;
			recMsgCount = 0;	// no messages yet.

			byte[] returnData;

			while (true)
			{

				returnData = usbConn.readData(64, maxTimeout);
				if (returnData != null)	{

					// Skips byte 0 of the read and keeps the next 64 bytes, so returnData[0] is
					// the second byte received.
					Array.Copy(returnData, 1, recMsgBuf, 0, 64);
					recMsgCount = 1;

					break;
				}
				else
				{
					recMsgCount = 255;	// no message, timeout.
					break;
				}


			}


		}

        /// <summary>
        /// Sends a two-byte header (message type, data length) followed by the data, then waits for
        /// the reply collected by ReceiveThread. StartBackgroundWorkerThread must be called just
        /// before this, because it resets recMsgCount to 0; if no receive thread is running, the
        /// wait below never ends. On a timeout returnData is cleared to zeros.
        /// </summary>
        private void sendReceive(int outMsgType, byte[] outMsg, int outLength, byte[] returnData)
        {
            // if the out message is 0, then there's nothing to send.
            if (outMsgType != 0)
            {

                byte[] writeBuf = new byte[2 + outLength];	// add the header and the data length.

                // Send the header
                writeBuf[0] = (byte)outMsgType;
                // The length is cast to a byte, so only lengths up to 255 survive in the header.
                // Callers here send at most 64 bytes.
                writeBuf[1] = (byte)outLength;

                // Copy the outgoing data into the buffer.
                if (outLength > 0)
                    Array.Copy(outMsg, 0, writeBuf, 2, outLength);

                // Write it out.
                usbConn.writeData(writeBuf);

            }
            if (returnData != null)
            {
                byte[] originalArray = Enumerable.Repeat((byte)0x00, 64).ToArray();

                // block until data is received
                System.Threading.SpinWait.SpinUntil(() => recMsgCount != 0);
                // On a timeout (recMsgCount 255), returnData gets the zeros of originalArray, so no
                // earlier reply is taken for this one.
                if (recMsgCount == 1)	// received something rather than a timeout, amd
                {
                    for (int i = 0; i < returnData.Length; i++) returnData[i] = recMsgBuf[i];
                }
                else
                {
                    for (int i = 0; i < returnData.Length; i++) returnData[i] = originalArray[i];
                }


            }

        }






        // Update one device
        // send the info for flashing
        // read the file
        // read the return message
        // if any error, abort flashing the chip
        public void update(object sender, DoWorkEventArgs e)
        {

            if (BootloaderDev.usbDevice == null || !BootloaderDev.usbDevice.getConnectionState())
            {
                lastError = 1;
                return;
            }


            // There can be some delay when writing data to flash.
            // A progress method in the GUI shows the downloaded percent of the data.

            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] returnData = new byte[64];

            byte[] progressParam = new byte[2];

            progressParam[0] = 0; progressParam[1] = 0;


            int linecount = 0;
            int repeatcount = 0;

            Stopwatch sw = new Stopwatch();
            Stopwatch swv = new Stopwatch();

            sw.Reset();
            swv.Reset();
            sw.Start();

            long fileLength;

            byte[] writebuff = new byte[64];


            fileLength = fileStream.Length;
            System.Console.WriteLine("FirmwareUpdate: file length {0}", fileStream.Length);



            // Send out an erase flash memory command.
            if (BootloaderDev.commandVersion == 1)
            {
                // The erase is given 5000 ms instead of the default 500 ms.
                StartBackgroundWorkerThread(5000);
                sendReceive((int)Commands.V1_ERASE_CHIP, null, 0, returnData);
            }
            else
            {
                StartBackgroundWorkerThread(5000);		// allow 5 seconds for chip erase.
                sendReceive((int)Commands.V2_ERASE_CHIP, null, 0, returnData);
            }

            // Erase succeeds only when reply byte 0 is V2_ERASE_CHIP (241) and byte 2 is 0.
            if ((returnData[0] == (int)Commands.V2_ERASE_CHIP) && (returnData[2] == 0))
            {
                System.Console.WriteLine("FirmwareUpdate: Erased chip : {0} {1}", returnData[1], returnData[2]);
            }
            else
            {
                System.Console.WriteLine("Failed to erase the chip");

                lastError = 2;
                return;
            }
            // start flashing the image
            fileStream.Seek(0, SeekOrigin.Begin);
            worker.ReportProgress(0, progressParam);
            int retryCount = 0;
            int bytesReadCount = 0;
            int lineLength = 0;
            while (fileLength > 0)
            {

                // A non-zero retryCount resends the same writebuff without reading a new line, so
                // the file position stays on the failed line.
                if (retryCount == 0)
                {
                    lineLength = getNextLine(fileStream, writebuff);
                    if (lineLength == 0)
                    {
                        System.Console.WriteLine("Failed to read flash data");
                        lastError = 3;
                        // Progress handlers treat a negative percentage as failure. UserState is
                        // always the two-byte progressParam: device number, then 0 for download.
                        worker.ReportProgress(-1, progressParam);	// negative number means failed.
                        return;
                    }
                }

                if (BootloaderDev.commandVersion == 1)
                {
                    StartBackgroundWorkerThread();
                    sendReceive((int)Commands.V1_FLASH_DATA, writebuff, (ushort)lineLength, returnData);
                }
                else
                {
                    StartBackgroundWorkerThread();
                    sendReceive((int)Commands.V2_FLASH_DATA, writebuff, (ushort)lineLength, returnData);
                }

                if (returnData[2] != 1 || returnData[3] != 0)
                {
                    retryCount++;
                    System.Console.WriteLine("Failed to write flash data " + retryCount);
                    // This allows up to six attempts per line: the first send plus five retries.
                    if (retryCount > 5)
                    {
                        lastError = 5;
                        worker.ReportProgress(-1, progressParam);	// negative number means failed.
                        return;
                    }
                    continue;
                }

                retryCount = 0;
                bytesReadCount += lineLength;
                // The loop ends once every byte of the file has been sent, counted by the line
                // lengths.
                fileLength -= lineLength;
                linecount++;
                repeatcount++;


                // Progress is the share of bytes sent so far. For a 1000-byte file with 250 bytes
                // sent, this reports 25.
                worker.ReportProgress((int)((double)(fileStream.Length - fileLength) / fileStream.Length * 100d), progressParam);


            }	// end line loop

            System.Console.WriteLine(linecount + " lines read");


            if (returnData[0] == 0)
            {

                System.Console.WriteLine("Failed to write flash");
                lastError = 3;
                return;
            }



            worker.ReportProgress(100, progressParam);
            System.Console.WriteLine("Sent {0} messages", repeatcount);

            sw.Stop();
            System.Console.WriteLine("Program " + sw.ElapsedMilliseconds + " Verify " + swv.ElapsedMilliseconds);
            lastError = 0;	// no errors here..
            System.Console.WriteLine("Update complete done..");
            // Close the firmware file after the last device is updated.
            fileStream.Close();



        }

		/// <summary>
		/// Gets the next line from the file
		/// </summary>
		/// <returns>The number of bytes in the line.</returns>
		/// <param name="fileStream">File stream.</param>
		/// <param name="dataArray">Data array.</param>

		public static int getNextLine(Stream fileStream, byte[] dataArray)
		{
			bool endOfLine = false;
			int count = 0;


			// Could improve performance by reading more data from the file vs character by character.

			while (!endOfLine && count < dataArray.Length)
			{
				int value = fileStream.ReadByte();
				if (value < 0)
				{
					break;	// end of file.
				}
				dataArray[count] = (byte)value;

				if (count > 1)
				{
					if ((dataArray[count - 1] == 32) && (dataArray[count] == 33))
					{
						endOfLine = true;
					}
				}

				count++;

			}

			return count;
		}

		/// <summary>
		/// Works in place and returns the same array. Each byte is reduced by 16 plus its index,
		/// wrapping in byte arithmetic. For example, 100 at index 3 becomes 81.
		/// </summary>
		public static byte[] decryptLine(byte[] line)
		{
			int i, j = 0;

			for (i = 0; i < line.Length; i++)
			{
				// Decrypt the data using the index of the character.
				line[i] = (byte)(line[i] - 16 - i - (j % 107));
			}

			return line;
		}



		// Get the status of the last operation.
		public int getLastError()
		{
			return lastError;
		}

	}
}
