internal abstract partial class MeshSolver : MeshBase
{
	/// <summary>
	/// Recomputes a vertex's occlusion, displaced position, normal, area slots, radius and triangle
	/// area from its four neighbours. With merge set, most outputs combine with the stored values
	/// instead of replacing them.
	/// </summary>
	protected void UpdateVertexData(int vertex, int left, int right, int top, int bottom, bool merge)
	{
		double centerX, centerY, centerZ;
		double bottomX, bottomY, bottomZ;
		double leftX, leftY, leftZ;
		double topX, topY, topZ;
		double rightX, rightY, rightZ;
		double normalX, normalY, normalZ;
		double factor;
		int index;
		if (this.horizons != null && this.shading != null)
		{
			// Occlusion sums the five horizon hashes and clamps the sum at zero before scaling. It
			// then replaces the top 16 bits of shading with 65535 minus that value; the mask keeps
			// the low 48 bits.
			int occlusion = AngleMath.HashBytes(this.horizons[vertex]);
			occlusion += AngleMath.HashBytes(this.horizons[left]);
			occlusion += AngleMath.HashBytes(this.horizons[right]);
			occlusion += AngleMath.HashBytes(this.horizons[top]);
			occlusion += AngleMath.HashBytes(this.horizons[bottom]);
			occlusion = MathUtil.Max(0, occlusion) * 257 / 1800;
			this.shading[vertex] &= 281474976710655L;
			this.shading[vertex] |= (long)(65535 - occlusion) << 48;
		}
		// With displacements, the position is rebuilt from basePositions. The normal is
		// bottom×left plus top×right of the neighbour offsets, normalized, and negated when
		// flipNormals is set.
		if (this.displacements != null)
		{
			index = vertex * 3;
			centerX = this.basePositions.Data[index++];
			centerY = this.basePositions.Data[index++];
			centerZ = this.basePositions.Data[index];
			index = bottom * 3;
			bottomX = this.basePositions.Data[index++] - centerX;
			bottomY = this.basePositions.Data[index++] - centerY;
			bottomZ = this.basePositions.Data[index] - centerZ;
			index = left * 3;
			leftX = this.basePositions.Data[index++] - centerX;
			leftY = this.basePositions.Data[index++] - centerY;
			leftZ = this.basePositions.Data[index] - centerZ;
			index = top * 3;
			topX = this.basePositions.Data[index++] - centerX;
			topY = this.basePositions.Data[index++] - centerY;
			topZ = this.basePositions.Data[index] - centerZ;
			index = right * 3;
			rightX = this.basePositions.Data[index++] - centerX;
			rightY = this.basePositions.Data[index++] - centerY;
			rightZ = this.basePositions.Data[index] - centerZ;
			normalX = bottomY * leftZ - bottomZ * leftY;
			normalY = bottomZ * leftX - bottomX * leftZ;
			normalZ = bottomX * leftY - bottomY * leftX;
			normalX += topY * rightZ - topZ * rightY;
			normalY += topZ * rightX - topX * rightZ;
			normalZ += topX * rightY - topY * rightX;
			factor = normalX * normalX + normalY * normalY + normalZ * normalZ;
			if (factor > 0.0)
			{
				factor = 1.0 / MathUtil.Sqrt(factor);
				if (this.flipNormals)
				{
					factor = -factor;
				}
				normalX *= factor;
				normalY *= factor;
				normalZ *= factor;
			}
			else
			{
				// A degenerate neighbourhood with zero-length normal falls back to the model's
				// surface normal at the vertex.
				Vector32 fallback = this.ComputeFallbackNormal(vertex);
				normalX = fallback.X;
				normalY = fallback.Y;
				normalZ = fallback.Z;
			}
			// The vertex is pushed along the normal by its own displacement and written into
			// positions, which the code below reads back.
			factor = this.displacements[vertex];
			centerX += normalX * factor;
			centerY += normalY * factor;
			centerZ += normalZ * factor;
			this.positions.Set(vertex, centerX, centerY, centerZ);
		}
		// The second pass works on final positions, after any displacement has been applied.
		index = vertex * 3;
		centerX = this.positions.Data[index++];
		centerY = this.positions.Data[index++];
		centerZ = this.positions.Data[index];
		index = bottom * 3;
		bottomX = this.positions.Data[index++] - centerX;
		bottomY = this.positions.Data[index++] - centerY;
		bottomZ = this.positions.Data[index] - centerZ;
		index = left * 3;
		leftX = this.positions.Data[index++] - centerX;
		leftY = this.positions.Data[index++] - centerY;
		leftZ = this.positions.Data[index] - centerZ;
		index = top * 3;
		topX = this.positions.Data[index++] - centerX;
		topY = this.positions.Data[index++] - centerY;
		topZ = this.positions.Data[index] - centerZ;
		index = right * 3;
		rightX = this.positions.Data[index++] - centerX;
		rightY = this.positions.Data[index++] - centerY;
		rightZ = this.positions.Data[index] - centerZ;
		// The plain path sums two cross products only. The other path also measures area as half
		// the summed lengths of four cross products: bottom×left, top×right, bottom×right and
		// top×left.
		if (!merge && this.displacements == null)
		{
			normalX = bottomY * leftZ - bottomZ * leftY;
			normalY = bottomZ * leftX - bottomX * leftZ;
			normalZ = bottomX * leftY - bottomY * leftX;
			normalX += topY * rightZ - topZ * rightY;
			normalY += topZ * rightX - topX * rightZ;
			normalZ += topX * rightY - topY * rightX;
		}
		else
		{
			normalX = bottomY * leftZ - bottomZ * leftY;
			normalY = bottomZ * leftX - bottomX * leftZ;
			normalZ = bottomX * leftY - bottomY * leftX;
			double area = GeometryUtil.Length(normalX, normalY, normalZ);
			double crossX;
			double crossY;
			double crossZ;
			normalX += crossX = topY * rightZ - topZ * rightY;
			normalY += crossY = topZ * rightX - topX * rightZ;
			normalZ += crossZ = topX * rightY - topY * rightX;
			area += GeometryUtil.Length(crossX, crossY, crossZ);
			crossX = bottomY * rightZ - bottomZ * rightY;
			crossY = bottomZ * rightX - bottomX * rightZ;
			crossZ = bottomX * rightY - bottomY * rightX;
			area += GeometryUtil.Length(crossX, crossY, crossZ);
			crossX = topY * leftZ - topZ * leftY;
			crossY = topZ * leftX - topX * leftZ;
			crossZ = topX * leftY - topY * leftX;
			area += GeometryUtil.Length(crossX, crossY, crossZ);
			area *= 0.5;
			// Each vertex owns two area floats. The odd slot is always refreshed, and the even
			// slot only when not merging; vertex 5 uses slots 10 and 11.
			int areaIndex = vertex << 1;
			this.vertexAreas[areaIndex | 1] = (float)area;
			if (!merge)
			{
				this.vertexAreas[areaIndex] = (float)area;
			}
		}
		factor = normalX * normalX + normalY * normalY + normalZ * normalZ;
		if (factor > 0.0)
		{
			factor = 1.0 / MathUtil.Sqrt(factor);
			if (this.flipNormals)
			{
				factor = -factor;
			}
			normalX *= factor;
			normalY *= factor;
			normalZ *= factor;
		}
		else
		{
			// A zero normal here samples the model surface instead of dividing by zero.
			Vector3 surfacePoint;
			Vector3 surfaceNormal;
			MathModelExtensions.SamplePair(this.model, this.coordinates.Get(vertex).ToVector(this.cubeScale), 0.0, out surfacePoint, out surfaceNormal);
			normalX = surfaceNormal.X;
			normalY = surfaceNormal.Y;
			normalZ = surfaceNormal.Z;
		}
		// The radius is the shortest distance to a neighbour. If every neighbour coincides, the
		// radius is 0 for a flagged vertex below 4 and cellExtent.Maximum otherwise, and merging
		// keeps the larger value.
		if (!merge || this.displacements != null)
		{
			factor = leftX * leftX + leftY * leftY + leftZ * leftZ;
			factor = MathUtil.Min(factor, rightX * rightX + rightY * rightY + rightZ * rightZ);
			factor = MathUtil.Min(factor, topX * topX + topY * topY + topZ * topZ);
			factor = MathUtil.Min(factor, bottomX * bottomX + bottomY * bottomY + bottomZ * bottomZ);
			if (factor > 0.0)
			{
				factor = MathUtil.Sqrt(factor);
			}
			else if (this.vertexFlags != null && this.vertexFlags[vertex] < 4)
			{
				factor = 0.0;
			}
			else
			{
				factor = this.cellExtent.Maximum;
			}
			if (merge)
			{
				this.vertexRadii[vertex] = MathUtil.Max(this.vertexRadii[vertex], (float)factor);
			}
			else
			{
				this.vertexRadii[vertex] = (float)factor;
			}
			if (this.areas != null)
			{
				// The triangle area is half the magnitude of bottom×top.
				double areaX = bottomY * topZ - bottomZ * topY;
				double areaY = bottomZ * topX - bottomX * topZ;
				double areaZ = bottomX * topY - bottomY * topX;
				factor = 0.5 * MathUtil.Sqrt(areaX * areaX + areaY * areaY + areaZ * areaZ);
				if (merge)
				{
					this.areas[vertex] = MathUtil.Max(this.areas[vertex], (float)factor);
				}
				else
				{
					this.areas[vertex] = (float)factor;
				}
			}
		}
		// initialNormals records only non-merged results, while normals takes every result.
		if (!merge && this.initialNormals != null)
		{
			this.initialNormals.Set(vertex, (float)normalX, (float)normalY, (float)normalZ);
		}
		if (this.normals != null)
		{
			this.normals.Set(vertex, (float)normalX, (float)normalY, (float)normalZ);
		}
	}

