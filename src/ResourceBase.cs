/*
 * Common base for graphics resources. It counts the bindings that hold the resource: ValidateAt
 * adds or removes them and Validate reports whether any remain. It keeps a normalized label for
 * ToString and logs a warning on release if bindings are left. Subclasses learn of bound-state and
 * label changes through the two hooks.
 */
using System;

internal abstract class ResourceBase : DisposableBase, IGridCell, IAcquirable<IGridCell>, Disposable, IDisposableResource, IDisposable, IBufferView
{
	public static readonly LogChannel ResourceTypeName = LogFactory.GetChannel("Tinman.Terrain.Rendering.ResourceBase");

	private int bindCount;

	private string label;

	public abstract ValueKind Usage { get; }

	public abstract long ByteSize { get; }

	protected abstract string DebugName { get; }

	public string Label2
	{
		get
		{
			return label;
		}
		set
		{
			string normalized = StringUtil.Normalize(value, (string)null, true);
			// Because the value is normalized first, values that normalize to the same label raise
			// no change.
			if (StringUtil.AreEqual(normalized, label))
			{
				return;
			}
			label = normalized;
			OnLabelChanged();
		}
	}

	public IGridCell AsBinding()
	{
		return (IGridCell)TryAcquire();
	}

	public bool Validate()
	{
		return bindCount > 0;
	}

	public void ValidateAt(int delta)
	{
		int count = bindCount + delta;
		// Notifies only when the count enters or leaves zero: 0 to 1 and 1 to 0 notify, 1 to 2
		// does not.
		bool changed = (bindCount == 0) ^ (count == 0);
		bindCount = count;
		if (changed)
		{
			OnBoundChanged();
		}
	}

	public sealed override string ToString()
	{
		if (label == null)
		{
			return DebugName;
		}
		return TextBuilder.CreateEncoder("#[#]").Append(DebugName, (TextEscaper)null).AppendLast(label, (TextEscaper)null);
	}

	[Hook]
	protected virtual void OnBoundChanged()
	{
	}

	protected override void ReleaseResources()
	{
		if (bindCount > 0 && Logger.IsEnabled(ResourceTypeName))
		{
			Logger.Warn(ResourceTypeName, TextBuilder.CreateEncoder("Disposing graphics resource '#' that is still bound (x#).").Append((object)this).AppendLast((long)bindCount, default(NumberStyle)));
		}
		label = null;
		base.ReleaseResources();
	}

	[Hook]
	protected virtual void OnLabelChanged()
	{
	}

	protected ResourceBase()
		: base(false)
	{
	}
}
