/*
 * Turns a camera into projection matrices and screen and depth mappings, and renders sky sources
 * into double-buffered cube-map textures for environment lighting. SkyViewport rebuilds its
 * matrices from the camera when its properties change, and projects world points to pixels with a
 * linear or logarithmic depth. Sky sources answer SamplePixel(elevation, azimuth) in degrees.
 * EnvironmentMapRenderer drives a job pipeline: FillGrid samples a source into a CubeFilter, six
 * face jobs build per-face surfaces, and completion flips which texture is read. Contains is
 * polled to start and finish a build, Run uploads the finished faces, and HorizonTracker answers
 * the raycasts and distance queries used to find up and normal vectors around a screen point.
 */
using System;

internal sealed partial class SkyViewport : IMathOpsExt, IMathOps, IFlagA
{
	private readonly CameraState2 camera;

	/// <summary>
	/// Compared against camera.Version in UpdateMatrices. Invalidate sets it to one less than the
	/// current version, so the next matrix getter sees a mismatch and rebuilds.
	/// </summary>
	private int cachedVersion;

	private int height;

	/// <summary>
	/// Natural log of 1 + lens length, recomputed whenever Lens changes. It is the divisor for
	/// logarithmic depth, so a distance equal to the lens length maps to 1.
	/// </summary>
	private double logScale;

	private Matrix42 projection;

	private Matrix42 view;

	/// <summary>
	/// View matrix from CreateOriginViewMatrix; the Secondary pair is built from it instead of from
	/// the ordinary view.
	/// </summary>
	private Matrix42 originView;

	private Matrix42 primaryTransform;

	/// <summary>
	/// Inverse of projection times view, used to turn screen points back into rays; the Transform
	/// matrices go the forward way.
	/// </summary>
	private Matrix42 primaryBounds;

	private Matrix42 secondaryTransform;

	private Matrix42 secondaryBounds;

	private bool mirrored;

	/// <summary>
	/// Reciprocal of the vertical focal length in pixels, set in UpdateMatrices and used by
	/// ProjectWithDepth to scale the depth bias.
	/// </summary>
	private double depthFactor;

	private int width;

	/// <summary>
	/// Chooses between the linear and logarithmic depth mappings in ToLinear, ToNormalized and
	/// UpdateMatrices.
	/// </summary>
	private bool logarithmicDepth;

	private Interval lens;

	public CameraState2 Context => camera;

	/// <summary>
	/// Pixel center of the viewport; for example, 800 by 600 gives (400, 300).
	/// </summary>
	public Vector2f ViewCenter => new Vector2f(width * 0.5f, height * 0.5f);

	public int Height
	{
		get
		{
			return height;
		}
		set
		{
			if (height != value)
			{
				height = value;
				// An unchanged value skips Invalidate, so the matrices are rebuilt only on a real
				// change. Width, Mirrored and Lens follow the same rule.
				Invalidate();
			}
		}
	}

	public Matrix42 PrimaryTransform
	{
		get
		{
			// Each matrix getter calls UpdateMatrices first, so callers never refresh the matrices
			// themselves.
			UpdateMatrices();
			return primaryTransform;
		}
	}

	public Matrix42 PrimaryBounds
	{
		get
		{
			UpdateMatrices();
			return primaryBounds;
		}
	}

	public Matrix42 SecondaryTransform
	{
		get
		{
			UpdateMatrices();
			return secondaryTransform;
		}
	}

	public Matrix42 SecondaryBounds
	{
		get
		{
			UpdateMatrices();
			return secondaryBounds;
		}
	}

	public bool Mirrored
	{
		get
		{
			return mirrored;
		}
		set
		{
			if (mirrored != value)
			{
				mirrored = value;
				Invalidate();
			}
		}
	}

	public int Width
	{
		get
		{
			return width;
		}
		set
		{
			if (width != value)
			{
				width = value;
				Invalidate();
			}
		}
	}

	public Interval Lens
	{
		get
		{
			return lens;
		}
		set
		{
			if (!lens.Equals(value))
			{
				lens = value;
				// Example: a lens from 1 to 100 has length 99, so logScale is ln 100 and
				// ToNormalized(9) gives ln 10 / ln 100 = 0.5.
				logScale = MathUtil.Log(1.0 + lens.Length);
				Invalidate();
			}
		}
	}

	/// <summary>
	/// Inverse of ToNormalized. Linear mode maps 0..1 onto Min..Max; logarithmic mode undoes log(1
	/// + v) / logScale and ignores Min.
	/// </summary>
	public double ToLinear(float value)
	{
		if (!logarithmicDepth)
		{
			return (double)value * lens.Length + lens.Min;
		}
		return MathUtil.Exp((double)value * logScale) - 1.0;
	}

	public float ToNormalized(double value)
	{
		// In log mode, negative inputs are clamped to zero before the logarithm, so they map to 0.
		// Linear mode does not clamp, so values outside the lens give results below 0 or above 1.
		return logarithmicDepth ? ((float)(MathUtil.Log(1.0 + MathUtil.Max(0.0, value)) / logScale)) : ((float)((value - lens.Min) / lens.Length));
	}

	public Box ProjectToRaster(float x, float y)
	{
		// Unprojects through the secondary (origin-view) inverse, with the camera position as the
		// ray start, using the current pixel size and mirroring.
		return SecondaryBounds.Unproject(camera.Position, x, y, width, height, Mirrored);
	}

	public void ApplyState(ViewFrustum frustum, bool secondary = false)
	{
		// Mirroring is copied onto the frustum before extraction; secondary selects the
		// origin-view transform instead of the primary one.
		frustum.Enabled = mirrored;
		frustum.ExtractFromMatrix((!secondary) ? PrimaryTransform : SecondaryTransform);
	}

