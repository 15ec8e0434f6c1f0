/*
 * Shows a modal message window with either two answer buttons or a single button, and dims the
 * owner window while it is open. Show and Show1 fill in a new window and run it with ShowDialog.
 * Once it closes, they restore the owner and return the static Result. The click handlers set
 * Result and close the window, which lets ShowDialog return. The fields are static, so every
 * dialog shares one MsgBox, one Result and one Count.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelneNix
{
    /// <summary>
    /// Interaction logic for CustomMsg1.xaml
    /// </summary>
    public partial class CustomMsg1 : Window
    {
        static int Count = 0;
        /// <summary>
        /// The window currently or last shown. The click handlers close this shared instance rather
        /// than referring only to their own window.
        /// </summary>
        private static CustomMsg1 MsgBox;
        /// <summary>
        /// Set by the click handlers before closing. Show and Show1 read it after ShowDialog
        /// returns.
        /// </summary>
        private static bool Result;
        public CustomMsg1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Accepts either a relative or an absolute path, because the Uri kind is
        /// RelativeOrAbsolute.
        /// </summary>
        public ImageBrush FillBackground1(string relativePath)
        {
            return new ImageBrush
            {
                ImageSource = new BitmapImage(new Uri(relativePath, UriKind.RelativeOrAbsolute))
            };
        }
        public string Readcolor()
        {
            try
            {
                // The relative path is resolved against the process's current working directory,
                // not the executable's folder.
                using (StreamReader sr = new StreamReader(@"Resources\color.txt"))
                {
                    // Only the first line is read, and an empty file yields null.
                    string line = sr.ReadLine();
                    sr.Close();
                    return line;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, is reported in a message box, and the
                // method returns null instead of throwing.
                MessageBox.Show(e.Message);
                return null;
            }
        }

        public static bool Show(string Text, string btnOK, string btnCancel, Window owner)
        {
            // Turns the two-character sequence backslash-n into a real line break, so literal text
            // "Line one\nLine two" shows on two lines. A null Text throws here.
            Text = Text.Replace(@"\n", "\n");
            // Closing the dialog with its own close box answers false.
            Result = false;
            // Count is 1 while a dialog from Show or Show1 is open; it is reset to 0 when the dialog
            // closes. Otherwise the previous MsgBox is closed before being replaced.
            if (Count == 0)
            {
                Count = 1;
                MsgBox = new CustomMsg1();
                MsgBox.MsgLabel1.Content = Text;
                MsgBox.MsgButton1.Content = btnOK;
                MsgBox.MsgButton2.Content = btnCancel;
                MsgBox.MsgButton1.Visibility = Visibility.Visible;
                MsgBox.MsgButton2.Visibility = Visibility.Visible;
                MsgBox.MsgButton3.Visibility = Visibility.Collapsed;
                MsgBox.Owner = owner;
                // owner must not be null. It stays dimmed until the dialog closes.
                owner.Opacity = 0.6;
                // ShowDialog blocks until a click handler or the close box closes the window.
                MsgBox.ShowDialog();
            }
            else
            {
                MsgBox.Close();
                MsgBox = new CustomMsg1();
                MsgBox.MsgLabel1.Content = Text;
                MsgBox.MsgButton1.Content = btnOK;
                MsgBox.MsgButton2.Content = btnCancel;
                MsgBox.MsgButton1.Visibility = Visibility.Visible;
                MsgBox.MsgButton2.Visibility = Visibility.Visible;
                MsgBox.MsgButton3.Visibility = Visibility.Collapsed;
                MsgBox.Owner = owner;
                owner.Opacity = 0.6;
                MsgBox.ShowDialog();
            }
            // Runs once ShowDialog has returned, whichever way the window was closed.
            owner.Opacity = 1;
            Count = 0;
            return Result;
        }

        /// <summary>
        /// Follows the same flow as Show, with only MsgButton3 visible. Result stays false unless a
        /// handler sets it before the window closes.
        /// </summary>
        public static bool Show1(string Text, string btnCancel, Window owner)
        {
            Text = Text.Replace(@"\n", "\n");
            Result = false;
            if (Count == 0)
            {
                Count = 1;
                MsgBox = new CustomMsg1();
                // The text goes into the MsgLabel1txt text block rather than into MsgLabel1's
                // Content as in Show.
                MsgBox.MsgLabel1txt.Text = Text;
                MsgBox.MsgButton1.Visibility = Visibility.Collapsed;
                MsgBox.MsgButton2.Visibility = Visibility.Collapsed;
                MsgBox.MsgButton3.Visibility = Visibility.Visible;
                MsgBox.MsgButton3.Content = btnCancel;
                MsgBox.Owner = owner;
                owner.Opacity = 0.6;
                MsgBox.ShowDialog();
            }
            else
            {
                MsgBox.Close();
                MsgBox = new CustomMsg1();
                MsgBox.MsgLabel1txt.Text = Text;
                MsgBox.MsgButton1.Visibility = Visibility.Collapsed;
                MsgBox.MsgButton2.Visibility = Visibility.Collapsed;
                MsgBox.MsgButton3.Visibility = Visibility.Visible;
                MsgBox.MsgButton3.Content = btnCancel;
                MsgBox.Owner = owner;
                owner.Opacity = 0.6;
                MsgBox.ShowDialog();
            }
            owner.Opacity = 1;
            Count = 0;
            return Result;
        }

        private void MsgButton1_Click(object sender, RoutedEventArgs e)
        {
            // MsgBox and this are normally the same window, so both lines restore the same owner.
            MsgBox.Owner.Opacity = 1;
            this.Owner.Opacity = 1;
            Result = false;
            Count = 0;
            MsgBox.Close();
        }

        private void MsgButton2_Click_1(object sender, RoutedEventArgs e)
        {
            MsgBox.Owner.Opacity = 1;
            this.Owner.Opacity = 1;
            // Because MsgButton1 is collapsed first, the test below always takes the true branch,
            // so this button always answers true.
            MsgButton1.Visibility = Visibility.Collapsed;
            if (MsgButton1.Visibility == Visibility.Collapsed)
                Result = true;
            else
                Result = false;
            Count = 0;
            MsgBox.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            string selectcolor = Readcolor();
            // BrushConverter parses these ARGB hex strings, and a malformed string would throw.
            MsgButton1.Foreground = (Brush)bc.ConvertFrom("#FF3399FF");
            MsgButton2.Foreground = (Brush)bc.ConvertFrom("#FF3399FF");
            MsgButton3.Foreground = (Brush)bc.ConvertFrom("#FF3399FF");

            MsgGrid1.Background = (Brush)bc.ConvertFrom("#FFFFFFFF");
        }
    }
}
