// Stands in for the CAD host's managed API: the graphics system (HostMgd.GraphicsSystem, Teigha.GraphicsInterface, Teigha.GraphicsSystem), which keeps the views' state and draws nothing.
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;

namespace HostMgd.GraphicsSystem
{
    public sealed class Manager
    {
        public Teigha.GraphicsSystem.Device CreateAutoCADDevice(IntPtr hwnd)
        {
            return new Teigha.GraphicsSystem.Device();
        }
    }
}

namespace Teigha.GraphicsInterface
{
    public abstract class Drawable : DisposableWrapper
    {
        /// <summary>
        /// Null when the object has no geometry to bound.
        /// </summary>
        public virtual Extents3d? Bounds => null;
    }
}

namespace Teigha.GraphicsSystem
{
    public sealed class Model : DisposableWrapper
    {
        internal Model()
        {
        }
    }

    public sealed class Device : DisposableWrapper
    {
        private readonly List<View> views = new List<View>();

        internal Device()
        {
        }

        public Color BackgroundColor { get; } = Color.Black;

        /// <summary>
        /// The window's client size in pixels.
        /// </summary>
        internal Size Size { get; private set; }

        public View CreateView()
        {
            return new View(this);
        }

        public void Add(View view)
        {
            views.Add(view);
        }

        public void OnSize(Size size)
        {
            Size = size;
        }

        public Model CreateModel()
        {
            return new Model();
        }

        public void EraseAll()
        {
            foreach (var view in views)
                view.EraseAll();
        }

        public void Invalidate()
        {
        }

        public void Update()
        {
        }
    }

    /// <summary>
    /// A camera looking from a position at a target, showing a field of the given width and
    /// height, with the drawables added to it.
    /// </summary>
    public sealed class View : DisposableWrapper
    {
        private readonly Device device;
        private readonly List<Drawable> drawables = new List<Drawable>();
        private Point3d position = new Point3d(0, 0, 1);
        private Point3d target;
        private Vector3d up = Vector3d.YAxis;
        private double fieldWidth = 1;
        private double fieldHeight = 1;

        internal View(Device device)
        {
            this.device = device;
        }

        /// <summary>
        /// The view's client area on the device, in pixels.
        /// </summary>
        public Rectangle ClientViewInfo => new Rectangle(Point.Empty, device.Size);

        public ObjectId VisualStyleId { get; set; }

        /// <summary>
        /// World to eye coordinates: the origin at the target, X to the right, Y up, Z towards the
        /// camera.
        /// </summary>
        public Matrix3d ViewingMatrix
        {
            get
            {
                var z = (position - target).GetNormal();
                var x = up.CrossProduct(z).GetNormal();
                var y = z.CrossProduct(x);
                var t = target - default(Point3d);
                return new Matrix3d(new[]
                {
                    x.X, x.Y, x.Z, -x.DotProduct(t),
                    y.X, y.Y, y.Z, -y.DotProduct(t),
                    z.X, z.Y, z.Z, -z.DotProduct(t),
                    0, 0, 0, 1,
                });
            }
        }

        /// <summary>
        /// World to device pixels: the field fills the device, its centre at the device's centre,
        /// device Y growing downward.
        /// </summary>
        public Matrix3d WorldToDeviceMatrix
        {
            get
            {
                double width = device.Size.Width;
                double height = device.Size.Height;
                var eyeToDevice = new Matrix3d(new[]
                {
                    width / fieldWidth, 0, 0, width / 2,
                    0, -height / fieldHeight, 0, height / 2,
                    0, 0, 1, 0,
                    0, 0, 0, 1,
                });
                return eyeToDevice * ViewingMatrix;
            }
        }

        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        {
            this.position = position;
            this.target = target;
            up = upVector;
            this.fieldWidth = fieldWidth;
            this.fieldHeight = fieldHeight;
        }

        /// <summary>
        /// Nothing is drawn, so no geometry is cached.
        /// </summary>
        public void InvalidateCachedViewportGeometry()
        {
        }

        public void EraseAll()
        {
            drawables.Clear();
        }

        public void Add(Drawable drawable, Model model)
        {
            drawables.Add(drawable);
        }

        /// <summary>
        /// A factor above 1 narrows the field, so objects look larger.
        /// </summary>
        public void Zoom(double factor)
        {
            fieldWidth /= factor;
            fieldHeight /= factor;
        }

        /// <summary>
        /// Moves camera and target together by a vector given in eye coordinates.
        /// </summary>
        public void Dolly(Vector3d vector)
        {
            var z = (position - target).GetNormal();
            var x = up.CrossProduct(z).GetNormal();
            var y = z.CrossProduct(x);
            var shift = (vector.X * x).Add(vector.Y * y).Add(vector.Z * z);
            position += shift;
            target += shift;
        }
    }
}