	[HotPath]
	public Vector2f ProjectPoint(double x, double y, double z)
	{
		DoubleVector4 clip = PrimaryTransform.Transform(x, y, z, 1.0);
		// The negated comparison also rejects a NaN W, so points behind the camera, on its plane
		// or invalid all give the empty vector.
		if (!(clip.W > 0.0))
		{
			return Vector2f.Empty;
		}
		// NDC to pixels with y flipped. With width 800, X/W = 0 gives x 400; Y/W = 1 gives y 0 at
		// the top edge.
		return new Vector2f((float)((1.0 + clip.X / clip.W) * (double)width * 0.5), (float)((1.0 - clip.Y / clip.W) * (double)height * 0.5));
	}

	[HotPath]
	public Vector32 ProjectWithDepth(double x, double y, double z, double depthBias = 0.0)
	{
		DoubleVector4 clip = PrimaryTransform.Transform(x, y, z, 1.0);
		if (!(clip.W > 0.0))
		{
			return Vector32.Empty;
		}
		// Depth is pulled toward the camera by depthBias * Z * depthFactor before normalizing.
		// With height 1000 and a 90 degree vertical angle, depthFactor is 1/500, so a bias of 1
		// reduces Z by 0.2 percent.
		return new Vector32((float)((1.0 + clip.X / clip.W) * (double)width * 0.5), (float)((1.0 - clip.Y / clip.W) * (double)height * 0.5), ToNormalized(clip.Z - depthBias * clip.Z * depthFactor));
	}

	private void UpdateMatrices()
	{
		// Returns early when the cached version equals the camera's version. Otherwise all
		// matrices and depthFactor are recomputed together, so they stay consistent with each
		// other.
		int version = camera.Version;
		if (cachedVersion == version)
		{
			return;
		}
		projection = camera.CreateProjection(width, height, mirrored, lens.Min, lens.Max);
		view = camera.CreateViewMatrix();
		// The bounds keep the lens near plane even in logarithmic mode, so unprojection uses the
		// real near distance.
		primaryBounds = projection.Multiply(view).Inverse;
		originView = camera.CreateOriginViewMatrix();
		secondaryBounds = projection.Multiply(originView).Inverse;
		// In logarithmic mode the forward transforms use a projection with near 0, and
		// ToNormalized log-maps the resulting clip Z; otherwise the regular projection is reused.
		Matrix42 depthProjection = (logarithmicDepth ? camera.CreateProjection(width, height, mirrored, 0.0, lens.Max) : projection);
		primaryTransform = depthProjection.Multiply(view);
		secondaryTransform = depthProjection.Multiply(originView);
		// GetScale gives degrees, converted here to radians. Half the angle feeds tan, giving the
		// focal length 0.5 * height / tan(angle / 2), whose reciprocal is stored.
		depthFactor = 1.0 / (0.5 * (double)height / MathUtil.Tan(CameraViewExtensions.GetScale(this, Choice.Vertical) * 0.017453292519943295 * 0.5));
	}

	private void Invalidate()
	{
		// Subtracting one guarantees a mismatch with the current camera version without touching
		// the camera.
		cachedVersion = camera.Version - 1;
	}
}
/// <summary>
/// Common base for sky sources: SamplePixel takes degrees, and Left, Top, Fov and Bottom report
/// placement, defaulting to NaN, NaN, 1 and NaN.
/// </summary>
internal abstract class SkySourceBase : ObservableBase, ISkySource, ConfigBase, IRectangle, IComparableKey, IEquatable<IComparableKey>
{
	/// <summary>
	/// Fixed at construction from the object itself, so the hash stays stable while the source's
	/// settings change; Equals matches only the same instance.
	/// </summary>
	private readonly int hashCode;

	public abstract int MaxLevel { get; }

	public virtual double Left => MathUtil.NaN;

	public virtual double Top => MathUtil.NaN;

	public virtual double Fov => 1.0;

	public virtual double Bottom => MathUtil.NaN;

	public virtual double Scale => 1.0;

	public virtual int Mode => 0;

	[HotPath]
	public static Vector3 ComputeDirection(double elevation, double azimuth)
	{
		// Azimuth is the spherical longitude and 90 + elevation the polar angle, both in radians.
		// The components are then reordered as (-Y, Z, X).
		Vector3 spherical = GeometryUtil.FromSpherical(1.0, azimuth * 0.017453292519943295, (90.0 + elevation) * 0.017453292519943295);
		return new Vector3(0.0 - spherical.Y, spherical.Z, spherical.X).Normalize();
	}

	[Hook]
	public virtual ISkySource Snapshot()
	{
		// By default sampling uses live values; subclasses with pending state copy it into the
		// values SamplePixel reads.
		return this;
	}

	public abstract long SamplePixel(double elevation, double azimuth);

	public IGridCell Create(RenderContext context)
	{
		// Each render context gets its own EnvironmentMapRenderer bound to this source.
		return new EnvironmentMapRenderer(this, context.ElementNode);
	}

	public bool Equals(IComparableKey other)
	{
		return other == this;
	}

	public override sealed int GetHashCode()
	{
		return hashCode;
	}

	[Hook]
	public virtual void Configure(double elevation, double azimuth, double diameter, double zoom = 1.0)
	{
	}

	protected SkySourceBase()
	{
		hashCode = HashCodeCombiner.MixObject(this, 0);
	}
}
internal sealed partial class ImageProjection : SkySourceBase
{
	private double left;

	private double top;

	private double bottom;

	private readonly ColorBuffer image;

	private readonly double scale;

	/// <summary>
	/// Linear map from angles to image coordinates: X and Y scale azimuth and elevation, and Z and
	/// W offset them.
	/// </summary>
	private readonly DoubleVector4 mapping;

	public override double Left => left;

	public override double Top => top;

	public override double Bottom => bottom;

	public override double Scale => scale;

	/// <summary>
	/// Example: a Width4 of 1024 gives log2(256) = 8.
	/// </summary>
	public override int MaxLevel => (int)MathUtil.Log2(image.Width4 / 4);

