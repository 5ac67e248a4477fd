using System;

/// <summary>
/// What a source writer asks of the build target it writes for: the text of the native code
/// block a source condition holds for a block id and kind, or null when there is none.
/// </summary>
internal interface GenerationContext
{
    string GetConditionText(Guid id, NativeBlockPlacement mode);

    string Resolve(Guid id, NativeBlockPlacement mode) => GetConditionText(id, mode);
}
