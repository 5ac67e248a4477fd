/// <summary>The profiler's log and its sixteen dimensions, in the order the static constructor makes them.</summary>
partial class FrameProfiler
{
    public static LogChannel Log => log;

    public static Dimension Section01 => applicationDimension;
    public static Dimension Section02 => cpuRateDimension;
    public static Dimension Section03 => cpuTimeDimension;
    public static Dimension Section04 => cpuTotalDimension;
    public static Dimension Section05 => cpuUsedDimension;
    public static Dimension Section06 => gpuRateDimension;
    public static Dimension Section07 => gpuTimeDimension;
    public static Dimension Section08 => memoryDimension;
    public static Dimension Section09 => inputDimension;
    public static Dimension Section10 => prepareDimension;
    public static Dimension Section11 => presentDimension;
    public static Dimension Section12 => renderDimension;
    public static Dimension Section13 => updateDimension;
    public static Dimension Section14 => waitDimension;
    public static Dimension Section15 => memoryTotalDimension;
    public static Dimension Section16 => memoryUsedDimension;
}