	public override long SamplePixel(double elevation, double azimuth)
	{
		// Bilinear sample at u = azimuth * X + Z and v = elevation * Y + W.
		return image.SampleBilinear(azimuth * mapping.X + mapping.Z, elevation * mapping.Y + mapping.W);
	}
}
/// <summary>
/// Rebuilds a cube-map texture from a sky source on background job queues and swaps it in when
/// complete.
/// </summary>
internal sealed class EnvironmentMapRenderer : ResourceBase, IHitTest, IRectangle, IRunnable, IStartable
{
	private IElementNode elementNode;

	/// <summary>
	/// Indices 0 to 5 are the face targets. Index 6 is the staging target that holds the source
	/// binding and the shared filter for a build.
	/// </summary>
	[Borrowed]
	private FaceTarget[] faces;

	private double left;

	private double top;

	private double right;

	private double size;

	private ISkySource source;

	/// <summary>
	/// Source version that started the last build; setting it one below the source version forces a
	/// rebuild.
	/// </summary>
	private int version;

	private double scale;

	/// <summary>
	/// Build state: 0 idle, then 64 once rasterization starts, plus bit n for each finished face up
	/// to 127. It becomes -1 when the new texture is ready to upload, and a job failure resets it
	/// to 0.
	/// </summary>
	private int progress;

	/// <summary>
	/// Cube face size in pixels, 256 by default; the filter grid is one larger.
	/// </summary>
	private int resolution;

	private JobQueue<FaceTarget> createQueue;

	[Borrowed]
	private IContext context;

	private JobQueue<FaceTarget> rasterizeQueue;

	private JobQueue<FaceTarget> faceQueue;

	/// <summary>
	/// Two textures: the one being built is at index current, and the one read is at 1 - current.
	/// </summary>
	[Borrowed]
	private IRasterNode[] textures;

	private int current;

	public override ValueKind Usage => ValueKind.Texture;

	public double Left => left;

	public double Top => top;

	public float Zoom
	{
		get
		{
			IRasterNode texture;
			if ((texture = ReadTexture) == null)
			{
				return 0f;
			}
			// Uses half the size and the texture's resolution; gives 0 before any texture exists.
			return (float)RenderingUtil.ComputeLodCount(size / 2.0, texture.Resolution);
		}
	}

	public double Right => right;

	public double Size => size;

	public override long ByteSize => ArrayMath<IRasterNode>.TotalSize(textures);

	public int Padding => 0;

	public int SampleCount
	{
		set
		{
			if (resolution != value)
			{
				resolution = value;
				// Makes the next idle Contains call start a rebuild at the new resolution.
				version = source.Version - 1;
			}
		}
	}

	/// <summary>
	/// After Contains flips current, this is the texture the last build wrote.
	/// </summary>
	public IRasterNode ReadTexture => textures[1 - current];

	public void ApplyParameters(LightingState lighting)
	{
		lighting.EnvironmentDirection = Converter.ToFloat(DirectionExtensions.GetDirection(this));
		IRasterNode texture = ReadTexture;
		lighting.EnvironmentTexture = texture;
		lighting.EnvironmentScale = (float)scale;
		float maxLevel;
		float diffuseLevel;
		if (texture == null)
		{
			maxLevel = (diffuseLevel = 0f);
			lighting.EnvironmentFiltered = false;
		}
		else
		{
			// Example: Span 9 gives 8, or 7 without seamless cube maps, and the diffuse level is
			// then 4.5.
			maxLevel = (float)texture.Span - 1f;
			if (!elementNode.HasSeamlessCubemaps)
			{
				maxLevel -= 1f;
			}
			diffuseLevel = maxLevel - 2.5f;
			lighting.EnvironmentFiltered = !elementNode.HasSeamlessCubemaps;
		}
		lighting.EnvironmentLevels = new Vector32(maxLevel, Zoom, diffuseLevel);
	}

	public void Run()
	{
		// Acts only after Contains has signalled a finished build (-1). Resetting to 0 lets
		// Contains start the next build.
		if (progress != -1)
		{
			return;
		}
		progress = 0;
		for (int i = 0; i < 6; i++)
		{
			// Copies each face surface into the texture that Contains just made readable.
			textures[1 - current].CopyFace(faces[i].surface, faces[i].faceIndex, 0, 0);
		}
	}

	public void Start()
	{
	}

	public void Configure(double elevation, double azimuth, double diameter, double zoom = 1.0)
	{
	}

	public bool Contains(float time)
	{
		// The job context is updated before progress is checked, since the job callbacks change
		// progress.
		context.Update();
		// A build starts only when idle, so source changes made during a build are picked up on a
		// later poll.
		if (source != null && progress == 0)
		{
			int sourceVersion = source.Version;
			if (version != sourceVersion)
			{
				version = sourceVersion;
				FaceTarget target = faces[6];
				// Binds the staging target, then Snapshot commits the source's pending values
				// before the rasterize job samples it.
				target.BindSource(source, resolution, elementNode);
				source.Snapshot();
				progress = 64;
				rasterizeQueue.Enqueue(target, null, null, null);
			}
		}
		// All six face bits are set: copy the placement from the staging target and flip current,
		// so ReadTexture returns the new texture, ready for Run.
		if (progress == 127)
		{
			progress = -1;
			left = faces[6].left;
			top = faces[6].top;
			right = faces[6].right;
			size = faces[6].size;
			scale = faces[6].scale;
			current = 1 - current;
			return true;
		}
		return false;
	}

	protected override string DebugName => "EnvironmentMapResource";

	protected override void ReleaseResources()
	{
		// Disposes the owned textures, job context and face targets, and clears references, so a
		// second release disposes nothing more.
		if (textures != null)
		{
			DisposableHelper<IRasterNode>.DisposeArray(textures);
			textures = null;
		}
		if (context != null)
		{
			context.Dispose();
			context = null;
		}
		if (faces != null)
		{
			DisposableHelper<FaceTarget>.DisposeArray(faces);
			faces = null;
		}
		elementNode = null;
		source = null;
		createQueue = null;
		faceQueue = null;
		rasterizeQueue = null;
		base.ReleaseResources();
	}

