/*
 * Builds a solid of revolution from a 2D profile, shows it in its own window, and lets the user
 * orbit, zoom and roll the camera around it. The constructor sets up the grid, viewport, lights
 * and close button, then calls CreateMeshFromProfile, which sweeps the profile around the Y axis
 * and may enlarge radius to fit the model, and only then calls UpdateCamera, so the fitted radius
 * takes effect. The fields theta, phi, radius and cameraUp are shared by the mouse, wheel and
 * touch handlers. Each handler changes that state and calls UpdateCamera, except right-drag, which
 * sets UpDirection directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RokuroW
{
    public class ThreeDViewerWindow : Window
    {
        private Viewport3D viewport;
        private PerspectiveCamera camera;

        // カメラの状態管理
        private double theta = 0; // 水平回転 (ラジアン)
        /// <summary>
        /// Kept just inside plus or minus pi/2 by UpdateCamera.
        /// </summary>
        private double phi = 0.3; // 垂直回転 (ラジアン)
        /// <summary>
        /// Distance from the origin to the camera. CreateMeshFromProfile can replace it to fit the
        /// model, touch zoom clamps it to 5..1000, and the wheel enforces only the minimum of 5.
        /// </summary>
        private double radius = 60;
        /// <summary>
        /// UpdateCamera never rebuilds this from theta and phi, so a roll made by right-drag or a
        /// rotation gesture persists through later orbiting.
        /// </summary>
        private Vector3D cameraUp = new Vector3D(0, 1, 0);

        // マウス操作用
        private Point lastPos;
        private bool isLeftDragging;
        private bool isRightDragging;

        /// <summary>
        /// pSet is the number of leading entries of pX and pY that make up the profile, so both
        /// arrays must hold at least that many; slices is the number of angular steps in the sweep.
        /// </summary>
        public ThreeDViewerWindow(double[] pX, double[] pY, int pSet, int slices)
        {
            this.Title = "3DWindow";
            this.Width = 800;
            this.Height = 600;
            this.Background = Brushes.Black;

            Grid grid = new Grid();
            // Required for the grid to raise the touch Manipulation events handled below.
            grid.IsManipulationEnabled = true;
            grid.ManipulationStarting += Grid_ManipulationStarting;
            grid.ManipulationDelta += Grid_ManipulationDelta;

            viewport = new Viewport3D();

            // Camera setup - カメラはphi=0で原点(0,0,0)を向いて、Z軸上にある
            camera = new PerspectiveCamera(new Point3D(0, 0, radius), new Vector3D(0, 0, -1), cameraUp, 45.0);
            viewport.Camera = camera;

            // Lights
            Model3DGroup modelGroup = new Model3DGroup();
            modelGroup.Children.Add(new AmbientLight(System.Windows.Media.Color.FromRgb(51, 51, 51)));
            modelGroup.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-1, -1, -2)));

            ModelVisual3D lightsVisual = new ModelVisual3D();
            lightsVisual.Content = modelGroup;
            viewport.Children.Add(lightsVisual);

            grid.Children.Add(viewport);

            // 3D Controls
            Button closeBtn = new Button
            {
                Content = "閉じる",
                Width = 80,
                Height = 30,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(10),
                Opacity = 0.9
            };
            closeBtn.Click += (s, e) => this.Close();
            grid.Children.Add(closeBtn);

            this.Content = grid;

            // Build Model
            CreateMeshFromProfile(pX, pY, pSet, slices);

            // Set initial camera position
            UpdateCamera();
        }

        /// <summary>
        /// Converts the spherical state to a Cartesian position. For example, theta=0, phi=0.3 and
        /// radius=60 give roughly (0, 17.7, 57.3). The clamp keeps cos(phi) above zero, so the look
        /// direction never becomes parallel to the default up vector.
        /// </summary>
        private void UpdateCamera()
        {
            // phi（垂直角度）を制限
            if (phi > Math.PI / 2 - 0.01) phi = Math.PI / 2 - 0.01;
            if (phi < -Math.PI / 2 + 0.01) phi = -Math.PI / 2 + 0.01;

            // WPF 3D座標系での球面座標変換
            // phi=0で原点（モデル中心）を向いて、Z軸の正の方向にカメラが位置する
            // phi>0で上向き、phi<0で下向き
            double camX = radius * Math.Cos(phi) * Math.Sin(theta);
            double camY = radius * Math.Sin(phi);
            double camZ = radius * Math.Cos(phi) * Math.Cos(theta);

            camera.Position = new Point3D(camX, camY, camZ);
            // The negated position always aims the camera at the origin.
            camera.LookDirection = new Vector3D(-camX, -camY, -camZ);

            // アップベクトルを正規化
            cameraUp.Normalize();
            camera.UpDirection = cameraUp;
        }

        /// <summary>
        /// The absolute value of each X is used as the radius, so negative X values give the same
        /// surface as positive ones. Vertex index = slice * pCount + profile index. Nothing is
        /// added when pSet is 1 or less, and slices of 0 yields no vertices, leaving radius
        /// unchanged.
        /// </summary>
        private void CreateMeshFromProfile(double[] pX, double[] pY, int pSet, int slices)
        {
            if (pSet <= 1) return;

            // pCount drops by one when the first and last points coincide within 1e-8, because the
            // (pi + 1) % pCount wraparound below already joins the last point to the first.
            int pCount = pSet;

            // Strip duplicate end point if polyline ring is closed
            if (pCount > 1 && Math.Abs(pX[0] - pX[pCount - 1]) < 1e-8 && Math.Abs(pY[0] - pY[pCount - 1]) < 1e-8)
                pCount -= 1;

            MeshGeometry3D mesh = new MeshGeometry3D();
            List<Point3D> pts = new List<Point3D>();
            List<Vector3D> norms = new List<Vector3D>();
            List<int> tris = new List<int>();
            double maxPtDist = 0;

            // Sweep profile around Y axis
            for (int si = 0; si < slices; si++)
            {
                // For example, slices=36 gives a 10 degree step per slice.
                double t = (2 * Math.PI * si) / slices;
                double c = Math.Cos(t);
                double s = Math.Sin(t);
                for (int pi = 0; pi < pCount; pi++)
                {
                    double r = Math.Abs(pX[pi]);
                    double y = pY[pi];
                    Point3D p = new Point3D(r * c, y, r * s);
                    pts.Add(p);
                    // The distance is measured from the origin, not from the Y axis, so height
                    // counts toward the fit used for radius.
                    double d = Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);
                    if (d > maxPtDist) maxPtDist = d;
                    // Starts at zero; AddTriangleNormal accumulates face normals into these slots.
                    norms.Add(new Vector3D(0, 0, 0));
                }
            }

            // Create triangles for the lateral surface
            for (int si = 0; si < slices; si++)
            {
                int baseA = si * pCount;
                // The modulo joins the last slice back to slice 0, closing the seam; with
                // slices=4, si=3 gives baseB=0.
                int baseB = ((si + 1) % slices) * pCount;

                for (int pi = 0; pi < pCount; pi++)
                {
                    // Because pj wraps, the last remaining profile point is always joined to the
                    // first, so the profile is swept as a closed ring.
                    int pj = (pi + 1) % pCount;
                    // ia and id lie on slice si, ib and ic on the next slice. The resulting quad
                    // is split into two triangles along the ia-ic diagonal.
                    int ia = baseA + pi;
                    int ib = baseB + pi;
                    int ic = baseB + pj;
                    int id = baseA + pj;

                    // WPF 3D座標系: 正面が外側になるように反時計回り
                    // アップベクトルが(0,1,0)の場合、時計回りに見える
                    tris.Add(ia);
                    tris.Add(ib);
                    tris.Add(ic);

                    tris.Add(ia);
                    tris.Add(ic);
                    tris.Add(id);

                    // Cross products are added unnormalized, so larger triangles weigh more in
                    // each vertex's averaged normal.
                    AddTriangleNormal(pts, norms, ia, ib, ic);
                    AddTriangleNormal(pts, norms, ia, ic, id);
                }
            }

            mesh.Positions = new Point3DCollection(pts);
            mesh.TriangleIndices = new Int32Collection(tris);

            // Normalize normals
            Vector3D[] normalized = new Vector3D[norms.Count];
            // Vectors with squared length of 1e-8 or less are kept as they are rather than divided
            // by a near-zero length.
            for (int i = 0; i < norms.Count; i++)
            {
                Vector3D v = norms[i];
                if (v.LengthSquared > 1e-8) v.Normalize();
                normalized[i] = v;
            }
            mesh.Normals = new Vector3DCollection(normalized);

            // Material
            System.Drawing.Color col = Properties.Settings.Default.ThreeDColor;
            // Copies the stored color, including its alpha, from the System.Drawing type into a
            // WPF color.
            DiffuseMaterial mat = new DiffuseMaterial(new SolidColorBrush(
                System.Windows.Media.Color.FromArgb(col.A, col.R, col.G, col.B)));
            GeometryModel3D model = new GeometryModel3D(mesh, mat);
            // Using the same material on back faces keeps the surface visible from either side,
            // whatever the triangle winding.
            model.BackMaterial = mat;

            ModelVisual3D visual = new ModelVisual3D();
            visual.Content = model;
            viewport.Children.Add(visual);

            // Adjust radius based on model size and FOV
            try
            {
                // This is half the vertical field of view in radians; 45 degrees gives about
                // 0.3927.
                double fovY = camera.FieldOfView * Math.PI / 180.0 / 2.0;
                if (fovY > 1e-6 && maxPtDist > 1e-6)
                {
                    // For example, maxPtDist=10 gives 10 / sin(22.5 degrees), about 26.1, times 2,
                    // so radius becomes about 52.3. The value is applied only when it exceeds 5.
                    double required = maxPtDist / Math.Sin(fovY) * 2.0;
                    if (required > 5.0) radius = required;
                }
            }
            catch { }
        }

        /// <summary>
        /// (b - a) x (c - a) has a length of twice the triangle's area. It is added to all three
        /// vertices, so shared vertices average the faces around them.
        /// </summary>
        private void AddTriangleNormal(List<Point3D> pts, List<Vector3D> norms, int ia, int ib, int ic)
        {
            Vector3D a = pts[ia].ToVector3D();
            Vector3D b = pts[ib].ToVector3D();
            Vector3D c = pts[ic].ToVector3D();
            // WPF 3D座標系での三角形の後向き法線計算
            Vector3D ab = b - a;
            Vector3D ac = c - a;
            Vector3D tri = Vector3D.CrossProduct(ab, ac);
            norms[ia] = norms[ia] + tri;
            norms[ib] = norms[ib] + tri;
            norms[ic] = norms[ic] + tri;
        }

        // Manipulation events (pinch/rotate)
        void Grid_ManipulationStarting(object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
            // Makes the gesture deltas relative to the window.
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        void Grid_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            // Scale -> zoom
            double scale = e.DeltaManipulation.Scale.X;
            // Only the X scale is used. For example, scale 1.25 at radius 60 gives 48.
            if (scale != 1.0)
            {
                // radius = cam distance; dividing increases zoom for scale>1
                radius = radius / scale;
                if (radius < 5) radius = 5;
                if (radius > 1000) radius = 1000;
            }

            // Translation -> pan (translate to rotation)
            System.Windows.Vector trans = e.DeltaManipulation.Translation;
            // Uses the same 0.01 radian per unit factor as the left-drag orbit.
            theta -= trans.X * 0.01;
            phi += trans.Y * 0.01;

            // Rotation (degrees) -> roll
            double rotDeg = e.DeltaManipulation.Rotation;
            if (Math.Abs(rotDeg) > 0.001)
            {
                // ロール軸はカメラの視線方向
                Vector3D axis = camera.LookDirection;
                // new Quaternion takes the angle in degrees, so the gesture rotation is used
                // without conversion.
                if (axis.LengthSquared > 1e-8)
                    axis.Normalize();

                // ロール回転を計算
                Quaternion q = new Quaternion(axis, rotDeg);
                Matrix3D m = new Matrix3D();
                m.Rotate(q);
                
                // カメラのアップベクトルを回転
                cameraUp = m.Transform(cameraUp);
                cameraUp.Normalize();
            }

            UpdateCamera();
            e.Handled = true;
        }

        // マウス操作
        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Both buttons capture the mouse, so a drag keeps reporting moves after the pointer
            // leaves the window.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                lastPos = e.GetPosition(this);
                isLeftDragging = true;
                this.CaptureMouse();
            }
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                lastPos = e.GetPosition(this);
                isRightDragging = true;
                this.CaptureMouse();
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            System.Windows.Point currentPos = e.GetPosition(this);

            // Checking the live button state stops the orbit when a release was missed, although
            // the flag stays set.
            if (isLeftDragging && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // 左ドラッグで球面回転
                double deltaX = currentPos.X - lastPos.X;
                double deltaY = currentPos.Y - lastPos.Y;

                // タンブリング操作
                theta -= deltaX * 0.01;
                phi += deltaY * 0.01;

                lastPos = currentPos;
                UpdateCamera();
            }
            else if (isRightDragging && e.RightButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // 右ドラッグで上方向回転
                double deltaX = currentPos.X - lastPos.X;

                // 視点を中心とした回転
                double rotDeg = deltaX * 0.2;

                // ロール軸はカメラの視線方向
                Vector3D axis = camera.LookDirection;
                if (axis.LengthSquared > 1e-8)
                    axis.Normalize();

                // ロール回転を計算
                Quaternion q = new Quaternion(axis, rotDeg);
                Matrix3D m = new Matrix3D();
                m.Rotate(q);
                
                // カメラのアップベクトルを回転
                cameraUp = m.Transform(cameraUp);
                cameraUp.Normalize();
                // Right-drag rolls by 0.2 degrees per unit of horizontal movement and writes
                // UpDirection directly, leaving the camera position and look direction unchanged.
                camera.UpDirection = cameraUp;

                lastPos = currentPos;
            }
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Each flag is cleared only by the release of its own button.
            if (isLeftDragging && e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                isLeftDragging = false;
                this.ReleaseMouseCapture();
            }
            if (isRightDragging && e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                isRightDragging = false;
                this.ReleaseMouseCapture();
            }
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Each notch moves a fixed 5 units whatever the size of Delta, and there is no upper
            // limit here, unlike the 1000 cap on touch zoom.
            if (e.Delta > 0) radius -= 5;
            else radius += 5;
            if (radius < 5) radius = 5;
            UpdateCamera();
        }
    }

    internal static class Point3DExtensions
    {
        /// <summary>
        /// Lets AddTriangleNormal subtract positions as vectors.
        /// </summary>
        public static System.Windows.Media.Media3D.Vector3D ToVector3D(this System.Windows.Media.Media3D.Point3D p)
        {
            return new System.Windows.Media.Media3D.Vector3D(p.X, p.Y, p.Z);
        }
    }
}
