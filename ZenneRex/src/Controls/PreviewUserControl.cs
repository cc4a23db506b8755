using HostMgd.ApplicationServices;
using System.Runtime.InteropServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.GraphicsSystem;
using Application = HostMgd.ApplicationServices.Application;
using Manager = HostMgd.GraphicsSystem.Manager;
using View = Teigha.GraphicsSystem.View;

namespace ZenneRex.Controls;

public partial class PreviewUserControl : UserControl
{
    public Document document;
    public Database database;

    private Manager manager;

    private Device device;

    private Extents3d extents;

    private Model model;

    private Drawable previewObject;

    private Point start;

    private View view;

    public bool IsInitialized = false;

    /// <summary>
    /// The preview shows its own database: the named drawing of the data folder, or an empty
    /// drawing for "". A drawing that can't be read throws, and the form goes without a viewer.
    /// </summary>
    public PreviewUserControl(string strDrawing)
    {
        InitializeComponent();
        document = Application.DocumentManager.MdiActiveDocument;
        database = new Database(strDrawing == "", true);
        if (strDrawing != "")
            database.ReadDwgFile(Marshal.PtrToStringBSTR(GcProxy.gcdtGetDataPath()) + strDrawing, FileShare.Read, true, "");
    }

    /// <summary>
    /// Инициализация устройства
    /// </summary>
    private bool Init(bool bCreateModel = true)
    {
        // Returns early once a manager exists, so repeated calls keep the same device, view and
        // model.
        if (manager is not null) return true;

        manager = new Manager();
        if (manager is null) return false;

        // The device draws into this control's window, so Init must run only after the handle
        // exists, as CreateHandle does.
        device = manager.CreateAutoCADDevice(Handle);
        Color color = device.BackgroundColor;

        view = device.CreateView();
        var viewInfo = view.ClientViewInfo;

        device.Add(view);

        // The database field must be set before the handle is created; the view takes the "Flat"
        // style from its visual style dictionary.
        using (Transaction transaction = database.TransactionManager.StartTransaction())
        {
            var dictionary = database.VisualStyleDictionaryId.GetObject(OpenMode.ForRead) as DBDictionary;
            view.VisualStyleId = dictionary.GetAt("Flat");
            transaction.Commit();
        }

        device.OnSize(Size);

        // Reads the active document's viewport, not the database field.
        GetActiveViewPortInfo(out _, out _, out Point3d target, out Vector3d viewDir, out _, true);

        // The first camera sits one view-direction step from the viewport centre with a 1 by 1
        // field, until ZoomWindow sets the real size.
        view.SetView(target + viewDir, target, new Vector3d(0, 1, 0), 1, 1);

        if (bCreateModel) model = device.CreateModel();

        // Starts empty and every AddObject grows it, so the double-click fit covers all objects
        // added since Init, even erased ones.
        extents = new Extents3d();

        // Invalidate cached geometry
        view.InvalidateCachedViewportGeometry();

        return true;
    }

    /// <summary>
    /// Метод для вида
    /// </summary>
    /// <param name="pntMin">Минимальная точка</param>
    /// <param name="pntMax">Максимальная точка</param>
    private void ZoomWindow(Point3d pntMin, Point3d pntMax)
    {
        if (view == null)   return;

        // Box min (0,0) and max (10,4) gives centre (5,2) and a 10 by 4 field.
        Point3d ptCenter = pntMin + 0.5 * (pntMax - pntMin);

        // Looks straight down the Z axis from one unit above the centre, with Y up.
        view.SetView(
            ptCenter + Vector3d.ZAxis,
            ptCenter,
            Vector3d.YAxis,
            Math.Abs(pntMax.X - pntMin.X),
            Math.Abs(pntMax.Y - pntMin.Y));

        RefreshView();
    }

    /// <summary>
    /// Метод по получению информации о видовом экране
    /// </summary>
    /// <param name="height">Высота</param>
    /// <param name="width">Ширина</param>
    /// <param name="target">Цель</param>
    /// <param name="viewDir">Направление</param>
    /// <param name="viewTwist">Перекос</param>
    /// <param name="getViewCenter">Геометрический центр</param>
    private bool GetActiveViewPortInfo(out double height, out double width, out Point3d target, out Vector3d viewDir, out double viewTwist, bool getViewCenter)
    {
        height = width = viewTwist = 0;
        target = default;
        viewDir = default;
        var db = Application.DocumentManager.MdiActiveDocument.Database;
        if (db == null) return false;

        using (Transaction tr = db.TransactionManager.StartTransaction())
        {
            ViewportTableRecord vportTableRec = (ViewportTableRecord)tr.GetObject(db.CurrentViewportTableRecordId, OpenMode.ForRead);

            height = vportTableRec.Height;
            width = vportTableRec.Width;
            target = (getViewCenter) ? new Point3d(vportTableRec.CenterPoint.X, vportTableRec.CenterPoint.Y, 0) : vportTableRec.Target;
            viewDir = vportTableRec.ViewDirection;
            viewTwist = vportTableRec.ViewTwist;
        }

        return true;
    }

