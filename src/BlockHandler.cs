using System;

/// <summary>
/// Receives a native code block found in generated sources: the file, the line, the block id, its
/// kind and its text.
/// </summary>
internal delegate void BlockHandler(string fileName, int line, Guid tokenID, NativeBlockPlacement kind, string documentation);
