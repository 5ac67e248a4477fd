/// <summary>The colour setters of the sky: each keeps the set colour and its copy scaled by the zoom; 0 switches a colour off.</summary>
internal sealed partial class AtmosphereProjection
{
	public AtmosphereProjection()
	{
		zoom = 1.0;
	}

	public long GroundColor
	{
		set
		{
			if (baseGroundColor != value)
			{
				baseGroundColor = value;
				pendingGroundColor = ScaleColor(value);
				NotifyChanged();
			}
		}
	}

	public long GroundHorizonColor
	{
		set
		{
			if (baseGroundHorizonColor != value)
			{
				baseGroundHorizonColor = value;
				pendingGroundHorizonColor = ScaleColor(value);
				NotifyChanged();
			}
		}
	}

	public long SkyColor
	{
		set
		{
			if (baseSkyColor != value)
			{
				baseSkyColor = value;
				pendingSkyColor = ScaleColor(value);
				NotifyChanged();
			}
		}
	}

	public long HazeColor
	{
		set
		{
			if (baseHazeColor != value)
			{
				baseHazeColor = value;
				pendingHazeColor = ScaleColor(value);
				NotifyChanged();
			}
		}
	}

	public long SunSkyColor
	{
		set
		{
			if (baseSunSkyColor != value)
			{
				baseSunSkyColor = value;
				pendingSunSkyColor = ScaleColor(value);
				NotifyChanged();
			}
		}
	}

	/// <summary>The colour of the sun's disc; it is not scaled by the zoom.</summary>
	public long SunColor
	{
		set
		{
			if (pendingSunColor != value)
			{
				pendingSunColor = value;
				NotifyChanged();
			}
		}
	}

	/// <summary>How far the glow reaches beyond the disc, in sun radii.</summary>
	public double SunGlow
	{
		set
		{
			if (pendingSunGlow != value)
			{
				pendingSunGlow = value;
				NotifyChanged();
			}
		}
	}
}
