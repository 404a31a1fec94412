/*
 * Collects up to pMAX points from named text boxes and draws them as a closed red outline on a
 * 20-by-20 grid, and lets OK close the dialog only when a shape name is set. Each redraw clears
 * the canvas, draws the grid and its labels, then counts the leading run of valid points in
 * GetPointNum and joins those points in order, with the last one joined back to the first. Point
 * boxes are looked up with FindName as P00_X/P00_Y through P19_X/P19_Y, so an index and its box
 * name must match. The shift and mirror buttons rewrite the point boxes in place for the count
 * last stored in PointNum.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RokuroW
{
    /// <summary>
    /// BuildWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class BuildWindow : Window
    {
        //--------------------------------------------------------------------
        double X0, Y0;   // 座標原点
        /// <summary>
        /// Pixel spacing of one grid unit; X0 and Y0 are the pixel position of the grid's top-left
        /// corner.
        /// </summary>
        double DX, DY;   // 方眼の間隔
        /// <summary>
        /// Number of point box pairs that are scanned, from P00 up to P19 when this is 20.
        /// </summary>
        int pMAX;    // 保持点の数
        //--------------------------------------------------------------------
        public BuildWindow()
        {
            InitializeComponent();
            // With these values the grid covers pixels 30 to 430 across and 50 to 450 down.
            X0 = 30; Y0 = 50; // 原点位置
            DX = 20; DY = 20; // 方眼の間隔
            pMAX = 20;        // 点の数
        }
        //--------------------------------------------------------------------
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // An empty name blocks OK, and the dialog stays open.
            if (ShapeName.Text == "")
            {
                System.Windows.MessageBox.Show("図形の名前を設定してください。", "ERROR",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Setting DialogResult to true is what tells the caller that the entry was accepted.
            DialogResult = true;
            Close();
        }
        //--------------------------------------------------------------------
        //--------------------------------------------------------------------
        void makeCanvas()
        {
            // 縦線
            for (int i = 0; i < 21; i++)
            {
                // The middle line (i = 10) is black, and the rightmost line (i = 20) is blue
                // because changePointX maps x = 0 onto it.
                Line disp = new Line();
                if (i == 10) { disp.Stroke = System.Windows.Media.Brushes.Black; }
                else if (i == 20) { disp.Stroke = System.Windows.Media.Brushes.Blue; }
                else { disp.Stroke = System.Windows.Media.Brushes.Gray; }
                disp.StrokeThickness = 1;
                // Example: i = 3 gives a vertical line at 3*20 + 30 = 90 pixels, running 400
                // pixels down from Y0.
                disp.X1 = (i * DX) + X0; disp.Y1 = Y0;
                disp.X2 = (i * DX) + X0; disp.Y2 = Y0 + (DY * 20);
                BuildCanvas.Children.Add(disp);
            }
            // 横線
            for (int i = 0; i < 21; i++)
            {
                Line disp = new Line();
                // The middle horizontal line (i = 10) is drawn black because it is y = 0:
                // changePointY(0) = 50 + 200 = 250, which equals 10*20 + 50.
                if (i == 10) { disp.Stroke = System.Windows.Media.Brushes.Black; }
                else { disp.Stroke = System.Windows.Media.Brushes.Gray; }
                disp.StrokeThickness = 1;
                disp.X1 = X0; disp.Y1 = (i * DY) + Y0;
                disp.X2 = X0 + (DX * 20); disp.Y2 = (i * DY) + Y0;
                BuildCanvas.Children.Add(disp);
            }
            // x軸の数値
            Label lbXX = new Label();
            // The x labels read from right to left, "0" at the right edge and "20" at the left,
            // which matches changePointX; they are placed by fractions of the grid spacing just
            // above the top line.
            lbXX.Content = "0";
            BuildCanvas.Children.Add(lbXX);
            Canvas.SetTop(lbXX, Y0 - (DY * 1.2));
            Canvas.SetLeft(lbXX, X0 + (DX * 19.6));
            // x軸の数値
            Label lbX = new Label();
            lbX.Content = "10";
            BuildCanvas.Children.Add(lbX);
            Canvas.SetTop(lbX, Y0 - (DY * 1.2));
            Canvas.SetLeft(lbX, X0 + (DX * 9.4));
            // x軸の数値
            Label lbXn = new Label();
            lbXn.Content = "20";
            BuildCanvas.Children.Add(lbXn);
            Canvas.SetTop(lbXn, Y0 - (DY * 1.2));
            Canvas.SetLeft(lbXn, X0 - (DX * 0.6));
            // y軸の数値
            Label lbYo = new Label();
            // The y labels sit past the right edge: "+10" at the top, "0" at the middle line and
            // "-10" at the bottom.
            lbYo.Content = "0";
            BuildCanvas.Children.Add(lbYo);
            Canvas.SetTop(lbYo, Y0 + (DY * 9.3));
            Canvas.SetLeft(lbYo, X0 + (DX * 20));
            // y軸の数値
            Label lbY = new Label();
            lbY.Content = "+10";
            BuildCanvas.Children.Add(lbY);
            Canvas.SetTop(lbY, Y0 - (DY * 0.7));
            Canvas.SetLeft(lbY, X0 + (DX * 20));
            // y軸の数値
            Label lbYn = new Label();
            lbYn.Content = "-10";
            BuildCanvas.Children.Add(lbYn);
            Canvas.SetTop(lbYn, Y0 + (DY * 19.3));
            Canvas.SetLeft(lbYn, X0 + (DX * 20));
            // x軸ラベル
            Label lbXZ = new Label();
            // These two blue labels are stacked under the blue x = 0 line to mark it.
            lbXZ.Content = "↑";
            lbXZ.Foreground = new SolidColorBrush(Colors.Blue);
            BuildCanvas.Children.Add(lbXZ);
            Canvas.SetTop(lbXZ, Y0 + (DY * 19.8));
            Canvas.SetLeft(lbXZ, X0 + (DX * 19.45));
            // x軸ラベル
            Label lbYZ = new Label();
            lbYZ.Content = "軸";
            lbYZ.Foreground = new SolidColorBrush(Colors.Blue);
            BuildCanvas.Children.Add(lbYZ);
            Canvas.SetTop(lbYZ, Y0 + (DY * 20.5));
            Canvas.SetLeft(lbYZ, X0 + (DX * 19.45));
        }
        //--------------------------------------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        //--------------------------------------------------------------------
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 新規に図形を登録の時
            if (PointNum.Text == "0")
            {
                // Only a fresh shape with PointNum at "0" gets the bare grid here.
                makeCanvas();
            }
        }
        //--------------------------------------------------------------------
        double changePointX(double x)
        {
            // Converts a point x of 0 to 20 into a pixel, with x growing to the left: x = 0 gives
            // 430, x = 5 gives 330 and x = 20 gives 30.
            return X0 + (DX * 20) - (DX * x);
        }
        //--------------------------------------------------------------------
        double changePointY(double y)
        {
            // Converts a point y of -10 to +10 into a pixel, with y growing upward: y = 10 gives
            // 50, y = 0 gives 250 and y = -10 gives 450.
            return Y0 + (DY * 10) - (DY * y);
        }
        //--------------------------------------------------------------------
        private void PointClear_Click(object sender, RoutedEventArgs e)
        {
            // Empties every box pair up to pMAX; for example, i = 5 gives "P05_X" and "P05_Y".
            for (int i = 0; i < pMAX; i++)
            {
                string name;
                // x点を設定
                name = String.Format("P{0:D2}_X", i);
                if (this.FindName(name) is TextBox tbX)
                {
                    tbX.Text = "";
                }
                // y点を設定
                name = String.Format("P{0:D2}_Y", i);
                if (this.FindName(name) is TextBox tbY)
                {
                    tbY.Text = "";
                }
            }
        }
        //--------------------------------------------------------------------
        private void Point_Changed(object sender, TextChangedEventArgs e)
        {
            // The grid is drawn before the shape, so the red lines come later in Children and are
            // painted over the grid lines.
            BuildCanvas.Children.Clear();
            makeCanvas();
            makeShape();
        }
        //--------------------------------------------------------------------
        int GetPointNum()
        {
            // i is declared outside the loop because its value after the loop is the count of
            // valid leading points.
            int i;
            for (i = 0; i < pMAX; i++)
            {
                string name;
                // x点を取得
                name = String.Format("P{0:D2}_X", i);
                if (this.FindName(name) is TextBox tbX)
                {
                    // A value that cannot be parsed or lies outside 0 to 20 turns red and ends the
                    // count there.
                    if (Double.TryParse(tbX.Text, out double x) == false || x < 0 || x > 20)
                    {
                        tbX.Foreground = new SolidColorBrush(Colors.Red);
                        // Breaking here leaves this point's Y box, and the colours of all later
                        // boxes, unchecked.
                        break;
                    }
                    tbX.Foreground = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    // A missing box also ends the count, which caps the result at the number of
                    // box pairs that exist.
                    break;
                }
                // y点を取得
                name = String.Format("P{0:D2}_Y", i);
                if (this.FindName(name) is TextBox tbY)
                {
                    // y must lie within -10 to +10.
                    if (Double.TryParse(tbY.Text, out double y) == false || y > 10 || y < -10)
                    {
                        tbY.Foreground = new SolidColorBrush(Colors.Red);
                        break;
                    }
                    tbY.Foreground = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    break;
                }
            }
            // PointNum is checked for null so that the count is only written when that element is
            // present.
            if (PointNum != null)
            {
                PointNum.Text = i.ToString();
            }
            return i;
        }
        //--------------------------------------------------------------------
        private void makeShape()
        {
            // GetPointNum also sets PointNum and the red and black colouring as a side effect.
            int num = GetPointNum();

            // With num = 0 nothing is drawn, which also keeps the modulo below from dividing by
            // zero.
            for (int i = 0; i < num; i++)
            {
                // 線を生成
                Line disp = new Line();
                disp.Stroke = System.Windows.Media.Brushes.Red;
                disp.StrokeThickness = 1;
                string name;
                name = String.Format("P{0:D2}_X", i + 0);
                if (this.FindName(name) is TextBox tbX0)
                {
                    // Parse cannot fail here because GetPointNum has just checked this point's
                    // boxes.
                    disp.X1 = changePointX(Double.Parse(tbX0.Text));
                }
                name = String.Format("P{0:D2}_Y", i + 0);
                if (this.FindName(name) is TextBox tbY0)
                {
                    disp.Y1 = changePointY(Double.Parse(tbY0.Text));
                }
                // The modulo closes the outline: with num = 3 the edges are 0→1, 1→2 and 2→0; with
                // num = 1 a single zero-length line is added.
                name = String.Format("P{0:D2}_X", (i + 1) % num);
                if (this.FindName(name) is TextBox tbX1)
                {
                    disp.X2 = changePointX(Double.Parse(tbX1.Text));
                }
                name = String.Format("P{0:D2}_Y", (i + 1) % num);
                if (this.FindName(name) is TextBox tbY1)
                {
                    disp.Y2 = changePointY(Double.Parse(tbY1.Text));
                }
                BuildCanvas.Children.Add(disp);
            }

        }
        //--------------------------------------------------------------------
        private void ButtonUP_Click(object sender, RoutedEventArgs e)
        {
            // The count comes from PointNum as GetPointNum last wrote it, so only the validated
            // leading points are moved.
            int num = int.Parse(PointNum.Text);
            for (int i = 0; i < num; i++)
            {
                // y点を設定
                string name = String.Format("P{0:D2}_Y", i);
                if (this.FindName(name) is TextBox tbY)
                {
                    double y = double.Parse(tbY.Text);
                    y++;
                    // Each point is clamped on its own, so y = 9.5 becomes 10.5 and then 10, and a
                    // shape already at the top flattens instead of keeping its form.
                    if (y > 10) y = 10;
                    tbY.Text = y.ToString();
                }
            }
        }
        //--------------------------------------------------------------------
        private void ButtonDOWN_Click(object sender, RoutedEventArgs e)
        {
            int num = int.Parse(PointNum.Text);
            for (int i = 0; i < num; i++)
            {
                // y点を設定
                string name = String.Format("P{0:D2}_Y", i);
                if (this.FindName(name) is TextBox tbY)
                {
                    double y = double.Parse(tbY.Text);
                    y--;
                    if (y < -10) y = -10;
                    tbY.Text = y.ToString();
                }
            }
        }
        //--------------------------------------------------------------------
        private void ButtonLEFT_Click(object sender, RoutedEventArgs e)
        {
            int num = int.Parse(PointNum.Text);
            for (int i = 0; i < num; i++)
            {
                // x点を設定
                string name = String.Format("P{0:D2}_X", i);
                if (this.FindName(name) is TextBox tbX)
                {
                    double x = double.Parse(tbX.Text);
                    // Raising x moves the point left on screen, because changePointX subtracts x;
                    // the value is capped at 20.
                    x++;
                    if (x > 20) x = 20;
                    tbX.Text = x.ToString();
                }
            }
        }
        //--------------------------------------------------------------------
        private void ButtonRIGHT_Click(object sender, RoutedEventArgs e)
        {
            int num = int.Parse(PointNum.Text);
            for (int i = 0; i < num; i++)
            {
                // x点を設定
                string name = String.Format("P{0:D2}_X", i);
                if (this.FindName(name) is TextBox tbX)
                {
                    double x = double.Parse(tbX.Text);
                    // Lowering x moves the point right, and it stops at 0.
                    x--;
                    if (x < 0) x = 0;
                    tbX.Text = x.ToString();
                }
            }
        }
        //--------------------------------------------------------------------
        private void ButtonUpDown_Click(object sender, RoutedEventArgs e)
        {
            int num = int.Parse(PointNum.Text);
            for (int i = 0; i < num; i++)
            {
                // y点を設定
                string name = String.Format("P{0:D2}_Y", i);
                if (this.FindName(name) is TextBox tbY)
                {
                    double y = double.Parse(tbY.Text);
                    // Mirrors each point across the y = 0 line; the clamps keep the result inside
                    // -10 to +10.
                    y = y * -1;
                    if (y < -10) y = -10;
                    if (y > 10) y = 10;
                    tbY.Text = y.ToString();
                }
            }
        }
    }
}