	internal EnvironmentMapRenderer(ISkySource source, IElementNode elementNode)
	{
		this.source = source;
		this.elementNode = elementNode;
		resolution = 256;
		// One below the source version, so the first Contains call starts a build.
		version = source.Version - 1;
		left = source.Left;
		top = source.Top;
		right = source.Fov;
		size = source.Bottom;
		// Six faces plus one staging target; Orientation values 0 to 6 label them.
		faces = new FaceTarget[7];
		for (int i = 0; i < faces.Length; i++)
		{
			faces[i] = new FaceTarget((Orientation)i);
		}
		textures = new IRasterNode[2];
		context = new IContext("EnvironmentMapResource");
		// All three queues share one context and the same callbacks; create jobs run at high
		// priority.
		rasterizeQueue = JobFactory<FaceTarget>.Create(ProcessRasterize, "Rasterize", JobPriority.Normal, context, OnJobCompleted, OnJobFailed);
		faceQueue = JobFactory<FaceTarget>.Create(ProcessFace, "Face", JobPriority.Normal, context, OnJobCompleted, OnJobFailed);
		createQueue = JobFactory<FaceTarget>.Create(ProcessCreate, "Create", JobPriority.High, context, OnJobCompleted, OnJobFailed);
	}

	private void OnJobCompleted(FaceTarget target)
	{
	}

	private void OnJobFailed(FaceTarget target, ErrorInfo error)
	{
		// A failed job returns the renderer to idle; since version was already updated, a new
		// build starts only after the source version changes again.
		progress = 0;
	}

	private void ProcessCreate(FaceTarget target)
	{
		// The staging target has no surface, because only faces 0 to 5 get one through CopyFrom.
		// It therefore fans out into six face jobs that share its filter.
		if (target.surface == null)
		{
			for (int i = 0; i < 6; i++)
			{
				faces[i].CopyFrom(target);
				faceQueue.Enqueue(faces[i], null, null, null);
			}
		}
		else
		{
			// Recreates the build texture only when its resolution or format differs from the one
			// this build needs.
			if (textures[current] == null || textures[current].Resolution != target.resolution || !ReferenceEquals(textures[current].Range, target.format))
			{
				if (textures[current] != null)
				{
					textures[current].Dispose();
					textures[current] = null;
				}
				textures[current] = elementNode.CreateCubeTexture(target.resolution, target.format, 0, target.isUnitScale);
			}
			// Face index n sets bit n; all six make 63. The face jobs run at once on the pool's
			// threads, so the bit is set atomically.
			System.Threading.Interlocked.Or(ref progress, 1 << (int)target.faceIndex);
		}
	}

	private void ProcessRasterize([Borrowed] FaceTarget target)
	{
		// Samples the source into the staging filter, then hands the target to the create queue
		// for the fan-out.
		CubeFilterExtensions.FillGrid(target.source, target.buffer, (float)target.scale);
		createQueue.Enqueue(target, null, null, null);
	}

	private void ProcessFace([Borrowed] FaceTarget target)
	{
		// Tags the face surface with the unit-scale flag before the transfer table is built into
		// it.
		target.surface.Flag = target.isUnitScale;
		target.buffer.BuildTransferTable(target.faceIndex, target.surface);
		createQueue.Enqueue(target, null, null, null);
	}
}
/// <summary>
/// Per-face build data: a surface, the shared CubeFilter, the chosen pixel format, and the source
/// placement copied at bind time.
/// </summary>
internal sealed class FaceTarget : DisposableBase
{
	[Borrowed]
	internal SampleLevel surface;

	internal CubeFilter buffer;

	internal readonly Orientation faceIndex;

	internal PixelFormat format;

	internal double left;

	internal double top;

	internal double right;

	internal double size;

	internal ISkySource source;

	internal double scale;

	internal int resolution;

	internal bool isUnitScale;

	public void BindSource(ISkySource source, int resolution, IElementNode elementNode)
	{
		this.source = source;
		this.resolution = resolution;
		left = source.Left;
		top = source.Top;
		right = source.Fov;
		size = source.Bottom;
		scale = source.Scale;
		// Scale exactly 1 picks an 8-bit format; any other scale picks a half-float format.
		isUnitScale = scale == 1.0;
		format = elementNode.Formats.SelectFormat(isUnitScale ? PixelFormat.Rgba8 : PixelFormat.RgbaHalf, isUnitScale, null);
		// One more sample than pixels, e.g. 257 for 256, so FillGrid's half index (128) falls on
		// the face center.
		int filterSize = resolution + 1;
		bool usesAllDirections = !elementNode.HasSeamlessCubemaps;
		// The filter is reused across builds unless its size or seamless mode changes.
		if (buffer == null || buffer.Size != filterSize || buffer.UsesAllDirections != usesAllDirections)
		{
			buffer = new CubeFilter(filterSize, usesAllDirections);
		}
	}

	public void CopyFrom(FaceTarget other)
	{
		// Reallocates the face surface only when resolution or format changed. The filter is
		// shared by reference, not copied.
		if (surface == null || surface.Width != other.resolution || !ReferenceEquals(surface.Format, other.format))
		{
			if (surface != null)
			{
				surface.Dispose();
				surface = null;
			}
			surface = other.format.CreateTexture(other.resolution, other.resolution, 0);
		}
		buffer = other.buffer;
		format = other.format;
		left = other.left;
		top = other.top;
		right = other.right;
		size = other.size;
		scale = other.scale;
		resolution = other.resolution;
		isUnitScale = other.isUnitScale;
	}

	protected override void ReleaseResources()
	{
		if (surface != null)
		{
			surface.Dispose();
			surface = null;
		}
		buffer = null;
		format = null;
		source = null;
		base.ReleaseResources();
	}

	internal FaceTarget(Orientation faceIndex)
		: base(false)
	{
		this.faceIndex = faceIndex;
	}
}
internal sealed partial class AtmosphereProjection : SkySourceBase
{
	private long groundColor;

