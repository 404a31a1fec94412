/*
 * Spins a flat outline of up to pMAX points about a vertical axis. Each angle step draws a copy
 * whose distance from the axis is scaled by the cosine of the angle, and whose height is shifted
 * by the sine times the tilt percentage. InitCanvas sets the centre and scale that every drawing
 * call reads, so it runs before each redraw. CanvasRedraw then draws every step from the angle
 * scroll bar's value down to zero. Outlines come from the preset buttons, a .rok text file or the
 * builder window; each path fills pX, pY and pSet, resets the angle to zero and draws the first
 * step. A dispatcher timer steps the angle and overlays the current step in a highlight colour,
 * while window position, colours, tilt, zoom and step counts live in the application settings.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RokuroW
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        // 定数
        private const int pMAX = 20;

        // 各座標
        private double X0;
        /// <summary>
        /// X0 and Y0 hold the centre of mainCanvas, where the shaft line runs, and dX and dY the
        /// pixels per shape unit. InitCanvas sets all four from the canvas size and slDX, with dY
        /// always equal to dX.
        /// </summary>
        private double Y0;
        private double dX;
        private double dY;

        // 傾倒度
        private int DimRate = 20;

        // 形
        private double[] pX = new double[pMAX];
        /// <summary>
        /// Point buffers of fixed length pMAX. Only the first pSet entries form the outline; they
        /// are joined in order and closed from the last point back to the first. MenuFileOpen swaps
        /// in new arrays of the same length.
        /// </summary>
        private double[] pY = new double[pMAX];
        /// <summary>
        /// Zero means no outline, and every drawing loop then does nothing.
        /// </summary>
        private int pSet = 0;


        // タイマー
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;
        /// <summary>
        /// True while the timer spins the shape. The tilt and zoom handlers skip their own redraw
        /// then, since the ticks redraw through scrollBar1.
        /// </summary>
        private bool isTimer = false;
        /// <summary>
        /// Ticks since the last start. It keeps counting past scrollBar1.Maximum and is taken
        /// modulo it for the highlighted angle.
        /// </summary>
        private int Tcount = 0;

        /// <summary>
        /// Set by the config window's reset choice just before Close, so Window_Closed resets the
        /// settings instead of saving them.
        /// </summary>
        private bool isSettingReset = false;

        // フォルダパス
        private string FilePath;

        /// <summary>
        /// MainWindow 初期化処理
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // 各初期設定
            Top = Properties.Settings.Default.WinTop;
            Left = Properties.Settings.Default.WinLeft;
            Width = RokuroW.Properties.Settings.Default.WinWidth;
            Height = RokuroW.Properties.Settings.Default.WinHeight;
            if (RokuroW.Properties.Settings.Default.isWinMax) WindowState = WindowState.Maximized;

            // タイマーの初期設定
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // The tick interval is read once here, in milliseconds, so a value changed in the
            // config window takes effect at the next start.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, Properties.Settings.Default.Timer);

            // ファイルパス
            FilePath = System.IO.Path.GetDirectoryName(
                System.Configuration.ConfigurationManager.OpenExeConfiguration(
                    System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
            FilePath = FilePath.Substring(0, FilePath.LastIndexOf("\\"));

            // The angle bar runs from 0 to Split360 steps, so step j stands for 2πj/Split360
            // radians. Maximum is set only here, so a count changed later applies after a restart.
            this.scrollBar1.Maximum = RokuroW.Properties.Settings.Default.Split360;

        }

        /// <summary>
        /// ３Dビューワ起動処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu3D_Click(object sender, RoutedEventArgs e)
        {
            // There is nothing to show without points.
            if (pSet == 0)
            {
                MessageBox.Show("図形が設定されていません。先に図形をセットしてください。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // 領域確保した配列をコピー
            double[] copy_pX = new double[pSet], copy_pY = new double[pSet];
            // The viewer gets arrays trimmed to pSet, so it never sees the unused tail of the
            // pMAX-length buffers or later edits to them.
            for (int i = 0; i < pSet; i++)
            {
                copy_pX[i] = pX[i];
                copy_pY[i] = pY[i];
            }
            
            // ３Dビューワ起動
            int split = Properties.Settings.Default.ThreeDSplit;
            // The split count is the viewer's step count, which the config window never stores
            // below 4.
            ThreeDViewerWindow TDWin = new ThreeDViewerWindow(copy_pX, copy_pY, pSet, split);
            TDWin.Owner = this;

            // A maximized main window opens the viewer borderless and maximized. Otherwise the
            // viewer takes the main window's current size and is centred over it.
            if (this.WindowState == WindowState.Maximized)
            {
                // fullscreen
                TDWin.WindowStyle = WindowStyle.None;
                TDWin.WindowState = WindowState.Maximized;
                TDWin.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            else
            {
                TDWin.Width = this.ActualWidth;
                TDWin.Height = this.ActualHeight;
                TDWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            TDWin.Show();
        }

        /// <summary>
        /// 画面終了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // 画面位置を保存
            Properties.Settings.Default.WinTop = this.Top;
            Properties.Settings.Default.WinLeft = this.Left;
            Properties.Settings.Default.WinWidth = this.Width;
            Properties.Settings.Default.WinHeight = this.Height;

            // Reset restores the defaults, so the position just assigned is not kept. Otherwise
            // every setting, including those changed in the config window, is saved.
            if (isSettingReset)
                Properties.Settings.Default.Reset();
            else
                Properties.Settings.Default.Save();

        }

        /// <summary>
        /// アプリケーションの終了処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_X_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs Window_Closed, which stores or resets the settings.
            Close();
        }

        /// <summary>
        /// 画面のロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 傾倒度
            DimRate = Properties.Settings.Default.DimRate;
            sbDimrate.Content = "傾倒度：" + DimRate.ToString() + "%" ;
            // Setting the bar fires scrollBar2_ValueChanged, which sets DimRate again and redraws
            // only when a shape is named in sbItem.
            scrollBar2.Value = DimRate;

            // dX（定数）
            slDX.Value = Properties.Settings.Default.dX;
            sbDxRate.Content = "[" + slDX.Value.ToString() + "]";

            // アプリケーション背景色
            backCanvas.Background = toBrush(RokuroW.Properties.Settings.Default.CanvasColor);

            // 軸線
            MakeShaft();

        }


        /// <summary>
        /// System.Drawing.Colorを、System.Windows.Media.SolidColorBrushに変換
        /// </summary>
        /// <param name="color">System.Drawing.Color</param>
        /// <returns>System.Windows.Media.SolidColorBrush</returns>
        private SolidColorBrush toBrush(System.Drawing.Color color)
        {
            // Copies alpha and the three channels unchanged, so toColor turns the brush back into
            // a colour with the same ARGB values. The config window depends on this round trip.
            SolidColorBrush myBrush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            return myBrush;
        }

        /// <summary>
        /// System.Windows.Media.SolidColorBrushを、System.Drawing.Colorに変換
        /// </summary>
        /// <param name="brush">System.Windows.Media.SolidColorBrush</param>
        /// <returns>System.Drawing.Color</returns>
        private System.Drawing.Color toColor(System.Windows.Media.SolidColorBrush brush)
        {
            System.Drawing.Color color = System.Drawing.Color.FromArgb(
                brush.Color.A,
                brush.Color.R,
                brush.Color.G,
                brush.Color.B);
            return color;
        }

        /// <summary>
        /// 軸線の作成
        /// </summary>
        private void MakeShaft()
        {
            // A vertical line through the canvas centre marks the axis of rotation, drawn in
            // ShaftColor from the top to one pixel above the bottom edge. InitCanvas clears the
            // canvas, so the line is added again on each redraw.
            Line myLine = new Line();
            myLine.Stroke = toBrush(RokuroW.Properties.Settings.Default.ShaftColor);
            myLine.StrokeThickness = 1;
            myLine.X1 = mainCanvas.ActualWidth / 2;
            myLine.X2 = mainCanvas.ActualWidth / 2;
            myLine.Y1 = 0;
            myLine.Y2 = mainCanvas.ActualHeight-1;
            mainCanvas.Children.Add(myLine);
        }

        /// <summary>
        /// キャンバスの初期化
        /// </summary>
        private void InitCanvas()
        {
            // Canvasの再作成
            mainCanvas.Children.Clear();
            // Both canvases are emptied: PutShapeR puts the first half turn on mainCanvas and the
            // second half on backCanvas.
            backCanvas.Children.Clear();

            // 初期値の計算
            this.X0 = mainCanvas.ActualWidth / 2;
            this.Y0 = mainCanvas.ActualHeight / 2 ;

            // 拡大係数
            dX = slDX.Value;
            // One slDX value scales both axes, so the outline keeps its proportions.
            dY = dX;

            // 軸線の作成
            MakeShaft();
        }

        /// <summary>
        /// キャンバスサイズ変更時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // 初期設定
            InitCanvas();

            // The same redraw as CanvasRedraw. The centre depends on the canvas size, so every
            // step is computed again.
            for (int j = (int)scrollBar1.Value; j >= 0; j--)
            {
                PutShapeR(2 * Math.PI * j / scrollBar1.Maximum);
            }

        }

        /// <summary>
        /// X座標の計算をして返す
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private double pChangeX(double x)
        {
            // Positive x lands left of the axis. With X0 = 400 and dX = 20, x = 12 maps to 400 -
            // 240 = 160.
            return this.X0 - x * this.dX;
        }

        /// <summary>
        /// Y座標の計算をして返す
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        private double pChangeY(double y)
        {
            // Screen y grows downward, so a positive shape y is drawn above the centre. With y =
            // 10, Y0 = 300 and dY = 20, the result is 100.
            return this.Y0 - y * this.dY;
        }

        /// <summary>
        /// １神点で表わされる形を描画する
        /// </summary>
        private void PutShape()
        {
            // Draws the outline flat in white with no rotation. The last edge wraps to point 0
            // through (i + 1) % pSet, and a pSet of zero skips the loop, so the modulo is never
            // taken by zero.
            for (int i = 0; i < pSet; i++)
            {
                Line vLine = new Line();
                vLine.Stroke = Brushes.White;
                vLine.StrokeThickness = 1;
                vLine.X1 = pChangeX(pX[i]);
                vLine.Y1 = pChangeY(pY[i]);
                vLine.X2 = pChangeX(pX[(i + 1) % pSet]);
                vLine.Y2 = pChangeY(pY[(i + 1) % pSet]);
                mainCanvas.Children.Add(vLine);
            }
        }

        /// <summary>
        /// リーダー付きで１神点で表わされる形を描画する
        /// </summary>
        /// <param name="r"></param>
        private void PutShapeR(double r)
        {
            // Angles below π go on mainCanvas in ForeColor; angles from π up to 2π go on
            // backCanvas in BackColor.
            if (r < Math.PI)
            {
                for (int i = 0; i < pSet; i++)
                {
                    Line vLine = new Line();
                    vLine.Stroke = toBrush(RokuroW.Properties.Settings.Default.ForeColor);
                    vLine.StrokeThickness = 1;
                    // Each point keeps its height and swings about the axis at pixel distance d =
                    // abs(x·dX). Its x becomes X0 - d·cos r, and its y drops by d·sin
                    // r·DimRate/100. With x = 12, dX = 20 and DimRate = 20, r = 0 gives X0 - 240
                    // with no shift, r = π/2 gives X0 with y 48 pixels lower, and r = π gives X0 +
                    // 240. Because of Math.Abs, a point with negative x moves like its mirror at
                    // positive x.
                    vLine.X1 = X0 - Math.Abs(pChangeX(pX[i]) - X0) * Math.Cos(r);
                    vLine.Y1 = pChangeY(pY[i]) + Math.Abs(pChangeX(pX[i]) - X0) * Math.Sin(r) * DimRate / 100;
                    vLine.X2 = X0 - Math.Abs(pChangeX(pX[(i + 1) % pSet]) - X0) * Math.Cos(r);
                    vLine.Y2 = pChangeY(pY[(i + 1) % pSet]) + Math.Abs(pChangeX(pX[(i + 1) % pSet]) - X0) * Math.Sin(r) * DimRate / 100;
                    this.mainCanvas.Children.Add(vLine);
                }
            }
            else
            {
                // The same projection as above, for the second half turn.
                for (int i = 0; i < pSet; i++)
                {
                    Line vLine = new Line();
                    vLine.Stroke = toBrush(RokuroW.Properties.Settings.Default.BackColor);
                    vLine.StrokeThickness = 1;
                    vLine.X1 = X0 - Math.Abs(pChangeX(pX[i]) - X0) * Math.Cos(r);
                    vLine.Y1 = pChangeY(pY[i]) + Math.Abs(pChangeX(pX[i]) - X0) * Math.Sin(r) * DimRate / 100;
                    vLine.X2 = X0 - Math.Abs(pChangeX(pX[(i + 1) % pSet]) - X0) * Math.Cos(r);
                    vLine.Y2 = pChangeY(pY[(i + 1) % pSet]) + Math.Abs(pChangeX(pX[(i + 1) % pSet]) - X0) * Math.Sin(r) * DimRate / 100;
                    this.backCanvas.Children.Add(vLine);
                }
            }
        }

        /// <summary>
        /// 指定色でリーダー付きで１神点で表わされる形を描画する
        /// </summary>
        /// <param name="r"></param>
        /// <param name="color"></param>
        private void PutShapeR(double r, System.Drawing.Color color)
        {
            // The same projection as the one-argument overload, with no front/back split: every
            // step goes on mainCanvas in the given colour. This lets the timer draw its highlight
            // over the redrawn shape.
            for (int i = 0; i < pSet; i++)
            {
                Line vLine = new Line();
                vLine.Stroke = toBrush(color);
                vLine.StrokeThickness = 1;
                vLine.X1 = X0 - Math.Abs(pChangeX(pX[i]) - X0) * Math.Cos(r);
                vLine.Y1 = pChangeY(pY[i]) + Math.Abs(pChangeX(pX[i]) - X0) * Math.Sin(r) * DimRate / 100;
                vLine.X2 = X0 - Math.Abs(pChangeX(pX[(i + 1) % pSet]) - X0) * Math.Cos(r);
                vLine.Y2 = pChangeY(pY[(i + 1) % pSet]) + Math.Abs(pChangeX(pX[(i + 1) % pSet]) - X0) * Math.Sin(r) * DimRate / 100;
                this.mainCanvas.Children.Add(vLine);
            }
        }

        /// <summary>
        /// キャンバスの再描画
        /// </summary>
        private void CanvasRedraw()
        {
            // 初期設定
            this.InitCanvas();
            // Steps are drawn from the current value down to 0, so value + 1 outlines appear. With
            // Maximum 36 and value 9, the angles are 90°, 80° and so on down to 0°. The int cast
            // drops any fraction of the bar value.
            for (int j = (int)scrollBar1.Value; j >= 0; j--)
            {
                PutShapeR(2 * Math.PI * j / scrollBar1.Maximum);
            }

        }

        /// <summary>
        /// 角度スクロールの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollBar1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Any change of the angle, whether from the user, the timer or the shape handlers,
            // clears the canvases and redraws every step up to the new value.
            CanvasRedraw();
        }

        /// <summary>
        /// 傾斜度スクロールの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollBar2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // 傾倒度
            this.DimRate = (int)scrollBar2.Value;
            sbDimrate.Content = "傾倒度：" + this.DimRate.ToString() + "%";

            // The status text is how this window knows that no shape is set. The tilt is still
            // stored, so the next redraw uses it.
            if (sbItem.Content.Equals("図形：未設定"))
                return;

            // While spinning, the next tick's redraw picks up the new tilt.
            if (isTimer)
                return;

            CanvasRedraw();
        }

        /// <summary>
        /// dX スライダーの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slDX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider can fire before the status bar items exist, so the handler returns until
            // sbDxRate is created.
            if (sbDxRate == null) return;

            sbDxRate.Content = "[" + slDX.Value.ToString() + "]";

            if (sbItem.Content.Equals("図形：未設定"))
                return;

            if (isTimer)
                return;

            // InitCanvas reads slDX.Value into dX, so this redraw applies the new zoom.
            CanvasRedraw();
        }

        /// <summary>
        /// 図形ボタンの動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            sbItem.Content = "図形：長方形１";

            // If the angle was not already 0, resetting it fires scrollBar1_ValueChanged, which
            // redraws the old shape. InitCanvas then clears that drawing, and after the points are
            // replaced only step 0 is drawn.
            this.scrollBar1.Value = 0;
            this.InitCanvas();

            // A rectangle 12 units wide and 20 tall with one side on the axis, so its turn sweeps
            // a solid cylinder of radius 12.
            pX[0] = 0; pY[0] = 10;
            pX[1] = 12; pY[1] = 10;
            pX[2] = 12; pY[2] = -10;
            pX[3] = 0; pY[3] = -10;
            pSet = 4;
            PutShapeR(0);
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            // The same steps as Button1_Click, with the rectangle moved 4 units off the axis so
            // its inner edge stays at x = 4.
            sbItem.Content = "図形：長方形２";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 4; pY[0] = 10;
            pX[1] = 16; pY[1] = 10;
            pX[2] = 16; pY[2] = -10;
            pX[3] = 4; pY[3] = -10;
            pSet = 4;
            PutShapeR(0);
        }

        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            // A right triangle whose vertical edge lies at x = 4, with its slope running from (4,
            // 10) down to (16, -10).
            sbItem.Content = "図形：三角形２";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 4; pY[0] = 10;
            pX[1] = 16; pY[1] = -10;
            pX[2] = 4; pY[2] = -10;
            pSet = 3;
            PutShapeR(0);
        }

        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            // As Button2_Click, with the vertical edge on the axis at x = 0.
            sbItem.Content = "図形：三角形1";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 0; pY[0] = 10;
            pX[1] = 12; pY[1] = -10;
            pX[2] = 0; pY[2] = -10;
            pSet = 3;
            PutShapeR(0);
        }

        private void Button5_Click(object sender, RoutedEventArgs e)
        {
            // Eight points: a 20 by 20 block touching the axis, with a notch cut into its outer
            // side from x = 13 to 20 between y = -6 and 6.
            sbItem.Content = "図形：凹図形1";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 0; pY[0] = 10;
            pX[1] = 20; pY[1] = 10;
            pX[2] = 20; pY[2] = 6;
            pX[3] = 13; pY[3] = 6;
            pX[4] = 13; pY[4] = -6;
            pX[5] = 20; pY[5] = -6;
            pX[6] = 20; pY[6] = -10;
            pX[7] = 0; pY[7] = -10;
            pSet = 8;
            PutShapeR(0);
        }

        private void Button6_Click(object sender, RoutedEventArgs e)
        {
            // Six points: an 18 by 20 block touching the axis, with the corner from x = 0 to 8 and
            // y = 3 to 10 cut away.
            sbItem.Content = "図形：凹図形２";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 0; pY[0] = 3;
            pX[1] = 8; pY[1] = 3;
            pX[2] = 8; pY[2] = 10;
            pX[3] = 18; pY[3] = 10;
            pX[4] = 18; pY[4] = -10;
            pX[5] = 0; pY[5] = -10;

            pSet = 6;
            PutShapeR(0);
        }

        private void Button7_Click(object sender, RoutedEventArgs e)
        {
            // Point 0 is the origin on the axis and point 10 is (0, -10). Points 1 to 9 lie on a
            // circle of radius 10 at 360°, 350° and so on down to 280°, so the outline is a
            // quarter disc below the x axis.
            sbItem.Content = "図形：１／４円";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 0; pY[0] = 0;
            pX[10] = 0; pY[10] = -10;
            // The loop ends at ip = 8, which gives 280°, the last angle before the fixed point at
            // 270°.
            for (int ip = 0; ip < 9; ip++)
            {
                pX[ip + 1] = Math.Cos(Math.PI * (360 - ip * 10) / 180) * 10;
                pY[ip + 1] = Math.Sin(Math.PI * (360 - ip * 10) / 180) * 10;
            }
            pSet = 11;
            PutShapeR(0);
        }

        private void Button8_Click(object sender, RoutedEventArgs e)
        {
            // Points 0 and 18 sit on the axis at y = 10 and -10. Points 1 to 17 step from 80° down
            // to -80° on radius 10, giving a half disc on the positive x side with 19 points.
            sbItem.Content = "図形：１／２円";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            pX[0] = 0; pY[0] = 10;
            pX[18] = 0; pY[18] = -10;
            for (int ip = 1; ip < 18; ip++)
            {
                pX[ip] = Math.Cos(Math.PI * (90 - ip * 10) / 180) * 10;
                pY[ip] = Math.Sin(Math.PI * (90 - ip * 10) / 180) * 10;
            }

            pSet = 19;
            PutShapeR(0);
        }

        private void Button9_Click(object sender, RoutedEventArgs e)
        {
            // A ring that does not touch the axis, so its turn sweeps a torus.
            sbItem.Content = "図形：円";

            this.scrollBar1.Value = 0;
            this.InitCanvas();

            for (int ip = 0; ip < 18; ip++)
            {
                // 18 points × 20 degrees cover a full circle of radius 5 centred 13 units from
                // the axis.
                pX[ip] = Math.Cos(ip * 20 * Math.PI / 180) * 5 + 13;
                pY[ip] = Math.Sin(ip * 20 * Math.PI / 180) * 5;
            }

            pSet = 18;
            PutShapeR(0);
        }

        /// <summary>
        /// 図形データの読み込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuFileOpen_Click(object sender, RoutedEventArgs e)
        {
            // ファイル選択ダイアログの生成
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // ファイルフィルタ作成
            dlg.Filter = "RokuroW図形データ(*.rok)|*.rok|全てのファイル (*.*)|*.*";
            // 折角なので前回のフォルダにする
            dlg.InitialDirectory = FilePath;
           
            //ダイアログの表示
            if ((bool)dlg.ShowDialog())
            {
                // ファイル変更
                string tmp = dlg.FileName.Substring(dlg.FileName.LastIndexOf("\\")+1);
                // The shape name is the file name up to its first dot, so "a.b.rok" is shown as
                // "a". A name without a dot is kept whole.
                if (tmp.Contains(".")) tmp = tmp.Substring(0, tmp.IndexOf("."));
                System.IO.StreamReader file = new System.IO.StreamReader(
                    dlg.FileName, Encoding.UTF8);
                int setnum = 0;
                double[] newX = new double[pMAX], newY = new double[pMAX];
                // Each line holds one "x,y" pair. The points are read into new arrays, so a file
                // with more than pMAX lines, or a line without a comma or with a bad number, is
                // refused and the current shape stays.
                try
                {
                    while (!file.EndOfStream)
                    {
                        string line = file.ReadLine();
                        // Text before the first comma is x and the rest is y. Both go through
                        // double.Parse in the current culture, the same culture MenuFileSave
                        // writes with through ToString.
                        newX[setnum] = double.Parse(line.Substring(0, line.IndexOf(",")));
                        newY[setnum] = double.Parse(line.Substring(line.IndexOf(",") + 1));
                        setnum++;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("図形データを読み込めませんでした。", "ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                finally
                {
                    file.Close();
                }
                // Only a complete read reaches this point. The name, the arrays and the count are
                // then replaced together.
                sbItem.Content = "図形：" + tmp;
                pX = newX;
                pY = newY;
                pSet = setnum;

                // The same reset as the preset buttons: angle 0, cleared canvases, and the first
                // step only.
                this.scrollBar1.Value = 0;
                this.InitCanvas();
                PutShapeR(0);
            }
        }

        private void MenuFileSave_Click(object sender, RoutedEventArgs e)
        {

            // ファイル選択ダイアログの生成
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // ファイルフィルタ作成
            dlg.Filter = "RokuroW図形データ(*.rok)|*.rok|全てのファイル (*.*)|*.*";
            // フォルダの指定
            dlg.InitialDirectory = FilePath;
            //ファイル名
            string str = sbItem.Content.ToString();
            // The default file name is the status text after the full-width colon, so "図形：円" gives
            // "円.ROK". With no colon, IndexOf returns -1 and the whole text is used.
            str = str.Substring(str.IndexOf("：")+1);
            dlg.FileName = str + ".ROK";
            //ダイアログの表示
            if ((bool)dlg.ShowDialog())
            {

                // ファイル変更
                System.IO.StreamWriter file = new System.IO.StreamWriter(
                    dlg.FileName, false, Encoding.UTF8);
                // Writes one "x,y" line per point, the format MenuFileOpen parses. The file is
                // overwritten, not appended to.
                for (int i = 0; i < pSet; i++)
                {
                    file.WriteLine(pX[i].ToString() + "," + pY[i].ToString());
                }
                file.Close();
            }
        }

        /// <summary>
        /// ツール画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuBuidTool_Click(object sender, RoutedEventArgs e)
        {
            // ツールの起動
            BuildWindow bw = new BuildWindow();
            bw.Owner = Window.GetWindow(this);


            // 作成画面を作る
            if (sender is Button)
            {
                // Only a Button sender fills the builder with the current name and points; any
                // other sender opens it without these values.
                string str = sbItem.Content.ToString();
                str = str.Substring(str.IndexOf("：") + 1);
                // The unset status leaves the name box empty rather than showing the placeholder.
                if (str == "未設定") str = "";
                bw.ShapeName.Text = str;

                for (int i = 0; i < pSet; i++)
                {
                    // Text boxes are found by name. Point 3 uses P03_X and P03_Y, because D2 pads
                    // the index to two digits.
                    string sb = string.Format("P{0:D2}_X", i);
                    TextBox tb = bw.FindName(sb) as TextBox;
                    tb.Text = pX[i].ToString();
                    sb = string.Format("P{0:D2}_Y", i);
                    tb = bw.FindName(sb) as TextBox;
                    tb.Text = pY[i].ToString();
                }
            }

            if (bw.ShowDialog() == true)
            {
                // 頂点数
                pSet = int.Parse(bw.PointNum.Text);

                for (int i = 0; i < pSet; i++)
                {
                    string sb = string.Format("P{0:D2}_X", i);
                    TextBox tb = bw.FindName(sb) as TextBox;
                    pX[i] = double.Parse(tb.Text);

                    sb = string.Format("P{0:D2}_Y", i);
                    tb = bw.FindName(sb) as TextBox;
                    pY[i] = double.Parse(tb.Text);

                }

                // 形
                if (pSet == 0) sbItem.Content = "図形：未設定";
                else
                    sbItem.Content = "図形：" + bw.ShapeName.Text;

                // 再描画
                this.scrollBar1.Value = 0;
                // As with the presets, the angle reset may redraw once, and InitCanvas clears that
                // drawing before the first step is drawn. A count of zero gets the placeholder
                // status, which the tilt, zoom and timer handlers treat as no shape.
                this.InitCanvas();
                PutShapeR(0);

            }

        }

        /// <summary>
        /// バーションインフォ起動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnVerInfo_Click(object sender, RoutedEventArgs e)
        {
            VerInfo verinfo = new VerInfo();
            verinfo.Owner = Window.GetWindow(this);
            // Modal: returns when the dialog closes.
            verinfo.ShowDialog();
        }

        /// <summary>
        /// Config画面を開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_O_Click(object sender, RoutedEventArgs e)
        {
            // 作成画面を作る
            ConfigWindow cfwin = new ConfigWindow();
            cfwin.Owner = Window.GetWindow(this);
            // Each control starts from its stored setting. Colours go in as brushes and come back
            // through toColor.
            cfwin.cbWinMax.IsChecked = Properties.Settings.Default.isWinMax;
            cfwin.tbDimRate.Text = Properties.Settings.Default.DimRate.ToString();
            cfwin.tbDX.Text = Properties.Settings.Default.dX.ToString();
            cfwin.tbTimer.Text = Properties.Settings.Default.Timer.ToString();
            cfwin.btnBackColor.Background = toBrush(RokuroW.Properties.Settings.Default.BackColor);
            cfwin.btnForeColor.Background = toBrush(RokuroW.Properties.Settings.Default.ForeColor);
            cfwin.btnHighColor.Background = toBrush(RokuroW.Properties.Settings.Default.HighColor);
            cfwin.btnShaftColor.Background = toBrush(RokuroW.Properties.Settings.Default.ShaftColor);
            cfwin.btnCanvasColor.Background = toBrush(RokuroW.Properties.Settings.Default.CanvasColor);
            cfwin.tbSplit360.Text = Properties.Settings.Default.Split360.ToString();
            cfwin.tbThreeDSplit.Text = Properties.Settings.Default.ThreeDSplit.ToString();
            cfwin.btnThreeDColor.Background = toBrush(RokuroW.Properties.Settings.Default.ThreeDColor);

            if (cfwin.ShowDialog() == true)
            {
                // 設定リセットの有無
                if ((bool)cfwin.cbDefault.IsChecked)
                {
                    // The default button is Cancel. On OK, this window closes and Window_Closed
                    // resets the settings instead of saving them. Cancel falls through and applies
                    // the other entries.
                    if (MessageBox.Show("設定をデフォルトに戻すために、このアプリを一度終了します。あとで起動し直して下さい。",
                        "警告", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel)
                        == MessageBoxResult.OK)
                    {
                        isSettingReset = true;
                        Close();
                        return ;
                    }
                }

                // 起動時の状態
                Properties.Settings.Default.isWinMax = (bool)cfwin.cbWinMax.IsChecked;

                // ハイライト色
                Properties.Settings.Default.HighColor = toColor((SolidColorBrush)cfwin.btnHighColor.Background);
                // 描画色
                Properties.Settings.Default.ForeColor = toColor((SolidColorBrush)cfwin.btnForeColor.Background);
                // 裏面色
                Properties.Settings.Default.BackColor = toColor((SolidColorBrush)cfwin.btnBackColor.Background);
                // 軸線色
                Properties.Settings.Default.ShaftColor = toColor((SolidColorBrush)cfwin.btnShaftColor.Background);
                // 背景色
                Properties.Settings.Default.CanvasColor = toColor((SolidColorBrush)cfwin.btnCanvasColor.Background);

                // 傾斜度
                int num;
                if (!int.TryParse(cfwin.tbDimRate.Text, out num)) num = Properties.Settings.Default.DimRate;
                // The tilt is held to 0–80, the same range as scrollBar2, and the zoom to 10–30,
                // the same range as slDX. Text that is not a number keeps the stored value.
                if (num < 0) num = 0;
                if (num > 80) num = 80;
                Properties.Settings.Default.DimRate = num;

                // 拡大率
                if (!int.TryParse(cfwin.tbDX.Text, out num)) num = Properties.Settings.Default.dX;
                if (num < 10) num = 10;
                if (num > 30) num = 30;
                Properties.Settings.Default.dX = num;

                // タイマー
                // A negative interval would throw at the next start, so it is raised to 0.
                if (!int.TryParse(cfwin.tbTimer.Text, out num)) num = Properties.Settings.Default.Timer;
                if (num < 0) num = 0;
                Properties.Settings.Default.Timer = num;

                // 360分割数
                // The angle steps divide by this count, so it is at least 1.
                if (!int.TryParse(cfwin.tbSplit360.Text, out num)) num = Properties.Settings.Default.Split360;
                if (num < 1) num = 1;
                // scrollBar1.Maximum keeps its value from the constructor, so the new step count
                // applies at the next start, as do tilt, zoom and timer, which are read only at
                // construction or load. The redraw that follows picks up the new fore, back and
                // shaft colours.
                Properties.Settings.Default.Split360 = num;

                // 再描画
                this.CanvasRedraw();

                // ３Dビューワ分割数
                int b;
                // Text that is not a number leaves the stored count as it is; a number is raised
                // to at least 4.
                if (int.TryParse(cfwin.tbThreeDSplit.Text, out b))
                {
                    if (b < 4) b = 4;
                    Properties.Settings.Default.ThreeDSplit = b;
                }
                // ３Dビューワ色
                Properties.Settings.Default.ThreeDColor = toColor((SolidColorBrush)cfwin.btnThreeDColor.Background);
                // Saves at once rather than waiting for Window_Closed.
                Properties.Settings.Default.Save();

            }
        }

        /// <summary>
        /// スケール計算
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainCanvas_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Positions in the manipulation events are measured relative to this window.
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        /// <summary>
        /// マウスを使った拡大／縮小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainCanvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // 拡大／縮小
            if (e.DeltaManipulation.Scale.X > 1)
            {
                // Each delta that widens the pinch adds one zoom step and each one that narrows it
                // removes one, whatever its size. slDX keeps the value within its own range, and
                // its handler redraws.
                slDX.Value++;
            }
            else if (e.DeltaManipulation.Scale.X < 1)
            {
                slDX.Value--;
            }

            // 移動
            scrollBar2.Value += (e.DeltaManipulation.Translation.Y / mainCanvas.ActualHeight) * 80;
            // The line above turns vertical drag into tilt, where a full canvas height is worth
            // 80. Dragging 100 pixels down on a 400-pixel canvas raises the tilt by 20, and
            // dragging up lowers it.
            e.Handled = true;
        }


        /// <summary>
        /// ヘルプを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opened through the shell by a relative name, so the file is looked up from the
            // current working directory.
            System.Diagnostics.Process.Start("RokuroW.CHM");
        }

        /// <summary>
        /// Each wheel notch away from the user zooms in one slDX step, and any other delta zooms
        /// out one. Marking the event handled keeps the wheel from also scrolling.
        /// </summary>
        private void mainCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta>0)
            {
                slDX.Value++;

            }
            else
            {
                slDX.Value--;
            }
            e.Handled = true;

        }

        /// <summary>
        /// Runs once per interval while spinning. Setting scrollBar1.Value redraws steps 0 to
        /// Tcount through scrollBar1_ValueChanged, and the current step is then drawn again on top
        /// in HighColor.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (Tcount < scrollBar1.Maximum)
            {
                scrollBar1.Value = Tcount;
                PutShapeR(Math.PI * 2 * (Tcount % scrollBar1.Maximum) / scrollBar1.Maximum, Properties.Settings.Default.HighColor);
            }
            else
            {
                // After a full turn, the value would stay at Maximum and fire no change, so it is
                // set to 0 and back to force a full redraw on each tick. The highlight then wraps:
                // with Maximum 36, Tcount 37 highlights step 1.
                scrollBar1.Value = 0;
                scrollBar1.Value = scrollBar1.Maximum;
                PutShapeR(Math.PI * 2 * (Tcount % scrollBar1.Maximum) / scrollBar1.Maximum, Properties.Settings.Default.HighColor);
            }
            Tcount++;
        }

        /// <summary>
        /// Toggles spinning by the button's caption, and nothing starts while the status shows no
        /// shape.
        /// </summary>
        private void TimerButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.sbItem.Content.Equals("図形：未設定"))
                return;

            if (this.TimerButton.Content.Equals("ひたすら回転"))
            {
                // Spinning starts from angle 0, and the count restarts with it so the highlight
                // begins at step 0.
                this.scrollBar1.Value = 0;
                this.Tcount = 0;
                dispatcherTimer.Start();

                this.TimerButton.Content = "回転を止める";
                this.isTimer = true;
            }
            else
            {
                dispatcherTimer.Stop();

                this.TimerButton.Content = "ひたすら回転";
                this.isTimer = false;
            }

        }

    }
}