	/// <summary>
	/// Each bit of mask picks one attribute to push from source into target, and the result holds
	/// the bits that actually changed target. Bit 1 adds 1 if source is sampled (flag above 3) and
	/// 2 otherwise.
	/// </summary>
	protected int ComputeSeamMask(int mask, int source, int target)
	{
		int result = 0;
		if ((mask & 1) != 0)
		{
			if (this.MergeFlags(target, (this.vertexFlags[source] > 3) ? 1 : 2))
			{
				result |= 1;
			}
		}
		if ((mask & 2) != 0)
		{
			// The displacement range widens by the source's single value, not by a stored range.
			float displacement = this.displacements[source];
			if (MeshSolver.ExpandRange(target, displacement, displacement, this.displacementRanges))
			{
				result |= 2;
			}
		}
		if ((mask & 4) != 0)
		{
			float elevation = this.elevations[source];
			// Elevation spreads only from sampled sources, or from any source when no flags exist.
			if (this.vertexFlags == null || this.vertexFlags[source] > 3)
			{
				if (MeshSolver.ExpandRange(target, elevation, elevation, this.elevationRanges))
				{
					result |= 4;
				}
			}
		}
		if ((mask & 8) != 0 && this.MergeMask(target, MaterialMath.ChannelMask(this.materials[source])))
		{
			result |= 8;
		}
		if ((mask & 16) != 0 && this.MergeStats(target, MaterialMath.PackStats(this.materials[source])))
		{
			result |= 16;
		}
		// A base radius of 0 makes the target radius at least its distance to the source.
		if ((mask & 32) != 0 && this.ExtendRadius(target, source, 0f))
		{
			result |= 32;
		}
		if ((mask & 64) != 0 && this.SetVersion(target, this.vertexVersions[source]))
		{
			result |= 64;
		}
		return result;
	}