	private long groundHorizonColor;

	private double sunRadius;

	private long skyColor;

	private long hazeColor;

	private long sunSkyColor;

	private long sunColor;

	private double sunGlow;

	private Vector3 sunDirection;

	/// <summary>
	/// Pending fields are written by Configure and Zoom. Snapshot copies them into the active
	/// fields SamplePixel reads, so a rasterization sees one consistent set.
	/// </summary>
	private long pendingGroundColor;

	/// <summary>
	/// Base colors are the unscaled inputs; Zoom divides them by zoom into the pending colors.
	/// </summary>
	private long baseGroundColor;

	private long pendingGroundHorizonColor;

	private long baseGroundHorizonColor;

	private double sunElevation;

	private double sunDiameter;

	private double pendingSunRadius;

	private long pendingSkyColor;

	private long baseSkyColor;

	private long pendingHazeColor;

	private long baseHazeColor;

	private long pendingSunSkyColor;

	private long baseSunSkyColor;

	private long pendingSunColor;

	private double pendingSunGlow;

	private double zoom;

	private Vector3 pendingSunDirection;

	public override double Left => sunElevation;

	public override double Top => 0.0;

	/// <summary>
	/// Fov and Scale both report zoom, while Left and Bottom report sun elevation and diameter, so
	/// the renderer's placement follows Configure.
	/// </summary>
	public override double Fov => zoom;

	public override double Bottom => sunDiameter;

	public override double Scale => zoom;

	public override int MaxLevel => 512;

	public override int Mode => 13;

	public double Zoom
	{
		set
		{
			if (zoom != value)
			{
				zoom = value;
				// Each scaled color is rederived from its base, so repeated zoom changes don't
				// compound.
				pendingGroundColor = ScaleColor(baseGroundColor);
				pendingGroundHorizonColor = ScaleColor(baseGroundHorizonColor);
				pendingSkyColor = ScaleColor(baseSkyColor);
				pendingHazeColor = ScaleColor(baseHazeColor);
				pendingSunSkyColor = ScaleColor(baseSunSkyColor);
				NotifyChanged();
			}
		}
	}

	public override long SamplePixel(double elevation, double azimuth)
	{
		// Starting color, kept when neither sky nor ground applies.
		long color = -281474976710656L;
		// Uses the polar angle 90 - elevation, the same form Configure uses for the sun direction.
		Vector3 direction = GeometryUtil.FromSpherical(1.0, azimuth * 0.017453292519943295, (90.0 - elevation) * 0.017453292519943295);
		double sunAngle = MathUtil.Acos(sunDirection.Dot(direction)) * 57.295779513082323;
		// A zero color marks a layer absent, and both colors of a pair must be set.
		bool hasGround = groundHorizonColor != 0 && groundColor != 0;
		bool hasSky = sunSkyColor != 0 && skyColor != 0;
		if (elevation > 0.0)
		{
			if (hasSky)
			{
				// Sky shifts toward the sun-side color near the sun: angle 0 gives the sun-side
				// color, and 135 degrees or more gives plain sky.
				color = PackedColor.LerpPrecise(skyColor, sunSkyColor, MathUtil.SmoothStep(MathUtil.Clamp(1.0 - sunAngle / 135.0, 0.0, 1.0)));
			}
		}
		else if (hasGround)
		{
			// Ground runs from the horizon color at elevation 0 to the ground color at -15 degrees
			// and below.
			color = PackedColor.LerpPrecise(groundHorizonColor, groundColor, MathUtil.SmoothStep(MathUtil.Clamp(elevation / -15.0, 0.0, 1.0)));
		}
		if (hazeColor != 0 && (hasGround || hasSky))
		{
			// Haze peaks at the horizon and fades over 22.5 degrees, with exponent 5 above and 25
			// below; elevation 11.25 gives 0.5^5, about 0.03.
			color = PackedColor.LerpPrecise(color, hazeColor, MathUtil.Pow(MathUtil.Clamp(1.0 - MathUtil.Abs(elevation) / 22.5, 0.0, 1.0), (elevation > 0.0) ? 5f : 25f));
		}
		// Full weight inside the disc, where the angle is at most the radius, falling to 0 at
		// radius * (1 + glow); the tenth power sharpens the falloff.
		double sunWeight = MathUtil.Pow(MathUtil.Clamp(1.0 - (sunAngle - sunRadius) / (sunGlow * sunRadius), 0.0, 1.0), 10f);
		if (elevation < 0.0 && (hasGround || hasSky))
		{
			// Below the horizon, when sky or ground is drawn, the sun fades out and reaches 0 at
			// -22.5 degrees.
			sunWeight *= MathUtil.Pow(MathUtil.Clamp(1.0 + elevation / 22.5, 0.0, 1.0), 25f);
		}
		return PackedColor.LerpPrecise(color, sunColor, sunWeight);
	}

	public override ISkySource Snapshot()
	{
		groundColor = pendingGroundColor;
		groundHorizonColor = pendingGroundHorizonColor;
		sunRadius = pendingSunRadius;
		skyColor = pendingSkyColor;
		hazeColor = pendingHazeColor;
		sunSkyColor = pendingSunSkyColor;
		sunColor = pendingSunColor;
		sunGlow = pendingSunGlow;
		sunDirection = pendingSunDirection;
		return this;
	}

	public override void Configure(double elevation, double azimuth, double diameter, double zoom = 1.0)
	{
		// Elevation is clamped as a latitude and diameter to at least 0. When all three inputs are
		// unchanged, nothing changes and nothing is notified.
		elevation = LatLon.ClampLatitude(elevation);
		diameter = MathUtil.Max(0.0, diameter);
		if (elevation != sunElevation || sunDiameter != diameter || this.zoom != zoom)
		{
			sunElevation = elevation;
			sunDiameter = diameter;
			pendingSunRadius = diameter / 2.0;
			Zoom = zoom;
			// The sun sits at azimuth 0; only its elevation varies.
			pendingSunDirection = GeometryUtil.FromSpherical(1.0, 0.0, (90.0 - sunElevation) * 0.017453292519943295);
			NotifyChanged();
		}
	}

