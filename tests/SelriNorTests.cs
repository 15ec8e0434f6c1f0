/*
 * Tests the SelriNor bootloader, its progress window and the USB_HID layer against devices listed
 * in the USB_DEVICES environment variable. Plug rewrites that list and the driver reads it afresh
 * at each enumeration, so a test can attach and pull devices between calls. OnUiThread gives the
 * callback-driven tests one shared Windows Forms message-loop thread and blocks the test until the
 * started work signals completion. Parallel runs are turned off because every test shares that one
 * list and that one thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Progress_Window;
using SelriNor;
using USB_HID;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class SelriNorTests
    {
        public static string Firmware = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "firmware.bin");

        /// <summary>Plugs the stand-in devices: each "pid:serial" with vid 1234.</summary>
        public static void Plug(params string[] devices)
        {
            Environment.SetEnvironmentVariable("USB_DEVICES", string.Join(" ", devices.Select(d => "1234:" + d)));
        }

        /// <summary>
        /// Created by the first OnUiThread call and reused by every later one.
        /// </summary>
        static SynchronizationContext ui;

        /// <summary>
        /// Runs start on one thread with a Windows Forms message loop, as the example does, and waits
        /// until it calls done.
        /// </summary>
        public static void OnUiThread(Action<Action> start)
        {
            if (ui == null)
            {
                ManualResetEvent ready = new ManualResetEvent(false);
                Thread thread = new Thread(() =>
                {
                    ui = new WindowsFormsSynchronizationContext();
                    SynchronizationContext.SetSynchronizationContext(ui);
                    // Signalled before Application.Run starts; a Post made earlier waits in the
                    // queue until the loop pumps it.
                    ready.Set();
                    Application.Run();
                });
                // A background thread, so the endless loop does not keep the test process alive.
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.WaitOne();
            }
            ManualResetEvent finished = new ManualResetEvent(false);
            ui.Post(state => start(() => finished.Set()), null);
            // Fails after 60 seconds rather than hanging when done is never called.
            Assert.True(finished.WaitOne(60000), "no completion");
        }

        [Fact]
        public void FindsDevicesAndReadsTheIdentityOfANewOne()
        {
            // Only pid 0006 counts as a bootloader, so the pid 0007 device is left out.
            Plug("0006:S1A", "0007:S1SWI");
            Bootloader bootloader = new Bootloader();
            Assert.Equal(1, bootloader.getNumOfDevices());
            Assert.Equal("S1A", bootloader.getDescSn(0));
            string[] first = new string[5];
            bootloader.getVersions(0, first);
            // A newly seen device holds no flashed data, so its name is eight spaces and its
            // firmware version is zero.
            Assert.Equal(new[] { "        ", "01.00", "01.02.00", "00.00.00" }, first.Take(4));

            Plug("0006:S1A", "0007:S1SWI", "0006:S1B");
            // The first call reports the added device, and the second finds nothing new since
            // then.
            Assert.True(bootloader.deviceChange());
            Assert.False(bootloader.deviceChange());
            Assert.Equal(2, bootloader.getNumOfDevices());
            Assert.Equal("S1B", bootloader.getDescSn(1));
            string[] versions = new string[5];
            Assert.Equal(0, bootloader.getVersions(1, versions));
            // The fifth entry is the 16-byte serial field in hex: 'S', '1' and 'B' give 53 31 42,
            // and the padding gives zeros.
            Assert.Equal(new[] { "        ", "01.00", "01.02.00", "00.00.00", "53314200000000000000000000000000" }, versions);
        }

        [Fact]
        public void DevicePulledBeforeDeviceChangeIsDropped()
        {
            Plug("0006:PA", "0006:PB");
            Bootloader bootloader = new Bootloader();
            Plug("0006:PB");
            Assert.True(bootloader.deviceChange());
            Assert.Equal(1, bootloader.getNumOfDevices());
        }

        [Fact]
        public void GetVersionsRefusesAShortArrayAndAnUnknownDevice()
        {
            Plug("0006:GV");
            Bootloader bootloader = new Bootloader();
            // 1 for an array under five entries, 2 for an index past the found devices.
            Assert.Equal(1, bootloader.getVersions(0, new string[4]));
            Assert.Equal(2, bootloader.getVersions(1, new string[5]));
        }

        [Fact]
        public void ReadsTheFirmwareFileInfoLine()
        {
            using (Stream stream = File.OpenRead(Firmware))
            {
                Assert.Equal(new[] { "C4RAD", "02.01.05", "Example firmware" }, new Bootloader().getFileInfo(stream));
                // Reading the info line leaves the stream rewound to its start.
                Assert.Equal(0, stream.Position);
            }
            using (Stream plain = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("%C4RAD,1 !")))
            {
                Assert.Null(new Bootloader().getFileInfo(plain));
            }
        }

        [Fact]
        public void UpdatesEveryDeviceInParallelAndReadsVersionsBack()
        {
            Plug("0006:U1", "0007:USWI", "0006:U2");
            Bootloader bootloader = null;
            Dictionary<int, int> progress = new Dictionary<int, int>();
            int completions = 0;
            OnUiThread(done =>
            {
                bootloader = new Bootloader((sender, e) =>
                {
                    // The first byte of UserState is the device index. Keeping the maximum per
                    // index shows that both bootloaders reached 100, while the pid 0007 device got
                    // no entry.
                    int device = ((byte[])e.UserState)[0];
                    progress[device] = Math.Max(progress.ContainsKey(device) ? progress[device] : 0, e.ProgressPercentage);
                });
                bootloader.setFlashCompleteCallback(() => { completions++; done(); });
                bootloader.updateParrallelDevices(Firmware, false);
            });

            // One completion call covers the whole parallel batch.
            Assert.Equal(1, completions);
            Assert.Equal(new Dictionary<int, int> { { 0, 100 }, { 1, 100 } }, progress);
            for (int i = 0; i < 2; i++)
            {
                string[] versions = new string[5];
                bootloader.getVersions(i, versions);
                // After flashing, each device reports the name and version of the firmware it
                // holds, with the name padded to eight characters.
                Assert.Equal(new[] { "C4RAD   ", "01.00", "01.02.00", "02.01.05" }, versions.Take(4));
            }
        }

        [Fact]
        public void StartsADevicesApplication()
        {
            Plug("0006:RUN");
            // runDevice writes its result to the console, so the output is captured in order to
            // check it.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                new Bootloader().runDevice(0);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Run device 0: 1", output.ToString());
        }

        [Fact]
        public void ProgressWindowShowsProgressAndText()
        {
            List<object> seen = new List<object>();
            Form form = null;
            OnUiThread(done =>
            {
                ProgressWindow window = new ProgressWindow();
                form = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Updating Firmware");
                ProgressBar bar = form.Controls.OfType<ProgressBar>().Single();
                window.setMaxProgressBar(200);
                window.updateProgressBar(50);
                seen.Add(bar.Value);
                window.updateProgressBar(200);
                seen.Add(bar.Value);
                window.updateCenterString("Verifying");
                seen.Add(form.Controls.OfType<Label>().Single().Text);
                window.destroyProgressWindow();
                done();
            });
            // The bar does not show the raw values: 50 of 200 reads 249, and 200 of 200 reads
            // 1000.
            Assert.Equal(new object[] { 249, 1000, "Verifying" }, seen);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void UsbHidFindsDevicesBySerialAndExchangesReports()
        {
            Plug("0007:HSWI", "0006:HBL1", "0006:HBL2");
            List<int> indexes = new List<int>();
            List<string> uids = new List<string>();
            Assert.Equal(2, USBHID.getDeviceList("vid_1234", "pid_0006", indexes, uids));
            // Indexes are positions in the whole enumeration, so the pid 0007 device at position 0
            // shifts both bootloaders up by one.
            Assert.Equal(new[] { 1, 2 }, indexes);
            Assert.Equal(new[] { "HBL1", "HBL2" }, uids);

            USBHID hid = new USBHID("vid_1234", "pid_0006");
            List<string> serials = new List<string>();
            Assert.Equal(2, hid.detectNumberOfDevices("vid_1234", "pid_0006", serials, indexes));
            Assert.Equal(new[] { "HBL1", "HBL2" }, serials);

            Assert.True(hid.detectDevice("vid_1234", "pid_0006", "HBL2"));
            Assert.Equal(2, hid.deviceNumber);
            Assert.Equal("HBL2", hid.getSerialNumber());
            Assert.True(new USBHID("vid_1234", "pid_0006", 1).detectDevice(1));
            // Index 3 is past the three listed devices, so nothing is connected.
            Assert.False(new USBHID("vid_1234", "pid_0006", 3).getConnectionState());

            byte[] reply = new byte[1];
            Assert.Equal(1, hid.sendRecieveHID(0xF7, null, 0, 0xF8, new byte[16], 16));
            // Erase is answered with command 0xF1, not the 0xF2 asked for here, and the call gives
            // -1.
            Assert.Equal(-1, hid.sendRecieveHID(0xF1, null, 0, 0xF2, reply, 1));
            // With the reply command matching, asking for two bytes where the erase reply holds
            // one still gives -1.
            Assert.Equal(-1, hid.sendRecieveHID(0xF1, null, 0, 0xF1, reply, 2));
            Assert.False(new USBHID("vid_1234", "pid_0006", "BL3").getConnectionState());

            byte[] raw = new byte[19];
            // Runs on a task so that a reply that never arrives fails the ten-second wait instead
            // of blocking the test.
            Assert.True(System.Threading.Tasks.Task.Run(() => hid.sendReceive(0xF7, null, 0, raw)).Wait(10000));
            // The raw reply is report id 0, command 0xF8, length 16, then the serial text.
            Assert.Equal(new byte[] { 0, 0xF8, 16, (byte)'H', (byte)'B', (byte)'L', (byte)'2' }, raw.Take(7));

            hid.testSendReport(0);
            // 0x0A is the bootloader's answer to a V1 command it does not know.
            Assert.Equal(0x0A, hid.readData(64)[1]);
        }
    }
}