	/// <summary>
	/// This is like ComputeSeamMask but spreads the source's aggregated data: the low two flag
	/// bits, full min/max ranges, stored material mask and stats, and its radius plus the distance.
	/// </summary>
	protected int ComputeFaceMask(int mask, int source, int target)
	{
		int result = 0;
		if ((mask & 1) != 0 && this.MergeFlags(target, this.vertexFlags[source] & 3))
		{
			result |= 1;
		}
		if ((mask & 2) != 0)
		{
			float min = this.displacementRanges[source << 1];
			float max = this.displacementRanges[source << 1 | 1];
			if (MeshSolver.ExpandRange(target, min, max, this.displacementRanges))
			{
				result |= 2;
			}
		}
		if ((mask & 4) != 0)
		{
			float min = this.elevationRanges[source << 1];
			float max = this.elevationRanges[source << 1 | 1];
			if (MeshSolver.ExpandRange(target, min, max, this.elevationRanges))
			{
				result |= 4;
			}
		}
		if ((mask & 8) != 0 && this.MergeMask(target, this.materialMasks[source]))
		{
			result |= 8;
		}
		if ((mask & 16) != 0 && this.MergeStats(target, this.materialStats[source]))
		{
			result |= 16;
		}
		if ((mask & 32) != 0 && this.ExtendRadius(target, source, this.vertexRadii[source]))
		{
			result |= 32;
		}
		if ((mask & 64) != 0 && this.SetVersion(target, this.vertexVersions[source]))
		{
			result |= 64;
		}
		return result;
	}