	[HotPath]
	private long ScaleColor(long color)
	{
		// Zero stays zero, so an absent color stays absent after scaling.
		if (color == 0)
		{
			return 0L;
		}
		// Divides the color by zoom and sets the alpha bits to 65535.
		return PackedColor.SetAlphaBits(65535, PackedColor.Scale(color, 1.0 / zoom));
	}
}
internal sealed partial class OffsetProjection : SkySourceBase
{
	private bool flipped;

	private double offset;

	/// <summary>
	/// Active copies are taken in Snapshot and read by SamplePixel, so Offset changes do not reach
	/// a rasterization already in progress.
	/// </summary>
	private bool activeFlipped;

	private double activeOffset;

	private readonly ISkySource inner;

	public double Offset
	{
		set
		{
			// Normalized before the comparison, so equal angles written differently don't notify.
			value = LatLon.NormalizeLongitude(value, true);
			if (offset != value)
			{
				offset = value;
				NotifyChanged();
			}
		}
	}

	public override double Left
	{
		get
		{
			if (!flipped)
			{
				return inner.Left;
			}
			return 0.0 - inner.Left;
		}
	}

	public override double Top => LatLon.NormalizeLongitude(inner.Top - offset, true);

	public override double Fov => inner.Fov;

	public override double Bottom => inner.Bottom;

	public override double Scale => inner.Scale;

	public override int MaxLevel => inner.MaxLevel;

	public override int Mode => inner.Mode | 2;

	public override long SamplePixel(double elevation, double azimuth)
	{
		// Adds the active offset to the azimuth and negates elevation when flipped, then samples
		// the inner source.
		return inner.SamplePixel(activeFlipped ? (0.0 - elevation) : elevation, LatLon.NormalizeLongitude(activeOffset + azimuth, true));
	}

	public override ISkySource Snapshot()
	{
		// The inner source commits its own pending values first.
		inner.Snapshot();
		activeFlipped = flipped;
		activeOffset = offset;
		return this;
	}

	public override void Configure(double elevation, double azimuth, double diameter, double zoom = 1.0)
	{
		((IRectangle)inner).Configure(elevation, inner.Top, diameter, zoom);
		Offset = LatLon.NormalizeLongitude(inner.Top - azimuth, true);
	}

	protected override int Depth => inner.Version;
}
internal static class CameraViewExtensions
{
	[HotPath]
	public static double GetDefaultScale(this IMathOps view)
	{
		// The smaller of the horizontal and vertical angles.
		return MathUtil.Min(GetScale(view, Choice.Horizontal), GetScale(view, Choice.Vertical));
	}

	[HotPath]
	public static double GetScale(this IMathOps view, Choice axis)
	{
		ICameraState camera = view.Camera;
		// Zoom 2 halves the factor.
		double factor = 1.0 / (double)camera.Zoom;
		double angle;
		// With Distance zero, the field of view is the base angle and the horizontal factor is
		// multiplied by height/width (0.75 at 800x600). Otherwise Distance is the base and the
		// vertical factor is multiplied by width/height.
		if ((angle = camera.Distance) == 0.0)
		{
			angle = camera.FieldOfView;
			if (axis == Choice.Horizontal)
			{
				factor *= (double)view.ViewHeight / (double)view.ViewWidth;
			}
		}
		else if (axis == Choice.Vertical)
		{
			factor *= (double)view.ViewWidth / (double)view.ViewHeight;
		}
		return CameraSettings.ComputeAngle(angle, factor, false);
	}

	[HotPath]
	public static Box ToRaster(this IMathOps view, Vector2f point)
	{
		return view.ProjectToRaster(point.X, point.Y);
	}

	[HotPath]
	public static Vector2f ToScreen(this IMathOps view, Vector3 point)
	{
		return view.ProjectPoint(point.X, point.Y, point.Z);
	}
}
internal static class ProjectionHelpers
{
	[HotPath]
	public static Vector32 ProjectWithLimit(this IMathOpsExt view, Vector3 point, double depthBias = 0.0)
	{
		return view.ProjectWithDepth(point.X, point.Y, point.Z, depthBias);
	}

