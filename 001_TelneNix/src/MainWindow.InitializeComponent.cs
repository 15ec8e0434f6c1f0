using System.IO;
using System.Timers;
using System.Windows;
using System.Resources;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Management;
using System.Web.UI.WebControls;
using System.Printing;
using System.Web.Script.Serialization;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Xps;
using Wpf = System.Windows.Controls;
using Shapes = System.Windows.Shapes;

namespace TelneNix
{
    /// <summary>
    /// Main window
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Set to this in InitializeComponent; as an internal field holding a FrameworkElement, it
        /// makes the final naming loop set the window's own Name to "mainWindow".
        /// </summary>
        internal MainWindow mainWindow;
        internal Wpf.Grid maingrid;
        internal Wpf.StackPanel stackpanel1;
        internal Wpf.Grid topbarGrid;
        internal Wpf.Image headlogo;
        /// <summary>
        /// topbarGrid's parent is a StackPanel rather than a ScrollViewer, so Add gives it no rows:
        /// the logo, this text and imgDevConnected all share its single cell.
        /// </summary>
        internal Wpf.TextBlock lbldevConnected;
        internal Wpf.Image imgDevConnected;
        /// <summary>
        /// Stacked in stackpanel1 below topbarGrid. Each button's content is a Label bound with
        /// SetResourceReference, so its text follows whatever resource dictionary currently
        /// supplies the key.
        /// </summary>
        internal Wpf.Button menu_Configbtn, menu_Firmwarebtn, menu_Supportbtn, menu_Optionsbtn;
        /// <summary>
        /// Never passed to Add; each becomes the Content of its menu button instead.
        /// </summary>
        internal Wpf.Label lblConfig, lblFirmware, lblSupport, lblOption;
        /// <summary>
        /// Placed in row 1 of maingrid, the only row without an Auto height, so the pages take
        /// whatever height the bars leave. It must be assigned before the first AddTab call, which
        /// adds items to it.
        /// </summary>
        internal Wpf.TabControl tabControl1;

        internal Wpf.TabItem CheckForUpdate;
        internal Wpf.Grid FirmwareGrid1;
        /// <summary>
        /// These four labels take rows 0 to 3 of FirmwareGrid1, in that order.
        /// </summary>
        internal Wpf.Label lbl_CheckForUpdate, lbl_UpdateProdName, lbl_UpdateFWVersion, lbl_UpdateBLVersion;

        internal Wpf.TabItem SupportTicket;
        internal Wpf.Grid SupportTicketGrid;
        /// <summary>
        /// The four text boxes take rows 0 to 3. The submit button below them is kept only in a
        /// local variable, so the naming loop gives it no Name.
        /// </summary>
        internal Wpf.TextBox txtName, txtPhone, txtEmail, txtDescription;

        internal Wpf.TabItem UpdateControlPro;
        internal Wpf.Grid FirmwareGrid2;
        internal Wpf.TextBlock lblwarning;
        /// <summary>
        /// Occupies row 1 of FirmwareGrid2, between lblwarning and updateControlProLabel3.
        /// </summary>
        internal Wpf.ProgressBar bar1;
        internal Wpf.Label updateControlProLabel3;

        internal Wpf.TabItem AboutScreen;
        internal Wpf.Grid AboutGrid;
        /// <summary>
        /// Each rectangle is added just before its matching label, so on this page they alternate
        /// row by row rather than overlapping.
        /// </summary>
        internal Shapes.Rectangle aboutRectangle2, aboutRectangle3, aboutRectangle4, aboutRectangle5, aboutRectangle6, aboutRectangle7;
        internal Wpf.Label label2, label3, label4, label5, label6, label7;
        internal Wpf.Label AboutLabelsoftwareVer, AboutLabelReleaseNumber, AboutLabel1, AboutLabel2, AboutLabel_BLVer, AboutLabel_HWVer;
        internal Wpf.Label label2_Copy, label2_Copy1, label2_Copy2, label2_Copy3, label2_Copy4, label2_Copy5;
        internal Shapes.Rectangle about_language_rectangle;
        internal Wpf.Label about_language_colon, about_language;
        /// <summary>
        /// Last child of AboutGrid; its SelectionChanged event goes to
        /// cb_aboutLanguage_SelectionChanged.
        /// </summary>
        internal Wpf.ComboBox cb_aboutLanguage;

        internal Wpf.TabItem SubmitSupportTicket;
        internal Wpf.Grid SupportGrid1;
        internal Shapes.Rectangle SupportTickRect;
        /// <summary>
        /// Being a WebBrowser, it gets the star row of SupportGrid1 and turns off the page's
        /// vertical scrolling; SupportTickRect sits above it and ellipse1 below, each in an Auto
        /// row.
        /// </summary>
        internal Wpf.WebBrowser SupportTicketWeb;
        internal Shapes.Ellipse ellipse1;

        internal Wpf.TabItem CreateConfiguration;
        internal Wpf.Grid ConfigureGrid1;
        internal Wpf.Button configure1ButtonBack, configure1ButtonNext, configure1ButtonVeh;
        /// <summary>
        /// Each box has its own SelectionChanged handler, and they take consecutive rows in the
        /// order make, model, year, mark, option, radio, following the three buttons.
        /// </summary>
        internal Wpf.ComboBox cb_Make, cb_Model, cb_Year, cb_Mark, cb_Option, cb_Radio;
        internal Shapes.Rectangle configRectangle1, configRectangle2, configRectangle2_Copy;

        internal Wpf.TabItem PickDevice;
        internal Wpf.Grid PickDeviceGrid;
        internal Shapes.Rectangle PickDeviceRectangle1;
        /// <summary>
        /// C4RAD and Cp5 share PickDevice_Click, so the sender is the only thing that tells them
        /// apart.
        /// </summary>
        internal Wpf.Button btnPickDevC4RAD, btnPickDevCp5, btnPickDevBack;

        internal Wpf.TabItem ProgramMode;
        internal Wpf.Grid ProgramModeGrid;
        internal Shapes.Rectangle ProgramModeRectangle1;
        /// <summary>
        /// btnPickProgModeDips and btnPickProgModeApp both go to btnPickProgModeDips_Click, so only
        /// the sender tells the two apart.
        /// </summary>
        internal Wpf.Button btnPickProgModeButtonBack, btnPickProgModeDips, btnPickProgModeApp;