    /// <summary>
    /// Метод по очистке
    /// </summary>
    private void CleanUp()
    {
        // Model and view are released before the device that created them; the device is erased
        // before the view goes.
        if (model is not null)
        {
            model.Dispose();
            model = null;
        }

        if (view is not null)
        {
            device?.EraseAll();
            view.Dispose();
            view = null;
        }

        if (device is not null)
        {
            device.Dispose();
            device = null;
        }

        // Without a manager Init builds the device, view and model again when the handle is
        // recreated.
        manager = null;
    }

    protected override void CreateHandle()
    {
        base.CreateHandle();
        // The designer has no host drawing system.
        if (DesignMode)
            return;

        IsInitialized = Init(true);

        HandleDestroyed += PreviewUserControl_HandleDestroyed;
    }

    #region ZenneRex

    /// <summary>
    /// Метод для отображения выбранного примитива(Приемник, Топоточка/Тополиния)
    /// </summary>
    /// <param name="objToDisplay">Выбранный примитив</param>
    /// <param name="bEraseAll">eraseAll</param>
    /// <param name="bZoom">Вид</param>
    internal void AddObject(Drawable objToDisplay, bool bEraseAll = true, bool bZoom = true)
    {
        if (view == null) return;
        if (objToDisplay == null) return;

        previewObject = objToDisplay;
        // Passing false keeps earlier objects and overlays the new one.
        if (bEraseAll) view.EraseAll();
        view.Add(previewObject, model);

        // Adds a 20 percent margin on each side, so X bounds 0 to 10 become -2 to 12. The object
        // must report bounds.
        double offsetX = (previewObject.Bounds.Value.MaxPoint.X - previewObject.Bounds.Value.MinPoint.X) * 0.2;
        double offsetY = (previewObject.Bounds.Value.MaxPoint.Y - previewObject.Bounds.Value.MinPoint.Y) * 0.2;

        var minPoint = new Point3d(previewObject.Bounds.Value.MinPoint.X - offsetX, previewObject.Bounds.Value.MinPoint.Y - offsetY, previewObject.Bounds.Value.MinPoint.Z);
        var maxPoint = new Point3d(previewObject.Bounds.Value.MaxPoint.X + offsetX, previewObject.Bounds.Value.MaxPoint.Y + offsetY, previewObject.Bounds.Value.MaxPoint.Z);

        extents.AddExtents(new Extents3d(minPoint, maxPoint));

        if (bZoom) ZoomWindow(extents.MinPoint, extents.MaxPoint);
    }
    #endregion

    #region Override Method

    /// <summary>
    /// Метод для реакции на событие "Двойное нажатие кнопки мыши"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
        base.OnMouseDoubleClick(e);

        ZoomWindow(extents.MinPoint, extents.MaxPoint);
    }

    /// <summary>
    /// Метод для реакции на событие "Колесико мыши"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnMouseWheel(MouseEventArgs e)
    {
        base.OnMouseWheel(e);
        if (view == null) return;
        // Wheel down scales by 0.7 and anything else by 1.3, so one notch each way leaves 0.91 of
        // the starting scale.
        if (e.Delta < 0 )
            view.Zoom(0.7);
        else
            view.Zoom (1.3);
        Invalidate();
    }

    /// <summary>
    /// Метод для реакции на событие "Нажатие кнопки мыши"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        start = e.Location;
        // Capture keeps move events coming while a drag leaves the control.
        Capture = true;
    }

    /// <summary>
    /// Метод для реакции на событие "Отжате кнопка мыши"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        Capture = false;
    }

    /// <summary>
    /// Метод для реакции на событие "Перемещние мыши"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        // Only a left-button drag pans, though start is updated on every press.
        if ( e.Button != MouseButtons.Left) return;

        // The camera moves opposite to the cursor so the picture follows it; Y keeps its sign
        // because device Y grows downward.
        var offset = new Vector3d((-1) * (e.X - start.X), e.Y - start.Y, 0);
        // Converts the pixel offset into world units for Dolly.
        offset = offset.TransformBy(view.ViewingMatrix * view.WorldToDeviceMatrix.Inverse());
        view.Dolly(offset);
        RefreshView();

        // Reset so each event applies only the movement since the previous one.
        start = e.Location;
    }

    /// <summary>
    /// Метод для реакции на событие "Перерисовка"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        // All drawing goes through the device; base painting is not called.
        RefreshView();
    }

    /// <summary>
    /// Метода для реакции на событие "Изменения размера"
    /// </summary>
    /// <param name="e">Аргументы</param>
    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);

        // The device may not exist yet or may already be disposed.
        device?.OnSize(Size);
        RefreshView();
    }
    #endregion

    #region Events
    /// <summary>
    /// Событие, после того, как дескриптор будет уничтожен.
    /// </summary>
    private void PreviewUserControl_HandleDestroyed(object sender, EventArgs e)
    {
        CleanUp();
    }
    #endregion

    /// <summary>
    /// Метод по обновлению вида
    /// </summary>
    public void RefreshView()
    {
        if (device == null) return;
        device.Invalidate();
        device.Update();
    }
}