	public static void SetFovScale(this IMathOpsExt view, double farDistance, double nearRatio = 5E-10)
	{
		// The near plane is a fixed fraction of far; far 1e6 with the default ratio gives near
		// 5e-4.
		view.DepthRange = Interval.Create(farDistance * nearRatio, farDistance);
	}
}
internal static class HorizonExtensions
{
	/// <summary>
	/// Raycasts the center and six points at 60 degree steps on a circle of the given pixel radius,
	/// summing the up and normal vectors of every hit. The direction comes from the center hit
	/// only.
	/// </summary>
	[HotPath]
	public static bool TryGetHorizonBounds(this ICalculator calculator, IMathOps view, Vector2f center, double radius, out Vector3 direction, out Vector3 up, out Vector3 normal)
	{
		up = Vector3.Zero;
		normal = Vector3.Zero;
		// A center miss fails at once, with up and normal still zero.
		if (!calculator.TryRaycast(view.ProjectToRaster(center.X, center.Y), out direction, out var hitUp, out var hitNormal))
		{
			return false;
		}
		up = up.Add(hitUp);
		normal = normal.Add(hitNormal);
		for (int angle = 0; angle < 360; angle += 60)
		{
			double radians = (double)angle * 0.017453292519943295;
			if (calculator.TryRaycast(view.ProjectToRaster((float)(center.X + MathUtil.Cos(radians) * radius), (float)(center.Y + MathUtil.Sin(radians) * radius)), out var sampleDirection, out hitUp, out hitNormal))
			{
				up = up.Add(hitUp);
				normal = normal.Add(hitNormal);
			}
		}
		up = up.Normalize();
		normal = normal.Normalize();
		// A sum that normalizes to NaN counts as failure.
		if (up.IsNaN || normal.IsNaN)
		{
			return false;
		}
		return true;
	}
}
internal static class CubeFilterExtensions
{
	/// <summary>
	/// Samples the source onto the filter's cube grid, using symmetry so that each computed angle
	/// pair fills up to 16 grid points.
	/// </summary>
	public static void FillGrid(this ISkySource source, CubeFilter filter, float scale = 0f)
	{
		// Example: Size 257 gives last 256 and half 128, the index of the face center.
		int last = filter.Size - 1;
		int half = last >> 1;
		// Zero means use the source's own scale.
		if (scale == 0f)
		{
			scale = (float)source.Scale;
		}
		filter.MaxWeight = 1f;
		// The first pass covers the two cap planes (second coordinate 0 and last) over the
		// triangle col <= row of the upper half. Mirrors and quarter turns of azimuth cover the
		// rest.
		for (int row = 0; row <= half; row++)
		{
			for (int col = 0; col <= row; col++)
			{
				int mirrorCol = last - col;
				int mirrorRow = last - row;
				double dx = col - half;
				double dy = half - row;
				// Elevation is atan of half over the distance from the cap center; the center
				// itself, at distance 0, gives 90 degrees.
				double elevation = MathUtil.Atan((double)half / MathUtil.Sqrt(dy * dy + dx * dx)) * 57.295779513082323;
				double azimuth = MathUtil.Atan2(dx, dy) * 57.295779513082323;
				filter.SetSampleAt(col, 0, row, source.SamplePixel(elevation, azimuth), scale);
				// Each cap point is copied to the opposite cap by negating elevation.
				filter.SetSampleAt(col, last, row, source.SamplePixel(0.0 - elevation, azimuth), scale);
				filter.SetSampleAt(mirrorCol, 0, row, source.SamplePixel(elevation, 0.0 - azimuth), scale);
				filter.SetSampleAt(mirrorCol, last, row, source.SamplePixel(0.0 - elevation, 0.0 - azimuth), scale);
				// Quarter and half turns of azimuth map the triangle onto the other rotations of
				// the cap.
				double rotated = azimuth - 90.0;
				filter.SetSampleAt(row, 0, mirrorCol, source.SamplePixel(elevation, rotated), scale);
				filter.SetSampleAt(row, last, mirrorCol, source.SamplePixel(0.0 - elevation, rotated), scale);
				filter.SetSampleAt(mirrorRow, 0, mirrorCol, source.SamplePixel(elevation, 0.0 - rotated), scale);
				filter.SetSampleAt(mirrorRow, last, mirrorCol, source.SamplePixel(0.0 - elevation, 0.0 - rotated), scale);
				rotated = azimuth + 90.0;
				filter.SetSampleAt(mirrorRow, 0, col, source.SamplePixel(elevation, rotated), scale);
				filter.SetSampleAt(mirrorRow, last, col, source.SamplePixel(0.0 - elevation, rotated), scale);
				filter.SetSampleAt(row, 0, col, source.SamplePixel(elevation, 0.0 - rotated), scale);
				filter.SetSampleAt(row, last, col, source.SamplePixel(0.0 - elevation, 0.0 - rotated), scale);
				rotated = azimuth + 180.0;
				filter.SetSampleAt(mirrorCol, 0, mirrorRow, source.SamplePixel(elevation, rotated), scale);
				filter.SetSampleAt(mirrorCol, last, mirrorRow, source.SamplePixel(0.0 - elevation, rotated), scale);
				filter.SetSampleAt(col, 0, mirrorRow, source.SamplePixel(elevation, 0.0 - rotated), scale);
				filter.SetSampleAt(col, last, mirrorRow, source.SamplePixel(0.0 - elevation, 0.0 - rotated), scale);
			}
		}
		// The second pass covers the four side walls. Level 0 and last lie on the caps already
		// filled, and level stops at half because mirrorLevel covers the other half.
		for (int level = 1; level <= half; level++)
		{
			int mirrorLevel = last - level;
			double dz = level - half;
			for (int col = 0; col <= half; col++)
			{
				int mirrorCol = last - col;
				double dx = col - half;
				// Elevation comes from the height dz over the horizontal distance to a wall point
				// at distance half; level half gives dz 0 and elevation 0.
				double elevation = MathUtil.Atan(dz / MathUtil.Sqrt(dx * dx + (double)(half * half))) * 57.295779513082323;
				double azimuth = MathUtil.Atan2(dx, half) * 57.295779513082323;
				filter.SetSampleAt(col, mirrorLevel, 0, source.SamplePixel(elevation, azimuth), scale);
				filter.SetSampleAt(col, level, 0, source.SamplePixel(0.0 - elevation, azimuth), scale);
				filter.SetSampleAt(mirrorCol, mirrorLevel, 0, source.SamplePixel(elevation, 0.0 - azimuth), scale);
				filter.SetSampleAt(mirrorCol, level, 0, source.SamplePixel(0.0 - elevation, 0.0 - azimuth), scale);
				double rotated = azimuth - 90.0;
				filter.SetSampleAt(0, mirrorLevel, mirrorCol, source.SamplePixel(elevation, rotated), scale);
				filter.SetSampleAt(0, level, mirrorCol, source.SamplePixel(0.0 - elevation, rotated), scale);
				filter.SetSampleAt(last, mirrorLevel, mirrorCol, source.SamplePixel(elevation, 0.0 - rotated), scale);
				filter.SetSampleAt(last, level, mirrorCol, source.SamplePixel(0.0 - elevation, 0.0 - rotated), scale);
				rotated = azimuth + 90.0;
				filter.SetSampleAt(last, mirrorLevel, col, source.SamplePixel(elevation, rotated), scale);
				filter.SetSampleAt(last, level, col, source.SamplePixel(0.0 - elevation, rotated), scale);
				filter.SetSampleAt(0, mirrorLevel, col, source.SamplePixel(elevation, 0.0 - rotated), scale);
				filter.SetSampleAt(0, level, col, source.SamplePixel(0.0 - elevation, 0.0 - rotated), scale);
				rotated = azimuth + 180.0;
				filter.SetSampleAt(mirrorCol, mirrorLevel, last, source.SamplePixel(elevation, rotated), scale);
				filter.SetSampleAt(mirrorCol, level, last, source.SamplePixel(0.0 - elevation, rotated), scale);
				filter.SetSampleAt(col, mirrorLevel, last, source.SamplePixel(elevation, 0.0 - rotated), scale);
				filter.SetSampleAt(col, level, last, source.SamplePixel(0.0 - elevation, 0.0 - rotated), scale);
			}
		}
	}
}
internal static class DirectionExtensions
{
	[HotPath]
	public static Vector3 GetDirection(this IRectangle rect)
	{
		// Left is used as elevation and Top as azimuth, both in degrees.
		return SkySourceBase.ComputeDirection(rect.Left, rect.Top);
	}
}
/// <summary>
/// Per-channel color multipliers written into the lighting state; all channels start at 1.
/// </summary>
internal sealed class ColorSettings
{
	private double red;