        internal Wpf.TabItem DIPScreen;
        internal Wpf.Grid DIPScreenGrid;
        internal Wpf.Label DIPLabel1, DIPLabel2;
        /// <summary>
        /// EditButton_Click also serves DefDipEditButton and the mapping page's EditButton.
        /// </summary>
        internal Wpf.Button DIPEditButton;
        internal Wpf.Label DIPSpartname;
        internal Shapes.Rectangle DIPRectangle3, DIPRectangle4;
        /// <summary>
        /// No handlers are attached to the twelve DIP buttons here.
        /// </summary>
        internal Wpf.Button DIPButton1, DIPButton2, DIPButton3, DIPButton4, DIPButton5, DIPButton6;
        internal Wpf.Button DIPButton7, DIPButton8, DIPButton9, DIPButton10, DIPButton11, DIPButton12;
        /// <summary>
        /// Back goes to DIPButton13_Click. DIPButtonPrint_Click is shared with
        /// DefaultDIPButtonPrint.
        /// </summary>
        internal Wpf.Button DIPButtonBack, DIPButtonNext, DIPButtonPrint;
        internal Shapes.Rectangle dipSWRect1;

        internal Wpf.TabItem ManualProgMode;
        internal Wpf.Grid ManualModeGrid;
        internal Wpf.ComboBox cb_ManualModeRadio;
        internal Wpf.Button ManualModeButtonNext;
        internal Shapes.Rectangle IIRectangle1, IIRectangle2;
        /// <summary>
        /// Last child, so it takes the bottom Auto row of ManualModeGrid.
        /// </summary>
        internal Wpf.RichTextBox ManuModeRichText;

        internal Wpf.TabItem DefaultDIPScreen;
        internal Wpf.Grid DefaultDIPScreenGrid;
        internal Wpf.Label DefaultDIPLabelRadio;
        internal Wpf.Button DefDipEditButton;
        internal Shapes.Rectangle DefaultDIPRectangle3, DefaultDIPRectangle4;
        /// <summary>
        /// As on the DIP page, no Click handlers are attached to these twelve buttons here.
        /// </summary>
        internal Wpf.Button DefaultDIPButton1, DefaultDIPButton2, DefaultDIPButton3, DefaultDIPButton4, DefaultDIPButton5, DefaultDIPButton6;
        internal Wpf.Button DefaultDIPButton7, DefaultDIPButton8, DefaultDIPButton9, DefaultDIPButton10, DefaultDIPButton11, DefaultDIPButton12;
        internal Wpf.Button DefaultDIPButtonBack, DefaultDIPButtonNext, DefaultDIPButtonPrint;
        internal Shapes.Rectangle DefaultdipSWRect1;
        internal Wpf.Label DefaultDIPLabelCar;

        internal Wpf.TabItem CustomizeButtonsMapping;
        internal Wpf.Grid grdPickCustomizeButtons;
        internal Shapes.Rectangle CustomizeButtonsMappingRectangle1;
        /// <summary>
        /// Mapping goes to buttonmappingshow_click, wiring to wiringshow_click, and back to
        /// PickCustomizeButtonsBack_click.
        /// </summary>
        internal Wpf.Button btnPickCustMapping, btnPickWiring, PickCustomizeButtonsBack;

        internal Wpf.TabItem DefaultInstallationScreen;
        internal Wpf.Grid DefInstallationGrid;
        /// <summary>
        /// First child, so row 0 is the star row and the three buttons and two rectangles stack
        /// below it in Auto rows.
        /// </summary>
        internal Wpf.WebBrowser DefInstallationWeb;
        internal Wpf.Button DefInstallButtonBack, DefInstallButtonPrint, DefInstallButtonNext;
        internal Shapes.Rectangle defRectangle3, defRectangle4;

        internal Wpf.TabItem DefaultButtonList;
        internal Wpf.Grid grdDefaultButtonList;
        internal Shapes.Rectangle DefaultButtonListRectangle1;
        internal Wpf.Label lblDefaultButtonList;
        internal Wpf.RichTextBox rtbdefButtonList;
        /// <summary>
        /// Comes after the rich text box and before the back and next buttons in the row order.
        /// </summary>
        internal Wpf.ListBox lb_DefaultButtonList;
        internal Wpf.Button DefaultButtonListButtonBack, DefaultButtonListButtonNext;

        internal Wpf.TabItem SuccessfulProg;
        internal Wpf.Grid grdSuccessfulProg;
        internal Shapes.Rectangle SuccessRect;
        internal Wpf.Image successfullyprogimg;
        internal Wpf.TextBlock successfullyprogResult, txt_SuccessfulProg;
        internal Wpf.Button SuccessfulProgButtonBack, SuccessfulProgButtonNext;

        internal Wpf.TabItem CompletedProgramming;
        internal Wpf.Grid grdCompletedProgramming;
        internal Shapes.Rectangle CompleteProgRect;
        internal Wpf.Image CompletedProgrammingimg;
        /// <summary>
        /// The manuals and support buttons added after this text block are locals, so they get no
        /// Name from the naming loop.
        /// </summary>
        internal Wpf.TextBlock txt_CompletedProgramming;
        internal Wpf.Button CompletedProgrammingButtonBack;

        internal Wpf.TabItem MainMenuHolder;
        internal Wpf.Grid MainMenuHolderGrid;
        internal Wpf.Label MainMenuHolderHeader;
        /// <summary>
        /// Its parent is the page grid, not a ScrollViewer, so Add gives it no rows:
        /// MainMenuHolderImage and MainMenuHolderButtonText overlap in one cell.
        /// </summary>
        internal Wpf.Grid MainMenuHolderContentGrid;
        internal Wpf.Image MainMenuHolderImage;
        internal Wpf.TextBlock MainMenuHolderButtonText;

        internal Wpf.TabItem InstallationScreen;
        internal Wpf.Grid InstallationGrid;
        internal Wpf.WebBrowser InstallationWeb;
        internal Wpf.Button InstallButtonBack, InstallButtonPrint, InstallButtonNext;
        internal Shapes.Rectangle IIRectangle3, IIRectangle4;

        /// <summary>
        /// Both load and save pages are given no children, only their tab and scrolling grid.
        /// </summary>
        internal Wpf.TabItem LoadConfiguration;
        internal Wpf.Grid ConfigureGrid2;
        internal Wpf.TabItem SaveConfiguration;
        internal Wpf.Grid ConfigureGrid3;

