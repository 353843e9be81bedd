/*
 * Renders a WPF 3D scene of a vessel, a translucent sea surface, a seabed mesh and chart markers,
 * viewed through a mouse- and slider-driven orbit camera. ShowFeatures calls BuildCommonScene,
 * which clears model3DGroup and adds the ship, the water and the vessel illumination. It then adds
 * a seabed built from soundings by inverse-distance interpolation or, when there are none, queues
 * a gridded seabed from the depth callback or a simulated surface, and finally adds the markers.
 * Real-world metres are divided by the static ViewScale, and depths are also multiplied by
 * DepthScale. The camera is held as target, distance, yaw and pitch fields, which UpdateCamera
 * turns into a position and then mirrors to the compass arrow and the sliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Drasavo.Data.ENC;
using Quamero.Data.View3D;

namespace Quamero.WPF3D.View;

public partial class UserControl3D : UserControl
{
    /// <summary>
    /// X of the water quad and of the gridded seabed spans GridSizeHeightInMeters and Z spans
    /// GridSizeWidthInMeters, both centred on the origin; a change is only seen at the next scene
    /// rebuild.
    /// </summary>
    public double GridSizeHeightInMeters { get; set; } = 2000;
    public double GridSizeWidthInMeters { get; set; } = 2000;

    // Static configuration properties
    public static double ViewScale = 100; // Divide the real world dimensions by this value to scale it for display in the viewport (e.g. vessel length in meters)
    /// <summary>
    /// Static, so every instance shares it. Heights are divided by ViewScale and then multiplied by
    /// this, so with the defaults -10 m becomes -10 / 100 * 20 = -2 display units while horizontal
    /// distances only shrink by 100.
    /// </summary>
    public static double DepthScale = 20;               // multiplier on the bathymetry mesh
    /// <summary>
    /// Static and overwritten by BuildCommonScene whenever vessel info is passed, so one control's
    /// vessel changes the hull depth, the red shallow band and the simulated seabed for every
    /// instance.
    /// </summary>
    public static double ShipDraughtMeters = 4;

    /// <summary>
    /// BuildCommonScene overwrites this on every rebuild, with 0 when no heading is passed.
    /// </summary>
    public double ShipHeadingDegrees = 0;

    /// <summary>
    /// These dimensions are replaced only when vessel info is supplied; otherwise the last values
    /// stay in use.
    /// </summary>
    public double ShipLengthMeters = 300;               // corresponds to blue guy line grid on bridge
    public double ShipBreadthMeters = 50;               // only a guess
    public double ShipHeightMeters = 20;                // only a guess

    /// <summary>
    /// These offsets move only the ship model; the spotlight and the seabed footprint stay at the
    /// display origin.
    /// </summary>
    public double VesselXMeters { get; set; } = 0; // Centre is 0, port is negative metres, starboard is positive metres. Relative to gpsX.
    public double VesselZMeters { get; set; } = 0; // Centre is 0, stern is negative metres, bow is positive metres. Relative to gpsY.

    // Optional callback to retrieve real depth at (x, y) world coordinates, NOT showing the scaled values for display
    public delegate double OnGetDepthValue(double x, double y);
    /// <summary>
    /// Static, so one callback serves every instance; when set, GetBathymetryHeight returns its
    /// value directly and skips the simulated surface.
    /// </summary>
    public static OnGetDepthValue GetDepthValueCallback { get; set; }

    /// <summary>
    /// BuildCommonScene runs before AddBathymtrySceneGridded so the queued grid captures the
    /// generation of this first scene; InitializeComponent must come first because all three steps
    /// touch named XAML elements.
    /// </summary>
    public UserControl3D()
    {
        InitializeComponent();
        BuildCommonScene();
        // The grid is only queued here, so the constructor returns before the seabed is added.
        AddBathymtrySceneGridded();
        InitializeCameraController();

        viewport3D.MouseDown += Viewport3D_MouseDown;
        viewport3D.MouseMove += Viewport3D_MouseMove;
        viewport3D.MouseUp += Viewport3D_MouseUp;
        viewport3D.MouseWheel += Viewport3D_MouseWheel;
    }

    /// <summary>
    /// Places the vessel at the display origin by passing zero offsets.
    /// </summary>
    public void ShowFeatures(I3DFeatures i3DFeatures, IVesseInfo vesseInfo = null, double shipsHeading = 0)
    {
        ShowFeatures(i3DFeatures, vesseInfo, shipsHeading, 0, 0);
    }

    /// <summary>
    /// Each call rebuilds the whole scene, so markers and seabed from an earlier call are removed
    /// by BuildCommonScene before the new ones are added.
    /// </summary>
    public void ShowFeatures(I3DFeatures i3DFeatures, IVesseInfo vesseInfo, double shipsHeading, double vesselXMeters, double vesselZMeters)
    {
        VesselXMeters = vesselXMeters;
        VesselZMeters = vesselZMeters;
        BuildCommonScene(vesseInfo, shipsHeading);

        // Add bathymetry sounding
        if (i3DFeatures.SoundingSamples.Count > 0)
        {
            List<Point3D> items = new();
            foreach (var soundingSample in i3DFeatures.SoundingSamples)
            {
                // Y is negated so positive charted depths end up below the water plane at Y = 0; X
                // and Z pass through in metres.
                var sample = new Point3D
                {
                    X = soundingSample.x,
                    Y = soundingSample.y * -1, // Three times Negative : 3D transform + ENC Depth as positive + sign are always negative
                    Z = soundingSample.z,
                };
                items.Add(sample);
            }
            currentSoundings = items.ToArray();
            // Adds the interpolated seabed and calls UpdateVesselIllumination again, replacing the
            // footprint BuildCommonScene placed using the previous soundings.
            ShowBathymetrySoundings(currentSoundings);
        }
        else
        {
            // Emptying the soundings makes GetSeabedHeightAtVessel use the callback or simulated
            // surface when the queued grid updates the lighting.
            currentSoundings = Array.Empty<Point3D>();
            AddBathymtrySceneGridded();
        }

        // Markers are added at once, so without soundings they appear before the queued seabed
        // grid.
        ShowMarkers(i3DFeatures.Markers);
    }

    // Counts scene rebuilds so a deferred grid from an earlier scene is not added to a newer one.
    private int sceneGeneration;

    /// <summary>
    /// Task.Run only hops to a pool thread that posts straight back through Dispatcher.Invoke, so
    /// the grid is still built on the UI thread, but after the current work finishes.
    /// </summary>
    public void AddBathymtrySceneGridded()
    {
        int generation = sceneGeneration;
        Task.Run(() =>
        {
            // UI-Thread
            Dispatcher.Invoke(() =>
            {
                // If BuildCommonScene ran after this grid was queued, the scene it belonged to is
                // gone, and adding it would leave a second seabed in the new scene.
                if (generation != sceneGeneration)
                    return;

                // With the default 2000 m extents and ViewScale 100 this is 20 by 20 display
                // units, or 200 by 200 cells.
                model3DGroup.Children.Add(
                    CreateBathymetricSurface(GridSizeHeightInMeters, GridSizeWidthInMeters));

                // Add vessel illumination (downward spotlight + seabed ring)
                UpdateVesselIllumination();

                InvalidateVisual();
            });
        });
    }

    // Builds the vessel and the sea surface
    private void BuildCommonScene(IVesseInfo vesseInfo = null, double shipsHeading = 0)
    {
        // With null vessel info the previous dimensions and draught stay in effect.
        if (vesseInfo != null)
        {
            ShipLengthMeters = vesseInfo.VesselLength;
            ShipBreadthMeters = vesseInfo.VesselBeam;
            ShipHeightMeters = vesseInfo.VesselHeight;
            ShipDraughtMeters = vesseInfo.VesselDraught;
        }

        ShipHeadingDegrees = shipsHeading;

        // Bumping the generation before clearing discards any grid still queued by
        // AddBathymtrySceneGridded.
        sceneGeneration++;
        // This removes everything, including seabed, markers and the old footprint, so callers
        // must add seabed and markers again afterwards.
        model3DGroup.Children.Clear();

        double shipX = VesselXMeters / ViewScale;
        double shipZ = VesselZMeters / ViewScale;
        // Centre height for the hull; a 4 m draught gives -4 / 100 = -0.04.
        double shipDisplayY = -ShipDraughtMeters / ViewScale;

        var ship = CreateShip( new Point3D(shipX, shipDisplayY, shipZ),
            ShipLengthMeters, ShipBreadthMeters, ShipHeightMeters, Colors.Coral);

        // The pivot is at water level above the vessel position, so heading turns the hull about a
        // vertical axis through it.
        var shipRotationCenter = new Point3D(shipX, 0, shipZ);

        // The hull is modelled with the bow toward +X; heading 0 turns it -90 degrees about Y and
        // heading 90 turns it -180 degrees.
        ship.Transform = new RotateTransform3D(
            new AxisAngleRotation3D(new Vector3D(0, 1, 0), -90 - ShipHeadingDegrees), // 0 starboard, 90 South, 180 port, 270 North
            shipRotationCenter);

        model3DGroup.Children.Add(ship);

        // Water plane at Y = 0, the reference for every depth in the scene.
        model3DGroup.Children.Add(CreateWaterSurface(GridSizeHeightInMeters,GridSizeWidthInMeters));

        // Add vessel illumination (downward spotlight + seabed ring)
        UpdateVesselIllumination();
    }


    // Call this method to add bathymetry samples from an external source
    public void ShowBathymetrySoundings(Point3D[] soundings)
    {
        // Null becomes an empty array so the Length check in GetSeabedHeightAtVessel still works.
        // Nothing is cleared here, so calling this twice without a rebuild stacks two seabeds.
        currentSoundings = soundings ?? Array.Empty<Point3D>();
        // Cells are 50 in the soundings' own units, metres as ShowFeatures builds them, before the
        // display scaling.
        model3DGroup.Children.Add(CreateBathymetricSurfaceFromPoints(currentSoundings, 50));
        // Lighting is recomputed so the spotlight and footprint follow the new seabed depth below
        // the origin.
        UpdateVesselIllumination();
    }

    /// <summary>
    /// GPoint.y is mapped to Z. Each cube is 0.25 display units, 25 m at the default scale, centred
    /// at Y = -0.001, so about half of it shows above the water plane.
    /// </summary>
    public void ShowMarkers(HashSet<IMarker> markers)
    {
        foreach (var marker in markers)
        {
            double x = marker.GPoint.x / ViewScale;
            double z = marker.GPoint.y / ViewScale;

            var markerTransform3D = new Point3D(x, -0.001, z);

            GeometryModel3D markerCube = marker.Type switch
            {
                MarkerType.LateralGreen => CreateCube(markerTransform3D, 0.25, Colors.Green),
                MarkerType.LateralRed   => CreateCube(markerTransform3D, 0.25, Colors.Red),
                _                  => CreateCube(markerTransform3D, 0.25, Colors.Yellow)
            };

            model3DGroup.Children.Add(markerCube);
        }
    }

    #region Mouse control

    // New camera fields for explicit orbit
    private Point lastMousePosition;
    /// <summary>
    /// Set by the pressed button; if both flags are set, MouseMove rotates and does not pan.
    /// </summary>
    private bool isRotating = false;
    private bool isPanning = false;
    /// <summary>
    /// This start value is overwritten by InitializeCameraController.
    /// </summary>
    private Point3D cameraTarget = new(0, -1.5, 0); // Where camera looks
    private double cameraDistance;
    /// <summary>
    /// Yaw is measured in the XZ plane from +X toward +Z, as the sine and cosine terms in
    /// UpdateCamera show.
    /// </summary>
    private double cameraYaw;      // Horizontal angle, radians
    private double cameraPitch;    // Vertical angle (from horizon), radians

    /// <summary>
    /// With these values UpdateCamera puts the camera at (0, 0.5, -48.5), looking along +Z at the
    /// target.
    /// </summary>
    private void InitializeCameraController()
    {
        // Initial camera setup
        cameraTarget = new Point3D(0, 0.5, 1.5); // Scale
        cameraDistance = 50; // Manual scale
        cameraYaw = -Math.PI / 2;      // Horizontal angle
        cameraPitch = DegreesToRadians(0);    // Vertical angle (from horizon)

        UpdateCamera();
    }

    /// <summary>
    /// Capturing the mouse keeps move and up events coming while a drag leaves the viewport.
    /// </summary>
    private void Viewport3D_MouseDown(object sender, MouseButtonEventArgs e)
    {
        lastMousePosition = e.GetPosition(viewport3D);
        if (e.ChangedButton == MouseButton.Left)
        {
            isRotating = true;
            Mouse.Capture(viewport3D);
        }
        else if (e.ChangedButton == MouseButton.Right)
        {
            isPanning = true;
            Mouse.Capture(viewport3D);
        }
    }

    private void Viewport3D_MouseMove(object sender, MouseEventArgs e)
    {
        var currentPos = e.GetPosition(viewport3D);
        // lastMousePosition is updated on every move, dragging or not, so a drag measures from the
        // press point.
        var delta = currentPos - lastMousePosition;

        if (isRotating)
        {
            // Orbit around target
            cameraYaw += delta.X * 0.01;
            // 0.01 radian per pixel, so a 100-pixel drag turns the view by about 57 degrees.
            cameraPitch -= delta.Y * 0.01;
            // 1.5 radians is about 86 degrees, keeping the look direction from becoming parallel
            // to the fixed up vector at the poles.
            cameraPitch = Math.Clamp(cameraPitch, -1.5, 1.5); // Prevent gimbal lock
            UpdateCamera();
        }
        else if (isPanning)
        {
            // Pan target (smooth)
            var lookDir = camera.LookDirection;
            lookDir.Normalize();
            // Cross product of look and up gives the screen-right axis; it is normalised because
            // its length shrinks as pitch nears the clamp.
            var right = Vector3D.CrossProduct(lookDir, camera.UpDirection);
            right.Normalize();
            var up = camera.UpDirection;
            // Pan speed scales with distance: at 50 each pixel moves the target 0.15 units,
            // opposite to the right axis for horizontal drags so the scene follows the pointer.
            up.Normalize();

            // Calculate pan vector
            var panAmount = (-right * delta.X + up * delta.Y) * (cameraDistance * 0.003); // Adjust multiplier for pan speed

            // Move the target
            cameraTarget += panAmount;

            UpdateCamera();
        }

        lastMousePosition = currentPos;
    }

    private void Viewport3D_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // Capture is released only when neither drag is still active, so letting go of one button
        // keeps capture for the other.
        if (e.ChangedButton == MouseButton.Left)
            isRotating = false;
        else if (e.ChangedButton == MouseButton.Right)
            isPanning = false;

        if (!isRotating && !isPanning)
            Mouse.Capture(null);
    }

    private void Viewport3D_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Each wheel event moves 10 percent closer or farther whatever its delta, and the result
        // is kept between 1 and 100.
        double zoomFactor = e.Delta > 0 ? 0.9 : 1.1;
        cameraDistance = Math.Clamp(cameraDistance * zoomFactor, 1, 100);
        UpdateCamera();
    }

    /// <summary>
    /// Turns the orbit fields into a position on a sphere around the target. LookDirection is the
    /// full vector from camera to target, so its length equals cameraDistance.
    /// </summary>
    private void UpdateCamera()
    {
        // Calculate camera position based on orbit angles and distance
        double cosPitch = Math.Cos(cameraPitch);
        var pos = new Point3D(
            cameraTarget.X + cameraDistance * cosPitch * Math.Cos(cameraYaw),
            cameraTarget.Y + cameraDistance * Math.Sin(cameraPitch),
            cameraTarget.Z + cameraDistance * cosPitch * Math.Sin(cameraYaw)
        );
        camera.Position = pos;
        camera.LookDirection = cameraTarget - pos;
        camera.UpDirection = new Vector3D(0, 1, 0); // Y is up

        // Update north arrow rotation
        UpdateNorthArrow();
        // Writes slider values under a guard flag, so their ValueChanged handler does not call
        // back into this method.
        UpdateCameraControls();
    }
    #endregion

    #region Helpers

/// Normal calculation for smooth shading
private static Vector3D CalculateNormal(Point3D p0, Point3D p1, Point3D p2)
{
    // The normal follows the right-hand rule on (p1 - p0) x (p2 - p0), so argument order decides
    // which side it faces; coincident or collinear points give zero length and fall back to +Y.
    var v1 = p1 - p0;
    var v2 = p2 - p0;
    var normal = Vector3D.CrossProduct(v1, v2);
    
    if (normal.LengthSquared > 0)
    {
        normal.Normalize();
        return normal;
    }
    
    // Fallback: straight up
    return new Vector3D(0, 1, 0);
}
/// <summary>
/// Each read builds a new seven-point array in metres, with negative Y depths, in the same X, Y, Z
/// layout ShowFeatures produces from soundings.
/// </summary>
private Point3D[] SimulatedSoundings { get
    {
        Point3D[] soundings = {
            new Point3D(-1000.0, -8.0, -1000.0),
            new Point3D(-800.0, -7.5, -300.0),
            new Point3D(-400.0, -10.5, 200.0),
            new Point3D(0.0, -6.0, 0.0),
            new Point3D(300.0, -12.0, 450.0),
            new Point3D(700.0, -9.0, -200.0),
            new Point3D(1000.0, -11.0, 900.0)};

        return soundings;
    }
}
    /// <summary>
    /// Twelve triangles, two per face, over eight corners. The same material is used on both sides,
    /// so winding does not hide any face; with no normals given, WPF computes them.
    /// </summary>
    private static GeometryModel3D CreateCube(Point3D center, double size, Color color)
    {
        double half = size / 2;

        var p0 = new Point3D(center.X - half, center.Y - half, center.Z - half);
        var p1 = new Point3D(center.X + half, center.Y - half, center.Z - half);
        var p2 = new Point3D(center.X + half, center.Y + half, center.Z - half);
        var p3 = new Point3D(center.X - half, center.Y + half, center.Z - half);
        var p4 = new Point3D(center.X - half, center.Y - half, center.Z + half);
        var p5 = new Point3D(center.X + half, center.Y - half, center.Z + half);
        var p6 = new Point3D(center.X + half, center.Y + half, center.Z + half);
        var p7 = new Point3D(center.X - half, center.Y + half, center.Z + half);

        var mesh = new MeshGeometry3D();
        mesh.Positions.Add(p0);
        mesh.Positions.Add(p1);
        mesh.Positions.Add(p2);
        mesh.Positions.Add(p3);
        mesh.Positions.Add(p4);
        mesh.Positions.Add(p5);
        mesh.Positions.Add(p6);
        mesh.Positions.Add(p7);

        AddTriangle(mesh, 0, 1, 2);
        AddTriangle(mesh, 0, 2, 3);
        AddTriangle(mesh, 5, 4, 7);
        AddTriangle(mesh, 5, 7, 6);
        AddTriangle(mesh, 4, 0, 3);
        AddTriangle(mesh, 4, 3, 7);
        AddTriangle(mesh, 1, 5, 6);
        AddTriangle(mesh, 1, 6, 2);
        AddTriangle(mesh, 3, 2, 6);
        AddTriangle(mesh, 3, 6, 7);
        AddTriangle(mesh, 4, 5, 1);
        AddTriangle(mesh, 4, 1, 0);

        var material = new DiffuseMaterial(new SolidColorBrush(color));
        return new GeometryModel3D
        {
            Geometry = mesh,
            Material = material,
            BackMaterial = material
        };
    }

    /// <summary>
    /// Seabed over the full grid extent, sampled from GetBathymetryHeight. Each cell is its own
    /// GeometryModel3D with its own mesh and brush, 40,000 of them with the default extents.
    /// </summary>
    private static Model3DGroup CreateBathymetricSurface(double heightInMeters, double widthMeters)
    {
        double heightMeters = heightInMeters / ViewScale;
        double heightMetersWidth = widthMeters / ViewScale;


        // Seafloor grid, 10 cells per display unit
        int gridSize = ((int)heightMeters * 10); // created a grid that is larger than expected
        int gridSizeWidth = ((int)heightMetersWidth * 10); // created a grid that is larger than expected
        var model = new Model3DGroup();

        double minDepth = 0.0;
        double maxDepth = -50;

        double minX = -heightMeters / 2;
        double minZ = -heightMetersWidth / 2;
        // The (int) cast truncates before multiplying by 10, so 20.5 units still gives 200 cells,
        // each stretched to 0.1025. Extents under 0.1 units give zero cells and an empty group.
        double cellSize = heightMeters / gridSize;
        double cellSizeZ = heightMetersWidth / gridSizeWidth;

        for (int gz = 0; gz < gridSizeWidth; gz++)
        {
            for (int gx = 0; gx < gridSize; gx++)
            {
                // Grid corner coordinates
                double x0 = minX + gx * cellSize;
                double x1 = x0 + cellSize;
                double z0 = minZ + gz * cellSizeZ;
                double z1 = z0 + cellSizeZ;

                // Get heights at corners
                double h00 = GetBathymetryHeight(x0, z0);
                // Heights are sampled at display-unit coordinates, which are the ones passed to
                // the callback. Neighbouring cells each evaluate their shared corners again, up to
                // four times per point.
                double h10 = GetBathymetryHeight(x1, z0);
                double h11 = GetBathymetryHeight(x1, z1);
                double h01 = GetBathymetryHeight(x0, z1);

                // The returned height is scaled as a depth in metres: -6.35 becomes -6.35 / 100 *
                // 20 = -1.27.
                var p0 = new Point3D(x0, h00 / ViewScale * DepthScale, z0);
                var p1 = new Point3D(x1, h10 / ViewScale* DepthScale, z0);
                var p2 = new Point3D(x1, h11 / ViewScale * DepthScale, z1);
                var p3 = new Point3D(x0, h01 / ViewScale * DepthScale, z1);

                // Color based on depth (using center height for cell)
                double centerHeight = (h00 + h10 + h11 + h01) / 4.0;
                // Colour uses the average of the four corner heights against a fixed 0 to -50 m
                // range.
                var color = GetBathymetryColor(centerHeight, minDepth, maxDepth);

                model.Children.Add(CreateBathymetryCell(p0, p1, p2, p3, color));
            }
        }

        return model;
    }

    /// <summary>
    /// One quad with its own mesh so each cell can carry its own colour.
    /// </summary>
    private static GeometryModel3D CreateBathymetryCell(Point3D p0, Point3D p1, Point3D p2, Point3D p3, Color color)
    {
        var mesh = new MeshGeometry3D();

        // Add the four corners of the quad
        mesh.Positions.Add(p0);
        mesh.Positions.Add(p1);
        mesh.Positions.Add(p2);
        mesh.Positions.Add(p3);

        // Triangulate
        AddTriangle(mesh, 0, 2, 1);
        AddTriangle(mesh, 0, 3, 2);

        // Calculate normals for all 4 vertices (same for all since flat quad)
        var normal = CalculateNormal(p0, p2, p1); // sets all the same normal for all 4 vertices
        // The normal comes from the first triangle only, in its 0, 2, 1 order, and points +Y for
        // cells laid out with increasing X and Z; all four vertices share it, so a non-planar cell
        // is shaded flat.
        mesh.Normals.Add(normal);
        mesh.Normals.Add(normal);
        mesh.Normals.Add(normal);
        mesh.Normals.Add(normal);

        var material = new DiffuseMaterial(new SolidColorBrush(color));
        return new GeometryModel3D
        {
            Geometry = mesh,
            Material = material,
            BackMaterial = material
        };
    }
        
    
    /// Callback or simulated depth function at (x,z)
    private static double GetBathymetryHeight(double x, double y)
    {
        // Height in metres at (x, y), negative below the water.
        double z = 0.0;

        // The static property is read once, so the null check and the call see the same delegate.
        var depthRead = GetDepthValueCallback;
        if (depthRead != null)
        {
            z = depthRead(x, y);
            return z;
        }
        // Simulated seabed used only when no callback is set.
        var baseDepth = -1.6;

        // low-frequency gentle undulation
        var field1 = 0.35 * Math.Sin(x * 1.2) * Math.Cos(y * 0.9);

        // channel dip in sensor X
        var field2 = -0.9 * Math.Exp(-((x + 0.3) * (x + 0.3)) / 0.7);

        // shelf/ridge to keep shallow toward positive X
        var field3 = 0.8 * Math.Exp(-((x - 1.4) * (x - 1.4) + (y + 1.2) * (y + 1.2)) / 1.1);

        // deeper pit near negative X/Y
        var field4 = 0.45 * Math.Exp(-((x + 1.7) * (x + 1.7) + (y - 1.5) * (y - 1.5)) / 0.8);

        // field1, field3 and field4 together never exceed 1.6 and field2 is always negative, so
        // the result is always below -ShipDraughtMeters and never falls in the red band. At (0, 0)
        // with a 4 m draught it is about -1.6 - 0.79 + 0.04 - 4 = -6.35.
        z = baseDepth + field1 + field2 + field3 + field4 - ShipDraughtMeters;

        return z;
    }

    // Simple depth-based color coding
    private static Color GetBathymetryColor(double depth, double minDepth, double maxDepth)
    {
        // Red marks depths from -ShipDraughtMeters up to but not including 0, seabed shallower
        // than the draught; 0 and positive values fall through to the grey ramp.
        double shallowestAllowed = -ShipDraughtMeters;
        if(depth < 0)
            if (depth >= shallowestAllowed)
                return Colors.Red;

        // Map normalized to greyscale: dark(minDepth) -> gray(mid) -> light(maxDepth)
        double t = (depth - minDepth) / (maxDepth - minDepth);
        // With minDepth 0 and maxDepth -50, -25 m gives t = 0.5, mid grey, and -10 m gives t =
        // 0.2. Values past either end are clamped, so positive heights are darkest.
        t = Math.Clamp(t, 0.0, 1.0);

        Color deep = Color.FromRgb(48, 48, 48);
        Color mid = Color.FromRgb(128, 128, 128);
        Color light = Color.FromRgb(208, 208, 208);

        // Two-segment ramp: t = 0.2 blends deep to mid by 0.4, giving a channel value of 48 + 80 *
        // 0.4 = 80.
        if (t < 0.5)
            return LerpColor(deep, mid, t / 0.5);
        else
            return LerpColor(mid, light, (t - 0.5) / 0.5);
    }

    /// <summary>
    /// Per-channel linear blend; t is expected in 0 to 1 and the byte cast truncates toward zero.
    /// </summary>
    private static Color LerpColor(Color from, Color to, double t)
    {
        byte a = (byte)(from.A + (to.A - from.A) * t);
        byte r = (byte)(from.R + (to.R - from.R) * t);
        byte g = (byte)(from.G + (to.G - from.G) * t);
        byte b = (byte)(from.B + (to.B - from.B) * t);
        return Color.FromArgb(a, r, g, b);
    }

    /// <summary>
    /// Appends one triangle's three vertex indices in the given order, which sets its front face.
    /// </summary>
    private static void AddTriangle(MeshGeometry3D mesh, int index0, int index1, int index2)
    {
        mesh.TriangleIndices.Add(index0);
        mesh.TriangleIndices.Add(index1);
        mesh.TriangleIndices.Add(index2);
    }
    
    /// <summary>
    /// Hull, bridge and funnel in display units, bow toward +X and breadth along Z;
    /// BuildCommonScene rotates the result for heading.
    /// </summary>
    private static Model3DGroup CreateShip(Point3D center, double length, double breadth, double height, Color color)
    {

        //
        // :::::: 3D WORLD VESSEL IN METERS 
        //


        length  /= ViewScale;    // meters
        breadth /= ViewScale;     // meters
        height  /= ViewScale;    // meters

        // Some Scaling factor for better visualization
        double scaling = 0.3;

        // ENC heights in meters are not charted 
        // It would be the ships depth + draught? We don't chart heights of ENC


        var shipGeom = new Model3DGroup();

        // Configured for side view along x-axis: keel -length/2 to bow +length/2
        var half = length / 2;
        var halfBreadth = breadth / 2;
        var halfHeight = height / 2;

        // X-axis = length (keel to bow)
        var keelX = center.X - half;
        var forebodyStartX = center.X + half * 0.45;
        var bowX = center.X + half;

        // Dividing by 0.3 stretches every hull height, center.Y included. A 20 m high ship with 4
        // m draught has center.Y -0.04 and halfHeight 0.1, so the bottom is -0.14 / 0.3 = -0.47
        // and the aft deck 0.06 / 0.3 = 0.2.
        var bottomLeftAftY = (center.Y - halfHeight) / scaling;
        var bottomRightAftY = (center.Y - halfHeight) / scaling;
        var bottomLeftForeY = (center.Y - halfHeight) / scaling;
        var bottomRightForeY = (center.Y - halfHeight) / scaling;
        var deckLeftAftY = (center.Y + halfHeight) / scaling;
        var deckRightAftY = (center.Y + halfHeight) / scaling;
        // The fore deck drops to three quarters of the aft deck height, 0.15 in the example above.
        var deckLeftForeY = (center.Y + halfHeight) / scaling * 0.75;
        var deckRightForeY = (center.Y + halfHeight) / scaling * 0.75;
        // The bow tip sits at a fifth of the bottom height, -0.093 in the example, so the stem
        // rises toward the bow.
        var bowTipY = (center.Y - halfHeight) / scaling * 0.2;
        var bowTrimY = (center.Y + halfHeight) / scaling;

        // Stern (left X=keel)
        var pStern0 = new Point3D(keelX, bottomLeftAftY, center.Z - halfBreadth);
        var pStern1 = new Point3D(keelX, bottomRightAftY, center.Z + halfBreadth);
        var pStern2 = new Point3D(keelX, deckLeftAftY, center.Z - halfBreadth * 0.85);
        var pStern3 = new Point3D(keelX, deckRightAftY, center.Z + halfBreadth * 0.85);

        // Fore cabin / mid (right X=forebodyStart)
        var pForebodyBottomLeft = new Point3D(forebodyStartX, bottomLeftForeY, center.Z - halfBreadth);
        var pForebodyBottomRight = new Point3D(forebodyStartX, bottomRightForeY, center.Z + halfBreadth);
        var pForebodyDeckLeft = new Point3D(forebodyStartX, deckLeftForeY, center.Z - halfBreadth * 0.45);
        var pForebodyDeckRight = new Point3D(forebodyStartX, deckRightForeY, center.Z + halfBreadth * 0.45);

        // Bow (tip X=bow)
        var pBowTip = new Point3D(bowX, bowTipY, center.Z);
        var pBowTrim = new Point3D(bowX, bowTrimY, center.Z);

        var hull = new MeshGeometry3D();

        // Stern
        hull.Positions.Add(pStern0);              // 0 
        hull.Positions.Add(pStern1);              // 1 
        hull.Positions.Add(pStern2);              // 2 
        hull.Positions.Add(pStern3);              // 3 

        // Forebody
        hull.Positions.Add(pForebodyBottomLeft);  // 4 
        hull.Positions.Add(pForebodyBottomRight); // 5 
        hull.Positions.Add(pForebodyDeckLeft);    // 6 
        hull.Positions.Add(pForebodyDeckRight);   // 7 

        // Bow
        hull.Positions.Add(pBowTip);              // 8
        hull.Positions.Add(pBowTrim);             // 9 

        // Sixteen triangles close the ten vertices: stern face, bottom, both sides, deck, and the
        // bow faces meeting at vertices 8 and 9.
        AddTriangle(hull, 0, 2, 3);
        AddTriangle(hull, 0, 3, 1);
        AddTriangle(hull, 0, 1, 5);
        AddTriangle(hull, 0, 5, 4);
        AddTriangle(hull, 4, 5, 8);
        AddTriangle(hull, 0, 4, 6);
        AddTriangle(hull, 0, 6, 2);
        AddTriangle(hull, 4, 8, 9);
        AddTriangle(hull, 4, 9, 6);
        AddTriangle(hull, 1, 3, 7);
        AddTriangle(hull, 1, 7, 5);
        AddTriangle(hull, 5, 7, 9);
        AddTriangle(hull, 5, 9, 8);
        AddTriangle(hull, 2, 6, 7);
        AddTriangle(hull, 2, 7, 3);
        AddTriangle(hull, 6, 9, 7);

        var mat = new DiffuseMaterial(new SolidColorBrush(color));
        shipGeom.Children.Add(new GeometryModel3D 
        { 
            Geometry = hull, 
            Material = mat, 
            BackMaterial = mat 
        });

        // Center-aft bridge superstructure, longitudinal auth-of-ship (X axis)
        var bridge = CreateBox(
            new Point3D(center.X - length * 0.15,  center.Y + height * 0.9, center.Z),
            length * 0.35, height * 0.9 , breadth * 0.45, Colors.LightGray);

        // The funnel sits further aft and higher, centred at 0.23 in the same example.
        var funnel = CreateBox(
            new Point3D(center.X - length * 0.35, center.Y + height * 1.35, center.Z),
            length * 0.12, height * 0.9, breadth * 0.16, Colors.DimGray);

        shipGeom.Children.Add(bridge);
        shipGeom.Children.Add(funnel);

        return shipGeom;
    }

    /// <summary>
    /// Same twelve-triangle layout as CreateCube, but with width along X, height along Y and depth
    /// along Z.
    /// </summary>
    private static GeometryModel3D CreateBox(Point3D center, double width, double height, double depth, Color color)
    {
        double hx = width / 2, hy = height / 2, hz = depth / 2;
        var p0 = new Point3D(center.X - hx, center.Y - hy, center.Z - hz);
        var p1 = new Point3D(center.X + hx, center.Y - hy, center.Z - hz);
        var p2 = new Point3D(center.X + hx, center.Y + hy, center.Z - hz);
        var p3 = new Point3D(center.X - hx, center.Y + hy, center.Z - hz);
        var p4 = new Point3D(center.X - hx, center.Y - hy, center.Z + hz);
        var p5 = new Point3D(center.X + hx, center.Y - hy, center.Z + hz);
        var p6 = new Point3D(center.X + hx, center.Y + hy, center.Z + hz);
        var p7 = new Point3D(center.X - hx, center.Y + hy, center.Z + hz);

        var mesh = new MeshGeometry3D();
        mesh.Positions.Add(p0);
        mesh.Positions.Add(p1);
        mesh.Positions.Add(p2);
        mesh.Positions.Add(p3);
        mesh.Positions.Add(p4);
        mesh.Positions.Add(p5);
        mesh.Positions.Add(p6);
        mesh.Positions.Add(p7);

        AddTriangle(mesh, 0, 1, 2);
        AddTriangle(mesh, 0, 2, 3);
        AddTriangle(mesh, 5, 4, 7);
        AddTriangle(mesh, 5, 7, 6);
        AddTriangle(mesh, 4, 0, 3);
        AddTriangle(mesh, 4, 3, 7);
        AddTriangle(mesh, 1, 5, 6);
        AddTriangle(mesh, 1, 6, 2);
        AddTriangle(mesh, 3, 2, 6);
        AddTriangle(mesh, 3, 6, 7);
        AddTriangle(mesh, 4, 5, 1);
        AddTriangle(mesh, 4, 1, 0);

        var material = new DiffuseMaterial(new SolidColorBrush(color));
        return new GeometryModel3D
        {
            Geometry = mesh,
            Material = material,
            BackMaterial = material
        };
    }

    /// <summary>
    /// Helper method to create a blue sea quad at specified width and height
    /// </summary>
    /// <param name="heightInMeters"></param>
    /// <param name="widthMeters"></param>
    /// <returns>Blue geometry to render</returns>
    private static GeometryModel3D CreateWaterSurface(double heightInMeters, double widthMeters)
    {
        // heightInMeters sets the X extent and widthMeters the Z extent, matching the gridded
        // seabed so both cover the same area.
        double heightMeters = heightInMeters / ViewScale;
        double heightMetersWidth = widthMeters / ViewScale;

        var halfSize = heightMeters / 2;
        var halfSizeWidth = heightMetersWidth / 2;

        double minX = -halfSize;
        double maxX = halfSize;
        double minZ = -halfSizeWidth;
        double maxZ = halfSizeWidth;
        double y = 0.0;

        Point3D p0 = new Point3D(minX, y, minZ);  // corner 0
        Point3D p1 = new Point3D(maxX, y, minZ);  // corner 1
        Point3D p2 = new Point3D(maxX, y, maxZ);  // corner 2
        Point3D p3 = new Point3D(minX, y, maxZ);  // corner 3

        var mesh = new MeshGeometry3D();
        mesh.Positions.Add(p0);
        mesh.Positions.Add(p1);
        mesh.Positions.Add(p2);
        mesh.Positions.Add(p3);

        // First triangle (p0, p1, p2)
        AddTriangle(mesh, 0, 1, 2);

        // Second triangle (p0, p2, p3)
        AddTriangle(mesh, 0, 2, 3);

        // Normals for lighting
        var normal = new Vector3D(0, 1, 0);
        mesh.Normals.Add(normal);
        mesh.Normals.Add(normal);
        mesh.Normals.Add(normal);
        mesh.Normals.Add(normal);

        // Diffuse alpha 100 of 255 makes the water translucent so the seabed shows through; the
        // specular layer adds highlights.
        var waterMaterial = new MaterialGroup();
        // Diffuse component for base color and lighting response
        waterMaterial.Children.Add(
            new DiffuseMaterial(
                new SolidColorBrush(Color.FromArgb(100, 150, 210, 255))
            )
        );
        // Specular component for a glossy/shiny highlight
        waterMaterial.Children.Add(
            new SpecularMaterial(
                new SolidColorBrush(Color.FromArgb(140, 255, 255, 255)), // Highlight color
                40 // SpecularPower (higher = tighter, shinier highlight)
            )
        );

        return new GeometryModel3D
        {
            Geometry = mesh,
            Material = waterMaterial,  // Light blue
            BackMaterial = waterMaterial
        };
    }

    /// <summary>
    /// Helper method to create a bathymetric seabed mesh from soundings, in cells of gridSizeMeters.
    /// Interpolates heights between samples. 'sourcePoints' from ENC.
    /// </summary>
    /// <param name="sourcePoints"></param>
    /// <param name="gridSizeMeters"></param>
    /// <returns></returns>
    private static Model3DGroup CreateBathymetricSurfaceFromPoints(Point3D[] sourcePoints,
    double gridSizeMeters)
    {
        var model = new Model3DGroup();

        // The threshold of three matches GetSeabedHeightAtVessel, so both use soundings for the
        // same inputs.
        if (sourcePoints == null || sourcePoints.Length < 3 || gridSizeMeters <= 0)
            return model;

        double minX = sourcePoints[0].X;
        double maxX = sourcePoints[0].X;
        double minZ = sourcePoints[0].Z;
        double maxZ = sourcePoints[0].Z;

        // Y is negative below the water, so maxDepth ends up as the shallowest sample and minDepth
        // as the deepest.
        double minDepth = sourcePoints[0].Y;
        double maxDepth = sourcePoints[0].Y;

        for (int i = 1; i < sourcePoints.Length; i++)
        {
            var point = sourcePoints[i];
            minX = Math.Min(minX, point.X);
            maxX = Math.Max(maxX, point.X);
            minZ = Math.Min(minZ, point.Z);
            maxZ = Math.Max(maxZ, point.Z);
            maxDepth = Math.Max(maxDepth, point.Y);
            minDepth = Math.Min(minDepth, point.Y);
        }

        double extentX = maxX - minX;
        double extentZ = maxZ - minZ;

        // Soundings spanning 2000 m in X with 50 m cells give 40 columns; a zero extent still
        // gives one column, of zero width.
        int gridCountX = Math.Max(1, (int)Math.Ceiling(extentX / gridSizeMeters));
        int gridCountZ = Math.Max(1, (int)Math.Ceiling(extentZ / gridSizeMeters));

        double cellSizeX = extentX / gridCountX;
        double cellSizeZ = extentZ / gridCountZ;

        for (int gz = 0; gz < gridCountZ; gz++)
        {
            for (int gx = 0; gx < gridCountX; gx++)
            {
                double x0 = minX + gx * cellSizeX;
                double x1 = x0 + cellSizeX;
                double z0 = minZ + gz * cellSizeZ;
                double z1 = z0 + cellSizeZ;

                // Each corner is interpolated against every sounding, so the work grows with cells
                // times four times soundings.
                double h00 = InterpolateDepthFromPoints(sourcePoints, x0, z0);
                double h10 = InterpolateDepthFromPoints(sourcePoints, x1, z0);
                double h11 = InterpolateDepthFromPoints(sourcePoints, x1, z1);
                double h01 = InterpolateDepthFromPoints(sourcePoints, x0, z1);

                // Horizontal positions are divided by ViewScale; heights are also multiplied by
                // DepthScale, as in the gridded seabed.
                var p0 = new Point3D(x0 / ViewScale, h00 / ViewScale * DepthScale, z0 / ViewScale);
                var p1 = new Point3D(x1 / ViewScale, h10 / ViewScale * DepthScale, z0 / ViewScale);
                var p2 = new Point3D(x1 / ViewScale, h11 / ViewScale * DepthScale, z1 / ViewScale);
                var p3 = new Point3D(x0 / ViewScale, h01 / ViewScale * DepthScale, z1 / ViewScale);

                double centerDepth = (h00 + h10 + h11 + h01) / 4.0;
                // Passing the shallowest sample as minDepth and the deepest as maxDepth makes the
                // ramp relative to this data: shallowest dark, deepest light. The red band still
                // applies first.
                var color = GetBathymetryColor(centerDepth, maxDepth, minDepth);

                model.Children.Add(CreateBathymetryCell(p0, p1, p2, p3, color));
            }
        }

        return model;
    }

    /// <summary>
    /// Inverse-distance-squared weighting: a point 1 unit away at -10 and one 2 units away at -20
    /// give (-10 - 5) / 1.25 = -12.
    /// </summary>
    private static double InterpolateDepthFromPoints(Point3D[] sourcePoints, double xMeters, double zMeters)
    {
        double weightedSum = 0.0;
        double weightTotal = 0.0;

        for (int i = 0; i < sourcePoints.Length; i++)
        {
            var point = sourcePoints[i];
            double dx = point.X - xMeters;
            double dz = point.Z - zMeters;
            double distanceSq = dx * dx + dz * dz;

            // A point within 0.01 of the query returns its depth exactly, the first such point in
            // array order, which also avoids dividing by zero.
            if (distanceSq <= 0.0001)
                return point.Y;

            double weight = 1.0 / distanceSq;
            weightedSum += point.Y * weight;
            weightTotal += weight;
        }

        // Only an empty array reaches here with zero weight, giving 0.
        if (weightTotal == 0.0)
            return 0.0;

        return weightedSum / weightTotal;
    }
    #endregion

    #region Vessel Illumination

    // Soundings currently shown, used to look up the seabed depth below the vessel.
    private Point3D[] currentSoundings = Array.Empty<Point3D>();

    // Dynamic geometry owned by the light system (replaced on every boat move / sonar update)
    private GeometryModel3D vesselSeabedFootprint;

    /// <summary>
    /// Places the downward-facing SpotLight above the view origin,
    /// and replaces the seabed footprint geometry below it.
    /// </summary>
    private void UpdateVesselIllumination()
    {
        // The lamp and footprint are fixed at the display origin; VesselXMeters and VesselZMeters
        // are not used here.
        double shipX = 0.0;
        double shipZ = 0.0;

        // A 20 m high ship gives 20 / 100 * 2 = 0.4, so the 1.5 floor applies.
        double lampHeight = Math.Max(1.5, ShipHeightMeters / ViewScale * 2);
        double seabedHeight = GetSeabedHeightAtVessel();
        double seabedDisplayY = seabedHeight / ViewScale * DepthScale;

        // SpotLight sits above the hull (at bridge / mast height), points straight down
        vesselSpotLight.Position = new Point3D(shipX, lampHeight, shipZ);
        // Only the Y component is set, so the light points straight down whenever the seabed lies
        // below the lamp.
        vesselSpotLight.Direction = new Vector3D(0, seabedDisplayY - lampHeight, 0);

        // Remove the previous footprint geometry and create a fresh one sized to ship breadth
        if (vesselSeabedFootprint != null)
            model3DGroup.Children.Remove(vesselSeabedFootprint);

        // A 50 m beam gives 0.5 units, raised to the 0.8 minimum.
        double footprintSize = Math.Max(ShipBreadthMeters / ViewScale, 0.8);
        // Lifting the quad 0.02 keeps it off the seabed's own plane so the two surfaces do not
        // overlap.
        vesselSeabedFootprint = CreateVesselSeabedFootprint(seabedDisplayY + 0.02, footprintSize);
        model3DGroup.Children.Add(vesselSeabedFootprint);
    }

    /// <summary>
    /// Returns the bathymetric depth at the vessel world origin (0, 0).
    /// Interpolates the loaded soundings if there are enough, otherwise uses the callback or simulated surface.
    /// </summary>
    private double GetSeabedHeightAtVessel()
    {
        // Try loaded soundings
        if (currentSoundings.Length >= 3)
            return InterpolateDepthFromPoints(currentSoundings, 0.0, 0.0);

        // Fall back to callback or simulated surface
        return GetBathymetryHeight(0.0, 0.0);
    }

    /// <summary>
    /// A flat glowing quad placed at the seabed that highlights the area
    /// directly below the vessel.
    /// </summary>
    private static GeometryModel3D CreateVesselSeabedFootprint(double y, double size)
    {
        // Square centred on the display origin at the given height, facing up.
        var half = size / 2.0;

        var p0 = new Point3D(-half, y, -half);
        var p1 = new Point3D(half, y, -half);
        var p2 = new Point3D(half, y, half);
        var p3 = new Point3D(-half, y, half);

        var mesh = new MeshGeometry3D();
        mesh.Positions.Add(p0); mesh.Positions.Add(p1);
        mesh.Positions.Add(p2); mesh.Positions.Add(p3);

        AddTriangle(mesh, 0, 1, 2);
        AddTriangle(mesh, 0, 2, 3);

        var normal = new Vector3D(0, 1, 0);
        mesh.Normals.Add(normal); mesh.Normals.Add(normal);
        mesh.Normals.Add(normal); mesh.Normals.Add(normal);

        var material = new MaterialGroup();
        material.Children.Add(new DiffuseMaterial(
            new SolidColorBrush(Color.FromArgb(140, 255, 214, 102))
        ));
        // The emissive layer makes the quad glow regardless of the scene lights.
        material.Children.Add(new EmissiveMaterial(
            new SolidColorBrush(Color.FromArgb(220, 255, 191, 0))
        ));

        return new GeometryModel3D { Geometry = mesh, Material = material, BackMaterial = material };
    }
    #endregion

    #region Camera controls

    /// <summary>
    /// True while UpdateCameraControls is setting slider values, so the ValueChanged handler
    /// ignores those changes.
    /// </summary>
    private bool isUpdatingCameraControls = false;

    private void CameraSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The handler can fire while XAML is still setting slider values, before every named
        // slider is assigned, hence the null checks.
        if (isUpdatingCameraControls || cameraDistanceSlider == null || cameraPitchSlider == null ||
            cameraTargetYSlider == null || cameraTargetZSlider == null)
            return;

        cameraDistance = cameraDistanceSlider.Value;
        cameraPitch = DegreesToRadians(cameraPitchSlider.Value);
        // Only distance, pitch and target Y and Z come from sliders; yaw and target X keep their
        // mouse-set values.
        cameraTarget = new Point3D(cameraTarget.X, cameraTargetYSlider.Value, cameraTargetZSlider.Value);

        UpdateCamera();
    }

    private void UpdateCameraControls()
    {
        if (cameraDistanceSlider == null || cameraPitchSlider == null ||
            cameraTargetYSlider == null || cameraTargetZSlider == null)
            return;

        // Setting Value raises ValueChanged, which the flag turns into a no-op instead of another
        // camera update.
        isUpdatingCameraControls = true;
        cameraDistanceSlider.Value = cameraDistance;
        cameraPitchSlider.Value = RadiansToDegrees(cameraPitch);
        cameraTargetYSlider.Value = cameraTarget.Y;
        cameraTargetZSlider.Value = cameraTarget.Z;
        isUpdatingCameraControls = false;
    }

    /// <summary>
    /// Pitch is kept in radians internally and shown in degrees on its slider.
    /// </summary>
    private static double DegreesToRadians(double degrees) => degrees * Math.PI / 180.0;
    private static double RadiansToDegrees(double radians) => radians * 180.0 / Math.PI;

    #endregion

    #region Compass 

    private void UpdateNorthArrow()
    {
        // Calculate yaw from camera look direction (XZ plane)
        var yaw = Math.Atan2(camera.LookDirection.X, camera.LookDirection.Z) * 180 / Math.PI;
        // Atan2 of look X over look Z gives 0 degrees looking along +Z and 90 looking along +X;
        // the initial camera looks along +Z, so the arrow starts at 0.
        northArrowRotateTransform.Angle = yaw;
    }
    #endregion

}
