/*
 * Applies the current theme to the window and sets up one button panel. ThemeUpdate reads a color
 * name from a text file and stores it in the shared themeColor field. That name is used as a
 * folder inside Resources to build image paths for buttons, heading rectangles and the tab grid
 * background. The DIP, SwcMapping and SWcLearning images come from fixed folders, so they look the
 * same in every theme. Button1Press relabels button11 and button12 from application resources and
 * hides button13 to button15 and three bar rectangles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO.Ports;



namespace TelneNix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region ThemeColor
        /// <summary>
        /// Reapplies every themed image in one pass. The color is read first because each themed
        /// path below is built from it. Calling this again after the color file changes refreshes
        /// the theme.
        /// </summary>
        private void ThemeUpdate()
        {
            // The text that Readcolor returns becomes a folder name. For example, a value of Blue
            // makes the heading path "Resources/Blue/heading_bg.png".
            themeColor = Readcolor("Resources/color.txt");
            // The helper gets the color explicitly, and the firmware menu button is set only after
            // it returns. If the helper also sets that button, the hover image assigned on the
            // next line is the one that stays.
            InitailButton1to4Color(themeColor);
            menu_Firmwarebtn.Background = FillBackground("Resources\\" + themeColor + "\\firmware-icon-hover.png");

            // Same order as the menu buttons above: the group is colored first, then button11 is
            // given its hover image so it stands out from button12 to button16.
            InitialButton11to16Color(themeColor);
            button11.Background = FillBackground("Resources\\" + themeColor + "\\button-bg-double-line-hover.png");

            // The tab grid background is set through a helper that receives the full path, not
            // just the color name.
            TabControlGridColor("Resources/" + themeColor + "/bg.png");
            configRectangle1.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");

            // The config, DIP switch, and about headings all use the same themed heading_bg.png,
            // so changing that single image restyles every heading.
            IIRectangle3.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");

            // All twelve DIP buttons start in the up state with the same image. This runs on every
            // theme change, so any pressed look on these buttons is reset to up.
            DIPButton1.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton2.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton3.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton4.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton5.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton6.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton7.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton8.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton9.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton10.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton11.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground
            DIPButton12.Background = FillBackground("Resources/DIP/button-up.png"); // button1 to button12 Back Ground

            DIPButtonBack.Background = FillBackground("Resources/DIP/back_btn.png");
            dipSWRect1.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");

            // The SwcMapping label images do not depend on themeColor. The first label fills a
            // rectangle and the other sixteen set button backgrounds.
            configure5Rectangle1.Fill = FillBackground("Resources\\SwcMapping\\Label-1.png");
            configure5Button2.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button3.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button4.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button5.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button6.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button7.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button8.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button9.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button10.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button11.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button12.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button13.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button14.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button15.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button16.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");
            configure5Button17.Background = FillBackground("Resources\\SwcMapping\\Label-2.png");


            // The fourteen learning buttons use one fixed background. Only the Skip and Start
            // buttons below follow the theme.
            SWLearnButton1.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton2.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton3.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton4.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton5.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton6.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton7.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton8.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton9.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton10.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton11.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton12.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton13.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            SWLearnButton14.Background = FillBackground("Resources/SWcLearning/lear-bt-bg.png");
            // Skip and Start load their images from the theme folder. Each theme folder therefore
            // needs skip_btn.png and start_btn.png.
            SWLearnButtonSkip.Background = FillBackground("Resources\\" + themeColor + "\\skip_btn.png");
            SWLearnButtonStart.Background = FillBackground("Resources\\" + themeColor + "\\start_btn.png");

            aboutRectangle2.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");
            aboutRectangle3.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");
            aboutRectangle4.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");
            aboutRectangle5.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");
            aboutRectangle6.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");
            aboutRectangle7.Fill = FillBackground("Resources/" + themeColor + "/heading_bg.png");
        }
        #endregion

        #region Button1Press
        /// <summary>
        /// Turns the firmware button group into a two-action layout. Label text is looked up by
        /// resource key at call time, so the current language resources decide the wording.
        /// </summary>
        private void Button1Press()
        {
            // The leading space pads the label. If a key is missing from the resources, the lookup
            // yields null and the label becomes a single space.
            button11.Content = " " + Application.Current.Resources["btn_Firmware_CheckForUpdate"];
            button12.Content = " " + Application.Current.Resources["btn_Firmware_UpdateC4RAD"];
            // Hidden keeps the layout space of these controls, unlike Collapsed, so button11 and
            // button12 keep their positions.
            button13.Visibility = Visibility.Hidden;
            button14.Visibility = Visibility.Hidden;
            button15.Visibility = Visibility.Hidden;
            barRectangle4.Visibility = Visibility.Hidden;
            barRectangle5.Visibility = Visibility.Hidden;
            barRectangle6.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