        internal Wpf.TabItem SWMapping;
        internal Wpf.Grid ConfigureGrid4;
        internal Wpf.Button SaveConfigFileButton, SendToCPButton;
        internal Wpf.Label VehicleLabel, RadioLabel;
        internal Wpf.Button EditButton, btnSWMappingNext, btnSWMappingBack;
        internal Shapes.Rectangle swMappingRectangle1;
        internal Wpf.Label MappingScreenTitle;
        /// <summary>
        /// On ConfigureGrid4 each button comes before two combo boxes: button n before boxes 2n-3
        /// and 2n-2, so Button3 precedes boxes 3 and 4 and Button17 precedes 31 and 32. With nine
        /// controls before them, Button2 lands in row 9 and the page has 57 rows. No handlers are
        /// attached to these controls here.
        /// </summary>
        internal Wpf.Button configure5Button2, configure5Button3, configure5Button4, configure5Button5, configure5Button6, configure5Button7, configure5Button8, configure5Button9;
        internal Wpf.Button configure5Button10, configure5Button11, configure5Button12, configure5Button13, configure5Button14, configure5Button15, configure5Button16, configure5Button17;
        internal Wpf.ComboBox configure5ComboBox1, configure5ComboBox2, configure5ComboBox3, configure5ComboBox4, configure5ComboBox5, configure5ComboBox6, configure5ComboBox7, configure5ComboBox8;
        internal Wpf.ComboBox configure5ComboBox9, configure5ComboBox10, configure5ComboBox11, configure5ComboBox12, configure5ComboBox13, configure5ComboBox14, configure5ComboBox15, configure5ComboBox16;
        internal Wpf.ComboBox configure5ComboBox17, configure5ComboBox18, configure5ComboBox19, configure5ComboBox20, configure5ComboBox21, configure5ComboBox22, configure5ComboBox23, configure5ComboBox24;
        internal Wpf.ComboBox configure5ComboBox25, configure5ComboBox26, configure5ComboBox27, configure5ComboBox28, configure5ComboBox29, configure5ComboBox30, configure5ComboBox31, configure5ComboBox32;

        internal Wpf.TabItem LearnSW;
        internal Wpf.Grid ConfigureGrid5;
        internal Wpf.Button SWLearnButton1, SWLearnButton2, SWLearnButton3, SWLearnButton4, SWLearnButton5, SWLearnButton6, SWLearnButton7;
        /// <summary>
        /// In row order Skip and Start sit between SWLearnButton7 and SWLearnButton8. Start is
        /// given the Tag "Start" when it is created.
        /// </summary>
        internal Wpf.Button SWLearnButtonSkip, SWLearnButtonStart;
        internal Wpf.Button SWLearnButton8, SWLearnButton9, SWLearnButton10, SWLearnButton11, SWLearnButton12, SWLearnButton13, SWLearnButton14;
        internal Shapes.Rectangle swMappingRectangle1_Copy, swMappingRectangle1_Copy1;
        internal Wpf.Label SWLearnLabel1;

        internal Wpf.TabItem LiveSupport;
        internal Wpf.Grid SupportGrid2;
        /// <summary>
        /// Both are WebBrowsers, so each gets a 1* row and they split the page height equally.
        /// </summary>
        internal Wpf.WebBrowser LiveSupportWeb, LiveSupportWeb1;

        internal Wpf.TabItem Search;
        internal Wpf.Grid SupportGrid3;
        /// <summary>
        /// Row 0 and the only star row of SupportGrid3; every control added after it gets an Auto
        /// row beneath it.
        /// </summary>
        internal Wpf.WebBrowser SearchWeb;
        internal Shapes.Ellipse ellipse2;
        internal Shapes.Rectangle searchRectangle1, configure5Rectangle1;
        /// <summary>
        /// These buttons and combo boxes belong to the Search page's grid and have no handlers
        /// attached here.
        /// </summary>
        internal Wpf.Button configure5Button22, configure5Button33, configure5Button44, configure5Button55, configure5Button66, configure5Button77, configure5Button88;
        internal Wpf.Button configure5Button99, configure5Button101, configure5Button111, configure5Button122, configure5Button133, configure5Button144, configure5Button155;
        internal Wpf.ComboBox configure5ComboBox111, configure5ComboBox112, configure5ComboBox113, configure5ComboBox114, configure5ComboBox115, configure5ComboBox116;
        internal Wpf.ComboBox configure5ComboBox117, configure5ComboBox118, configure5ComboBox119, configure5ComboBox210, configure5ComboBox211, configure5ComboBox212;
        internal Wpf.ComboBox configure5ComboBox213, configure5ComboBox214, configure5ComboBox215, configure5ComboBox216, configure5ComboBox217, configure5ComboBox218;
        internal Wpf.ComboBox configure5ComboBox219, configure5ComboBox220, configure5ComboBox221, configure5ComboBox222, configure5ComboBox223, configure5ComboBox224;
        internal Wpf.ComboBox configure5ComboBox225, configure5ComboBox226, configure5ComboBox227, configure5ComboBox228;
        internal Wpf.Button configure5Button166;
        internal Wpf.ComboBox configure5ComboBox229, configure5ComboBox330;
        internal Wpf.Button configure5Button177;
        internal Wpf.ComboBox configure5ComboBox331, configure5ComboBox332;

        internal Wpf.TabItem WiringDiagrams;
        internal Wpf.Grid SupportGrid4;
        internal Shapes.Rectangle WiringDiagRect;
        internal Wpf.WebBrowser WiringWeb;
        internal Shapes.Ellipse ellipse3;
        /// <summary>
        /// The only control on this page with a handler, btnShare_Click.
        /// </summary>
        internal Wpf.Button btnShare;

        internal Wpf.TabItem ProductVideos;
        internal Wpf.Grid SupportGrid5;
        internal Shapes.Rectangle ProdVidRect;
        internal Wpf.WebBrowser videoWeb;
        internal Shapes.Ellipse ellipse4;

        internal Wpf.TabItem ProductUserManual;
        internal Wpf.Grid SupportGrid6;
        internal Shapes.Rectangle ProdManRect;
        internal Wpf.WebBrowser userManualWeb;
        internal Shapes.Ellipse ellipse5;

