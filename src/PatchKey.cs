using System;

internal partial struct PatchKey
{
}
