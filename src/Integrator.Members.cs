using System;

/// <summary>Builds the mesh sample of a cube point: position, elevation, displacement, coverage, texture and material.</summary>
internal sealed partial class Integrator
{
    private Sample output;

    /// <summary>The sample as last emitted, with the changes that filters made.</summary>
    public Sample Output => output;

    /// <summary>
    /// Starts at cube point p with heightmap sample s: alpha is the coverage (0..1), lastSample the
    /// elevation and trend the displacement (in range units), startTick the material and endTick
    /// the texture; total is the model position at that elevation and step the model's up vector.
    /// </summary>
    public void Reset(Edge p, Sample s)
    {
        double quantum = range.Quantum;
        alpha = s.Coverage / 1073741823d;
        lastSample = s.Elevation * quantum;
        trend = s.Displacement * quantum;
        startTick = s.Material;
        endTick = s.Texture;
        model.Split(p.X, p.Y, p.Z, lastSample, out total, out step);
        output = s;
    }

    /// <summary>Evaluates the sample at a cube point, as <see cref="Reset"/> does.</summary>
    public void Evaluate(Edge p, Sample s)
    {
        Reset(p, s);
    }

    /// <summary>Turns the current values back into a heightmap sample (<see cref="Output"/>).</summary>
    public void Emit()
    {
        double quantum = range.Quantum;
        int elevation = quantum == 0d ? 0 : (int)MathUtil.Clamp(Math.Round(lastSample / quantum), int.MinValue, int.MaxValue);
        int displacement = quantum == 0d ? 0 : (int)MathUtil.Clamp(Math.Round(trend / quantum), int.MinValue, int.MaxValue);
        int coverage = (int)MathUtil.Clamp(Math.Round(alpha * 1073741823d), 0d, 1073741823d);
        output = new Sample(elevation, endTick, startTick, coverage, displacement);
    }
}
