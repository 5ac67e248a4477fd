/*
 * Holds the camera values a shader reads and writes only the changed ones into a parameter table.
 * Each setter ignores a value equal to the current one; otherwise it stores the value and marks
 * one dirty bit. Upload reads those bits through GetFlags and writes just the matching entries.
 * BindBuffer must run before Upload, because the three slot indices start at -1 and only
 * BindBuffer declares them in the table. The Load methods go through the setters, so they mark
 * only values that actually differ.
 */
using System;

internal sealed partial class CameraState : GraphicsObject2
{
    /// <summary>
    /// Dirty bit 1; written to entry 2 of the six-entry camera block.
    /// </summary>
    private Vector32 viewMatrix;
    /// <summary>
    /// Dirty bit 4; written to entry 5 of the camera block.
    /// </summary>
    private Vector32 previousViewMatrix;
    /// <summary>
    /// Position kept as a Vector3 and split into a high and a low Vector32 on upload; dirty bit 8,
    /// entries 0 and 1.
    /// </summary>
    private Vector3 transform;
    /// <summary>
    /// Same split as transform, under dirty bit 16, written to entries 3 and 4.
    /// </summary>
    private Vector3 previousTransform;
    /// <summary>
    /// Slot indices from BindBuffer; they stay -1 until it runs, or when its options skip that
    /// block.
    /// </summary>
    private int cameraSlot;
    private int farSlot;
    private int matrixSlot;
    /// <summary>
    /// Stored raw under dirty bit 32 and converted only when uploaded.
    /// </summary>
    private float brightness;
    /// <summary>
    /// Bits 64 and 128; written as entries 0 and 1 of the two-entry matrix slot.
    /// </summary>
    private BlendMode viewportBounds;
    private BlendMode viewportExtent;
    public Vector32 ViewMatrix
    {
        set
        {
            // Equal values return early, so setting an unchanged matrix again does not cause
            // another upload.
            if (viewMatrix.Equals(value))
            {
                return;
            }
            viewMatrix = value;
            SetFlag(1L);
        }
    }
    public Vector32 PreviousViewMatrix
    {
        get
        {
            return previousViewMatrix;
        }
        set
        {
            if (previousViewMatrix.Equals(value))
            {
                return;
            }
            previousViewMatrix = value;
            SetFlag(4L);
        }
    }
    public Vector3 Transform
    {
        get
        {
            return transform;
        }
        set
        {
            if (transform.Equals(value))
            {
                return;
            }
            transform = value;
            SetFlag(8L);
        }
    }
    public Vector3 PreviousTransform
    {
        get
        {
            return previousTransform;
        }
        set
        {
            if (previousTransform.Equals(value))
            {
                return;
            }
            previousTransform = value;
            SetFlag(16L);
        }
    }
    public float Brightness
    {
        set
        {
            if (brightness == value)
            {
                return;
            }
            brightness = value;
            SetFlag(32L);
        }
    }
    public BlendMode ViewportBounds
    {
        set
        {
            if (viewportBounds.Equals(value))
            {
                return;
            }
            viewportBounds = value;
            SetFlag(64L);
        }
    }
    public BlendMode ViewportExtent
    {
        set
        {
            if (viewportExtent.Equals(value))
            {
                return;
            }
            viewportExtent = value;
            SetFlag(128L);
        }
    }
    /// <summary>
    /// Values start at zero or identity, and the -1 slots mark the table layout as not yet
    /// declared.
    /// </summary>
    public CameraState() : base("Camera")
    {
        viewMatrix = Vector32.Zero;
        previousViewMatrix = Vector32.Zero;
        transform = Vector3.Zero;
        previousTransform = Vector3.Zero;
        viewportBounds = BlendMode.Identity;
        viewportExtent = BlendMode.Identity;
        cameraSlot = -1;
        farSlot = -1;
        matrixSlot = -1;
    }
    public override void Upload(ITableSource table, bool force = false)
    {
        // Each block below tests one dirty bit, so entries for unchanged values keep whatever was
        // last written to them.
        long flags = GetFlags();
        if ((flags & 1L) != 0L)
        {
            table.SetFloat3(cameraSlot, 2, viewMatrix);
        }
        if ((flags & 4L) != 0L)
        {
            table.SetFloat3(cameraSlot, 5, previousViewMatrix);
        }
        if ((flags & 8L) != 0L)
        {
            Vector32 low;
            // Split returns the high part and passes the low part out; both are written together
            // into adjacent entries.
            Vector32 high = Converter.Split(transform, out low);
            table.SetFloat3(cameraSlot, 0, high);
            table.SetFloat3(cameraSlot, 1, low);
        }
        if ((flags & 16L) != 0L)
        {
            Vector32 previousLow;
            Vector32 previousHigh = Converter.Split(previousTransform, out previousLow);
            table.SetFloat3(cameraSlot, 3, previousHigh);
            table.SetFloat3(cameraSlot, 4, previousLow);
        }
        if ((flags & 32L) != 0L)
        {
            // Dividing the natural log by ln 2 gives log2(1 + brightness): brightness 3 gives
            // log2(4) = 2, and brightness 0 gives 0.
            table.SetFloat(farSlot, 0, (float)(MathUtil.Log(1f + brightness) / 0.69314718055994529));
        }
        if ((flags & 64L) != 0L)
        {
            table.SetMatrix(matrixSlot, 0, viewportBounds);
        }
        if ((flags & 128L) != 0L)
        {
            table.SetMatrix(matrixSlot, 1, viewportExtent);
        }
    }
    public override void Release()
    {
    }
    public override void BindBuffer(ITableSource table, int options = 0)
    {
        // Option bit 1 drops the six-entry g_camera block and bit 2 drops the far value; the sky
        // technique passes 3 and the renderer passes 1.
        bool skipCamera = (options & 1) != 0;
        bool skipFar = (options & 2) != 0;
        if (skipCamera)
        {
            cameraSlot = -1;
        }
        else
        {
            cameraSlot = table.Declare(LayerKind.Float3, "g_camera", 6);
        }
        if (skipFar)
        {
            farSlot = -1;
        }
        else
        {
            farSlot = table.Declare(LayerKind.Float, "g_viewProjectionFar", 0);
        }
        // Declared whatever the options, with two entries for ViewportBounds and ViewportExtent.
        matrixSlot = table.Declare(LayerKind.Matrix, "g_viewProjectionMatrix", 2);
    }
    /// <summary>
    /// Reuses the camera block for a shadow cascade. The view point goes into Transform, the view
    /// direction into ViewMatrix and the cascade's max depth into Brightness, so the far value
    /// becomes log2(1 + depth).
    /// </summary>
    public void LoadLightView(CascadedShadowMap map, int cascade)
    {
        Vector3 position = map.ViewPoint;
        Transform = position;
        ViewMatrix = Converter.ToSingle(map.ViewDirection);
        ShadowCascade shadowCascade = map.GetCascade(cascade);
        ViewportBounds = MatrixCodec.Encode(shadowCascade.ShadowMatrix);
        // Brightness marks its bit only on change, so consecutive cascades with the same max depth
        // leave the far value untouched.
        Brightness = (float)shadowCascade.MaxDepth;
    }
    public void LoadViewState(SkyViewport viewport, bool secondary = true)
    {
        if (secondary)
        {
            ViewportBounds = MatrixCodec.Encode(viewport.SecondaryTransform);
            ViewportExtent = MatrixCodec.Encode(viewport.SecondaryBounds);
        }
        else
        {
            ViewportBounds = MatrixCodec.Encode(viewport.PrimaryTransform);
            ViewportExtent = MatrixCodec.Encode(viewport.PrimaryBounds);
        }
        // Unlike LoadLightView, this fills both matrix entries and takes the far value from the
        // lens; the camera block values are left alone.
        Brightness = (float)viewport.Lens.Far;
    }
    public void LoadCameraState(CameraState2 state, bool keepPrevious = false)
    {
        Vector3 position = state.Position;
        Vector32 forward = Converter.ToSingle(state.Forward);
        Transform = position;
        ViewMatrix = forward;
        // Without keepPrevious, the previous values are overwritten with the current ones so both
        // sets match; with it, previous values set earlier stay as they were.
        if (!keepPrevious)
        {
            PreviousTransform = position;
            PreviousViewMatrix = forward;
        }
    }
}
