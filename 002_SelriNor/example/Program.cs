/*
 * Takes the firmware path from the first argument, or from firmware.bin beside the program. It
 * counts the attached bootloaders, exits with 1 when there are none, and prints the file's info
 * line. It then sizes a per-device percentage table, starts the parallel update and pumps messages
 * with Application.Run until the completion callback prints each device's versions and ends the
 * loop. The exit code is 0 only if every device reached 100%.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Progress_Window;
using SelriNor;

namespace SelriNorExample
{
    /// <summary>
    /// Updates every attached bootloader device from one firmware file, as a Windows Forms program
    /// does: the progress and completion callbacks arrive on the UI thread and drive a ProgressWindow.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "firmware.bin");
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            ProgressWindow window = new ProgressWindow();
            // Stays null until the device count is known, and is allocated before the update
            // starts, which is what makes the progress callback's indexing valid.
            int[] percent = null;
            Bootloader bootloader = new Bootloader(delegate (object sender, ProgressChangedEventArgs e)
            {
                byte device = ((byte[])e.UserState)[0];
                if (e.ProgressPercentage == 100 && percent[device] != 100)
                {
                    Console.WriteLine("Device {0}: 100%", device);
                }
                // Max keeps a device's share from going backwards. The window's maximum is 100 per
                // device, so with two devices at 40% and 100% the bar shows 140 of 200.
                percent[device] = Math.Max(percent[device], e.ProgressPercentage);
                window.updateProgressBar(percent.Sum());
            });

            int count = bootloader.getNumOfDevices();
            Console.WriteLine("{0} bootloader device(s) attached", count);
            if (count == 0)
            {
                window.destroyProgressWindow();
                return 1;
            }
            for (int i = 0; i < count; i++)
            {
                Console.WriteLine("Device {0}: attached", i);
            }

            using (Stream stream = File.OpenRead(file))
            {
                string[] info = bootloader.getFileInfo(stream);
                Console.WriteLine("Firmware file info: " + (info == null ? "none" : string.Join(" | ", info)));
            }

            percent = new int[count];
            window.setMaxProgressBar(100 * count);
            window.updateCenterString("Updating " + count);
            bootloader.setFlashCompleteCallback(delegate
            {
                string[] versions = new string[5];
                for (int i = 0; i < count; i++)
                {
                    bootloader.getVersions(i, versions);
                    Console.WriteLine("Device {0}: {1} at {2}%, hardware {3}, bootloader {4}, firmware {5}", i, versions[0], percent[i], versions[1], versions[2], versions[3]);
                }
                window.destroyProgressWindow();
                // Ends the Application.Run loop below so that Main can work out the exit code.
                Application.ExitThread();
            });
            bootloader.updateParrallelDevices(file, true);
            Application.Run();
            return percent.All(p => p == 100) ? 0 : 1;
        }
    }
}