	protected void ApplyTriangleSample(int vertex, int left, int right, int top, int bottom, Integrator sample, Edge position, bool merge, bool includeNeighbors)
	{
		// Missing neighbours are marked by negative indexes. If top or bottom is missing, all four
		// collapse to the vertex itself; a missing left or right only replaces that side.
		if (top < 0 || bottom < 0)
		{
			bottom = (top = (right = (left = vertex)));
		}
		else
		{
			if (left < 0)
			{
				left = vertex;
			}
			if (right < 0)
			{
				right = vertex;
			}
		}
		if (this.vertexFlags != null)
		{
			// A partial sample (alpha below 1) marks the vertex unsampled and blends neighbour
			// values into its trend and elevation.
			if (sample.alpha < 1.0)
			{
				this.vertexFlags[vertex] = 0;
				DoubleVector4 weights;
				if (left == vertex)
				{
					// The side that equals the vertex is excluded. For example, (0,1,1,1) divided
					// by 3 gives the other three neighbours weight 1/3 each.
					weights = new DoubleVector4(0.0, 1.0, 1.0, 1.0);
				}
				else if (right == vertex)
				{
					weights = new DoubleVector4(1.0, 0.0, 1.0, 1.0);
				}
				else
				{
					weights = new DoubleVector4(1.0, 1.0, 1.0, 1.0);
				}
				weights = weights.Divide(weights.Dot(1.0, 1.0, 1.0, 1.0));
				double blend = 1.0 - sample.alpha;
				sample.trend += blend * weights.Dot(this.displacements[left], this.displacements[right], this.displacements[top], this.displacements[bottom]);
				sample.Accumulate(sample.lastSample + blend * weights.Dot(this.elevations[left], this.elevations[right], this.elevations[top], this.elevations[bottom]));
				// Both ticks are cleared, so the shading and material values written below become
				// 0 for a partial sample.
				sample.endTick = 0L;
				sample.startTick = 0L;
				if (this.basePositions != null)
				{
					this.basePositions.Set(vertex, sample.total);
				}
				else
				{
					this.positions.Set(vertex, sample.total);
				}
			}
			else
			{
				// A full sample gets flag 4, the threshold that the "above 3" checks throughout
				// this class treat as sampled.
				this.vertexFlags[vertex] = 4;
			}
			if (includeNeighbors)
			{
				// Each of the vertex and its four neighbours adds bit 1 if sampled and bit 2 if
				// not. A sampled vertex with all neighbours sampled ends at 5.
				this.vertexFlags[vertex] |= ((this.vertexFlags[vertex] > 3) ? 1 : 2);
				this.vertexFlags[vertex] |= ((this.vertexFlags[left] > 3) ? 1 : 2);
				this.vertexFlags[vertex] |= ((this.vertexFlags[right] > 3) ? 1 : 2);
				this.vertexFlags[vertex] |= ((this.vertexFlags[top] > 3) ? 1 : 2);
				this.vertexFlags[vertex] |= ((this.vertexFlags[bottom] > 3) ? 1 : 2);
			}
		}
		if (this.displacements != null)
		{
			this.displacements[vertex] = (float)sample.trend;
		}
		if (this.elevations != null)
		{
			this.elevations[vertex] = (float)sample.lastSample;
		}
		if (this.shading != null)
		{
			this.shading[vertex] = sample.endTick;
		}
		if (this.materials != null)
		{
			this.materials[vertex] = sample.startTick;
			if (this.materialMasks != null)
			{
				if (merge)
				{
					// Merging ORs in the new channels. Neighbour materials are added only with
					// includeNeighbors.
					this.materialMasks[vertex] |= MaterialMath.ChannelMask(sample.startTick);
				}
				else
				{
					this.materialMasks[vertex] = MaterialMath.ChannelMask(sample.startTick);
				}
				if (includeNeighbors)
				{
					this.materialMasks[vertex] |= MaterialMath.ChannelMask(this.materials[left]);
					this.materialMasks[vertex] |= MaterialMath.ChannelMask(this.materials[right]);
					this.materialMasks[vertex] |= MaterialMath.ChannelMask(this.materials[top]);
					this.materialMasks[vertex] |= MaterialMath.ChannelMask(this.materials[bottom]);
				}
			}
			if (this.materialStats != null)
			{
				if (merge)
				{
					// ClampPair combines the existing stats with the new ones instead of
					// overwriting them when merging.
					this.materialStats[vertex] = MaterialMath.ClampPair(this.materialStats[vertex], MaterialMath.PackStats(sample.startTick));
				}
				else
				{
					this.materialStats[vertex] = MaterialMath.PackStats(sample.startTick);
				}
				if (includeNeighbors)
				{
					this.materialStats[vertex] = MaterialMath.ClampPair(this.materialStats[vertex], MaterialMath.PackStats(this.materials[left]));
					this.materialStats[vertex] = MaterialMath.ClampPair(this.materialStats[vertex], MaterialMath.PackStats(this.materials[right]));
					this.materialStats[vertex] = MaterialMath.ClampPair(this.materialStats[vertex], MaterialMath.PackStats(this.materials[top]));
					this.materialStats[vertex] = MaterialMath.ClampPair(this.materialStats[vertex], MaterialMath.PackStats(this.materials[bottom]));
				}
			}
		}
		if (this.vertexVersions != null)
		{
			// The vertex is stamped one ahead of the current change count.
			this.vertexVersions[vertex] = (this.changeCount + 1);
		}
		if (this.geoCoordinates != null)
		{
			Point2 angles;
			if (this.projection != null)
			{
				// With a projection, x and y are transformed and mapped to a face pixel; otherwise
				// the point is mapped to face UV. Both results are scaled by 180/π into degrees.
				angles = CubemapMath.VectorToFacePixel(this.projection.Transform(position.X, position.Y, 0.0), 1073741824);
			}
			else
			{
				angles = CubemapMath.PointToFaceUv(position.X, position.Y, position.Z, this.faceSize);
			}
			this.geoCoordinates.Set(vertex, angles.X * 57.29577951308232, angles.Y * 57.29577951308232);
		}
		if (this.displacementRanges != null)
		{
			this.UpdateRange(vertex, left, right, top, bottom, includeNeighbors, merge, this.displacements, this.displacementRanges);
		}
		if (this.elevationRanges != null)
		{
			this.UpdateRange(vertex, left, right, top, bottom, includeNeighbors, merge, this.elevations, this.elevationRanges);
		}
		if (this.horizons != null && this.elevations != null)
		{
			int index = vertex * 3;
			int du;
			int dv;
			int coord = this.cubeCoords[index + 2];
			// The cube axis whose coordinate sits at 0 or 1073741824 is skipped. du and dv are the
			// step from the top neighbour to this vertex along the other two axes.
			if (coord == 0 || coord == 1073741824)
			{
				du = this.cubeCoords[index];
				dv = this.cubeCoords[index + 1];
				index = top * 3;
				du -= this.cubeCoords[index];
				dv -= this.cubeCoords[index + 1];
			}
			else
			{
				coord = this.cubeCoords[index + 1];
				if (coord == 0 || coord == 1073741824)
				{
					du = this.cubeCoords[index];
					dv = this.cubeCoords[index + 2];
					index = top * 3;
					du -= this.cubeCoords[index];
					dv -= this.cubeCoords[index + 2];
				}
				else
				{
					du = this.cubeCoords[index + 1];
					dv = this.cubeCoords[index + 2];
					index = top * 3;
					du -= this.cubeCoords[index + 1];
					dv -= this.cubeCoords[index + 2];
				}
			}
			int heading = AngleMath.Combine(du, dv);
			// Heights compare sample elevation plus trend with neighbour elevations, and neighbour
			// displacements are added when present.
			float height = (float)(sample.lastSample + sample.trend);
			float leftDelta = this.elevations[left] - height;
			float rightDelta = this.elevations[right] - height;
			float topDelta = this.elevations[top] - height;
			float bottomDelta = this.elevations[bottom] - height;
			if (this.displacements != null)
			{
				leftDelta += this.displacements[left];
				rightDelta += this.displacements[right];
				topDelta += this.displacements[top];
				bottomDelta += this.displacements[bottom];
			}
			float distance = (float)(GeometryUtil.Length((float)du, (float)dv) * this.horizonScale);
			long leftHorizon = this.horizons[left];
			long rightHorizon = this.horizons[right];
			long topHorizon = this.horizons[top];
			long bottomHorizon = this.horizons[bottom];
			// The horizon packs eight 8-bit lanes. Each lane averages the four neighbours' angles
			// from their matching byte, so lane 2 reads bits 16..23 of each neighbour and writes
			// bits 16..23 here.
			this.horizons[vertex] = 0L;
			for (int i = 0; i < 8; i++)
			{
				float leftAngle = AngleMath.ComputeAngle(distance, leftDelta, (int)(leftHorizon & 255L));
				float rightAngle = AngleMath.ComputeAngle(distance, rightDelta, (int)(rightHorizon & 255L));
				float topAngle = AngleMath.ComputeAngle(distance, topDelta, (int)(topHorizon & 255L));
				float bottomAngle = AngleMath.ComputeAngle(distance, bottomDelta, (int)(bottomHorizon & 255L));
				leftHorizon >>= 8;
				rightHorizon >>= 8;
				topHorizon >>= 8;
				bottomHorizon >>= 8;
				this.horizons[vertex] |= (long)AngleMath.QuantizeAngle((leftAngle + rightAngle + topAngle + bottomAngle) / 4f) << (i << 3);
			}
			// Each neighbour gets an entry toward this vertex with negated delta, at heading
			// offsets 0, +2, +4 and -2.
			this.horizons[top] = AngleMath.PackAngle(this.horizons[top], heading, distance, -topDelta);
			this.horizons[right] = AngleMath.PackAngle(this.horizons[right], heading + 2, distance, -rightDelta);
			this.horizons[bottom] = AngleMath.PackAngle(this.horizons[bottom], heading + 4, distance, -bottomDelta);
			this.horizons[left] = AngleMath.PackAngle(this.horizons[left], heading - 2, distance, -leftDelta);
			// The vertex gets four axis entries first. It then gets four diagonal entries at
			// distance times 1/√2 with the averaged deltas of the two adjacent sides.
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading, distance, bottomDelta);
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading + 2, distance, leftDelta);
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading + 4, distance, topDelta);
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading - 2, distance, rightDelta);
			distance *= 0.70710677f;
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading + 1, distance, 0.5f * (leftDelta + bottomDelta));
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading - 1, distance, 0.5f * (rightDelta + bottomDelta));
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading + 3, distance, 0.5f * (leftDelta + topDelta));
			this.horizons[vertex] = AngleMath.PackAngle(this.horizons[vertex], heading - 3, distance, 0.5f * (rightDelta + topDelta));
		}
		Vector3 toLeft;
		Vector3 toRight;
		Vector3 toTop;
		Vector3 toBottom;
		// Positions go to basePositions when it exists, so UpdateVertexData can apply displacement
		// afterwards; neighbour offsets come from the same array.
		if (this.basePositions == null)
		{
			this.positions.Set(vertex, sample.total);
			toLeft = this.positions.Get(left).Subtract(sample.total);
			toRight = this.positions.Get(right).Subtract(sample.total);
			toTop = this.positions.Get(top).Subtract(sample.total);
			toBottom = this.positions.Get(bottom).Subtract(sample.total);
		}
		else
		{
			this.basePositions.Set(vertex, sample.total);
			toLeft = this.basePositions.Get(left).Subtract(sample.total);
			toRight = this.basePositions.Get(right).Subtract(sample.total);
			toTop = this.basePositions.Get(top).Subtract(sample.total);
			toBottom = this.basePositions.Get(bottom).Subtract(sample.total);
		}
		// These are the magnitudes of the four neighbour-pair cross products. They feed the area
		// slots here and serve as gradient weights below.
		double leftBottom = GeometryUtil.Length(toLeft.Y * toBottom.Z - toLeft.Z * toBottom.Y, toLeft.Z * toBottom.X - toLeft.X * toBottom.Z, toLeft.X * toBottom.Y - toLeft.Y * toBottom.X);
		double leftTop = GeometryUtil.Length(toLeft.Y * toTop.Z - toLeft.Z * toTop.Y, toLeft.Z * toTop.X - toLeft.X * toTop.Z, toLeft.X * toTop.Y - toLeft.Y * toTop.X);
		double rightBottom = GeometryUtil.Length(toRight.Y * toBottom.Z - toRight.Z * toBottom.Y, toRight.Z * toBottom.X - toRight.X * toBottom.Z, toRight.X * toBottom.Y - toRight.Y * toBottom.X);
		double rightTop = GeometryUtil.Length(toRight.Y * toTop.Z - toRight.Z * toTop.Y, toRight.Z * toTop.X - toRight.X * toTop.Z, toRight.X * toTop.Y - toRight.Y * toTop.X);
		if (this.basePositions == null)
		{
			int areaIndex = vertex << 1;
			// Without basePositions, both area slots get half the sum. With basePositions,
			// UpdateVertexData fills them instead.
			this.vertexAreas[areaIndex] = (this.vertexAreas[areaIndex | 1] = (float)((leftBottom + leftTop + rightBottom + rightTop) * 0.5));
		}
		// This must run after the position is stored, since it reads the vertex back from the
		// arrays.
		this.UpdateVertexData(vertex, left, right, top, bottom, false);
		if (this.curvatures != null)
		{
			// Curvature reads the normals that UpdateVertexData has just written.
			this.curvatures[vertex] = (float)GradientSampler.SumWeightedVectors(this.normals.Data, vertex, left, right, top, bottom, leftTop, leftBottom, rightTop, rightBottom);
		}
		if (this.shadingGradients != null)
		{
			this.shadingGradients[vertex] = (float)GradientSampler.SumWeightedSamplesFixed(this.shading, vertex, left, right, top, bottom, leftTop, leftBottom, rightTop, rightBottom);
		}
		if (this.materialGradients != null)
		{
			this.materialGradients[vertex] = (float)GradientSampler.SumWeightedSamples(this.materials, vertex, left, right, top, bottom, leftTop, leftBottom, rightTop, rightBottom);
		}
	}

	/// <summary>
	/// Drops every per-vertex array and then lets the base release its own references.
	/// </summary>
	protected override void ReleaseResources()
	{
		this.coordinates = null;
		this.cubeCoords = null;
		this.vertexFlags = null;
		this.displacements = null;
		this.displacementRanges = null;
		this.elevations = null;
		this.elevationRanges = null;
		this.materialGradients = null;
		this.curvatures = null;
		this.areas = null;
		this.shadingGradients = null;
		this.geoCoordinates = null;
		this.projection = null;
		this.horizons = null;
		this.vertexAreas = null;
		this.materials = null;
		this.materialMasks = null;
		this.materialStats = null;
		this.normals = null;
		this.initialNormals = null;
		this.positions = null;
		this.basePositions = null;
		this.vertexRadii = null;
		this.shading = null;
		this.vertexVersions = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// Ranges hold the minimum at 2*index and the maximum at 2*index+1. For example, [1,3] widened
	/// by 4 becomes [1,4] and returns true, and an empty range (MaxValue, MinValue) widens to any
	/// value.
	/// </summary>
	private static bool ExpandRange(int index, float min, float max, [ArrayParam] float[] ranges)
	{
		bool result = false;
		index <<= 1;
		if (min < ranges[index])
		{
			ranges[index] = min;
			result = true;
		}
		index |= 1;
		if (max > ranges[index])
		{
			ranges[index] = max;
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Samples the model at the vertex's cube coordinates scaled by cubeScale and returns only the
	/// surface normal.
	/// </summary>
	[HotPath]
	private Vector32 ComputeFallbackNormal(int vertex)
	{
		Vector3 surfacePoint;
		Vector3 surfaceNormal;
		MathModelExtensions.SamplePair(this.model, this.coordinates.Get(vertex).ToVector(this.cubeScale), 0.0, out surfacePoint, out surfaceNormal);
		return Converter.ToVector32(surfaceNormal);
	}

	/// <summary>
	/// ORs in the flags and reports true only when a new bit was set.
	/// </summary>
	private bool MergeFlags(int vertex, int flags)
	{
		int merged = this.vertexFlags[vertex] | flags;
		if (this.vertexFlags[vertex] == merged)
		{
			return false;
		}
		this.vertexFlags[vertex] = merged;
		return true;
	}

	private bool MergeMask(int vertex, long mask)
	{
		long merged = this.materialMasks[vertex] | mask;
		if (this.materialMasks[vertex] == merged)
		{
			return false;
		}
		this.materialMasks[vertex] = merged;
		return true;
	}

	/// <summary>
	/// The stats are combined via ClampPair, and the call reports whether the stored pair changed.
	/// </summary>
	private bool MergeStats(int vertex, int stats)
	{
		int merged = MaterialMath.ClampPair(this.materialStats[vertex], stats);
		if (this.materialStats[vertex] == merged)
		{
			return false;
		}
		this.materialStats[vertex] = merged;
		return true;
	}

	private bool ExtendRadius(int target, int source, float radius)
	{
		int sourceIndex = source * 3;
		int targetIndex = target * 3;
		// The radius grows by the distance between the two positions. For example, 2 plus a
		// distance of 3 gives 5, which is stored only if it exceeds the target's radius.
		radius = (float)(radius + GeometryUtil.Length(this.positions.Data[sourceIndex] - this.positions.Data[targetIndex], this.positions.Data[sourceIndex + 1] - this.positions.Data[targetIndex + 1], this.positions.Data[sourceIndex + 2] - this.positions.Data[targetIndex + 2]));
		if (radius > this.vertexRadii[target])
		{
			this.vertexRadii[target] = radius;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true only when the stored version differs and is replaced.
	/// </summary>
	private bool SetVersion(int vertex, int version)
	{
		if (this.vertexVersions[vertex] == version)
		{
			return false;
		}
		this.vertexVersions[vertex] = version;
		return true;
	}

	private void UpdateRange(int vertex, int left, int right, int top, int bottom, bool includeNeighbors, bool merge, [ArrayParam] float[] values, [ArrayParam] float[] ranges)
	{
		int minIndex = vertex << 1;
		int maxIndex = minIndex | 1;
		// An unsampled vertex (flag below 4) gets an empty range when written fresh, while a merge
		// leaves its range untouched.
		if (this.vertexFlags != null && this.vertexFlags[vertex] < 4)
		{
			if (merge)
			{
				return;
			}
			ranges[minIndex] = float.MaxValue;
			ranges[maxIndex] = float.MinValue;
			return;
		}
		else
		{
			float value = values[vertex];
			// Merging widens the existing range; otherwise the range restarts at this value.
			if (merge)
			{
				ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
				ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
			}
			else
			{
				ranges[minIndex] = value;
				ranges[maxIndex] = value;
			}
			if (includeNeighbors)
			{
				// Without flags, all four neighbours widen the range. With flags, only neighbours
				// flagged above 3 do.
				if (this.vertexFlags == null)
				{
					value = values[left];
					ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
					ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					value = values[right];
					ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
					ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					value = values[top];
					ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
					ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					value = values[bottom];
					ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
					ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
				}
				else
				{
					if (this.vertexFlags[left] > 3)
					{
						value = values[left];
						ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
						ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					}
					if (this.vertexFlags[right] > 3)
					{
						value = values[right];
						ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
						ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					}
					if (this.vertexFlags[top] > 3)
					{
						value = values[top];
						ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
						ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					}
					if (this.vertexFlags[bottom] > 3)
					{
						value = values[bottom];
						ranges[minIndex] = MathUtil.Min(value, ranges[minIndex]);
						ranges[maxIndex] = MathUtil.Max(value, ranges[maxIndex]);
					}
				}
			}
			return;
		}
	}
}
