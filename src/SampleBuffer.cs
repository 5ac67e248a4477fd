/*
 * Holds a grid of interleaved samples in a T array, where channel c of sample (x, y) sits at
 * StartOffset + y*StrideBytes + x*ChannelCount + c, with StrideBytes counted in array elements.
 * Paint flips, rotates and transposes a rectangle in place by swapping samples. CopyTo, FillValue,
 * Resize and Gather walk the same layout with optional sample steps, and TransformInto resamples
 * through a projective matrix with 4x4 interpolation. Subclasses supply the per-type range,
 * interpolation and construction methods, and Clone and Crop obtain buffers over a given start and
 * stride through CreateView.
 */
using System;

internal abstract partial class SampleBuffer<T> : IGridLayout2, IBoundedLayout, IBufferView, IBufferInfo,
	IEquatable<IGridLayout2>
	where T : struct
{
	#region Operations

	public abstract void Move(double scale, double offset = 0);

	public abstract void AssignRow(int index, AudioChunk chunk);

	public abstract void ReplaceItem(int index, AudioChunk chunk);

	public void Paint(int x, int y, int width, int height, ErrorCode transform)
	{
		switch (transform)
		{
			case ErrorCode.None:
			{
				return;
			}
			case ErrorCode.Rotate90:
			{
				// Each quarter turn is a flip followed by a transpose of the same rectangle, so a
				// non-square rectangle changes shape just as it does under Transpose.
				Paint(x, y, width, height, ErrorCode.FlipVertical);
				Paint(x, y, width, height, ErrorCode.Transpose);

				break;
			}
			case ErrorCode.Rotate270:
			{
				Paint(x, y, width, height, ErrorCode.FlipHorizontal);
				Paint(x, y, width, height, ErrorCode.Transpose);

				break;
			}
			case ErrorCode.Rotate180:
			{
				// Two flips make a half turn without any change of shape.
				Paint(x, y, width, height, ErrorCode.FlipHorizontal);
				Paint(x, y, width, height, ErrorCode.FlipVertical);

				break;
			}
			case ErrorCode.FlipVertical:
			{
				// Rows swap from the outside in until the two pointers meet, so the middle row of
				// an odd height stays put. index2 is the element distance to the partner row: rows
				// 2 and 7 with stride 40 give 200.
				for (int topY = y, bottomY = y + height - 1; topY < bottomY; topY++, bottomY--)
				{
					int index1 = Offset(x, topY);
					int index2 = (bottomY - topY) * StrideBytes;

					for (int column = 0; column < width; column++)
					{
						SwapSample(index1, index1 + index2);
						index1 += ChannelCount;
					}
				}

				break;
			}
			case ErrorCode.FlipHorizontal:
			{
				// Columns swap pairwise in the same way, moving down one stride per row. Columns 0
				// and 4 with 3 channels are 12 elements apart.
				for (int leftX = x, rightX = x + width - 1; leftX < rightX; leftX++, rightX--)
				{
					int index1 = Offset(leftX, y);
					int index2 = (rightX - leftX) * ChannelCount;

					for (int row = 0; row < height; row++)
					{
						SwapSample(index1, index1 + index2);
						index1 += StrideBytes;
					}
				}

				break;
			}
			case ErrorCode.Transpose:
			{
				// The square part has side n+1, and its mirror pairs are swapped. The two limits
				// say how far a non-square rectangle spills past the square once transposed,
				// clipped to the buffer.
				int n = MathUtil.Min(width, height) - 1;
				int columnLimit = MathUtil.Min(x + height, Width4) - x;
				int rowLimit = MathUtil.Min(y + width, Height4) - y;
				int index = Offset(x, y);

				for (int i = 0; i <= n; i++)
				{
					int j = 1;

					for (; j <= n - i; j++)
					{
						SwapSample(index + j * ChannelCount, index + j * StrideBytes);
					}

					// Past the square, samples to the right are copied downward for a wide
					// rectangle, or samples below are copied rightward for a tall one, and the
					// sources stay in place. For a 3x2 rectangle at (0,0) in a 3x3 buffer: i=0
					// swaps (1,0) with (0,1) and copies (2,0) to (0,2), and i=1 copies (2,1) to
					// (1,2).
					for (; j < rowLimit - i; j++)
					{
						CopySample(index + j * ChannelCount, index + j * StrideBytes);
					}

					for (; j < columnLimit - i; j++)
					{
						CopySample(index + j * StrideBytes, index + j * ChannelCount);
					}

					// Steps one sample right and one row down along the diagonal.
					index += ChannelCount + StrideBytes;
				}

				break;
			}
			case ErrorCode.Transverse:
			{
				int n = MathUtil.Min(width, height) - 1;
				int columnLimit = MathUtil.Min(x + height, Width4) - x;
				int rowLimit = MathUtil.Min(y + width, Height4) - y;
				// Mirrors Transpose about the anti-diagonal. It starts at the top-right sample and
				// pairs samples to the left with samples below.
				int index = Offset(x + width - 1, y);

				for (int i = 0; i <= n; i++)
				{
					int j = 1;

					for (; j <= n - i; j++)
					{
						SwapSample(index - j * ChannelCount, index + j * StrideBytes);
					}

					for (; j < rowLimit - i; j++)
					{
						CopySample(index - j * ChannelCount, index + j * StrideBytes);
					}

					for (; j < columnLimit - i; j++)
					{
						CopySample(index + j * StrideBytes, index - j * ChannelCount);
					}

					// Steps one sample left and one row down.
					index += -ChannelCount + StrideBytes;
				}

				break;
			}
			default:
			{
				// An unknown transform value is passed to the reporting helper, and no samples are
				// modified.
				TinmanException.ReportUnknownItem("SampleBuffer.ApplyTransform",
					"Transform", (int)transform);
				break;
			}
		}
	}

	public void Resize(int x = 0, int y = 0, int width = -1, int height = -1, int step = 1)
	{
		// A step above 1 hands the work to FillValue with default(T), which writes only every
		// step-th sample.
		if (step > 1)
		{
			FillValue(default(T), x, y, width, height, step);
			return;
		}

		// A negative size means up to the buffer edge. With step 1 the DivCeil reduces to a
		// subtraction: x 2 on width 10 gives 8.
		if (width < 0)
		{
			width = MathUtil.DivCeil(Width4 - x, step);
		}

		if (height < 0)
		{
			height = MathUtil.DivCeil(Height4 - y, step);
		}

		if (width <= 0 || height <= 0)
		{
			return;
		}

		int index = StartOffset + y * StrideBytes + x * ChannelCount;
		int end = index + height * StrideBytes;

		width *= ChannelCount;

		while (index < end)
		{
			// Each row span of width times ChannelCount elements goes to FillRange, which the
			// subclasses shown implement by clearing.
			FillRange(Storage, index, width);
			index += StrideBytes;
		}
	}

	public IGridLayout2 Clone()
	{
		return CreateView(ColumnCount, RowCount, Offset(0, 0), StrideBytes);
	}

	public void CopyTo(SampleBuffer<T> target, int targetX = 0, int targetY = 0, int width = -1,
		int height = -1, int sourceX = 0, int sourceY = 0, int sourceStep = 1, int targetStep = 1,
		ErrorCode transform = ErrorCode.None)
	{
		if (width < 0)
		{
			// The default size is the smaller of the sample counts reachable in source and target
			// with their steps. Source width 10 from x 1 with step 2 gives DivCeil(9, 2) = 5,
			// target width 4 with step 1 gives 4, so the width is 4.
			width = MathUtil.Min(MathUtil.DivCeil(Width4 - sourceX, sourceStep),
				MathUtil.DivCeil(target.Width4 - targetX, targetStep));
		}

		if (height < 0)
		{
			height = MathUtil.Min(MathUtil.DivCeil(Height4 - sourceY, sourceStep),
				MathUtil.DivCeil(target.Height4 - targetY, targetStep));
		}

		if (width <= 0 || height <= 0)
		{
			return;
		}

		// Unit steps with no reorientation, or with a vertical flip, copy whole rows at once. A
		// flip starts at the last target row and writes upward.
		if (sourceStep == 1 && targetStep == 1 &&
			(transform == ErrorCode.None || transform == ErrorCode.FlipVertical))
		{
			int direction;

			width *= ChannelCount;

			if (transform == ErrorCode.FlipVertical)
			{
				direction = -1;
				targetY += height - 1;
			}
			else
			{
				direction = 1;
			}

			for (int row = 0; row < height; row++)
			{
				CopyRange(Storage, Offset(sourceX, sourceY + row), target.Storage,
					target.Offset(targetX, targetY + direction * row), width);
			}

			return;
		}

		int sourceIndex = StartOffset + sourceY * StrideBytes + sourceX * ChannelCount;
		int sourceEnd = sourceIndex + height * StrideBytes * sourceStep;
		// Within a sample the index moves one element per channel, then sourceAdvance jumps to the
		// next stepped sample: 3 channels with step 2 give 2 + 4 = 6 elements, which is two
		// samples. sourceRowSkip completes a move of sourceStep rows, so sourceEnd is hit exactly,
		// as the != loops require.
		int sourceAdvance = 1 + ChannelCount * (sourceStep - 1);
		int sourceRowSkip = sourceStep * (StrideBytes - width * ChannelCount);

		// The unit column and row vectors after the transform give the target directions of source
		// x and y. A negative component moves the start to the far end of that target axis, so
		// writes stay inside the rectangle.
		Size2 columnAxis = ResolutionUtil.TransformVector(1, 0, transform, 0, 0);
		Size2 rowAxis = ResolutionUtil.TransformVector(0, 1, transform, 0, 0);

		if (columnAxis.X < 0)
		{
			targetX += targetStep * (width - 1);
		}
		else if (columnAxis.Y < 0)
		{
			targetY += targetStep * (width - 1);
		}

		if (rowAxis.X < 0)
		{
			targetX += targetStep * (height - 1);
		}
		else if (rowAxis.Y < 0)
		{
			targetY += targetStep * (height - 1);
		}

		int targetIndex = target.StartOffset + targetY * target.StrideBytes + targetX * target.ChannelCount;
		// The target steps along the transformed axis in (channel, stride) element units, less the
		// ChannelCount - 1 elements the inner copies already moved. The source channel count is
		// used for the target too, so both buffers need the same channel count.
		int targetAdvance = targetStep * columnAxis.Dot(ChannelCount, target.StrideBytes) - ChannelCount + 1;
		// Undoes the width columns walked along the column axis, then moves one stepped row along
		// the row axis.
		int targetRowSkip = targetStep * rowAxis.Dot(ChannelCount, target.StrideBytes) -
			width * (targetAdvance + ChannelCount - 1);

		// Only 1 to 4 channels are handled, so other counts write nothing on this path.
		switch (ChannelCount)
		{
			case 1:
			{
				while (sourceIndex != sourceEnd)
				{
					for (int column = 0; column < width; column++)
					{
						target.Storage[targetIndex] = Storage[sourceIndex];
						sourceIndex += sourceAdvance;
						targetIndex += targetAdvance;
					}

					sourceIndex += sourceRowSkip;
					targetIndex += targetRowSkip;
				}

				break;
			}
			case 2:
			{
				while (sourceIndex != sourceEnd)
				{
					for (int column = 0; column < width; column++)
					{
						target.Storage[targetIndex] = Storage[sourceIndex];
						targetIndex++;
						sourceIndex++;
						target.Storage[targetIndex] = Storage[sourceIndex];
						sourceIndex += sourceAdvance;
						targetIndex += targetAdvance;
					}

					sourceIndex += sourceRowSkip;
					targetIndex += targetRowSkip;
				}

				break;
			}
			case 3:
			{
				while (sourceIndex != sourceEnd)
				{
					for (int column = 0; column < width; column++)
					{
						target.Storage[targetIndex] = Storage[sourceIndex];
						targetIndex++;
						sourceIndex++;
						target.Storage[targetIndex] = Storage[sourceIndex];
						targetIndex++;
						sourceIndex++;
						target.Storage[targetIndex] = Storage[sourceIndex];
						sourceIndex += sourceAdvance;
						targetIndex += targetAdvance;
					}

					sourceIndex += sourceRowSkip;
					targetIndex += targetRowSkip;
				}

				break;
			}
			case 4:
			{
				while (sourceIndex != sourceEnd)
				{
					for (int column = 0; column < width; column++)
					{
						target.Storage[targetIndex] = Storage[sourceIndex];
						targetIndex++;
						sourceIndex++;
						target.Storage[targetIndex] = Storage[sourceIndex];
						targetIndex++;
						sourceIndex++;
						target.Storage[targetIndex] = Storage[sourceIndex];
						targetIndex++;
						sourceIndex++;
						target.Storage[targetIndex] = Storage[sourceIndex];
						sourceIndex += sourceAdvance;
						targetIndex += targetAdvance;
					}

					sourceIndex += sourceRowSkip;
					targetIndex += targetRowSkip;
				}

				break;
			}
		}
	}

	public virtual void MarkDirty()
	{
		// Set here, read by IsDirty, and cleared only by Normalize.
		dirty = true;
	}

	public bool Equals(IGridLayout2 other)
	{
		// After this identity check, only another SampleBuffer of the same T can compare equal.
		if ((object)other == (object)this)
		{
			return true;
		}

		SampleBuffer<T> buffer = other as SampleBuffer<T>;

		if (buffer == null)
		{
			return false;
		}

		if (ColumnCount != buffer.ColumnCount || RowCount != buffer.RowCount ||
			ChannelCount != buffer.ChannelCount)
		{
			return false;
		}

		// Compares row by row over visible samples only, so stride, padding and start offset do
		// not matter. A cropped view and its contiguous copy compare equal.
		for (int row = 0; row < RowCount; row++)
		{
			int index1 = Offset(row);
			int index2 = buffer.Offset(row);

			if (!RangeEquals(Storage, index1, buffer.Storage, index2, ColumnCount * ChannelCount))
			{
				return false;
			}
		}

		return true;
	}

	public void FillValue(T value, int x = 0, int y = 0, int width = -1, int height = -1,
		int step = 1)
	{
		if (width < 0)
		{
			// The default size counts the stepped samples up to the edge: width 10 from x 3 with
			// step 2 gives 4, covering x 3, 5, 7 and 9.
			width = MathUtil.DivCeil(Width4 - x, step);
		}

		if (height < 0)
		{
			height = MathUtil.DivCeil(Height4 - y, step);
		}

		if (width <= 0 || height <= 0)
		{
			return;
		}

		int index = StartOffset + y * StrideBytes + x * ChannelCount;
		int end = index + height * StrideBytes * step;
		// Uses the same arithmetic as the stepped path of CopyTo. advance reaches the next stepped
		// sample after the channel writes, and rowSkip lands on the first sample step rows lower.
		int rowSkip = step * (StrideBytes - width * ChannelCount);
		int advance = ChannelCount * (step - 1) + 1;

		// Channel counts other than 1 to 4 leave the buffer unchanged.
		switch (ChannelCount)
		{
			case 1:
			{
				while (index < end)
				{
					for (int column = 0; column < width; column++)
					{
						Storage[index] = value;
						index += advance;
					}

					index += rowSkip;
				}

				break;
			}
			case 2:
			{
				while (index < end)
				{
					for (int column = 0; column < width; column++)
					{
						Storage[index++] = value;
						Storage[index] = value;
						index += advance;
					}

					index += rowSkip;
				}

				break;
			}
			case 3:
			{
				while (index < end)
				{
					for (int column = 0; column < width; column++)
					{
						Storage[index++] = value;
						Storage[index++] = value;
						Storage[index] = value;
						index += advance;
					}

					index += rowSkip;
				}

				break;
			}
			case 4:
			{
				while (index < end)
				{
					for (int column = 0; column < width; column++)
					{
						Storage[index++] = value;
						Storage[index++] = value;
						Storage[index++] = value;
						Storage[index] = value;
						index += advance;
					}

					index += rowSkip;
				}

				break;
			}
		}
	}

	public void Gather([ArrayParam] T[] values, [ArrayParam] Size2[] positions, int[] indices,
		int start, int count)
	{
		// Positions are read only for the items named in indices[start .. start+count-1]. Each
		// item's channels land at item*ChannelCount in values, so with 3 channels item 5 fills
		// values[15..17] and unlisted items stay untouched.
		switch (ChannelCount)
		{
			case 1:
			{
				while (count-- > 0)
				{
					int item = indices[start++];
					Size2 position = positions[item];
					int index = StartOffset + position.Y * StrideBytes + position.X * ChannelCount;

					values[item] = Storage[index];
				}

				break;
			}
			case 2:
			{
				while (count-- > 0)
				{
					int item = indices[start++];
					Size2 position = positions[item];
					int index = StartOffset + position.Y * StrideBytes + position.X * ChannelCount;
					int target = item << 1;

					values[target] = Storage[index];
					target++;
					index++;
					values[target] = Storage[index];
				}

				break;
			}
			case 3:
			{
				while (count-- > 0)
				{
					int item = indices[start++];
					Size2 position = positions[item];
					int index = StartOffset + position.Y * StrideBytes + position.X * ChannelCount;
					int target = item * 3;

					values[target] = Storage[index];
					target++;
					index++;
					values[target] = Storage[index];
					target++;
					index++;
					values[target] = Storage[index];
				}

				break;
			}
			case 4:
			{
				while (count-- > 0)
				{
					int item = indices[start++];
					Size2 position = positions[item];
					int index = StartOffset + position.Y * StrideBytes + position.X * ChannelCount;
					int target = item << 2;

					values[target] = Storage[index];
					target++;
					index++;
					values[target] = Storage[index];
					target++;
					index++;
					values[target] = Storage[index];
					target++;
					index++;
					values[target] = Storage[index];
				}

				break;
			}
		}
	}

	public bool IsUniform(T value)
	{
		// Returns true when every channel of every visible sample equals value, and also when
		// there are no rows.
		for (int row = 0; row < RowCount; row++)
		{
			int index = Offset(row);

			if (!RangeEquals(Storage, index, value, ColumnCount * ChannelCount))
			{
				return false;
			}
		}

		return true;
	}

	public int Offset(int y)
	{
		return StartOffset + y * StrideBytes;
	}

	public int Offset(int x, int y)
	{
		return StartOffset + y * StrideBytes + x * ChannelCount;
	}

	public IGridLayout2 Invert()
	{
		// A contiguous buffer is returned as is. Otherwise the samples and the ColorMap go into a
		// new buffer from CreateBuffer through the row-copy path of CopyTo.
		if (IsContiguous)
		{
			return this;
		}

		SampleBuffer<T> buffer = CreateBuffer(ColumnCount, RowCount);
		buffer.ColorMap = ColorMap;
		CopyTo(buffer, 0, 0, -1, -1, 0, 0, 1, 1, ErrorCode.None);

		return buffer;
	}

	public void Normalize()
	{
		dirty = false;
	}

	public void Layout(int dx, int dy, IMatchTest<Rect> invalid = null)
	{
		// Nothing moves unless ClipRect, called here without a callback, returns 1.
		if (RectClipper.ClipRect(dx, dy, ColumnCount, RowCount, null) != 1)
		{
			return;
		}

		int count, sourceX, targetX;

		// A negative dx shifts left, with the source starting at -dx. A positive dx shifts right:
		// dx 2 on width 10 moves 8 samples from column 0 to column 2.
		if (dx < 0)
		{
			count = ColumnCount + dx;
			sourceX = -dx;
			targetX = 0;
		}
		else
		{
			count = ColumnCount - dx;
			sourceX = 0;
			targetX = dx;
		}

		count *= ChannelCount;

		// Rows are copied in an order that reads each source row before it is overwritten:
		// top-down for upward moves and bottom-up otherwise.
		if (dy < 0)
		{
			for (int row = -dy; row < RowCount; row++)
			{
				int index1 = Offset(sourceX, row);
				int index2 = Offset(targetX, row + dy);
				CopyRange(Storage, index1, Storage, index2, count);
			}
		}
		else
		{
			for (int row = RowCount - 1 - dy; row >= 0; row--)
			{
				int index1 = Offset(sourceX, row);
				int index2 = Offset(targetX, row + dy);
				CopyRange(Storage, index1, Storage, index2, count);
			}
		}

		// ClipRect receives invalid only after the rows have moved.
		if (invalid != null)
		{
			RectClipper.ClipRect(dx, dy, ColumnCount, RowCount, invalid);
		}
	}

	public IGridLayout2 Crop(int x, int y, int width, int height)
	{
		// A full-size crop returns this buffer itself. Otherwise a buffer over the same stride
		// starts at (x, y).
		if (x == 0 && y == 0 && width == ColumnCount && height == RowCount)
		{
			return this;
		}

		return CreateView(width, height, Offset(x, y), StrideBytes);
	}

	public void TransformInto(AffineMatrix matrix, bool rounded, SampleBuffer<T> target,
		int targetX = 0, int targetY = 0, int width = -1, int height = -1, int sourceX = 0,
		int sourceY = 0, int sourceWidth = -1, int sourceHeight = -1)
	{
		// Default sizes run to the edges of the target and source rectangles, but only the target
		// size is tested for emptiness.
		if (width < 0)
		{
			width = target.Width4 - targetX;
		}

		if (sourceWidth < 0)
		{
			sourceWidth = Width4 - sourceX;
		}

		if (height < 0)
		{
			height = target.Height4 - targetY;
		}

		if (sourceHeight < 0)
		{
			sourceHeight = Height4 - sourceY;
		}

		if (width <= 0 || height <= 0)
		{
			return;
		}

		// Source coordinates are relative to (sourceX, sourceY) and are clamped to 0..maxX and
		// 0..maxY.
		int maxX = sourceWidth - 1;
		int maxY = sourceHeight - 1;

		for (int row = 0; row < height; row++)
		{
			int targetIndex = target.Offset(targetX, targetY + row);
			// For target (column, row), the source point is (M00*column + M01*row + M02,
			// M10*column + M11*row + M12) divided by (M20*column + M21*row + M22). The column
			// terms are added incrementally after each sample.
			float u = matrix.M01 * row + matrix.M02;
			float v = matrix.M11 * row + matrix.M12;
			float w = matrix.M21 * row + matrix.M22;

			for (int column = 0; column < width; column++)
			{
				float px = u / w;
				float py = v / w;
				int ix = MathUtil.Floor(px);
				int iy = MathUtil.Floor(py);
				// Fractions are 16.16 fixed point, so px 3.25 gives ix 3 and fractionX 16384.
				int fractionX = (int)((px - ix) * 65536f);
				int fractionY = (int)((py - iy) * 65536f);

				// The 4x4 taps span ix-1..ix+2 and iy-1..iy+2. When any tap could fall outside,
				// each is clamped to the edge, repeating border samples, and filtering runs as
				// four horizontal passes followed by one vertical pass.
				if (ix <= 0 || iy <= 0 || ix + 2 > maxX || iy + 2 > maxY)
				{
					int x0 = sourceX + MathUtil.Clamp(ix - 1, 0, maxX);
					int x1 = sourceX + MathUtil.Clamp(ix, 0, maxX);
					int x2 = sourceX + MathUtil.Clamp(ix + 1, 0, maxX);
					int x3 = sourceX + MathUtil.Clamp(ix + 2, 0, maxX);
					int y0 = sourceY + MathUtil.Clamp(iy - 1, 0, maxY);
					int y1 = sourceY + MathUtil.Clamp(iy, 0, maxY);
					int y2 = sourceY + MathUtil.Clamp(iy + 1, 0, maxY);
					int y3 = sourceY + MathUtil.Clamp(iy + 2, 0, maxY);

					for (int channel = 0; channel < ChannelCount; channel++)
					{
						T row0 = InterpolateSample(Storage[Offset(x0, y0) + channel],
							Storage[Offset(x1, y0) + channel], Storage[Offset(x2, y0) + channel],
							Storage[Offset(x3, y0) + channel], fractionX, rounded);
						T row1 = InterpolateSample(Storage[Offset(x0, y1) + channel],
							Storage[Offset(x1, y1) + channel], Storage[Offset(x2, y1) + channel],
							Storage[Offset(x3, y1) + channel], fractionX, rounded);
						T row2 = InterpolateSample(Storage[Offset(x0, y2) + channel],
							Storage[Offset(x1, y2) + channel], Storage[Offset(x2, y2) + channel],
							Storage[Offset(x3, y2) + channel], fractionX, rounded);
						T row3 = InterpolateSample(Storage[Offset(x0, y3) + channel],
							Storage[Offset(x1, y3) + channel], Storage[Offset(x2, y3) + channel],
							Storage[Offset(x3, y3) + channel], fractionX, rounded);

						target.Storage[targetIndex++] = InterpolateSample(row0, row1, row2, row3,
							fractionY, rounded);
					}
				}
				else
				{
					for (int channel = 0; channel < ChannelCount; channel++)
					{
						// Here every tap is inside, so the subclass filter reads straight from
						// storage, starting at the top-left tap.
						target.Storage[targetIndex++] = FilterSample(
							Offset(sourceX + ix - 1, sourceY + iy - 1) + channel, fractionX, fractionY,
							rounded);
					}
				}

				u += matrix.M00;
				v += matrix.M10;
				w += matrix.M20;
			}
		}

		// The hook runs once, after the whole target rectangle has been written.
		target.OnRegionChanged(targetX, targetY, width, height);
	}

	#endregion

	#region Properties

	public abstract RenderFlags2 Format { get; }

	public int Height4
	{
		get { return RowCount; }
	}

	public bool IsContiguous
	{
		// True when the rows lie back to back from index 0 with no padding.
		get { return StartOffset == 0 && StrideBytes == ColumnCount * ChannelCount; }
	}

	public bool IsDirty
	{
		get { return dirty; }
	}

	public long ByteSize
	{
		// Measured over the whole Storage array, not just the visible region.
		get { return ArrayMath<T>.ByteLength(Storage, ElementSize); }
	}

	public int Offset2
	{
		get { return StartOffset; }
	}

	public T[] Samples
	{
		get { return Storage; }
	}

	public ColorMapping ColorMap
	{
		get
		{
			return colorMap;
		}
		set
		{
			// Setting the mapping also refreshes MapScale and MapOffset, which the constructor
			// seeds from Identity.
			colorMap = value;
			MapScale = colorMap.Scale;
			MapOffset = colorMap.Offset;
		}
	}

	public int RowStride
	{
		get { return StrideBytes; }
	}

	public int Channels
	{
		get { return ChannelCount; }
	}

	public int Width4
	{
		get { return ColumnCount; }
	}

	protected abstract int ElementSize { get; }

	#endregion

	#region Fields

	protected readonly int RowCount;
	protected readonly int StartOffset;
	protected readonly Point2 HalfStep;
	protected readonly T[] Storage;
	protected LinearMap MapScale;
	protected LinearMap MapOffset;
	protected readonly int StrideBytes;
	protected readonly int ChannelCount;
	protected readonly int ColumnCount;

	private bool dirty;
	private ColorMapping colorMap;

	#endregion

	#region Construction and Destruction

	/// <summary>
	/// Allocates a contiguous array: 4x3 samples with 2 channels give stride 8 and 24 elements.
	/// </summary>
	protected SampleBuffer(int width, int height, int channels) :
		this(width, height, 0, channels * width, channels, new T[channels * width * height])
	{
	}

	protected SampleBuffer(int width, int height, int startIndex, int scanSize, int channels,
		T[] buffer)
	{
		ColumnCount = width;
		RowCount = height;
		StartOffset = startIndex;
		StrideBytes = scanSize;
		ChannelCount = channels;
		Storage = buffer;
		// Half of one sample's extent in unit coordinates, so width 4 gives 0.125.
		HalfStep = new Point2(0.5 / width, 0.5 / height);
		colorMap = ColorMapping.Identity;
		MapScale = colorMap.Scale;
		MapOffset = colorMap.Offset;
	}

	#endregion

	#region Methods

	protected abstract void FillRange(T[] buffer, int index, int count);

	protected abstract void CopyRange(T[] buffer1, int index1, T[] buffer2, int index2, int count);

	protected abstract bool RangeEquals(T[] buffer1, int index1, T[] buffer2, int index2, int count);

	protected abstract bool RangeEquals(T[] buffer, int index, T value, int count);

	[HotPath]
	protected abstract T InterpolateSample(T value1, T value2, T value3, T value4, int shift,
		bool rounded);

	[HotPath]
	protected internal abstract T FilterSample(int index, int xSpan, int ySpan, bool rounded);

	protected abstract SampleBuffer<T> CreateBuffer(int width, int height);

	protected abstract SampleBuffer<T> CreateView(int width, int height, int startIndex, int scanSize);

	protected abstract void ScaleClamped(double alpha, double beta, T valueMin, T valueMax);

	[Hook]
	protected virtual void OnRegionChanged(int x, int y, int width, int height)
	{
	}

	/// <summary>
	/// Copies all ChannelCount elements of one sample, the loop handling the ChannelCount - 1
	/// elements after the first.
	/// </summary>
	private void CopySample(int source, int target)
	{
		Storage[target] = Storage[source];

		int count = ChannelCount;

		while ((count = count - 1) > 0)
		{
			target++;
			source++;
			Storage[target] = Storage[source];
		}
	}

	/// <summary>
	/// Swaps two samples channel by channel through one temporary.
	/// </summary>
	private void SwapSample(int index1, int index2)
	{
		T value = Storage[index1];
		Storage[index1] = Storage[index2];
		Storage[index2] = value;

		int count = ChannelCount;

		while ((count = count - 1) > 0)
		{
			value = Storage[index1 = index1 + 1];
			Storage[index1] = Storage[index2 = index2 + 1];
			Storage[index2] = value;
		}
	}

	#endregion
}
