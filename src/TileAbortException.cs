/*
 * Thrown when sampling a tile stops; PixelPyramid.FillTile catches it.
 */
using System;

internal sealed class TileAbortException : System.Exception {
    internal TileAbortException() {
    }
}