        internal Wpf.TabItem SetConfigureFileLocation;
        internal Wpf.Grid OptionGrid2;
        internal Wpf.TabItem SetFirmwareFileLocation;
        internal Wpf.Grid OptionGrid3;
        /// <summary>
        /// button11 to button15 are the sub-menu in the bottom bar, and OptionGrid2 and OptionGrid3
        /// get no children.
        /// </summary>
        internal Wpf.Button button11, button12, button13, button14, button15;

        /// <summary>
        /// Placed in row 3 of maingrid, the last Auto row, below the sub-menu.
        /// </summary>
        internal Wpf.Label copyrightInfo;
        /// <summary>
        /// The separators before button11 to button15 in the bottom bar.
        /// </summary>
        internal Shapes.Rectangle barRectangle2, barRectangle3, barRectangle4, barRectangle5, barRectangle6;

        /// <summary>
        /// Returns the element as its own type, so a field can be assigned and the element added to
        /// the panel in one expression. A page's grid gives each child a row of its own, in the
        /// order they are added; a WebBrowser's row takes the remaining height, so its page does
        /// not scroll. An element that already has a parent cannot be added again.
        /// </summary>
        private static T Add<T>(Wpf.Panel panel, T element) where T : System.Windows.UIElement
        {
            panel.Children.Add(element);
            if (panel is Wpf.Grid page && page.Parent is Wpf.ScrollViewer scroller)
            {
                // With vertical scrolling left on Auto, the grid would be measured with unlimited
                // height and a star row would only size to its content. Disabling it hands the
                // grid the viewport height, and this setting then stays off for the rest of that
                // page.
                if (element is Wpf.WebBrowser) scroller.VerticalScrollBarVisibility = Wpf.ScrollBarVisibility.Disabled;
                page.RowDefinitions.Add(new Wpf.RowDefinition { Height = element is Wpf.WebBrowser ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
                // The row just added is the last one, so Count - 1 is its index: the third child
                // added makes Count 3 and goes to row 2.
                Wpf.Grid.SetRow(element, page.RowDefinitions.Count - 1);
            }
            return element;
        }

        //Puts a grid into a ScrollViewer, that into the tab and the tab into the tab control; the
        //page scrolls vertically when it is taller than the tab area
        private Wpf.Grid AddTab(Wpf.TabItem tab)
        {
            Wpf.Grid grid = new Wpf.Grid();
            // The grid must become the ScrollViewer's content before any Add call, because Add
            // checks the grid's parent to decide whether to create rows.
            tab.Content = new Wpf.ScrollViewer { VerticalScrollBarVisibility = Wpf.ScrollBarVisibility.Auto, Content = grid };
            // Tabs appear in the order of these calls, which is the order of the sections in
            // InitializeComponent.
            tabControl1.Items.Add(tab);
            return grid;
        }

        /// <summary>
        /// Builds the whole control tree in code. maingrid's children each take a row of their
        /// own: the top bar, the tab pages, the sub-menu and the copyright line.
        /// </summary>
        private void InitializeComponent()
        {
            mainWindow = this;
            mainWindow.Loaded += Window_Loaded;
            mainWindow.Closed += mainWindow_Closed;
            mainWindow.Closing += MainWindow_Closing;

            maingrid = new Wpf.Grid();
            Content = maingrid;

            //Top bar and menu
            stackpanel1 = Add(maingrid, new Wpf.StackPanel());
            topbarGrid = Add(stackpanel1, new Wpf.Grid());
            headlogo = Add(topbarGrid, new Wpf.Image { Stretch = System.Windows.Media.Stretch.None });
            lbldevConnected = Add(topbarGrid, new Wpf.TextBlock());
            imgDevConnected = Add(topbarGrid, new Wpf.Image { Stretch = System.Windows.Media.Stretch.None });

            menu_Configbtn = Add(stackpanel1, new Wpf.Button());
            menu_Configbtn.Click += menu_Configbtn_Click;
            lblConfig = new Wpf.Label();
            lblConfig.SetResourceReference(Wpf.Label.ContentProperty, "configureMenuImage_text");
            menu_Configbtn.Content = lblConfig;

            menu_Firmwarebtn = Add(stackpanel1, new Wpf.Button());
            menu_Firmwarebtn.Click += menu_Firmwarebtn_Click;
            lblFirmware = new Wpf.Label();
            lblFirmware.SetResourceReference(Wpf.Label.ContentProperty, "firmwareMenuImage_text");
            menu_Firmwarebtn.Content = lblFirmware;

            menu_Supportbtn = Add(stackpanel1, new Wpf.Button());
            menu_Supportbtn.Click += menu_Supportbtn_Click;
            lblSupport = new Wpf.Label();
            lblSupport.SetResourceReference(Wpf.Label.ContentProperty, "suppportMenuImage_text");
            menu_Supportbtn.Content = lblSupport;

            menu_Optionsbtn = Add(stackpanel1, new Wpf.Button());
            menu_Optionsbtn.Click += menu_Optionbtn_Click;
            lblOption = new Wpf.Label();
            lblOption.SetResourceReference(Wpf.Label.ContentProperty, "optionsMenuImage_text");
            menu_Optionsbtn.Content = lblOption;

            tabControl1 = Add(maingrid, new Wpf.TabControl());
            Wpf.Grid.SetRow(tabControl1, 1);

            //Check for update
            CheckForUpdate = new Wpf.TabItem();
            FirmwareGrid1 = AddTab(CheckForUpdate);
            lbl_CheckForUpdate = Add(FirmwareGrid1, new Wpf.Label());
            lbl_UpdateProdName = Add(FirmwareGrid1, new Wpf.Label());
            lbl_UpdateFWVersion = Add(FirmwareGrid1, new Wpf.Label());
            lbl_UpdateBLVersion = Add(FirmwareGrid1, new Wpf.Label());

            //Support ticket
            SupportTicket = new Wpf.TabItem();
            SupportTicketGrid = AddTab(SupportTicket);
            txtName = Add(SupportTicketGrid, new Wpf.TextBox());
            txtPhone = Add(SupportTicketGrid, new Wpf.TextBox());
            txtEmail = Add(SupportTicketGrid, new Wpf.TextBox());
            txtDescription = Add(SupportTicketGrid, new Wpf.TextBox());
            Wpf.Button submitTicket = Add(SupportTicketGrid, new Wpf.Button());
            submitTicket.Click += submitTicket_Click;

            //Firmware update
            UpdateControlPro = new Wpf.TabItem();
            FirmwareGrid2 = AddTab(UpdateControlPro);
            lblwarning = Add(FirmwareGrid2, new Wpf.TextBlock());
            bar1 = Add(FirmwareGrid2, new Wpf.ProgressBar());
            updateControlProLabel3 = Add(FirmwareGrid2, new Wpf.Label());

            //About
            AboutScreen = new Wpf.TabItem();
            AboutGrid = AddTab(AboutScreen);
            aboutRectangle2 = Add(AboutGrid, new Shapes.Rectangle());
            label2 = Add(AboutGrid, new Wpf.Label());
            aboutRectangle3 = Add(AboutGrid, new Shapes.Rectangle());
            label3 = Add(AboutGrid, new Wpf.Label());
            aboutRectangle4 = Add(AboutGrid, new Shapes.Rectangle());
            label4 = Add(AboutGrid, new Wpf.Label());
            aboutRectangle5 = Add(AboutGrid, new Shapes.Rectangle());
            label5 = Add(AboutGrid, new Wpf.Label());
            aboutRectangle6 = Add(AboutGrid, new Shapes.Rectangle());
            label6 = Add(AboutGrid, new Wpf.Label());
            aboutRectangle7 = Add(AboutGrid, new Shapes.Rectangle());
            label7 = Add(AboutGrid, new Wpf.Label());
            AboutLabelsoftwareVer = Add(AboutGrid, new Wpf.Label());
            AboutLabelReleaseNumber = Add(AboutGrid, new Wpf.Label());
            AboutLabel1 = Add(AboutGrid, new Wpf.Label());
            AboutLabel2 = Add(AboutGrid, new Wpf.Label());
            AboutLabel_BLVer = Add(AboutGrid, new Wpf.Label());
            AboutLabel_HWVer = Add(AboutGrid, new Wpf.Label());
            label2_Copy = Add(AboutGrid, new Wpf.Label());
            label2_Copy1 = Add(AboutGrid, new Wpf.Label());
            label2_Copy2 = Add(AboutGrid, new Wpf.Label());
            label2_Copy3 = Add(AboutGrid, new Wpf.Label());
            label2_Copy4 = Add(AboutGrid, new Wpf.Label());
            label2_Copy5 = Add(AboutGrid, new Wpf.Label());
            about_language_rectangle = Add(AboutGrid, new Shapes.Rectangle());
            about_language_colon = Add(AboutGrid, new Wpf.Label());
            about_language = Add(AboutGrid, new Wpf.Label());
            cb_aboutLanguage = Add(AboutGrid, new Wpf.ComboBox());
            cb_aboutLanguage.SelectionChanged += cb_aboutLanguage_SelectionChanged;

            //Submit support ticket
            SubmitSupportTicket = new Wpf.TabItem();
            SupportGrid1 = AddTab(SubmitSupportTicket);
            SupportTickRect = Add(SupportGrid1, new Shapes.Rectangle());
            SupportTicketWeb = Add(SupportGrid1, new Wpf.WebBrowser());
            ellipse1 = Add(SupportGrid1, new Shapes.Ellipse());

            //Vehicle selection
            CreateConfiguration = new Wpf.TabItem();
            ConfigureGrid1 = AddTab(CreateConfiguration);
            configure1ButtonBack = Add(ConfigureGrid1, new Wpf.Button());
            configure1ButtonBack.Click += selectionPageBack_Click_1;
            configure1ButtonNext = Add(ConfigureGrid1, new Wpf.Button());
            configure1ButtonNext.Click += configure1Button1_Click_1;
            configure1ButtonVeh = Add(ConfigureGrid1, new Wpf.Button());
            configure1ButtonVeh.Click += ManualProdModeShow_Click;
            cb_Make = Add(ConfigureGrid1, new Wpf.ComboBox());
            cb_Make.SelectionChanged += cb_Make_SelectionChanged;
            cb_Model = Add(ConfigureGrid1, new Wpf.ComboBox());
            cb_Model.SelectionChanged += cb_Model_SelectionChanged;
            cb_Year = Add(ConfigureGrid1, new Wpf.ComboBox());
            cb_Year.SelectionChanged += cb_Year_SelectionChanged;
            cb_Mark = Add(ConfigureGrid1, new Wpf.ComboBox());
            cb_Mark.SelectionChanged += cb_Mark_SelectionChanged;
            cb_Option = Add(ConfigureGrid1, new Wpf.ComboBox());
            cb_Option.SelectionChanged += cb_Option_SelectionChanged;
            cb_Radio = Add(ConfigureGrid1, new Wpf.ComboBox());
            cb_Radio.SelectionChanged += cb_Radio_SelectionChanged;
            configRectangle1 = Add(ConfigureGrid1, new Shapes.Rectangle());
            configRectangle2 = Add(ConfigureGrid1, new Shapes.Rectangle());
            configRectangle2_Copy = Add(ConfigureGrid1, new Shapes.Rectangle());

            //Device selection
            PickDevice = new Wpf.TabItem();
            PickDeviceGrid = AddTab(PickDevice);
            PickDeviceRectangle1 = Add(PickDeviceGrid, new Shapes.Rectangle());
            btnPickDevC4RAD = Add(PickDeviceGrid, new Wpf.Button());
            btnPickDevC4RAD.Click += PickDevice_Click;
            btnPickDevCp5 = Add(PickDeviceGrid, new Wpf.Button());
            btnPickDevCp5.Click += PickDevice_Click;
            btnPickDevBack = Add(PickDeviceGrid, new Wpf.Button());
            btnPickDevBack.Click += btnPickDevBack_click;

            //Programming mode
            ProgramMode = new Wpf.TabItem();
            ProgramModeGrid = AddTab(ProgramMode);
            ProgramModeRectangle1 = Add(ProgramModeGrid, new Shapes.Rectangle());
            btnPickProgModeButtonBack = Add(ProgramModeGrid, new Wpf.Button());
            btnPickProgModeButtonBack.Click += ProgrammingModeBack_Click;
            btnPickProgModeDips = Add(ProgramModeGrid, new Wpf.Button());
            btnPickProgModeDips.Click += btnPickProgModeDips_Click;
            btnPickProgModeApp = Add(ProgramModeGrid, new Wpf.Button());
            btnPickProgModeApp.Click += btnPickProgModeDips_Click;

            //DIP switches
            DIPScreen = new Wpf.TabItem();
            DIPScreenGrid = AddTab(DIPScreen);
            DIPLabel1 = Add(DIPScreenGrid, new Wpf.Label());
            DIPLabel2 = Add(DIPScreenGrid, new Wpf.Label());
            DIPEditButton = Add(DIPScreenGrid, new Wpf.Button());
            DIPEditButton.Click += EditButton_Click;
            DIPSpartname = Add(DIPScreenGrid, new Wpf.Label());
            DIPRectangle3 = Add(DIPScreenGrid, new Shapes.Rectangle());
            DIPRectangle4 = Add(DIPScreenGrid, new Shapes.Rectangle());
            DIPButton1 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton2 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton3 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton4 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton5 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton6 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton7 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton8 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton9 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton10 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton11 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButton12 = Add(DIPScreenGrid, new Wpf.Button());
            DIPButtonBack = Add(DIPScreenGrid, new Wpf.Button());
            DIPButtonBack.Click += DIPButton13_Click;
            DIPButtonNext = Add(DIPScreenGrid, new Wpf.Button());
            DIPButtonNext.Click += DIPButtonNext_Click;
            DIPButtonPrint = Add(DIPScreenGrid, new Wpf.Button());
            DIPButtonPrint.Click += DIPButtonPrint_Click;
            dipSWRect1 = Add(DIPScreenGrid, new Shapes.Rectangle());

            //Manual programming mode
            ManualProgMode = new Wpf.TabItem();
            ManualModeGrid = AddTab(ManualProgMode);
            cb_ManualModeRadio = Add(ManualModeGrid, new Wpf.ComboBox());
            ManualModeButtonNext = Add(ManualModeGrid, new Wpf.Button());
            ManualModeButtonNext.Click += ManualProdModeNext_Click;
            IIRectangle1 = Add(ManualModeGrid, new Shapes.Rectangle());
            IIRectangle2 = Add(ManualModeGrid, new Shapes.Rectangle());
            ManuModeRichText = Add(ManualModeGrid, new Wpf.RichTextBox());

            //Default DIP switches
            DefaultDIPScreen = new Wpf.TabItem();
            DefaultDIPScreenGrid = AddTab(DefaultDIPScreen);
            DefaultDIPLabelRadio = Add(DefaultDIPScreenGrid, new Wpf.Label());
            DefDipEditButton = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefDipEditButton.Click += EditButton_Click;
            DefaultDIPRectangle3 = Add(DefaultDIPScreenGrid, new Shapes.Rectangle());
            DefaultDIPRectangle4 = Add(DefaultDIPScreenGrid, new Shapes.Rectangle());
            DefaultDIPButton1 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton2 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton3 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton4 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton5 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton6 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton7 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton8 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton9 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton10 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton11 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButton12 = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButtonBack = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButtonBack.Click += DefaultDIPButtonBack_Click;
            DefaultDIPButtonNext = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButtonNext.Click += DefaultDIPButtonNext_Click;
            DefaultDIPButtonPrint = Add(DefaultDIPScreenGrid, new Wpf.Button());
            DefaultDIPButtonPrint.Click += DIPButtonPrint_Click;
            DefaultdipSWRect1 = Add(DefaultDIPScreenGrid, new Shapes.Rectangle());
            DefaultDIPLabelCar = Add(DefaultDIPScreenGrid, new Wpf.Label());

            //Customize buttons
            CustomizeButtonsMapping = new Wpf.TabItem();
            grdPickCustomizeButtons = AddTab(CustomizeButtonsMapping);
            CustomizeButtonsMappingRectangle1 = Add(grdPickCustomizeButtons, new Shapes.Rectangle());
            btnPickCustMapping = Add(grdPickCustomizeButtons, new Wpf.Button());
            btnPickCustMapping.Click += buttonmappingshow_click;
            btnPickWiring = Add(grdPickCustomizeButtons, new Wpf.Button());
            btnPickWiring.Click += wiringshow_click;
            PickCustomizeButtonsBack = Add(grdPickCustomizeButtons, new Wpf.Button());
            PickCustomizeButtonsBack.Click += PickCustomizeButtonsBack_click;

            //Default installation
            DefaultInstallationScreen = new Wpf.TabItem();
            DefInstallationGrid = AddTab(DefaultInstallationScreen);
            DefInstallationWeb = Add(DefInstallationGrid, new Wpf.WebBrowser());
            DefInstallButtonBack = Add(DefInstallationGrid, new Wpf.Button());
            DefInstallButtonBack.Click += DefInstallScreenBack_click;
            DefInstallButtonPrint = Add(DefInstallationGrid, new Wpf.Button());
            DefInstallButtonPrint.Click += btnDefInstallButtonPrint_Click;
            DefInstallButtonNext = Add(DefInstallationGrid, new Wpf.Button());
            DefInstallButtonNext.Click += DefInstallScreenNext_click;
            defRectangle3 = Add(DefInstallationGrid, new Shapes.Rectangle());
            defRectangle4 = Add(DefInstallationGrid, new Shapes.Rectangle());

            //Default button list
            DefaultButtonList = new Wpf.TabItem();
            grdDefaultButtonList = AddTab(DefaultButtonList);
            DefaultButtonListRectangle1 = Add(grdDefaultButtonList, new Shapes.Rectangle());
            lblDefaultButtonList = Add(grdDefaultButtonList, new Wpf.Label());
            rtbdefButtonList = Add(grdDefaultButtonList, new Wpf.RichTextBox());
            lb_DefaultButtonList = Add(grdDefaultButtonList, new Wpf.ListBox());
            DefaultButtonListButtonBack = Add(grdDefaultButtonList, new Wpf.Button());
            DefaultButtonListButtonBack.Click += DefaultButtonListButtonBack_click;
            DefaultButtonListButtonNext = Add(grdDefaultButtonList, new Wpf.Button());
            DefaultButtonListButtonNext.Click += DefaultButtonListButtonNext_click;

            //Successful programming
            SuccessfulProg = new Wpf.TabItem();
            grdSuccessfulProg = AddTab(SuccessfulProg);
            SuccessRect = Add(grdSuccessfulProg, new Shapes.Rectangle());
            successfullyprogimg = Add(grdSuccessfulProg, new Wpf.Image { Stretch = System.Windows.Media.Stretch.None });
            successfullyprogResult = Add(grdSuccessfulProg, new Wpf.TextBlock());
            txt_SuccessfulProg = Add(grdSuccessfulProg, new Wpf.TextBlock());
            SuccessfulProgButtonBack = Add(grdSuccessfulProg, new Wpf.Button());
            SuccessfulProgButtonBack.Click += SuccessfulProgButtonBack_Click;
            SuccessfulProgButtonNext = Add(grdSuccessfulProg, new Wpf.Button());
            SuccessfulProgButtonNext.Click += SuccessfulProgButtonNext_Click;

            //Completed programming
            CompletedProgramming = new Wpf.TabItem();
            grdCompletedProgramming = AddTab(CompletedProgramming);
            CompleteProgRect = Add(grdCompletedProgramming, new Shapes.Rectangle());
            CompletedProgrammingimg = Add(grdCompletedProgramming, new Wpf.Image { Stretch = System.Windows.Media.Stretch.None });
            txt_CompletedProgramming = Add(grdCompletedProgramming, new Wpf.TextBlock());
            Wpf.Button showManuals = Add(grdCompletedProgramming, new Wpf.Button());
            showManuals.Click += showManuals_Click;
            Wpf.Button showSupport = Add(grdCompletedProgramming, new Wpf.Button());
            showSupport.Click += showSupport_Click;
            CompletedProgrammingButtonBack = Add(grdCompletedProgramming, new Wpf.Button());
            CompletedProgrammingButtonBack.Click += CompletedProgrammingButtonBack_Click;

            //Main menu holder
            MainMenuHolder = new Wpf.TabItem();
            MainMenuHolderGrid = AddTab(MainMenuHolder);
            MainMenuHolderHeader = Add(MainMenuHolderGrid, new Wpf.Label());
            MainMenuHolderContentGrid = Add(MainMenuHolderGrid, new Wpf.Grid());
            MainMenuHolderImage = Add(MainMenuHolderContentGrid, new Wpf.Image { Stretch = System.Windows.Media.Stretch.None });
            MainMenuHolderButtonText = Add(MainMenuHolderContentGrid, new Wpf.TextBlock());

            //Installation
            InstallationScreen = new Wpf.TabItem();
            InstallationGrid = AddTab(InstallationScreen);
            InstallationWeb = Add(InstallationGrid, new Wpf.WebBrowser());
            InstallButtonBack = Add(InstallationGrid, new Wpf.Button());
            InstallButtonBack.Click += InstallButtonBack_Click;
            InstallButtonPrint = Add(InstallationGrid, new Wpf.Button());
            InstallButtonPrint.Click += InstallButtonPrint_Click;
            InstallButtonNext = Add(InstallationGrid, new Wpf.Button());
            InstallButtonNext.Click += InstallButtonNext_Click;
            IIRectangle3 = Add(InstallationGrid, new Shapes.Rectangle());
            IIRectangle4 = Add(InstallationGrid, new Shapes.Rectangle());

            //Load and save configuration
            LoadConfiguration = new Wpf.TabItem();
            ConfigureGrid2 = AddTab(LoadConfiguration);
            SaveConfiguration = new Wpf.TabItem();
            ConfigureGrid3 = AddTab(SaveConfiguration);

            //Steering wheel mapping
            SWMapping = new Wpf.TabItem();
            ConfigureGrid4 = AddTab(SWMapping);
            SaveConfigFileButton = Add(ConfigureGrid4, new Wpf.Button());
            SaveConfigFileButton.Click += SaveConfigFileButton_Click;
            SendToCPButton = Add(ConfigureGrid4, new Wpf.Button());
            SendToCPButton.Click += SendToCPButton_Click;
            VehicleLabel = Add(ConfigureGrid4, new Wpf.Label());
            RadioLabel = Add(ConfigureGrid4, new Wpf.Label());
            EditButton = Add(ConfigureGrid4, new Wpf.Button());
            EditButton.Click += EditButton_Click;
            btnSWMappingNext = Add(ConfigureGrid4, new Wpf.Button());
            btnSWMappingNext.Click += SWMappingNext_click;
            btnSWMappingBack = Add(ConfigureGrid4, new Wpf.Button());
            btnSWMappingBack.Click += btnSWMappingBack_Click;
            swMappingRectangle1 = Add(ConfigureGrid4, new Shapes.Rectangle());
            MappingScreenTitle = Add(ConfigureGrid4, new Wpf.Label());
            configure5Button2 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox1 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox2 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button3 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox3 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox4 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button4 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox5 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox6 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button5 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox7 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox8 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button6 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox9 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox10 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button7 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox11 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox12 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button8 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox13 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox14 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button9 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox15 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox16 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button10 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox17 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox18 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button11 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox19 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox20 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button12 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox21 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox22 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button13 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox23 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox24 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button14 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox25 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox26 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button15 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox27 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox28 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button16 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox29 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox30 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5Button17 = Add(ConfigureGrid4, new Wpf.Button());
            configure5ComboBox31 = Add(ConfigureGrid4, new Wpf.ComboBox());
            configure5ComboBox32 = Add(ConfigureGrid4, new Wpf.ComboBox());

            //Steering wheel learning
            LearnSW = new Wpf.TabItem();
            ConfigureGrid5 = AddTab(LearnSW);
            SWLearnButton1 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton2 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton3 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton4 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton5 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton6 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton7 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButtonSkip = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButtonSkip.Click += SWLearnButtonSkip_Click;
            SWLearnButtonStart = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButtonStart.Click += SWLearnStart_Click;
            SWLearnButtonStart.Tag = "Start";
            SWLearnButton8 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton9 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton10 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton11 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton12 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton13 = Add(ConfigureGrid5, new Wpf.Button());
            SWLearnButton14 = Add(ConfigureGrid5, new Wpf.Button());
            swMappingRectangle1_Copy = Add(ConfigureGrid5, new Shapes.Rectangle());
            swMappingRectangle1_Copy1 = Add(ConfigureGrid5, new Shapes.Rectangle());
            SWLearnLabel1 = Add(ConfigureGrid5, new Wpf.Label());

            //Live support
            LiveSupport = new Wpf.TabItem();
            SupportGrid2 = AddTab(LiveSupport);
            LiveSupportWeb = Add(SupportGrid2, new Wpf.WebBrowser());
            LiveSupportWeb1 = Add(SupportGrid2, new Wpf.WebBrowser());

            //Search
            Search = new Wpf.TabItem();
            SupportGrid3 = AddTab(Search);
            SearchWeb = Add(SupportGrid3, new Wpf.WebBrowser());
            ellipse2 = Add(SupportGrid3, new Shapes.Ellipse());
            searchRectangle1 = Add(SupportGrid3, new Shapes.Rectangle());
            configure5Rectangle1 = Add(SupportGrid3, new Shapes.Rectangle());
            configure5Button22 = Add(SupportGrid3, new Wpf.Button());
            configure5Button33 = Add(SupportGrid3, new Wpf.Button());
            configure5Button44 = Add(SupportGrid3, new Wpf.Button());
            configure5Button55 = Add(SupportGrid3, new Wpf.Button());
            configure5Button66 = Add(SupportGrid3, new Wpf.Button());
            configure5Button77 = Add(SupportGrid3, new Wpf.Button());
            configure5Button88 = Add(SupportGrid3, new Wpf.Button());
            configure5Button99 = Add(SupportGrid3, new Wpf.Button());
            configure5Button101 = Add(SupportGrid3, new Wpf.Button());
            configure5Button111 = Add(SupportGrid3, new Wpf.Button());
            configure5Button122 = Add(SupportGrid3, new Wpf.Button());
            configure5Button133 = Add(SupportGrid3, new Wpf.Button());
            configure5Button144 = Add(SupportGrid3, new Wpf.Button());
            configure5Button155 = Add(SupportGrid3, new Wpf.Button());
            configure5ComboBox111 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox112 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox113 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox114 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox115 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox116 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox117 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox118 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox119 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox210 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox211 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox212 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox213 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox214 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox215 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox216 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox217 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox218 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox219 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox220 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox221 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox222 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox223 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox224 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox225 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox226 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox227 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox228 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5Button166 = Add(SupportGrid3, new Wpf.Button());
            configure5ComboBox229 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox330 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5Button177 = Add(SupportGrid3, new Wpf.Button());
            configure5ComboBox331 = Add(SupportGrid3, new Wpf.ComboBox());
            configure5ComboBox332 = Add(SupportGrid3, new Wpf.ComboBox());

            //Wiring diagrams
            WiringDiagrams = new Wpf.TabItem();
            SupportGrid4 = AddTab(WiringDiagrams);
            WiringDiagRect = Add(SupportGrid4, new Shapes.Rectangle());
            WiringWeb = Add(SupportGrid4, new Wpf.WebBrowser());
            ellipse3 = Add(SupportGrid4, new Shapes.Ellipse());
            btnShare = Add(SupportGrid4, new Wpf.Button());
            btnShare.Click += btnShare_Click;

            //Product videos
            ProductVideos = new Wpf.TabItem();
            SupportGrid5 = AddTab(ProductVideos);
            ProdVidRect = Add(SupportGrid5, new Shapes.Rectangle());
            videoWeb = Add(SupportGrid5, new Wpf.WebBrowser());
            ellipse4 = Add(SupportGrid5, new Shapes.Ellipse());

            //Product user manual
            ProductUserManual = new Wpf.TabItem();
            SupportGrid6 = AddTab(ProductUserManual);
            ProdManRect = Add(SupportGrid6, new Shapes.Rectangle());
            userManualWeb = Add(SupportGrid6, new Wpf.WebBrowser());
            ellipse5 = Add(SupportGrid6, new Shapes.Ellipse());

            //File locations
            SetConfigureFileLocation = new Wpf.TabItem();
            OptionGrid2 = AddTab(SetConfigureFileLocation);
            SetFirmwareFileLocation = new Wpf.TabItem();
            OptionGrid3 = AddTab(SetFirmwareFileLocation);

            //Bottom bar: the sub-menu, each button after its separator, below the pages
            Wpf.StackPanel subMenu = Add(maingrid, new Wpf.StackPanel { Orientation = Wpf.Orientation.Horizontal });
            Wpf.Grid.SetRow(subMenu, 2);
            barRectangle2 = Add(subMenu, new Shapes.Rectangle { Width = 1, Fill = System.Windows.Media.Brushes.Gray });
            button11 = Add(subMenu, new Wpf.Button());
            button11.Click += button11_Click;
            barRectangle3 = Add(subMenu, new Shapes.Rectangle { Width = 1, Fill = System.Windows.Media.Brushes.Gray });
            button12 = Add(subMenu, new Wpf.Button());
            button12.Click += button12_Click;
            barRectangle4 = Add(subMenu, new Shapes.Rectangle { Width = 1, Fill = System.Windows.Media.Brushes.Gray });
            button13 = Add(subMenu, new Wpf.Button());
            button13.Click += button13_Click;
            barRectangle5 = Add(subMenu, new Shapes.Rectangle { Width = 1, Fill = System.Windows.Media.Brushes.Gray });
            button14 = Add(subMenu, new Wpf.Button());
            button14.Click += button14_Click;
            barRectangle6 = Add(subMenu, new Shapes.Rectangle { Width = 1, Fill = System.Windows.Media.Brushes.Gray });
            button15 = Add(subMenu, new Wpf.Button());
            button15.Click += button15_Click;
            copyrightInfo = Add(maingrid, new Wpf.Label());
            Wpf.Grid.SetRow(copyrightInfo, 3);

            // Rows: the top bar with its menu, the tab pages, the sub-menu, the copyright line.
            maingrid.RowDefinitions.Add(new Wpf.RowDefinition { Height = GridLength.Auto });
            maingrid.RowDefinitions.Add(new Wpf.RowDefinition());
            maingrid.RowDefinitions.Add(new Wpf.RowDefinition { Height = GridLength.Auto });
            maingrid.RowDefinitions.Add(new Wpf.RowDefinition { Height = GridLength.Auto });

            // Each control kept in a field gets that field's name as its Name, as x:Name gives.
            foreach (System.Reflection.FieldInfo field in typeof(MainWindow).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.IsAssembly && field.GetValue(this) is FrameworkElement element)
                {
                    element.Name = field.Name;
                }
            }
        }
    }
}
