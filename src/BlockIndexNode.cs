/// <summary>
/// A node of a disk-backed B-tree that fills one 8192-byte block. It holds up to capacity sorted
/// values, and keys are compared against the values themselves. Unless IsUnloaded, it also holds
/// capacity+1 child slots, kept both as loaded nodes and as block offsets, with -1 meaning no
/// child. Lookups, range visits and inserts descend through FindKey and LoadChild. Insert splits a
/// full node and hands the new sibling and its carried median up to the caller, while Remove
/// reports underflow upward so each parent repairs it with TreeFixUnderflow. Every operation pins
/// the node while it runs, and changes are flagged with MarkDirty for WriteTo to persist.
/// </summary>
internal sealed class BlockIndexNode<TKey, TValue> : CacheNodeBase
{
	internal BlockIndexNode<TKey, TValue>[] Children;

	/// <summary>
	/// Block offsets of the children, -1 for an empty slot; kept beside Children so that a child
	/// not in memory can be fetched by LoadChild.
	/// </summary>
	private long[] childPointers;

	internal int EntryCount;

	internal BlockMap<TKey, TValue> Tree;

	/// <summary>
	/// True while the child arrays are null; AllocateChildren clears it and ClearNode sets it
	/// again.
	/// </summary>
	internal bool IsUnloaded;

	/// <summary>
	/// Median value that a sibling returned by Insert carries up until the parent places it.
	/// </summary>
	internal TValue CarriedValue;

	internal readonly TValue[] Values;

	internal BlockIndexNode(BlockMap<TKey, TValue> tree, long offset)
		: base(offset, tree.storage, tree.slots, tree.slotIndex)
	{
		Tree = tree;
		Values = new TValue[Tree.capacity];
		IsUnloaded = true;
	}