	private double green;

	private double blue;

	private double alpha;

	public ColorSettings()
	{
		ResetColor();
	}

	public void Apply(LightingState lighting)
	{
		lighting.ColorScale = new FloatVector4((float)red, (float)green, (float)blue, (float)alpha);
	}

	public void ResetColor()
	{
		alpha = (blue = (green = (red = 1.0)));
	}
}
internal sealed partial class HorizonTracker : Attachment, IProgressReporter, IPathHolder, ICalculator
{
	private readonly MinDistanceQuery distanceQuery;

	private readonly DistanceField distanceField;

	/// <summary>
	/// Set in Attach by DetectCapped. When true, the horizon is a sphere of body radius plus the
	/// top of the vertical range.
	/// </summary>
	private bool isCapped;

	private double minElevation;

	private readonly RayIntersector intersector;

	private Bounds3 horizon;

	private UnitOfMeasure frame;

	public Bounds3 Horizon => horizon;

	public MeshMarks Location
	{
		set
		{
			// One location feeds all three query helpers, so they start from the same layer.
			distanceQuery.StartLayer = value;
			distanceField.Sampler = value;
			intersector.StartLayer = value;
		}
	}

	public bool IsCapped => isCapped;

	public double MinElevation => minElevation;

	public UnitOfMeasure Frame
	{
		get
		{
			if (frame != null)
			{
				return frame;
			}
			// Falls back to metres while no frame is set.
			return UnitOfMeasure.Metre;
		}
	}

	public Vector3 Project(Vector3 point, double minDistance)
	{
		// Without a job the point is returned unchanged.
		if (job == null)
		{
			return point;
		}
		// Example: at distance 2 from the surface with a minimum of 5, the point moves 3 units
		// along the surface normal.
		minDistance = MathUtil.Max(minElevation, minDistance);
		double distance = distanceField.DistanceAndNormal(point, out var normal);
		if (distance < minDistance)
		{
			return point.Add(normal.Multiply(minDistance - distance));
		}
		return point;
	}

	public double MeasureDistance(Vector3 point)
	{
		if (job == null)
		{
			return 0.0;
		}
		return distanceQuery.Query(point);
	}

	public override void Attach(IDataSource source)
	{
		base.Attach(source);
		distanceQuery.Attach(source);
		distanceField.Attach(source);
		intersector.Attach(source);
		isCapped = DetectCapped();
		frame = source.Model.Units;
		// The vertical range is converted into the model's units before the horizon bounds are
		// built.
		VerticalRange range = source.Layout.Range.ScaleByUnits(ZoomLevelExtensions.GetVerticalUnit(source.Layout), frame);
		if (isCapped)
		{
			horizon = new Bounds3(source.Model.Body.Radius + range.Max);
		}
		else
		{
			horizon = MathModelExtensions.MeasureExtent(source.Model, range, (UnitOfMeasure)null);
		}
	}

	public override void Detach()
	{
		distanceQuery.Detach();
		distanceField.Detach();
		intersector.Detach();
		isCapped = false;
		frame = null;
		base.Detach();
	}

	public bool TryRaycast(Box ray, out Vector3 direction, out Vector3 up, out Vector3 normal)
	{
		if (job != null)
		{
			PlantTransform hit = intersector.Intersect(ray, Flags3.All);
			if (hit != null)
			{
				direction = hit.Direction;
				normal = Converter.ToWorldNormal(hit.Normal);
				// Up is the model normal at the hit position scaled by the elevation for the
				// layout's layer count.
				up = MathModelExtensions.Normal(job.Model, hit.Position.Multiply((double)LayerSet.GetElevation(job.Layout.Count)));
				return true;
			}
		}
		// On a miss, or with no job, all three outputs are NaN.
		direction = Vector3.NaN;
		normal = Vector3.NaN;
		up = Vector3.NaN;
		return false;
	}

	public bool TryProject(Vector3 point, out Vector3 up)
	{
		PlantTransform hit = intersector.IntersectWorld(point, Flags3.All);
		if (hit != null)
		{
			up = MathModelExtensions.Normal(job.Model, hit.Position.Multiply((double)LayerSet.GetElevation(job.Layout.Count)));
			return true;
		}
		up = Vector3.NaN;
		return false;
	}

	private bool DetectCapped()
	{
		// Capped when the model layer is on, or when the layout raster covers the full circle; a
		// missing raster or body means not capped.
		if (job.Model.Layer.State == SwitchState.On)
		{
			return true;
		}
		ILayerCanvas layout = job.Layout;
		Raster raster = layout.Source;
		if (raster == null)
		{
			return false;
		}
		if (job.Model.Body == null)
		{
			return false;
		}
		if (raster.CoversFullCircle(layout.Depth, layout.Width))
		{
			return true;
		}
		return false;
	}
}
