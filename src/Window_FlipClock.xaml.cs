/*
 * Shows a desktop flip clock. A one-second timer watches the minute. When it changes, new digit
 * images are loaded into flip layers and a 22-frame animation plays on a 15 ms timer. Partway
 * through, the minute animation raises FlipMinutesFinished. That handler starts the separate hour
 * animation if the hour changed, and it updates the AM/PM icon. The hour animation raises
 * FlipHoursFinished when it ends. Size, position, lock, on-top and 12/24-hour choices are kept in
 * fields, mirrored in menu check marks, and loaded from and saved to a key=value Settings.ini.
 * Start-with-Windows is kept only as a value under the current user's Run registry key.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Diagnostics;

using Microsoft.Win32;

namespace BelbeLio
{
    /// <summary>
    /// Window_FlipClock.xaml 的交互逻辑
    /// </summary>
    public partial class Window_FlipClock : Window
    {
        /// <summary>
        /// Folder that holds the running assembly. Settings.ini and the executable path written to
        /// the registry are both built from it.
        /// </summary>
        private static string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Ticks once a second. It starts a flip only when the minute differs from lastMinute, so
        /// most ticks just refresh the date and trim memory.
        /// </summary>
        private DispatcherTimer timer = null;
        /// <summary>
        /// Drives the hour animation (Digit1/Digit2) with frame1. Its own tick stops it once frame1
        /// passes 21.
        /// </summary>
        private DispatcherTimer Flip1Timer = null;
        /// <summary>
        /// Drives the minute animation (Digit3/Digit4) with frame2, in the same way as Flip1Timer.
        /// </summary>
        private DispatcherTimer Flip2Timer = null;

        /// <summary>
        /// 0 is small (scale 0.6), 1 is medium (0.8), and any other value is large (1.0). It also
        /// selects the edge offsets in setWindowPostion.
        /// </summary>
        private int sizeCode = 1;
        /// <summary>
        /// 0–6 are the preset placements in setWindowPostion. 7, like any unknown value, means the
        /// custom spot stored in preThisLeft/preThisTop.
        /// </summary>
        private int positionCode = 5;
        /// <summary>
        /// 0 means 24-hour display, and the menu stores 1 for 12-hour. The digit helpers treat any
        /// non-zero value as 12-hour, while the AM/PM code tests for exactly 1.
        /// </summary>
        private int timeMode = 0;

        /// <summary>
        /// Both start at -1, so the first comparison against a real hour or minute always differs.
        /// </summary>
        private int lastHour = -1;
        private int lastMinute = -1;
        /// <summary>
        /// Current animation frame, 0–21, for the hours and the minutes. It also indexes
        /// bitmapImages, so it must stay below that array's length of 22.
        /// </summary>
        private int frame1 = 0;
        private int frame2 = 0;

        /// <summary>
        /// Hold the custom position read from Settings.ini. During a drag they hold the window
        /// position at mouse-down, which mouse-up compares against to detect a real move.
        /// </summary>
        private double preThisTop = 0;
        private double preThisLeft = 0;

        /// <summary>
        /// Set on mouse-down. mouseLocation is the grab point measured relative to Bg.
        /// </summary>
        private bool mouseDown = false;
        private Point mouseLocation;

        /// <summary>
        /// bitmapImages holds 22 background frames indexed by frame1/frame2. digitsTops and
        /// digitsBottoms hold the top and bottom half-images of each digit, indexed by the digit
        /// value 0–9.
        /// </summary>
        private BitmapImage[] bitmapImages = null;
        private BitmapImage[] digitsTops = null;
        private BitmapImage[] digitsBottoms = null;

        private BitmapImage AM;
        private BitmapImage PM;

        /// <summary>
        /// Win32 call used by FlushMemory. Passing -1 for both sizes asks Windows to trim the
        /// process working set.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        //声明委托
        private event EventHandler FlipMinutesFinished;
        /// <summary>
        /// FlipMinutesFinished is raised by Flip2Timer_Tick at frame 11, while the minute animation
        /// is still running. FlipHoursFinished is raised by Flip1Timer_Tick after the last frame.
        /// Both are subscribed in Window_SourceInitialized before any flip starts, so they have
        /// handlers when raised.
        /// </summary>
        private event EventHandler FlipHoursFinished;

        public Window_FlipClock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The startup order matters. The arrays exist before iniImageSources fills them. Settings
        /// are read and the window is placed before the timers exist. Both flip timers are created
        /// and both events subscribed before FlipMinutes/FlipHours start them, and the main timer
        /// starts last.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            bitmapImages = new BitmapImage[22];
            digitsTops = new BitmapImage[10];
            digitsBottoms = new BitmapImage[10];

            ReadSettings();
            iniImageSources();
            DateTime now = DateTime.Now;
            // The ddd specifier gives the current culture's abbreviated day name. timer_Tick
            // reapplies the same format every second.
            Date.Text = now.ToString("yyyy/MM/dd   周ddd");

            #region 翻页1定时器
            Flip1Timer = new DispatcherTimer();
            // 22 frames at 15 ms each gives a nominal flip of about 330 ms. DispatcherTimer ticks
            // can arrive later than the interval.
            Flip1Timer.Interval = TimeSpan.FromMilliseconds(15);
            Flip1Timer.Tick += new EventHandler(Flip1Timer_Tick);
            #endregion

            #region 翻页2定时器
            Flip2Timer = new DispatcherTimer();
            Flip2Timer.Interval = TimeSpan.FromMilliseconds(15);
            Flip2Timer.Tick += new EventHandler(Flip2Timer_Tick);
            #endregion

            #region 主定时器
            timer = new DispatcherTimer();
            // A new minute is noticed at the next tick, so it can show up to about a second late.
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            #endregion

            FlipMinutesFinished += new EventHandler(MainWindow_FlipMinutesFinished);
            FlipHoursFinished += new EventHandler(MainWindow_FlipHoursFinished);

            // Minutes go first, then hours. FlipHours sets lastHour at once, so when the minute
            // animation reaches frame 11 its hour check sees no change and starts no second hour
            // flip; it still sets the AM/PM icon. The raw 0–23 hour is passed even in 12-hour
            // mode, and the digit helpers convert it.
            FlipMinutes(now.Minute);
            FlipHours(now.Hour);

            timer.Start();
        }

        /// <summary>
        /// Reads Settings.ini as key=value lines and matches each line by key prefix, so line order
        /// does not matter and other lines are ignored. Each value is the text after the '='.
        /// Without the file, defaults are used: medium size, top-right, 24-hour, unlocked, not on
        /// top. Either way it then syncs the menu, applies the scale and places the window.
        /// </summary>
        private void ReadSettings()
        {
            string fileName = path + @"\Settings.ini";
            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                {
                    StreamReader sr = new StreamReader(fs);
                    string line = null;
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (line.StartsWith("OnTop"))
                        {
                            // Convert.ToBoolean accepts the True/False text that WriteSettings
                            // writes.
                            OnTop.IsChecked = Convert.ToBoolean(line.Split('=')[1]);
                            if (OnTop.IsChecked)
                            {
                                this.Topmost = true;
                            }
                        }
                        if (line.StartsWith("LockWindow"))
                        {
                            LockWindow.IsChecked = Convert.ToBoolean(line.Split('=')[1]);
                            if (LockWindow.IsChecked)
                            {
                                // Locking here detaches the three mouse handlers, so the window
                                // cannot be dragged from startup on.
                                ToLockWindow(true);
                            }
                        }
                        if (line.StartsWith("WindowSize"))
                        {
                            this.sizeCode = Convert.ToInt32(line.Split('=')[1]);
                        }
                        if (line.StartsWith("WindowPosition"))
                        {
                            this.positionCode = Convert.ToInt32(line.Split('=')[1]);
                        }
                        // Used as the window position only when positionCode selects the custom
                        // branch. For the presets, setWindowPostion computes Left/Top itself.
                        if (line.StartsWith("Left"))
                        {
                            this.preThisLeft = Convert.ToDouble(line.Split('=')[1]);
                        }
                        if (line.StartsWith("Top"))
                        {
                            this.preThisTop = Convert.ToDouble(line.Split('=')[1]);
                        }
                        if (line.StartsWith("TimeMode"))
                        {
                            this.timeMode = Convert.ToInt32(line.Split('=')[1]);
                        }
                    }
                    sr.Close();
                    fs.Close();
                }
            }
            else
            {
                //默认值
                OnTop.IsChecked = false;
                LockWindow.IsChecked = false;
                this.sizeCode = 1;
                this.positionCode = 5;
                this.preThisLeft = 0;
                this.preThisTop = 0;
                this.timeMode = 0;

            }
            //初始化菜单项
            iniMenuItems();
            // Size is applied before position because setWindowPostion picks its edge offsets from
            // sizeCode.
            setWindowSize();
            setWindowPostion();
        }

        /// <summary>
        /// 初始化菜单项
        /// </summary>
        private void iniMenuItems()
        {
            // Only sets the matching item and clears nothing. It is reached only from ReadSettings
            // at startup.
            switch (this.sizeCode)
            {
                case 0:
                    SmaWindow.IsChecked = true;
                    break;
                case 1:
                    MidWindow.IsChecked = true;
                    break;
                default:
                    LarWindow.IsChecked = true;
                    break;
            }
            switch (this.positionCode)
            {
                case 0:
                    Window_LT.IsChecked = true;
                    break;
                case 1:
                    Window_LD.IsChecked = true;
                    break;
                case 2:
                    Window_MT.IsChecked = true;
                    break;
                case 3:
                    Window_MM.IsChecked = true;
                    break;
                case 4:
                    Window_MD.IsChecked = true;
                    break;
                case 5:
                    Window_RT.IsChecked = true;
                    break;
                case 6:
                    Window_RD.IsChecked = true;
                    break;
                // Code 7 and any out-of-range value both land on the custom item, matching the
                // default branch of setWindowPostion.
                default:
                    Window_Cus.IsChecked = true;
                    break;

            }
            if (this.timeMode == 0)
            {
                TwentyFour.IsChecked = true;
            }
            else
            {
                Twelve.IsChecked = true;
            }
            // Mode 2 takes the check branch of RegistryActions, which ticks StartUP when the Run
            // value exists. Start-with-Windows is not stored in Settings.ini.
            this.RegistryActions(2);
        }

        /// <summary>
        /// Loads each image once from resources in the BelbeLio assembly through pack URIs. These
        /// are the background frames 0.png–21.png, plus n(1).png (top half) and n(2).png (bottom
        /// half) for each digit n. The loops run to each array's length, so those lengths must
        /// match the files present.
        /// </summary>
        private void iniImageSources()
        {
            for (int i = 0; i < bitmapImages.Length; i++)
            {
                bitmapImages[i] = new BitmapImage(new Uri(string.Format(@"pack://application:,,,/BelbeLio;component/Resources/Background/{0}.png", i), UriKind.Absolute));
            }

            for (int i = 0; i < digitsTops.Length; i++)
            {
                digitsTops[i] = new BitmapImage(new Uri(string.Format(@"pack://application:,,,/BelbeLio;component/Resources/Digits/{0}(1).png", i), UriKind.Absolute));
                digitsBottoms[i] = new BitmapImage(new Uri(string.Format(@"pack://application:,,,/BelbeLio;component/Resources/Digits/{0}(2).png", i), UriKind.Absolute));
            }

            // These icons are assigned to AmPm by MainWindow_FlipMinutesFinished in 12-hour mode.
            AM = new BitmapImage(new Uri(@"pack://application:,,,/BelbeLio;component/Resources/icon_clock_am.png", UriKind.Absolute));
            PM = new BitmapImage(new Uri(@"pack://application:,,,/BelbeLio;component/Resources/icon_clock_pm.png", UriKind.Absolute));
        }

        #region timer_Tick
        /// <summary>
        /// The minute is compared with lastMinute, which FlipMinutes updates right away, so each
        /// new minute starts one flip even though this runs every second. FlushMemory runs on every
        /// tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            if (now.Minute != lastMinute)
            {
                FlipMinutes(DateTime.Now.Minute);
            }
            FlushMemory();
            Date.Text = DateTime.Now.ToString("yyyy/MM/dd   周ddd");
        }
        #endregion

        #region Flip1Timer_Tick
        /// <summary>
        /// Plays one frame of the hour animation on each 15 ms tick of Flip1Timer. Frames 0–11 take
        /// Scale1/Skew1 from ScaleY 1 down to 0 and AngleX 0 to -15. Frame 12 swaps in the new
        /// digit. Frames 13–21 take Scale2/Skew2 from ScaleY 0.1 up to 1 and AngleX 12 to 0.
        /// </summary>
        private void Flip1Timer_Tick(object sender, EventArgs e)
        {
            // The background follows the frame. frame1 stays within 0–21 here, matching the 22
            // entries of bitmapImages.
            HoursBg.Source = bitmapImages[frame1];
            switch (frame1)
            {
                // Frame 0 makes both top layers visible and resets the first pair of transforms to
                // identity.
                case 0:
                    Digit1Top.Visibility = Visibility.Visible;
                    Digit1FlipTop.Visibility = Visibility.Visible;
                    Digit1Scale1.ScaleY = 1;
                    Digit1Skew1.AngleX = 0;

                    Digit2Top.Visibility = Visibility.Visible;
                    Digit2FlipTop.Visibility = Visibility.Visible;
                    Digit2Scale1.ScaleY = 1;
                    Digit2Skew1.AngleX = 0;
                    break;
                case 1:
                    Digit1Scale1.ScaleY = 1.1;
                    Digit1Skew1.AngleX = -1;

                    Digit2Scale1.ScaleY = 1.1;
                    Digit2Skew1.AngleX = -1;
                    break;
                case 2:
                    Digit1Scale1.ScaleY = 1.1;
                    Digit1Skew1.AngleX = -2;

                    Digit2Scale1.ScaleY = 1.1;
                    Digit2Skew1.AngleX = -2;
                    break;
                case 3:
                    Digit1Scale1.ScaleY = 1.0;
                    Digit1Skew1.AngleX = -3;

                    Digit2Scale1.ScaleY = 1;
                    Digit2Skew1.AngleX = -3;
                    break;
                case 4:
                    Digit1Scale1.ScaleY = 0.9;
                    Digit1Skew1.AngleX = -4;

                    Digit2Scale1.ScaleY = 0.9;
                    Digit2Skew1.AngleX = -4;
                    break;
                case 5:
                    Digit1Scale1.ScaleY = 0.8;
                    Digit1Skew1.AngleX = -5;

                    Digit2Scale1.ScaleY = 0.8;
                    Digit2Skew1.AngleX = -5;
                    break;
                case 6:
                    Digit1Scale1.ScaleY = 0.75;
                    Digit1Skew1.AngleX = -7;

                    Digit2Scale1.ScaleY = 0.75;
                    Digit2Skew1.AngleX = -7;
                    break;
                case 7:
                    Digit1Scale1.ScaleY = 0.7;
                    Digit1Skew1.AngleX = -9;

                    Digit2Scale1.ScaleY = 0.7;
                    Digit2Skew1.AngleX = -9;
                    break;
                case 8:
                    Digit1Scale1.ScaleY = 0.65;
                    Digit1Skew1.AngleX = -10;

                    Digit2Scale1.ScaleY = 0.65;
                    Digit2Skew1.AngleX = -10;
                    break;
                case 9:
                    Digit1Scale1.ScaleY = 0.6;
                    Digit1Skew1.AngleX = -12;

                    Digit2Scale1.ScaleY = 0.6;
                    Digit2Skew1.AngleX = -12;
                    break;
                case 10:
                    Digit1Scale1.ScaleY = 0.3;
                    Digit1Skew1.AngleX = -14;

                    Digit2Scale1.ScaleY = 0.3;
                    Digit2Skew1.AngleX = -14;
                    break;
                case 11:
                    Digit1Scale1.ScaleY = 0.0;
                    Digit1Skew1.AngleX = -15;

                    Digit2Scale1.ScaleY = 0.0;
                    Digit2Skew1.AngleX = -15;
                    break;
                // Midpoint of the flip. Top takes the new top half from FlipTop and is hidden for
                // now. Bottom and FlipBottom exchange sources, so Bottom shows the new bottom half
                // and FlipBottom the old one. The first transforms return to identity, and the
                // second ones start nearly collapsed.
                case 12:
                    Digit1Top.Visibility = Visibility.Hidden;
                    Digit1Bottom.Visibility = Visibility.Visible;
                    Digit1Top.Source = Digit1FlipTop.Source;
                    ImageSource source = Digit1FlipBottom.Source;
                    Digit1FlipBottom.Source = Digit1Bottom.Source;
                    Digit1Bottom.Source = source;
                    Digit1FlipBottom.Visibility = Visibility.Visible;
                    Digit1Scale1.ScaleY = 1;
                    Digit1Skew1.AngleX = 0;
                    Digit1Scale2.ScaleY = 0.1;
                    Digit1Skew2.AngleX = 12;

                    Digit2Top.Visibility = Visibility.Hidden;
                    Digit2Bottom.Visibility = Visibility.Visible;
                    Digit2Top.Source = Digit2FlipTop.Source;
                    source = Digit2FlipBottom.Source;
                    Digit2FlipBottom.Source = Digit2Bottom.Source;
                    Digit2Bottom.Source = source;
                    Digit2FlipBottom.Visibility = Visibility.Visible;
                    Digit2Scale1.ScaleY = 1;
                    Digit2Skew1.AngleX = 0;
                    Digit2Scale2.ScaleY = 0.1;
                    Digit2Skew2.AngleX = 12;
                    break;
                case 13:
                    Digit1Scale2.ScaleY = 0.5;
                    Digit1Skew2.AngleX = 9;

                    Digit2Scale2.ScaleY = 0.5;
                    Digit2Skew2.AngleX = 9;
                    break;
                case 14:
                    Digit1Scale2.ScaleY = 0.6;
                    Digit1Skew2.AngleX = 7;

                    Digit2Scale2.ScaleY = 0.6;
                    Digit2Skew2.AngleX = 7;
                    break;
                case 15:
                    Digit1Scale2.ScaleY = 0.7;
                    Digit1Skew2.AngleX = 6;

                    Digit2Scale2.ScaleY = 0.7;
                    Digit2Skew2.AngleX = 6;
                    break;
                case 16:
                    Digit1Scale2.ScaleY = 0.75;
                    Digit1Skew2.AngleX = 5;

                    Digit2Scale2.ScaleY = 0.75;
                    Digit2Skew2.AngleX = 5;
                    break;
                case 17:
                    Digit1Scale2.ScaleY = 0.8;
                    Digit1Skew2.AngleX = 4;

                    Digit2Scale2.ScaleY = 0.8;
                    Digit2Skew2.AngleX = 4;
                    break;
                case 18:
                    Digit1Scale2.ScaleY = 0.85;
                    Digit1Skew2.AngleX = 3;

                    Digit2Scale2.ScaleY = 0.85;
                    Digit2Skew2.AngleX = 3;
                    break;
                case 19:
                    Digit1Scale2.ScaleY = 0.9;
                    Digit1Skew2.AngleX = 2;

                    Digit2Scale2.ScaleY = 0.9;
                    Digit2Skew2.AngleX = 2;
                    break;
                case 20:
                    Digit1Scale2.ScaleY = 0.95;
                    Digit1Skew2.AngleX = 1;

                    Digit2Scale2.ScaleY = 0.95;
                    Digit2Skew2.AngleX = 1;
                    break;
                case 21:
                    Digit1Scale2.ScaleY = 1;
                    Digit1Skew2.AngleX = 0;

                    Digit2Scale2.ScaleY = 1;
                    Digit2Skew2.AngleX = 0;
                    break;
            }

            // After frame 21 the animation ends. The counter resets for the next flip, and the
            // background is cleared and hidden. FlipBottom gets Bottom's image, and only Top and
            // Bottom stay visible, both showing the new digit. Then FlipHoursFinished is raised.
            frame1++;
            if (frame1 > 21)
            {
                frame1 = 0;
                Flip1Timer.Stop();
                HoursBg.Source = null;
                HoursBg.Visibility = Visibility.Hidden;
                Digit1Bottom.Visibility = Visibility.Visible;
                Digit1FlipBottom.Source = Digit1Bottom.Source;
                Digit1Top.Visibility = Visibility.Visible;
                Digit1FlipTop.Visibility = Visibility.Hidden;
                Digit1FlipBottom.Visibility = Visibility.Hidden;

                Digit2Bottom.Visibility = Visibility.Visible;
                Digit2FlipBottom.Source = Digit2Bottom.Source;
                Digit2Top.Visibility = Visibility.Visible;
                Digit2FlipTop.Visibility = Visibility.Hidden;
                Digit2FlipBottom.Visibility = Visibility.Hidden;

                FlipHoursFinished.Invoke(null, EventArgs.Empty);
            }

        }
        #endregion

        #region Flip2Timer_Tick
        /// <summary>
        /// Runs the same 22-frame sequence as Flip1Timer_Tick, but on the minute digits
        /// Digit3/Digit4 with frame2 and MinutesBg. It raises its event at frame 11 rather than at
        /// the end.
        /// </summary>
        private void Flip2Timer_Tick(object sender, EventArgs e)
        {
            MinutesBg.Source = bitmapImages[frame2];
            switch (frame2)
            {
                case 0:
                    Digit3Top.Visibility = Visibility.Visible;
                    Digit3FlipTop.Visibility = Visibility.Visible;
                    Digit3Scale1.ScaleY = 1;
                    Digit3Skew1.AngleX = 0;

                    Digit4Top.Visibility = Visibility.Visible;
                    Digit4FlipTop.Visibility = Visibility.Visible;
                    Digit4Scale1.ScaleY = 1;
                    Digit4Skew1.AngleX = 0;
                    break;
                case 1:
                    Digit3Scale1.ScaleY = 1.1;
                    Digit3Skew1.AngleX = -1;

                    Digit4Scale1.ScaleY = 1.1;
                    Digit4Skew1.AngleX = -1;
                    break;
                case 2:
                    Digit3Scale1.ScaleY = 1.1;
                    Digit3Skew1.AngleX = -2;

                    Digit4Scale1.ScaleY = 1.1;
                    Digit4Skew1.AngleX = -2;
                    break;
                case 3:
                    Digit3Scale1.ScaleY = 1;
                    Digit3Skew1.AngleX = -3;

                    Digit4Scale1.ScaleY = 1;
                    Digit4Skew1.AngleX = -3;
                    break;
                case 4:
                    Digit3Scale1.ScaleY = 0.9;
                    Digit3Skew1.AngleX = -4;

                    Digit4Scale1.ScaleY = 0.9;
                    Digit4Skew1.AngleX = -4;
                    break;
                case 5:
                    Digit3Scale1.ScaleY = 0.8;
                    Digit3Skew1.AngleX = -5;

                    Digit4Scale1.ScaleY = 0.8;
                    Digit4Skew1.AngleX = -5;
                    break;
                case 6:
                    Digit3Scale1.ScaleY = 0.75;
                    Digit3Skew1.AngleX = -7;

                    Digit4Scale1.ScaleY = 0.75;
                    Digit4Skew1.AngleX = -7;
                    break;
                case 7:
                    Digit3Scale1.ScaleY = 0.7;
                    Digit3Skew1.AngleX = -9;

                    Digit4Scale1.ScaleY = 0.7;
                    Digit4Skew1.AngleX = -9;
                    break;
                case 8:
                    Digit3Scale1.ScaleY = 0.65;
                    Digit3Skew1.AngleX = -10;

                    Digit4Scale1.ScaleY = 0.65;
                    Digit4Skew1.AngleX = -10;
                    break;
                case 9:
                    Digit3Scale1.ScaleY = 0.6;
                    Digit3Skew1.AngleX = -12;

                    Digit4Scale1.ScaleY = 0.6;
                    Digit4Skew1.AngleX = -12;
                    break;
                case 10:
                    Digit3Scale1.ScaleY = 0.3;
                    Digit3Skew1.AngleX = -14;

                    Digit4Scale1.ScaleY = 0.3;
                    Digit4Skew1.AngleX = -14;
                    break;
                case 11:
                    Digit3Scale1.ScaleY = 0.0;
                    Digit3Skew1.AngleX = -15;

                    Digit4Scale1.ScaleY = 0.0;
                    Digit4Skew1.AngleX = -15;
                    // Raised while the minute animation is still running. If the hour changed, the
                    // hour flip then runs alongside the rest of this one, on its own timer and
                    // counter.
                    FlipMinutesFinished(sender, e);
                    break;
                case 12:
                    // Same midpoint swap as the hour flip: Top takes the new top half, and Bottom
                    // and FlipBottom exchange sources.
                    Digit3Top.Visibility = Visibility.Hidden;
                    Digit3Bottom.Visibility = Visibility.Visible;
                    Digit3Top.Source = Digit3FlipTop.Source;
                    ImageSource source = Digit3FlipBottom.Source;
                    Digit3FlipBottom.Source = Digit3Bottom.Source;
                    Digit3Bottom.Source = source;
                    Digit3FlipBottom.Visibility = Visibility.Visible;
                    Digit3Scale1.ScaleY = 1;
                    Digit3Skew1.AngleX = 0;
                    Digit3Scale2.ScaleY = 0.1;
                    Digit3Skew2.AngleX = 12;

                    Digit4Top.Visibility = Visibility.Hidden;
                    Digit4Bottom.Visibility = Visibility.Visible;
                    Digit4Top.Source = Digit4FlipTop.Source;
                    source = Digit4FlipBottom.Source;
                    Digit4FlipBottom.Source = Digit4Bottom.Source;
                    Digit4Bottom.Source = source;
                    Digit4FlipBottom.Visibility = Visibility.Visible;
                    Digit4Scale1.ScaleY = 1;
                    Digit4Skew1.AngleX = 0;
                    Digit4Scale2.ScaleY = 0.1;
                    Digit4Skew2.AngleX = 12;
                    break;
                case 13:
                    Digit3Scale2.ScaleY = 0.5;
                    Digit3Skew2.AngleX = 9;

                    Digit4Scale2.ScaleY = 0.5;
                    Digit4Skew2.AngleX = 9;
                    break;
                case 14:
                    Digit3Scale2.ScaleY = 0.6;
                    Digit3Skew2.AngleX = 7;

                    Digit4Scale2.ScaleY = 0.6;
                    Digit4Skew2.AngleX = 7;
                    break;
                case 15:
                    Digit3Scale2.ScaleY = 0.7;
                    Digit3Skew2.AngleX = 6;

                    Digit4Scale2.ScaleY = 0.7;
                    Digit4Skew2.AngleX = 6;
                    break;
                case 16:
                    Digit3Scale2.ScaleY = 0.75;
                    Digit3Skew2.AngleX = 5;

                    Digit4Scale2.ScaleY = 0.75;
                    Digit4Skew2.AngleX = 5;
                    break;
                case 17:
                    Digit3Scale2.ScaleY = 0.8;
                    Digit3Skew2.AngleX = 4;

                    Digit4Scale2.ScaleY = 0.8;
                    Digit4Skew2.AngleX = 4;
                    break;
                case 18:
                    Digit3Scale2.ScaleY = 0.85;
                    Digit3Skew2.AngleX = 3;

                    Digit4Scale2.ScaleY = 0.85;
                    Digit4Skew2.AngleX = 3;
                    break;
                case 19:
                    Digit3Scale2.ScaleY = 0.9;
                    Digit3Skew2.AngleX = 2;

                    Digit4Scale2.ScaleY = 0.9;
                    Digit4Skew2.AngleX = 2;
                    break;
                case 20:
                    Digit3Scale2.ScaleY = 0.95;
                    Digit3Skew2.AngleX = 1;

                    Digit4Scale2.ScaleY = 0.95;
                    Digit4Skew2.AngleX = 1;
                    break;
                case 21:
                    Digit3Scale2.ScaleY = 1;
                    Digit3Skew2.AngleX = 0;

                    Digit4Scale2.ScaleY = 1;
                    Digit4Skew2.AngleX = 0;
                    break;
            }

            // Same end-of-animation reset as the hour timer, except that no event is raised here.
            frame2++;
            if (frame2 > 21)
            {
                frame2 = 0;
                Flip2Timer.Stop();
                MinutesBg.Source = null;
                MinutesBg.Visibility = Visibility.Hidden;
                Digit3Bottom.Visibility = Visibility.Visible;
                Digit3FlipBottom.Source = Digit3Bottom.Source;
                Digit3Top.Visibility = Visibility.Visible;
                Digit3FlipTop.Visibility = Visibility.Hidden;
                Digit3FlipBottom.Visibility = Visibility.Hidden;

                Digit4Bottom.Visibility = Visibility.Visible;
                Digit4FlipBottom.Source = Digit4Bottom.Source;
                Digit4Top.Visibility = Visibility.Visible;
                Digit4FlipTop.Visibility = Visibility.Hidden;
                Digit4FlipBottom.Visibility = Visibility.Hidden;
            }
        }
        #endregion

        #region 委托
        /// <summary>
        /// Runs after an hour flip ends and only trims memory.
        /// </summary>
        private void MainWindow_FlipHoursFinished(object sender, EventArgs e)
        {
            FlushMemory();
        }

        /// <summary>
        /// Handles the mid-animation signal from the minute flip. It starts an hour flip only when
        /// the real hour differs from lastHour. It always shows or hides the AM/PM icon, so a mode
        /// change shows up at the next minute flip.
        /// </summary>
        private void MainWindow_FlipMinutesFinished(object sender, EventArgs e)
        {
            #region 翻小时
            DateTime now = DateTime.Now;
            if (now.Hour != lastHour)
            {
                if (timeMode == 1)
                {
                    #region 12小时制
                    now = DateTime.Now;
                    // The hh format gives 1–12. For example, 15:00 gives 3 and 00:00 gives 12. The
                    // digit helpers also accept the raw 0–23 hour.
                    FlipHours(Convert.ToInt32(now.ToString("hh")));
                    #endregion
                }
                else
                {
                    #region 24小时制
                    // 24-hour mode passes the hour as 0–23.
                    FlipHours(DateTime.Now.Hour);
                    #endregion
                }
            }
            #endregion

            #region AM PM
            if (timeMode == 1)
            {
                now = DateTime.Now;
                // Hours 12–23 show PM. Every other hour shows AM.
                if (now.Hour >= 12 && now.Hour <= 23)
                {
                    AmPm.Source = PM;
                }
                else
                {
                    AmPm.Source = AM;
                }
                AmPm.Visibility = Visibility.Visible;
            }
            else
            {
                // In 24-hour mode the icon is hidden.
                AmPm.Visibility = Visibility.Hidden;
            }
            #endregion

            FlushMemory();
        }
        #endregion

        /// <summary>
        /// Forces a full garbage collection and waits for finalizers. Then, on NT-based Windows, it
        /// asks the OS to trim the working set by passing -1/-1. It is called every second from
        /// timer_Tick, after each flip and on close.
        /// </summary>
        private void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        /// <summary>
        /// 翻时间
        /// </summary>
        /// <param name="h">传入实时的小时数</param>
        private void FlipHours(int h)
        {
            // lastHour holds the real 0–23 hour even when h is in 12-hour form, since it is
            // compared against DateTime.Now.Hour.
            lastHour = DateTime.Now.Hour;
            // Both digits come from h under the current timeMode. For example, h = 9 gives 0 and 9
            // in either mode; h = 21 gives 2 and 1 in 24-hour mode, and 0 and 9 in 12-hour mode.
            int firstDigit = GetFirstHourDigit(h);
            int lastDigit = GetLastHourDigit(h);
            Digit1FlipTop.Opacity = 1;
            Digit1FlipBottom.Opacity = 1;
            // The new digit goes only into the flip layers. Top and Bottom keep the old digit
            // until the animation swaps them at frame 12.
            Digit1FlipTop.Source = digitsTops[firstDigit];
            Digit1FlipBottom.Source = digitsBottoms[firstDigit];
            Digit2FlipTop.Source = digitsTops[lastDigit];
            Digit2FlipBottom.Source = digitsBottoms[lastDigit];
            HoursBg.Visibility = Visibility.Visible;
            // frame1 is not reset here, so an hour flip that is already running continues from its
            // current frame with these new images.
            Flip1Timer.Start();
        }

        /// <summary>
        /// 翻分钟
        /// </summary>
        /// <param name="m">传入实时的分钟数</param>
        private void FlipMinutes(int m)
        {
            // lastMinute is set before the animation runs, so the next one-second tick does not
            // start a second flip for the same minute.
            lastMinute = m;
            // For example, m = 7 gives digits 0 and 7, and m = 42 gives 4 and 2.
            int firstDigit = GetFirstMinuteDigit(m);
            int lastDigit = GetLastMinuteDigit(m);
            Digit3FlipTop.Source = digitsTops[firstDigit];
            Digit3FlipBottom.Source = digitsBottoms[firstDigit];
            Digit4FlipTop.Source = digitsTops[lastDigit];
            Digit4FlipBottom.Source = digitsBottoms[lastDigit];
            MinutesBg.Visibility = Visibility.Visible;
            Flip2Timer.Start();
        }

        /// <summary>
        /// 获得小时数十位上的数
        /// </summary>
        /// <param name="hour">传入实时的小时数</param>
        /// <returns>如果小时数>9&&小时数<24,则返回小时数十位上的数，若否则返回0</returns>
        private int GetFirstHourDigit(int hour)
        {
            #region 24进制
            // In 24-hour mode, 10–23 give 1 or 2 (17 gives 1). Hours 0–9 and anything out of range
            // give 0.
            if (timeMode == 0)
            {
                if (hour > 9 && hour < 24)
                {
                    return hour / 10;
                }
                else
                {
                    return 0;
                }
            }
            #endregion
            #region 12进制
            else
            {
                // In 12-hour mode both 1–12 and raw 0–23 are accepted. 10–12 give 1, and so do 22
                // and 23, which read as 10 and 11. All other hours, including 13–21, give 0.
                if (hour > 9 && hour <= 12)
                {
                    return hour / 10;
                }
                else if ((hour >= 22 && hour <= 23) || hour == 0)
                {
                    // Hour 0 reads "12", as 00:xx is 12 AM.
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            #endregion
        }

        /// <summary>
        /// 获得小时数个位上的数
        /// </summary>
        /// <param name="hour">传入实时的小时数</param>
        /// <returns>小时数大于9小时小于24则返回小时数个位上的数，0－9则返回小时数本身，其他定返回0</returns>
        private int GetLastHourDigit(int hour)
        {
            #region 24进制
            // In 24-hour mode this gives the units digit. For example, 23 gives 3 and 7 gives 7.
            if (timeMode == 0)
            {
                if (hour > 9 && hour < 24)
                {
                    return GetRemainder(hour, 10);
                }
                else if (hour < 24)
                {
                    return hour;
                }
                else
                {
                    return 0;
                }
            }
            #endregion
            #region 12进制
            else
            {
                // Traces for 12-hour mode: 11 gives 1, 15 gives 3, and 23 gives GetRemainder(11,
                // 10) = 1. 0 gives 2 so it reads "12", and 1–9 return themselves. With
                // GetFirstHourDigit, 23 reads 11 and 0 reads 12.
                if (hour > 9 && hour <= 12)
                {
                    return GetRemainder(hour, 10);
                }
                else if (hour > 12 && hour < 22)
                {
                    return hour - 12;
                }
                else if (hour >= 22 && hour <= 23)
                {
                    return GetRemainder(hour - 12, 10);
                }
                else if (hour == 0)
                {
                    return 2;
                }
                else if (hour >= 0 && hour <= 9)
                {
                    return hour;
                }
                else
                {
                    return 0;
                }
            }
            #endregion
        }

        /// <summary>
        /// 获得分钟数十位上的数
        /// </summary>
        /// <param name="minute">传入实时的分钟数</param>
        /// <returns>如果分钟数大于9,则返回十位上的数,否则返回0</returns>
        private int GetFirstMinuteDigit(int minute)
        {
            // Minutes 0–59 give 0–5. For example, 38 gives 3.
            if (minute > 9)
            {
                return minute / 10;
            }
            return 0;
        }

        /// <summary>
        /// 获得分钟数个位上的数
        /// </summary>
        /// <param name="minute">传入实时的分钟数</param>
        /// <returns>分钟数大于9,则返回个位上的数,否则分钟数本身</returns>
        private int GetLastMinuteDigit(int minute)
        {
            // For example, 38 gives 8. Minutes 0–9 are returned unchanged.
            if (minute > 9)
            {
                return GetRemainder(minute, 10);
            }
            return minute;
        }

        /// <summary>
        /// 求余
        /// </summary>
        /// <param name="a">被除数</param>
        /// <param name="b">除数</param>
        /// <returns>余数</returns>
        private int GetRemainder(int a, int b)
        {
            // Integer division truncates, so a - (a / b) * b is the remainder. For example, 47 and
            // 10 give 4, then 47 - 40 = 7. This equals a % b for the non-negative values used
            // here, and b must not be 0.
            int i = a / b;
            return a - i * b;
        }

        /// <summary>
        /// Starts a drag by recording the grab point relative to Bg and the window's current
        /// position. Mouse-up compares against that position to see whether the window actually
        /// moved.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseLocation = e.GetPosition(Bg);
            preThisTop = this.Top;
            preThisLeft = this.Left;
            mouseDown = true;
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click without movement changes nothing. A real move switches the position menu to
            // custom, stores the new Left/Top for setWindowPostion's default branch and reapplies
            // it. The new position reaches Settings.ini at the next WriteSettings call.
            if (mouseDown)
            {
                mouseDown = false;
                if (this.preThisTop != this.Top || this.preThisLeft != this.Left)
                {
                    this.disCheckAll();
                    Window_Cus.IsChecked = true;
                    this.positionCode = 7;
                    this.preThisTop = this.Top;
                    this.preThisLeft = this.Left;

                    setWindowPostion();
                }
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown && e.LeftButton == MouseButtonState.Pressed)
            {
                // Bg moves with the window, so after each shift the cursor's position over Bg
                // returns toward the grab point. Measuring every move against the unchanged
                // mouseLocation keeps the window under the cursor. For example, with a grab at
                // (50,20) and the cursor at (58,17), Left grows by 8 and Top shrinks by 3.
                Point location = e.GetPosition(Bg);
                this.Left += location.X - mouseLocation.X;
                this.Top += location.Y - mouseLocation.Y;
            }
        }

        #region 保持最前端
        private void OnTop_Click(object sender, RoutedEventArgs e)
        {
            // The check mark is toggled in code, Topmost follows it, and the file is rewritten on
            // every toggle.
            if (OnTop.IsChecked)
            {
                OnTop.IsChecked = false;
                this.Topmost = false;
            }
            else
            {
                OnTop.IsChecked = true;
                this.Topmost = true;
            }
            WriteSettings();
        }
        #endregion

        #region 锁定窗口
        private void MenuItem_Click_Lock(object sender, RoutedEventArgs e)
        {
            // This only unlocks when the item is checked, so calls to ToLockWindow alternate
            // between lock and unlock.
            if (LockWindow.IsChecked)
            {
                LockWindow.IsChecked = false;
                ToLockWindow(false);
            }
            else
            {
                LockWindow.IsChecked = true;
                ToLockWindow(true);
            }
            WriteSettings();
        }

        /// <summary>
        /// Locking detaches the three drag handlers and unlocking attaches them. Removing a handler
        /// that is not attached does nothing, while each false call adds one more subscription of
        /// every handler.
        /// </summary>
        private void ToLockWindow(bool isLock)
        {
            if (isLock)
            {
                this.MouseLeftButtonDown -= new MouseButtonEventHandler(Window_MouseLeftButtonDown);
                this.MouseMove -= new MouseEventHandler(Window_MouseMove);
                this.MouseLeftButtonUp -= new MouseButtonEventHandler(Window_MouseLeftButtonUp);
            }
            else
            {
                this.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
                this.MouseMove += new MouseEventHandler(Window_MouseMove);
                this.MouseLeftButtonUp += new MouseButtonEventHandler(Window_MouseLeftButtonUp);
            }
        }
        #endregion

        #region 设定窗口大小
        private void MenuItem_Click_S(object sender, RoutedEventArgs e)
        {
            // Each size item checks itself, clears the other two and sets sizeCode. It then
            // rescales and re-places the window, because the edge offsets depend on size, and
            // saves so the stored Left/Top are the new ones.
            SmaWindow.IsChecked = true;
            MidWindow.IsChecked = false;
            LarWindow.IsChecked = false;
            this.sizeCode = 0;
            setWindowSize();
            setWindowPostion();
            WriteSettings();
        }

        private void MenuItem_Click_M(object sender, RoutedEventArgs e)
        {
            SmaWindow.IsChecked = false;
            MidWindow.IsChecked = true;
            LarWindow.IsChecked = false;
            this.sizeCode = 1;
            setWindowSize();
            setWindowPostion();
            WriteSettings();
        }

        private void MenuItem_Click_L(object sender, RoutedEventArgs e)
        {
            SmaWindow.IsChecked = false;
            MidWindow.IsChecked = false;
            LarWindow.IsChecked = true;
            this.sizeCode = 2;
            setWindowSize();
            setWindowPostion();
            WriteSettings();
        }
        #endregion

        #region 设定进制
        private void Twelve_Click(object sender, RoutedEventArgs e)
        {
            // Switching mode re-flips both halves at once, so the shown hour converts immediately.
            // The raw 0–23 hour is mapped by the 12-hour branch of the digit helpers. The AM/PM
            // icon changes only when the minute flip reaches frame 11.
            Twelve.IsChecked = true;
            TwentyFour.IsChecked = false;
            this.timeMode = 1;
            FlipMinutes(DateTime.Now.Minute);
            FlipHours(DateTime.Now.Hour);
            WriteSettings();
        }

        private void TwentyFour_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors Twelve_Click. The AM/PM icon is hidden when the minute flip reaches
            // frame 11.
            Twelve.IsChecked = false;
            TwentyFour.IsChecked = true;
            this.timeMode = 0;
            FlipMinutes(DateTime.Now.Minute);
            FlipHours(DateTime.Now.Hour);
            WriteSettings();
        }
        #endregion

        #region 退出
        private void MenuItem_Click_Exit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 设定窗口位置
        //左上
        private void MenuItem_Click_LT(object sender, RoutedEventArgs e)
        {
            // Each position item clears all eight check marks, checks itself and stores its code:
            // 0–6 for the presets, 7 for custom. It then re-places the window and saves.
            this.disCheckAll();
            Window_LT.IsChecked = true;
            this.positionCode = 0;
            setWindowPostion();
            WriteSettings();
        }

        //左下
        private void MenuItem_Click_LD(object sender, RoutedEventArgs e)
        {
            this.disCheckAll();
            Window_LD.IsChecked = true;
            this.positionCode = 1;
            setWindowPostion();
            WriteSettings();
        }

        //中上
        private void MenuItem_Click_MT(object sender, RoutedEventArgs e)
        {
            this.disCheckAll();
            Window_MT.IsChecked = true;
            this.positionCode = 2;
            setWindowPostion();
            WriteSettings();
        }

        //中中
        private void MenuItem_Click_MM(object sender, RoutedEventArgs e)
        {
            this.disCheckAll();
            Window_MM.IsChecked = true;
            this.positionCode = 3;
            setWindowPostion();
            WriteSettings();
        }

        //中下
        private void MenuItem_Click_MD(object sender, RoutedEventArgs e)
        {
            this.disCheckAll();
            Window_MD.IsChecked = true;
            this.positionCode = 4;
            setWindowPostion();
            WriteSettings();
        }

        //右上
        private void MenuItem_Click_RT(object sender, RoutedEventArgs e)
        {
            this.disCheckAll();
            Window_RT.IsChecked = true;
            this.positionCode = 5;
            setWindowPostion();
            WriteSettings();
        }

        //右下
        private void MenuItem_Click_RD(object sender, RoutedEventArgs e)
        {
            this.disCheckAll();
            Window_RD.IsChecked = true;
            this.positionCode = 6;
            setWindowPostion();
            WriteSettings();
        }

        //自定义
        private void MenuItem_Click_Custom(object sender, RoutedEventArgs e)
        {
            // Custom restores preThisLeft/preThisTop, which hold the values from the file or the
            // window position at the last mouse-down.
            this.disCheckAll();
            Window_Cus.IsChecked = true;
            this.positionCode = 7;
            setWindowPostion();
            WriteSettings();
        }

        private void disCheckAll()
        {
            // Clears all eight position items, so exactly one stays checked once the caller checks
            // its own.
            Window_LT.IsChecked = false;
            Window_LD.IsChecked = false;
            Window_MT.IsChecked = false;
            Window_MM.IsChecked = false;
            Window_MD.IsChecked = false;
            Window_RT.IsChecked = false;
            Window_RD.IsChecked = false;
            Window_Cus.IsChecked = false;
        }

        private void setWindowSize()
        {
            // Only the Scale transform changes here; Width and Height are not touched.
            switch (this.sizeCode)
            {
                case 0:
                    Scale.ScaleX = 0.6;
                    Scale.ScaleY = 0.6;
                    break;
                case 1:
                    Scale.ScaleX = 0.8;
                    Scale.ScaleY = 0.8;
                    break;

                default:
                    Scale.ScaleX = 1;
                    Scale.ScaleY = 1;
                    break;
            }
        }

        private void setWindowPostion()
        {
            int topOffset = 0, bottomOffset = 0, sideOffset = 0;
            // The offsets grow as the scale shrinks. Large uses 0, medium uses 22/15/30 and small
            // uses 44/30/60 for top, bottom and side.
            switch (this.sizeCode)
            {
                case 0:
                    topOffset = 44;
                    bottomOffset = 30;
                    sideOffset = 60;
                    break;
                case 1:
                    topOffset = 22;
                    bottomOffset = 15;
                    sideOffset = 30;
                    break;
                default:
                    topOffset = 0;
                    bottomOffset = 0;
                    sideOffset = 0;
                    break;
            }
            // Preset placements sit past the work-area edges by fixed amounts plus the size
            // offsets. For example, top-left at small size gives Left = -130 - 60 = -190 and Top =
            // -80 - 44 = -124. Middle placements center on the work area's width or height.
            switch (this.positionCode)
            {
                case 0:
                    this.Left = -130 + (-1 * sideOffset);
                    this.Top = -80 + (-1 * topOffset);
                    break;
                case 1:
                    this.Left = -130 + (-1 * sideOffset);
                    this.Top = SystemParameters.WorkArea.Bottom - this.Height + 110 + bottomOffset;
                    break;
                case 2:
                    this.Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
                    this.Top = -80 + (-1 * topOffset);
                    break;
                case 3:
                    this.Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
                    this.Top = SystemParameters.WorkArea.Height / 2 - this.Height / 2;
                    break;
                case 4:
                    this.Left = SystemParameters.WorkArea.Width / 2 - this.Width / 2;
                    this.Top = SystemParameters.WorkArea.Bottom - this.Height + 110 + bottomOffset;
                    break;
                case 5:
                    // On the right edge at medium size, Left = WorkArea.Right - Width + 130 + 30.
                    this.Left = SystemParameters.WorkArea.Right - this.Width + 130 + sideOffset;
                    this.Top = -80 + (-1 * topOffset);
                    break;
                case 6:
                    this.Left = SystemParameters.WorkArea.Right - this.Width + 130 + sideOffset;
                    this.Top = SystemParameters.WorkArea.Bottom - this.Height + 110 + bottomOffset;
                    break;
                default:
                    // Code 7, like any unknown code, uses the stored custom position.
                    this.Left = preThisLeft;
                    this.Top = preThisTop;
                    break;
            }
        }
        #endregion

        #region 开机启动
        private void StartUP_Click(object sender, RoutedEventArgs e)
        {
            // Only the registry is touched. The choice is not written to Settings.ini, and
            // RegistryActions(2) reads it back at startup.
            if (StartUP.IsChecked)
            {
                StartUP.IsChecked = false;
                this.RegistryActions(0);
            }
            else
            {
                StartUP.IsChecked = true;
                this.RegistryActions(1);
            }
        }

        private void RegistryActions(int type)
        {
            // Type 0 removes the BelbeLio value from the current user's Run key, and 1 writes it.
            // Any other type only reads: it checks StartUP when the value exists and never
            // unchecks it. The key is opened writable in every case and closed at the end.
            RegistryKey rlocal = Registry.CurrentUser;
            RegistryKey rkey = rlocal.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            // The program's own folder, not the current working directory.
            FileInfo fileInfo = new FileInfo(path + @"\BelbeLio.exe");
            switch (type)
            {
                //delete
                case 0:
                    // Passing false means no exception is thrown when the value is already absent.
                    rkey.DeleteValue("BelbeLio", false);
                    break;
                //add
                case 1:
                    // The value is the full path of BelbeLio.exe, which Windows starts when the
                    // user signs in.
                    rkey.SetValue("BelbeLio", fileInfo.FullName);

                    break;
                //check
                default:
                    string[] rkstr = rkey.GetValueNames();
                    foreach (string item in rkstr)
                    {
                        if (item == "BelbeLio")
                        {
                            StartUP.IsChecked = true;
                        }
                    }
                    break;
            }
            rkey.Close();
        }
        #endregion

        private void Window_Closed(object sender, EventArgs e)
        {
            // Saves the final state, including a position set by dragging, which is not saved when
            // the drag ends.
            this.WriteSettings();
            FlushMemory();
        }

        private void WriteSettings()
        {
            // Rewrites the whole file each time with the seven keys that ReadSettings looks for.
            // Booleans are written as True/False, which Convert.ToBoolean reads back. Left and Top
            // are the window's actual position whatever positionCode is, and they matter on load
            // only when the position is custom.
            string fileName = path + @"\Settings.ini";
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine("OnTop=" + OnTop.IsChecked);
                sw.WriteLine("LockWindow=" + LockWindow.IsChecked);
                sw.WriteLine("WindowSize=" + this.sizeCode);
                sw.WriteLine("WindowPosition=" + this.positionCode);
                sw.WriteLine("Left=" + Left);
                sw.WriteLine("Top=" + Top);
                sw.WriteLine("TimeMode=" + this.timeMode);
                sw.Flush();
                sw.Close();
                fs.Close();
            }
        }
    }
}