	/// <summary>
	/// Returns the cached child, or loads it from its stored offset and links it to this node;
	/// returns null for an empty slot or for a node without child arrays.
	/// </summary>
	internal BlockIndexNode<TKey, TValue> LoadChild(int index)
	{
		if (!IsUnloaded)
		{
			BlockIndexNode<TKey, TValue> child;
			if ((child = Children[index]) != null)
			{
				return child;
			}
			long childOffset;
			if ((childOffset = childPointers[index]) != -1)
			{
				child = Tree.LoadBlock(childOffset);
				child.SetParent(this, index);
				return Children[index] = child;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Shifts count child slots from fromIndex to toIndex. Children that get overwritten lose their
	/// parent link, moved children get their ParentIndex adjusted, and vacated slots are emptied.
	/// E.g. MoveChildren(0, 1, 3) releases slot 3, copies 2 to 3, 1 to 2 and 0 to 1 from back to
	/// front so that no source is overwritten before it is read, then empties slot 0.
	/// </summary>
	private void MoveChildren(int fromIndex, int toIndex, int count)
	{
		if (IsUnloaded)
		{
			return;
		}
		int shift = toIndex - fromIndex;
		if (toIndex < fromIndex)
		{
			for (int i = -1; i >= shift; i--)
			{
				BlockIndexNode<TKey, TValue> dropped;
				if ((dropped = Children[fromIndex + i]) != null)
				{
					dropped.ReleaseParent();
				}
			}
			while (count-- > 0)
			{
				BlockIndexNode<TKey, TValue> moved = Children[fromIndex];
				if ((Children[toIndex] = moved) != null)
				{
					moved.ParentIndex += shift;
				}
				childPointers[toIndex] = childPointers[fromIndex];
				toIndex++;
				fromIndex++;
			}
			for (int j = -1; j >= shift; j--)
			{
				Children[fromIndex + j] = null;
				childPointers[fromIndex + j] = -1L;
			}
		}
		else
		{
			if (toIndex <= fromIndex)
			{
				return;
			}
			for (int k = 0; k < shift; k++)
			{
				BlockIndexNode<TKey, TValue> dropped;
				if ((dropped = Children[fromIndex + count + k]) != null)
				{
					dropped.ReleaseParent();
				}
			}
			toIndex += count;
			fromIndex += count;
			while (count-- > 0)
			{
				toIndex--;
				fromIndex--;
				childPointers[toIndex] = childPointers[fromIndex];
				BlockIndexNode<TKey, TValue> moved;
				if ((moved = Children[fromIndex]) != null)
				{
					moved.ParentIndex += shift;
				}
				Children[toIndex] = moved;
			}
			for (int l = 0; l < shift; l++)
			{
				Children[fromIndex + l] = null;
				childPointers[fromIndex + l] = -1L;
			}
		}
	}

	/// <summary>
	/// Hands child slot index over to target's slot targetIndex, first giving target child arrays
	/// if it has none. A loaded child is re-parented and its source slot emptied; a child known
	/// only by offset just has the offset copied.
	/// </summary>
	private void MoveChildTo(int index, BlockIndexNode<TKey, TValue> target, int targetIndex)
	{
		if (IsUnloaded || (Children[index] == null && childPointers[index] < 0))
		{
			return;
		}
		if (target.IsUnloaded)
		{
			target.AllocateChildren();
		}
		target.childPointers[targetIndex] = childPointers[index];
		BlockIndexNode<TKey, TValue> child;
		if ((child = Children[index]) != null)
		{
			child.ReleaseParent();
			Children[index] = null;
			childPointers[index] = -1L;
			child.SetParent(target, targetIndex);
			target.Children[targetIndex] = child;
		}
		else
		{
			target.Children[targetIndex] = null;
		}
	}

	/// <summary>
	/// Stores child with its offset and links it to this node; a null child on a node without
	/// arrays needs no allocation.
	/// </summary>
	private void SetChild(int index, BlockIndexNode<TKey, TValue> child)
	{
		if (IsUnloaded)
		{
			if (child == null)
			{
				return;
			}
			AllocateChildren();
		}
		if ((Children[index] = child) != null)
		{
			childPointers[index] = child.Offset;
			child.SetParent(this, index);
		}
		else
		{
			childPointers[index] = -1L;
		}
	}

	private void AllocateChildren()
	{
		Children = new BlockIndexNode<TKey, TValue>[Tree.capacity + 1];
		childPointers = new long[Tree.capacity + 1];
		for (int i = 0; i < childPointers.Length; i++)
		{
			childPointers[i] = -1L;
		}
		IsUnloaded = false;
	}

	internal void InitWithValue(TValue value)
	{
		Values[0] = value;
		EntryCount = 1;
	}

	/// <summary>
	/// Builds a one-value node whose slots 0 and 1 hold leftChild and rightChild.
	/// </summary>
	internal void InitWithChildren(TValue value, BlockIndexNode<TKey, TValue> leftChild, BlockIndexNode<TKey, TValue> rightChild)
	{
		Values[0] = value;
		SetChild(0, leftChild);
		SetChild(1, rightChild);
		EntryCount = 1;
	}

	internal void InitWithValues(TValue value, TValue value2, TValue value3)
	{
		Values[0] = value;
		Values[1] = value2;
		Values[2] = value3;
		EntryCount = 3;
	}

	internal override void ClearNode()
	{
		base.ClearNode();
		Children = null;
		childPointers = null;
		IsUnloaded = true;
		EntryCount = 0;
		Tree = null;
		CarriedValue = default(TValue);
		for (int i = 0; i < Values.Length; i++)
		{
			Values[i] = default(TValue);
		}
	}

	/// <summary>
	/// Queues the block for freeing if it has an offset and gives up its cache slot. Unregister
	/// must run before ClearNode, which nulls the BlockCache that Unregister uses.
	/// </summary>
	[MemberTag]
	internal void Recycle()
	{
		if (Offset >= 0)
		{
			Storage.pendingFrees.Add(Offset);
		}
		if (CacheSlot >= 0)
		{
			Unregister();
		}
		ClearNode();
	}

	/// <summary>
	/// When this node is the tree root, the tree records its offset in rootOffset and drops the
	/// reference. Loaded children lose their link to this node before the base unlinks it from its
	/// own parent.
	/// </summary>
	internal override void Detach()
	{
		if (Tree.root == this)
		{
			Tree.rootOffset = Offset;
			Tree.root = null;
		}
		if (!IsUnloaded)
		{
			for (int i = 0; i <= EntryCount; i++)
			{
				BlockIndexNode<TKey, TValue> child;
				if ((child = Children[i]) != null)
				{
					child.ParentNode = null;
					child.ParentIndex = -1;
				}
			}
		}
		base.Detach();
	}

	/// <summary>
	/// Drops the in-memory child but keeps its offset, so LoadChild can read it again.
	/// </summary>
	internal override void DetachChild(int index)
	{
		BlockIndexNode<TKey, TValue> child;
		if (Children != null && (child = Children[index]) != null)
		{
			Children[index] = null;
			childPointers[index] = child.Offset;
		}
	}

	/// <summary>
	/// Reads the layout WriteTo produces: base fields, an Int32 value count, capacity fixed-size
	/// value slots with the unused ones skipped, and capacity+1 Int64 child offsets, then skips to
	/// 8192 bytes past the start. A count outside 0..capacity throws.
	/// </summary>
	internal override void ReadFrom(BinaryStream stream)
	{
		long position = stream.StreamPosition;
		base.ReadFrom(stream);
		EntryCount = stream.ReadInt32();
		if (EntryCount < 0 || EntryCount > Values.Length)
		{
			throw BlockStorage.CreateError("BlockIndexNode.StreamRead", Tree);
		}
		for (int i = 0; i < EntryCount; i++)
		{
			Values[i] = Tree.valueSerializer.Read(stream);
		}
		for (int j = EntryCount; j < Values.Length; j++)
		{
			stream.Skip(Tree.valueSerializer.Size);
			Values[j] = default(TValue);
		}
		for (int k = 0; k < Tree.capacity + 1; k++)
		{
			long childOffset = stream.ReadInt64();
			// Child arrays are created at the first non-negative offset. Earlier slots already
			// hold -1 from AllocateChildren, so a block with no children leaves the node without
			// arrays.
			if (IsUnloaded)
			{
				if (childOffset < 0)
				{
					continue;
				}
				AllocateChildren();
			}
			Children[k] = null;
			childPointers[k] = childOffset;
		}
		stream.Skip(position + 8192 - stream.StreamPosition);
	}

	internal override void WriteTo(BinaryStream stream)
	{
		long position = stream.StreamPosition;
		base.WriteTo(stream);
		int count = EntryCount;
		stream.WriteInt32(count);
		for (int i = 0; i < count; i++)
		{
			Tree.valueSerializer.Write(stream, Values[i]);
		}
		for (int j = count; j < Values.Length; j++)
		{
			for (int k = 0; k < Tree.valueSerializer.Size; k++)
			{
				stream.WriteByte(0);
			}
		}
		// A node with n values writes n+1 child offsets and -1 for the rest; an empty node writes
		// -1 in every slot.
		if (count > 0)
		{
			count++;
		}
		if (IsUnloaded)
		{
			for (int l = 0; l < Tree.capacity + 1; l++)
			{
				stream.WriteInt64(-1L);
			}
		}
		else
		{
			for (int m = 0; m < count; m++)
			{
				BlockIndexNode<TKey, TValue> child = Children[m];
				// A loaded child's own Offset is preferred over the stored pointer, so a child
				// that had no block when it was linked is written with its current offset.
				stream.WriteInt64(child?.Offset ?? childPointers[m]);
			}
			for (int n = count; n < childPointers.Length; n++)
			{
				stream.WriteInt64(-1L);
			}
		}
		// Pads to a full block: e.g. starting at 0 and now at 7000, 1192 zero bytes follow.
		position += 8192 - stream.StreamPosition;
		while (position-- > 0)
		{
			stream.WriteByte(0);
		}
	}

	/// <summary>
	/// Deletes key from this subtree and returns true when this node is left with fewer than
	/// halfCapacity values, so the caller must rebalance it. A key not found here is removed from
	/// the child gap FindKey points to, and a key in a leaf is shifted out. A key in an inner node
	/// is replaced by a value that InternalDelete takes from the bottom of its two adjacent
	/// subtrees.
	/// </summary>
	internal bool Remove(TKey key)
	{
		Pin();
		try
		{
			int index = FindKey(key);
			if (index < 0)
			{
				index = -1 - index;
				BlockIndexNode<TKey, TValue> child = LoadChild(index);
				if (child == null || !child.Remove(key))
				{
					return false;
				}
				return TreeFixUnderflow(index);
			}
			if (LoadChild(index) == null)
			{
				EntryCount--;
				MoveValues(index + 1, index, EntryCount - index);
				Values[EntryCount] = default(TValue);
				MarkDirty();
				return EntryCount < Tree.halfCapacity;
			}
			BlockIndexNode<TKey, TValue> left = LoadChild(index);
			left.Pin();
			try
			{
				BlockIndexNode<TKey, TValue> right = LoadChild(index + 1);
				right.Pin();
				try
				{
					Values[index] = InternalDelete(left, right);
				}
				finally
				{
					right.Unpin();
				}
				MarkDirty();
				if (left.EntryCount < Tree.halfCapacity)
				{
					return TreeFixUnderflow(index);
				}
			}
			finally
			{
				left.Unpin();
			}
			return false;
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Descends by FindKey until the key is found, returning defaultValue once the gap it reaches
	/// has no child.
	/// </summary>
	internal TValue Get(TKey key, TValue defaultValue)
	{
		Pin();
		try
		{
			int index = FindKey(key);
			if (index >= 0)
			{
				return Values[index];
			}
			index = -1 - index;
			BlockIndexNode<TKey, TValue> child;
			if ((child = LoadChild(index)) == null)
			{
				return defaultValue;
			}
			return child.Get(key, defaultValue);
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Calls visitor on every value of the subtree in key order, each child before the value that
	/// follows it, and returns how many values there are; a null visitor just counts.
	/// </summary>
	internal int VisitAll(Predicate2<TValue> visitor)
	{
		Pin();
		try
		{
			int i;
			int count = EntryCount;
			BlockIndexNode<TKey, TValue> child;
			for (i = 0; i < EntryCount; i++)
			{
				if ((child = LoadChild(i)) != null)
				{
					count += child.VisitAll(visitor);
				}
				visitor?.Invoke(Values[i]);
			}
			if ((child = LoadChild(EntryCount)) != null)
			{
				count += child.VisitAll(visitor);
			}
			return count;
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Visits in order all values after from, plus from itself when includeFrom, and returns the
	/// number of values visited.
	/// </summary>
	internal int VisitFrom(TKey from, bool includeFrom, Predicate2<TValue> visitor)
	{
		Pin();
		try
		{
			int index;
			int count = 0;
			BlockIndexNode<TKey, TValue> child;
			if ((index = FindKey(from)) < 0)
			{
				index = -1 - index;
				if ((child = LoadChild(index)) != null)
				{
					count += child.VisitFrom(from, includeFrom, visitor);
				}
				if (index == EntryCount)
				{
					return count;
				}
				visitor?.Invoke(Values[index]);
				count++;
			}
			else if (includeFrom)
			{
				visitor?.Invoke(Values[index]);
				count++;
			}
			index++;
			// Counts the values still to come in this node in one step, so the loop below adds
			// only child counts. E.g. with 5 values and index 2 after the increment, 3 are added.
			count += EntryCount - index;
			for (; index < EntryCount; index++)
			{
				if ((child = LoadChild(index)) != null)
				{
					count += child.VisitAll(visitor);
				}
				visitor?.Invoke(Values[index]);
			}
			if ((child = LoadChild(index)) != null)
			{
				count += child.VisitAll(visitor);
			}
			return count;
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Visits the values between from and to in order, including each bound according to its flag,
	/// and returns the count. Each bound is either found in this node or falls in a child gap. When
	/// both fall in the same gap, only that child is searched. Otherwise the from-side child gets
	/// VisitFrom, the to-side child VisitUpTo and the children between them VisitAll.
	/// </summary>
	internal int VisitRange(TKey from, bool includeFrom, TKey to, bool includeTo, Predicate2<TValue> visitor)
	{
		Pin();
		try
		{
			int fromIndex = FindKey(from);
			int toIndex = FindKey(to);
			int count = 0;
			BlockIndexNode<TKey, TValue> child;
			if (fromIndex < 0)
			{
				fromIndex = -1 - fromIndex;
				if (toIndex < 0)
				{
					toIndex = -1 - toIndex;
					if (fromIndex > toIndex)
					{
						return 0;
					}
					if (fromIndex == toIndex)
					{
						if ((child = LoadChild(fromIndex)) != null)
						{
							count += child.VisitRange(from, includeFrom, to, includeTo, visitor);
						}
					}
					else
					{
						if ((child = LoadChild(fromIndex)) != null)
						{
							count += child.VisitFrom(from, includeFrom, visitor);
						}
						visitor?.Invoke(Values[fromIndex]);
						count++;
						for (int i = fromIndex + 1; i < toIndex; i++)
						{
							if ((child = LoadChild(i)) != null)
							{
								count += child.VisitAll(visitor);
							}
							visitor?.Invoke(Values[i]);
							count++;
						}
						if ((child = LoadChild(toIndex)) != null)
						{
							count += child.VisitUpTo(to, includeTo, visitor);
						}
					}
				}
				else
				{
					if (fromIndex > toIndex)
					{
						return 0;
					}
					if (fromIndex == toIndex)
					{
						if ((child = LoadChild(fromIndex)) != null)
						{
							count += child.VisitFrom(from, includeFrom, visitor);
						}
					}
					else
					{
						if ((child = LoadChild(fromIndex)) != null)
						{
							count += child.VisitFrom(from, includeFrom, visitor);
						}
						visitor?.Invoke(Values[fromIndex]);
						count++;
						for (int j = fromIndex + 1; j < toIndex; j++)
						{
							if ((child = LoadChild(j)) != null)
							{
								count += child.VisitAll(visitor);
							}
							visitor?.Invoke(Values[j]);
							count++;
						}
						if ((child = LoadChild(toIndex)) != null)
						{
							count += child.VisitAll(visitor);
						}
					}
					if (includeTo)
					{
						visitor?.Invoke(Values[toIndex]);
						count++;
					}
				}
			}
			else if (toIndex < 0)
			{
				toIndex = -1 - toIndex;
				if (fromIndex >= toIndex)
				{
					return 0;
				}
				if (includeFrom)
				{
					visitor?.Invoke(Values[fromIndex]);
					count++;
				}
				for (int k = fromIndex + 1; k < toIndex; k++)
				{
					if ((child = LoadChild(k)) != null)
					{
						count += child.VisitAll(visitor);
					}
					visitor?.Invoke(Values[k]);
					count++;
				}
				if ((child = LoadChild(toIndex)) != null)
				{
					count += child.VisitUpTo(to, includeTo, visitor);
				}
			}
			else
			{
				if (fromIndex > toIndex)
				{
					return 0;
				}
				if (fromIndex == toIndex)
				{
					if (includeFrom & includeTo)
					{
						visitor?.Invoke(Values[fromIndex]);
						count++;
					}
				}
				else
				{
					if (includeFrom)
					{
						visitor?.Invoke(Values[fromIndex]);
						count++;
					}
					for (int l = fromIndex + 1; l < toIndex; l++)
					{
						if ((child = LoadChild(l)) != null)
						{
							count += child.VisitAll(visitor);
						}
						visitor?.Invoke(Values[l]);
						count++;
					}
					if ((child = LoadChild(toIndex)) != null)
					{
						count += child.VisitAll(visitor);
					}
					if (includeTo)
					{
						visitor?.Invoke(Values[toIndex]);
						count++;
					}
				}
			}
			return count;
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Returns the value for key, or else the nearest value below it, passing the best candidate so
	/// far down as the default. E.g. with values 10, 20, 30 and key 25, 20 is carried into child
	/// slot 2, where a 24 would replace it.
	/// </summary>
	internal TValue GetPrecedingValue(TKey key, TValue defaultValue)
	{
		Pin();
		try
		{
			int index = FindKey(key);
			if (index >= 0)
			{
				return Values[index];
			}
			index = -1 - index;
			TValue result = ((index > 0) ? Values[index - 1] : defaultValue);
			BlockIndexNode<TKey, TValue> child;
			if ((child = LoadChild(index)) == null)
			{
				return result;
			}
			return child.GetPrecedingValue(key, result);
		}
		finally
		{
			Unpin();
		}
	}

	internal TValue GetFollowingValue(TKey key, TValue defaultValue)
	{
		Pin();
		try
		{
			int index = FindKey(key);
			if (index >= 0)
			{
				return Values[index];
			}
			index = -1 - index;
			TValue result = ((index < EntryCount) ? Values[index] : defaultValue);
			BlockIndexNode<TKey, TValue> child;
			if ((child = LoadChild(index)) == null)
			{
				return result;
			}
			return child.GetFollowingValue(key, result);
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Visits in order all values before to, plus to itself when includeTo. The count starts at
	/// index because that many values of this node lie before the bound.
	/// </summary>
	internal int VisitUpTo(TKey to, bool includeTo, Predicate2<TValue> visitor)
	{
		Pin();
		try
		{
			int index;
			int count;
			BlockIndexNode<TKey, TValue> child;
			if ((index = FindKey(to)) < 0)
			{
				index = -1 - index;
				count = index;
				for (int i = 0; i < index; i++)
				{
					if ((child = LoadChild(i)) != null)
					{
						count += child.VisitAll(visitor);
					}
					visitor?.Invoke(Values[i]);
				}
				if ((child = LoadChild(index)) != null)
				{
					count += child.VisitUpTo(to, includeTo, visitor);
				}
				return count;
			}
			count = index;
			for (int j = 0; j < index; j++)
			{
				if ((child = LoadChild(j)) != null)
				{
					count += child.VisitAll(visitor);
				}
				visitor?.Invoke(Values[j]);
			}
			if ((child = LoadChild(index)) != null)
			{
				count += child.VisitAll(visitor);
			}
			if (includeTo)
			{
				visitor?.Invoke(Values[index]);
				count++;
			}
			return count;
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Repairs child childIndex after it fell below halfCapacity. It tries to borrow a value
	/// through this node from the left sibling, then from the right sibling, and otherwise merges
	/// the child with its left or else its right sibling. Returns true when a merge leaves this
	/// node short, so its own caller repairs it in turn.
	/// </summary>
	[MemberTag]
	private bool TreeFixUnderflow(int childIndex)
	{
		if (childIndex > 0)
		{
			BlockIndexNode<TKey, TValue> left;
			if ((left = LoadChild(childIndex - 1)).EntryCount > Tree.halfCapacity)
			{
				childIndex--;
				left.Pin();
				try
				{
					BlockIndexNode<TKey, TValue> right = LoadChild(childIndex + 1);
					// Rotation from the left: right opens slot 0 and the separator comes down into
					// it, left's last child moves over, and left's last value becomes the new
					// separator.
					right.MoveValues(0, 1, right.EntryCount);
					right.EntryCount++;
					right.MoveChildren(0, 1, right.EntryCount);
					right.Values[0] = Values[childIndex];
					left.MoveChildTo(left.EntryCount, right, 0);
					right.MarkDirty();
					Values[childIndex] = left.Values[left.EntryCount - 1];
					MarkDirty();
					left.EntryCount--;
					left.Values[left.EntryCount] = default(TValue);
					left.MarkDirty();
				}
				finally
				{
					left.Unpin();
				}
				return false;
			}
		}
		if (childIndex < EntryCount && LoadChild(childIndex + 1).EntryCount > Tree.halfCapacity)
		{
			BlockIndexNode<TKey, TValue> left = LoadChild(childIndex);
			left.Pin();
			try
			{
				BlockIndexNode<TKey, TValue> right = LoadChild(childIndex + 1);
				// Rotation from the right: the separator drops to the end of left, right's first
				// child follows it, and right's first value goes up before right closes the gap.
				left.Values[left.EntryCount] = Values[childIndex];
				left.EntryCount++;
				right.MoveChildTo(0, left, left.EntryCount);
				left.MarkDirty();
				Values[childIndex] = right.Values[0];
				MarkDirty();
				right.MoveChildren(1, 0, right.EntryCount);
				right.EntryCount--;
				right.MoveValues(1, 0, right.EntryCount);
				right.Values[right.EntryCount] = default(TValue);
				right.MarkDirty();
			}
			finally
			{
				left.Unpin();
			}
			return false;
		}
		if (childIndex > 0)
		{
			BlockIndexNode<TKey, TValue> left = LoadChild(childIndex - 1);
			left.Pin();
			try
			{
				BlockIndexNode<TKey, TValue> merged = LoadChild(childIndex);
				childIndex--;
				// Merge: left takes the separator, then all of merged's values and children. This
				// node then closes the separator's value slot and child slot, and merged's block
				// is queued for freeing.
				left.Values[left.EntryCount] = Values[childIndex];
				left.EntryCount++;
				for (int i = 0; i < merged.EntryCount; i++)
				{
					left.Values[left.EntryCount] = merged.Values[i];
					merged.Values[i] = default(TValue);
					merged.MoveChildTo(i, left, left.EntryCount);
					left.EntryCount++;
				}
				merged.MoveChildTo(merged.EntryCount, left, left.EntryCount);
				left.MarkDirty();
				MoveChildren(childIndex + 2, childIndex + 1, EntryCount - childIndex - 1);
				EntryCount--;
				MoveValues(childIndex + 1, childIndex, EntryCount - childIndex);
				Values[EntryCount] = default(TValue);
				MarkDirty();
				merged.Recycle();
				return EntryCount < Tree.halfCapacity;
			}
			finally
			{
				left.Unpin();
			}
		}
		if (childIndex < EntryCount)
		{
			BlockIndexNode<TKey, TValue> left = LoadChild(childIndex);
			left.Pin();
			try
			{
				BlockIndexNode<TKey, TValue> merged = LoadChild(childIndex + 1);
				left.Values[left.EntryCount] = Values[childIndex];
				left.EntryCount++;
				for (int j = 0; j < merged.EntryCount; j++)
				{
					left.Values[left.EntryCount] = merged.Values[j];
					merged.Values[j] = default(TValue);
					merged.MoveChildTo(j, left, left.EntryCount);
					left.EntryCount++;
				}
				merged.MoveChildTo(merged.EntryCount, left, left.EntryCount);
				left.MarkDirty();
				MoveChildren(childIndex + 2, childIndex + 1, EntryCount - childIndex - 1);
				EntryCount--;
				MoveValues(childIndex + 1, childIndex, EntryCount - childIndex);
				Values[EntryCount] = default(TValue);
				MarkDirty();
				merged.Recycle();
				return EntryCount < Tree.halfCapacity;
			}
			finally
			{
				left.Unpin();
			}
		}
		TinmanException.Report("BlockIndexNode.TreeFixUnderflow", null);
		return false;
	}

	/// <summary>
	/// Inserts, or overwrites, the value for key in this subtree. Returns null when the value fits.
	/// Otherwise returns a new sibling holding the upper values, with the median for this node's
	/// parent in its CarriedValue; this node then keeps halfCapacity values and the sibling keeps
	/// capacity minus that.
	/// </summary>
	internal BlockIndexNode<TKey, TValue> Insert(TKey key, TValue value)
	{
		Pin();
		try
		{
			int index = FindKey(key);
			if (index >= 0)
			{
				Values[index] = value;
				MarkDirty();
				return null;
			}
			index = -1 - index;
			TValue entry;
			BlockIndexNode<TKey, TValue> split;
			if ((split = LoadChild(index)) == null)
			{
				entry = value;
			}
			else
			{
				// A child split places its median in this node at index, with the new sibling as
				// the child to its right.
				if ((split = split.Insert(key, value)) == null)
				{
					return null;
				}
				entry = split.CarriedValue;
				split.CarriedValue = default(TValue);
			}
			if (EntryCount < Tree.capacity)
			{
				MoveValues(index, index + 1, EntryCount - index);
				Values[index] = entry;
				MoveChildren(index + 1, index + 2, EntryCount - index);
				SetChild(index + 1, split);
				EntryCount++;
				MarkDirty();
				return null;
			}
			BlockIndexNode<TKey, TValue> sibling = (BlockIndexNode<TKey, TValue>)Tree.CreateBlock(-1L);
			// The median depends on where the new entry lands. With capacity 4, halfCapacity 2 and
			// values a, b, c, d: index 1 carries b up and leaves a, entry | c, d; index 3 carries
			// c up and leaves a, b | entry, d; index 2 carries the entry itself and leaves a, b |
			// c, d.
			if (index < Tree.halfCapacity)
			{
				sibling.CarriedValue = Values[Tree.halfCapacity - 1];
				for (int i = Tree.halfCapacity; i < Tree.capacity; i++)
				{
					sibling.Values[i - Tree.halfCapacity] = Values[i];
					Values[i] = default(TValue);
					MoveChildTo(i, sibling, i - Tree.halfCapacity);
				}
				MoveChildTo(Tree.capacity, sibling, Tree.capacity - Tree.halfCapacity);
				MoveValues(index, index + 1, Tree.halfCapacity - index - 1);
				MoveChildren(index + 1, index + 2, Tree.halfCapacity - index - 1);
				Values[index] = entry;
				SetChild(index + 1, split);
			}
			else if (index > Tree.halfCapacity)
			{
				sibling.CarriedValue = Values[Tree.halfCapacity];
				Values[Tree.halfCapacity] = default(TValue);
				int source = Tree.halfCapacity + 1;
				MoveChildTo(source, sibling, 0);
				for (int j = Tree.halfCapacity; j < Tree.capacity; j++)
				{
					if (j + 1 == index)
					{
						sibling.Values[j - Tree.halfCapacity] = entry;
						sibling.SetChild(j - Tree.halfCapacity + 1, split);
						continue;
					}
					sibling.Values[j - Tree.halfCapacity] = Values[source];
					Values[source] = default(TValue);
					MoveChildTo(source + 1, sibling, j - Tree.halfCapacity + 1);
					source++;
				}
			}
			else
			{
				sibling.CarriedValue = entry;
				sibling.SetChild(0, split);
				for (int k = Tree.halfCapacity; k < Tree.capacity; k++)
				{
					sibling.Values[k - Tree.halfCapacity] = Values[k];
					Values[k] = default(TValue);
					MoveChildTo(k + 1, sibling, k - Tree.halfCapacity + 1);
				}
			}
			sibling.EntryCount = Tree.capacity - Tree.halfCapacity;
			EntryCount = Tree.halfCapacity;
			MarkDirty();
			return sibling;
		}
		finally
		{
			Unpin();
		}
	}

	/// <summary>
	/// Removes and returns a value next to a separator by walking down the rightmost path of left
	/// and the leftmost path of right together. At the bottom it takes left's last value when left
	/// has spare values or right has exactly halfCapacity, and right's first value otherwise. On
	/// the way back up, a short child of left is repaired through left.
	/// </summary>
	private TValue InternalDelete(BlockIndexNode<TKey, TValue> left, BlockIndexNode<TKey, TValue> right)
	{
		BlockIndexNode<TKey, TValue> rightChild;
		TValue result;
		if ((rightChild = right.LoadChild(0)) != null)
		{
			rightChild.Pin();
			try
			{
				BlockIndexNode<TKey, TValue> leftChild = left.LoadChild(left.EntryCount);
				leftChild.Pin();
				try
				{
					result = InternalDelete(leftChild, rightChild);
					if (leftChild.EntryCount < Tree.halfCapacity)
					{
						left.TreeFixUnderflow(left.EntryCount);
					}
				}
				finally
				{
					leftChild.Unpin();
				}
			}
			finally
			{
				rightChild.Unpin();
			}
		}
		else if (left.EntryCount > Tree.halfCapacity || right.EntryCount == Tree.halfCapacity)
		{
			left.EntryCount--;
			result = left.Values[left.EntryCount];
			left.Values[left.EntryCount] = default(TValue);
			left.MarkDirty();
		}
		else
		{
			right.EntryCount--;
			result = right.Values[0];
			right.MoveValues(1, 0, right.EntryCount);
			right.MarkDirty();
		}
		return result;
	}

	/// <summary>
	/// Binary search comparing key against Values. It returns the matching index, or -(insertion
	/// point)-1 when there is no match. E.g. values 10, 20, 30 and key 25 give -3, which callers
	/// turn into child slot 2 with -1 - index.
	/// </summary>
	private int FindKey(TKey key)
	{
		IEntrySerializer<TKey, TValue> comparer = Tree.keyConverter;
		int low = 0;
		int high = EntryCount - 1;
		while (low <= high)
		{
			int mid = low + high >> 1;
			int comparison = comparer.Compare(key, Values[mid]);
			if (comparison < 0)
			{
				high = mid - 1;
				continue;
			}
			if (comparison > 0)
			{
				low = mid + 1;
				continue;
			}
			return mid;
		}
		return -low - 1;
	}

	private void MoveValues(int fromIndex, int toIndex, int count)
	{
		ArrayUtil2<TValue>.Copy(Values, fromIndex, Values, toIndex, count);
	}
}
