using System;

internal struct PatchKey
{
}
