/*
 * Keeps a sorted key-value map as a size-balanced binary search tree held in parallel arrays. Each
 * node is an index into keys, values, left, right and sizes, -1 means no node, and free slots are
 * chained through right[] starting at freeHead. Insertion and removal descend recursively through
 * method pairs named for the side of its parent each node hangs on, so a rotation knows which
 * parent slot to rewrite. On the way back up, each level repairs subtree sizes and makes at most
 * one single rotation, chosen by comparing subtree sizes. TreeEnumerator walks the same arrays in
 * key order, and KeyCollection and ValueCollection read the map's current root and arrays on every
 * call.
 */
using System.Collections.Generic;

/// <summary>
/// A slot is live when it can be reached from root, and sizes[i] counts the nodes in the subtree
/// rooted at i, so the root's size is the entry count.
/// </summary>
internal sealed class RankedTreeMap<TKey, TValue> : MapBase<TKey, TValue>, IPairDeque<TKey, TValue>, IDictionaryBase<TKey, TValue>, IPairCollection<TKey, TValue>, ISequence<MapEntry<TKey, TValue>>, System.Collections.Generic.IEnumerable<MapEntry<TKey, TValue>>, System.Collections.IEnumerable, IPairView<TKey, TValue> {
  internal TKey[] keys;
  private KeyCollection<TKey, TValue> keyCollection;
  /// <summary>
  /// Child links: -1 marks a missing child.
  /// </summary>
  internal int[] left;
  /// <summary>
  /// For a slot on the free list, right[] holds the next free slot instead of a child.
  /// </summary>
  internal int[] right;
  /// <summary>
  /// Index of the top node, or -1 when the map is empty.
  /// </summary>
  internal int root;
  private ValueCollection<TKey, TValue> valueCollection;
  internal TValue[] values;
  /// <summary>
  /// Current length of all five node arrays.
  /// </summary>
  private int capacity = 0;
  private int[] sizes = null;
  /// <summary>
  /// Head of the free-slot chain; -1 means no slot is free, which makes AllocateNode grow the
  /// arrays.
  /// </summary>
  private int freeHead = -1;
  #region Properties
  public override int Count {
    get {
      // Reads the root's stored subtree size, so no walk is needed.
      return this.SizeOf(this.root);
    }
  }
  public override ISequence<TKey> Keys {
    get {
      // Created on first use and then reused; the view reads the map's fields on each call, so it
      // stays valid after the arrays grow.
      if (this.keyCollection == null) {
        this.keyCollection = new KeyCollection<TKey, TValue>(this);
      }
      return this.keyCollection;
    }
  }
  public MapEntry<TKey, TValue> LastEntry {
    get {
      int node;
      int last = -1;
      node = this.root;
      // Follows right links until -1 while last keeps the final node reached, which holds the
      // greatest key.
      while (node >= 0) {
        node = this.right[last = node];
      }
      // An empty map yields a default entry, which cannot be told apart from a stored pair of
      // defaults.
      if (last < 0) {
        return default(MapEntry<TKey, TValue>);
      }
      return new MapEntry<TKey, TValue>(this.keys[last], this.values[last]);
    }
  }
  public TKey LastKey {
    get {
      int node;
      int last = -1;
      node = this.root;
      while (node >= 0) {
        node = this.right[last = node];
      }
      if (last != -1) {
        return this.keys[last];
      }
      return default(TKey);
    }
  }
  public MapEntry<TKey, TValue> FirstEntry {
    get {
      int node;
      int first = -1;
      node = this.root;
      // Follows left links down to the node with the smallest key.
      while (node >= 0) {
        node = this.left[first = node];
      }
      if (first < 0) {
        return default(MapEntry<TKey, TValue>);
      }
      return new MapEntry<TKey, TValue>(this.keys[first], this.values[first]);
    }
  }
  public TKey FirstKey {
    get {
      int node;
      int first = -1;
      node = this.root;
      while (node >= 0) {
        node = this.left[first = node];
      }
      if (first != -1) {
        return this.keys[first];
      }
      return default(TKey);
    }
  }
  public override ISequence<TValue> Values {
    get {
      if (this.valueCollection == null) {
        this.valueCollection = new ValueCollection<TKey, TValue>(this);
      }
      return this.valueCollection;
    }
  }
  #endregion

  #region Constructors and finalizers
  public RankedTreeMap(Comparison2<TKey> comparer, int initialCapacity = 12) : base(comparer) {
    // Both fields are set before EnsureCapacity, so the free chain it builds ends in -1.
    this.root = -1;
    this.freeHead = -1;
    // EnsureCapacity raises the request to at least 12 slots.
    this.EnsureCapacity(initialCapacity);
  }
  #endregion

  #region Public methods
  /// <summary>
  /// Empties the map but keeps the arrays, putting every slot back on the free list.
  /// </summary>
  public void Clear() {
    this.root = -1;
    // Keys and values are wiped so dropped entries are no longer referenced; links and sizes are
    // left as they are because AllocateNode resets them.
    for (int i = 0; i < this.keys.Length; i++) {
      this.keys[i] = default(TKey);
    }
    for (int i = 0; i < this.values.Length; i++) {
      this.values[i] = default(TValue);
    }
    this.freeHead = -1;
    // Freeing from the highest index down leaves slot 0 at the head, so slots are handed out again
    // in ascending order.
    for (int i = this.capacity - 1; i >= 0; i--) {
      this.FreeNode(i);
    }
  }
  public override bool ContainsKey(TKey key) {
    return this.FindNode(this.root, key) >= 0;
  }
  public override TValue GetValueOrDefault(TKey key, TValue defaultValue = default(TValue)) {
    int node = this.FindNode(this.root, key);
    if (node < 0) {
      return defaultValue;
    }
    return this.values[node];
  }
  public override System.Collections.Generic.IEnumerator<MapEntry<TKey, TValue>> GetEnumerator() {
    return new TreeEnumerator<TKey, TValue>(this.root, this.left, this.right, this.keys, this.values);
  }
  /// <summary>
  /// Inserts or overwrites a key and returns the value it replaced, or default for a new key.
  /// </summary>
  public TValue SetValue(TKey key, TValue value) {
    int rootNode = this.root;
    if (rootNode >= 0) {
      // The root is compared here because it has no parent slot; the Insert*OfRoot helpers take
      // over from its children.
      int comparison = this.CompareKeys(key, this.keys[rootNode]);
      int node;
      if (comparison < 0) {
        node = this.InsertLeftOfRoot(this.left[rootNode], key);
      } else if (comparison > 0) {
        node = this.InsertRightOfRoot(this.right[rootNode], key);
      } else {
        node = rootNode;
      }
      // The helpers return an existing index when the key is found, or -1 - index for a new node;
      // a new node in slot 5 comes back as -6 and is decoded as -1 - (-6) = 5. rootNode is the
      // root from before the call, and its count is raised only now, after any rotation below has
      // run.
      if (node < 0) {
        this.sizes[rootNode]++;
        node = -1 - node;
      }
      // A new key finds a default value here, because Remove and Clear wipe the value slots they
      // free.
      TValue previous = this.values[node];
      this.values[node] = value;
      return previous;
    }
    // Empty map: the new node becomes the root.
    this.root = this.AllocateNode(key);
    this.values[this.root] = value;
    return default(TValue);
  }
  public TValue Remove(TKey key, TValue defaultValue = default(TValue)) {
    // RemoveNode reads keys[root] straight away, so the empty map is screened out here.
    int node = this.root < 0 ? -1 : this.RemoveNode(key);
    TValue result;
    if (node >= 0) {
      // The freed slot is wiped so it holds no references and starts from default when it is
      // reused.
      this.keys[node] = default(TKey);
      result = this.values[node];
      this.values[node] = default(TValue);
    } else {
      result = defaultValue;
    }
    return result;
  }
  public MapEntry<TKey, TValue> RemoveLast() {
    // On an empty map LastKey gives default(TKey) and Remove finds nothing, so a pair of defaults
    // comes back and nothing changes.
    TKey key = this.LastKey;
    return new MapEntry<TKey, TValue>(key, this.Remove(key, default(TValue)));
  }
  public TKey RemoveLastKey() {
    TKey key = this.LastKey;
    this.Remove(key, default(TValue));
    return key;
  }
  public MapEntry<TKey, TValue> RemoveFirst() {
    TKey key = this.FirstKey;
    return new MapEntry<TKey, TValue>(key, this.Remove(key, default(TValue)));
  }
  public TKey RemoveFirstKey() {
    TKey key = this.FirstKey;
    this.Remove(key, default(TValue));
    return key;
  }
  public override MapEntry<TKey, TValue>[] CopyTo(MapEntry<TKey, TValue>[] array, int index = 0) {
    // Entries are written in ascending key order from index on, so the array needs Count free
    // places there.
    this.CopyEntriesTo(array, this.root, index);
    return array;
  }
  #endregion

  #region Member functions
  /// <summary>
  /// node is the left child of parent, since rotations here rewrite left[parent]. It compares
  /// node's current gap between left and right subtree sizes with the gap each single rotation
  /// would leave, and rotates only when that helps.
  /// </summary>
  private void RebalanceLeftChild(int node, int parent) {
    int currentDiff;
    int leftRotationDiff;
    int rightRotationDiff;
    int leftSize;
    int rightSize;
    int leftLeftSize;
    int leftRightSize;
    int rightLeftSize;
    int child;
    int rightRightSize;
    if ((child = this.left[node]) >= 0) {
      leftLeftSize = this.SizeOf(this.left[child]);
      leftRightSize = this.SizeOf(this.right[child]);
      leftSize = leftLeftSize + leftRightSize + 1;
    } else {
      leftRightSize = 0;
      leftLeftSize = leftRightSize;
      leftSize = leftRightSize;
    }
    if ((child = this.right[node]) >= 0) {
      rightLeftSize = this.SizeOf(this.left[child]);
      rightRightSize = this.SizeOf(this.right[child]);
      rightSize = rightLeftSize + rightRightSize + 1;
    } else {
      rightRightSize = 0;
      rightLeftSize = rightRightSize;
      rightSize = rightRightSize;
    }
    currentDiff = MathUtil.Abs(leftSize - rightSize);
    // A left rotation lifts the right child: the new left side holds node, its left subtree and
    // the right child's left subtree (leftSize + rightLeftSize + 1), and the new right side is
    // rightRightSize. Right rotation is the mirror image.
    leftRotationDiff = MathUtil.Abs(rightRightSize - 1 - leftSize - rightLeftSize);
    rightRotationDiff = MathUtil.Abs(leftLeftSize - 1 - rightSize - leftRightSize);
    // Example: with no left child and a right child that has one right child, leftSize 0 and
    // rightSize 2 give currentDiff 2, leftRotationDiff 0 and rightRotationDiff 3, so it rotates
    // left. Here a left rotation is taken even when it only ties the current gap.
    if (leftRotationDiff < rightRotationDiff && leftRotationDiff <= currentDiff) {
      this.RotateLeftUnderLeft(node, parent);
      return;
    }
    // A right rotation needs a strict gain over both the other rotation and the current gap.
    if (rightRotationDiff < leftRotationDiff && rightRotationDiff < currentDiff) {
      this.RotateRightUnderLeft(node, parent);
    }
  }
  /// <summary>
  /// Mirror of RebalanceLeftChild for a node hanging in parent's right slot.
  /// </summary>
  private void RebalanceRightChild(int node, int parent) {
    int currentDiff;
    int leftRotationDiff;
    int rightRotationDiff;
    int leftSize;
    int rightSize;
    int leftLeftSize;
    int leftRightSize;
    int rightLeftSize;
    int child;
    int rightRightSize;
    if ((child = this.left[node]) >= 0) {
      leftLeftSize = this.SizeOf(this.left[child]);
      leftRightSize = this.SizeOf(this.right[child]);
      leftSize = leftLeftSize + leftRightSize + 1;
    } else {
      leftRightSize = 0;
      leftLeftSize = leftRightSize;
      leftSize = leftRightSize;
    }
    if ((child = this.right[node]) >= 0) {
      rightLeftSize = this.SizeOf(this.left[child]);
      rightRightSize = this.SizeOf(this.right[child]);
      rightSize = rightLeftSize + rightRightSize + 1;
    } else {
      rightRightSize = 0;
      rightLeftSize = rightRightSize;
      rightSize = rightRightSize;
    }
    currentDiff = MathUtil.Abs(leftSize - rightSize);
    leftRotationDiff = MathUtil.Abs(rightRightSize - 1 - leftSize - rightLeftSize);
    rightRotationDiff = MathUtil.Abs(leftLeftSize - 1 - rightSize - leftRightSize);
    // Here the left rotation needs a strict gain, while the right rotation below is also taken
    // when it only ties the current gap.
    if (leftRotationDiff < rightRotationDiff && leftRotationDiff < currentDiff) {
      this.RotateLeftUnderRight(node, parent);
      return;
    }
    if (rightRotationDiff < leftRotationDiff && rightRotationDiff <= currentDiff) {
      this.RotateRightUnderRight(node, parent);
    }
  }
  /// <summary>
  /// Same size test applied to the root; both rotations need a strict gain, and they replace the
  /// root field instead of a parent slot.
  /// </summary>
  private void RebalanceRoot() {
    int currentDiff;
    int leftSize;
    int rightSize;
    int leftLeftSize;
    int leftRightSize;
    int rightLeftSize;
    int rightRightSize;
    int leftRotationDiff;
    int rightRotationDiff;
    int child;
    if ((child = this.left[this.root]) >= 0) {
      leftLeftSize = this.SizeOf(this.left[child]);
      leftRightSize = this.SizeOf(this.right[child]);
      leftSize = leftLeftSize + leftRightSize + 1;
    } else {
      leftRightSize = 0;
      leftLeftSize = leftRightSize;
      leftSize = leftRightSize;
    }
    if ((child = this.right[this.root]) >= 0) {
      rightLeftSize = this.SizeOf(this.left[child]);
      rightRightSize = this.SizeOf(this.right[child]);
      rightSize = rightLeftSize + rightRightSize + 1;
    } else {
      rightRightSize = 0;
      rightLeftSize = rightRightSize;
      rightSize = rightRightSize;
    }
    currentDiff = MathUtil.Abs(leftSize - rightSize);
    leftRotationDiff = MathUtil.Abs(rightRightSize - 1 - leftSize - rightLeftSize);
    rightRotationDiff = MathUtil.Abs(leftLeftSize - 1 - rightSize - leftRightSize);
    if (leftRotationDiff < rightRotationDiff && leftRotationDiff < currentDiff) {
      this.RotateRootLeft();
      return;
    }
    if (rightRotationDiff < leftRotationDiff && rightRotationDiff < currentDiff) {
      this.RotateRootRight();
    }
  }
  /// <summary>
  /// Treats -1 as an empty subtree of size 0.
  /// </summary>
  private int SizeOf(int node) {
    if (node < 0) {
      return 0;
    }
    return this.sizes[node];
  }
  /// <summary>
  /// Pops the head of the free chain and turns it into a childless node of size 1. The value slot
  /// is left for the caller to write.
  /// </summary>
  private int AllocateNode(TKey key) {
    if (this.freeHead == -1) {
      // Count is passed as long, so adding 1 cannot overflow int.
      this.EnsureCapacity(this.Count + 1L);
    }
    int node;
    // The next free slot is read from right[node] before AllocateNode overwrites that link below.
    this.freeHead = this.right[node = this.freeHead];
    this.keys[node] = key;
    this.left[node] = this.right[node] = -1;
    this.sizes[node] = 1;
    return node;
  }
  /// <summary>
  /// node is the left child of parent. Returns the freed slot index, or -1 when the key is not in
  /// this subtree. Each level lowers its parent's size only after a removal below succeeded, so a
  /// missing key leaves every size unchanged.
  /// </summary>
  private int RemoveFromLeft(int node, int parent, TKey key) {
    int comparison = this.CompareKeys(key, this.keys[node]);
    int removed;
    if (comparison < 0) {
      if (this.left[node] >= 0) {
        if ((removed = this.RemoveFromLeft(this.left[node], node, key)) >= 0) {
          this.sizes[parent] -= 1;
          // node's own size was already lowered by the call below, so rebalancing sees current
          // counts.
          this.RebalanceLeftChild(node, parent);
          return removed;
        }
      }
    } else if (comparison > 0) {
      if (this.right[node] >= 0) {
        if ((removed = this.RemoveFromRight(this.right[node], node, key)) >= 0) {
          this.sizes[parent] -= 1;
          // node is still rebalanced as parent's left child, because the side depends on where
          // node hangs, not on which subtree lost the key.
          this.RebalanceLeftChild(node, parent);
          return removed;
        }
      }
    } else {
      // Found: RemoveLeftChild unlinks and frees this slot, and the parent loses one node.
      this.RemoveLeftChild(node, parent);
      this.sizes[parent]--;
      return node;
    }
    return -1;
  }
  /// <summary>
  /// Mirror of RemoveFromLeft for a node in parent's right slot.
  /// </summary>
  private int RemoveFromRight(int node, int parent, TKey key) {
    int comparison = this.CompareKeys(key, this.keys[node]);
    int removed;
    if (comparison < 0) {
      if (this.left[node] >= 0) {
        if ((removed = this.RemoveFromLeft(this.left[node], node, key)) >= 0) {
          this.sizes[parent] -= 1;
          this.RebalanceRightChild(node, parent);
          return removed;
        }
      }
    } else if (comparison > 0) {
      if (this.right[node] >= 0) {
        if ((removed = this.RemoveFromRight(this.right[node], node, key)) >= 0) {
          this.sizes[parent] -= 1;
          this.RebalanceRightChild(node, parent);
          return removed;
        }
      }
    } else {
      this.RemoveRightChild(node, parent);
      this.sizes[parent]--;
      return node;
    }
    return -1;
  }
  /// <summary>
  /// Needs a non-empty tree. The root's size is lowered by the first RemoveFrom* call, which treats
  /// the root as its parent.
  /// </summary>
  private int RemoveNode(TKey key) {
    int rootNode = this.root;
    int comparison = this.CompareKeys(key, this.keys[rootNode]);
    int removed;
    if (comparison < 0) {
      if (this.left[rootNode] >= 0) {
        if ((removed = this.RemoveFromLeft(this.left[rootNode], rootNode, key)) >= 0) {
          this.RebalanceRoot();
          return removed;
        }
      }
    } else if (comparison > 0) {
      if (this.right[rootNode] >= 0) {
        if ((removed = this.RemoveFromRight(this.right[rootNode], rootNode, key)) >= 0) {
          this.RebalanceRoot();
          return removed;
        }
      }
    } else {
      // The key is at the root, which RemoveRoot frees and replaces.
      this.RemoveRoot();
      return rootNode;
    }
    return -1;
  }
  /// <summary>
  /// Walks down iteratively and returns the matching index, or -1 once it steps past a leaf.
  /// </summary>
  private int FindNode(int node, TKey key) {
    while (true) {
      if (node < 0) {
        return -1;
      }
      int comparison = this.CompareKeys(key, this.keys[node]);
      if (comparison < 0) {
        node = this.left[node];
      } else {
        if (comparison <= 0) {
          break;
        }
        node = this.right[node];
      }
    }
    return node;
  }
  /// <summary>
  /// Visits the whole subtree, node first, matching with ArrayMath.Same; values are not ordered, so
  /// the cost grows with the subtree size.
  /// </summary>
  internal bool ContainsValue(int node, TValue value) {
    if (node < 0) {
      return false;
    }
    if (ArrayMath<TValue>.Same(value, this.values[node])) {
      return true;
    }
    return this.ContainsValue(this.left[node], value) || this.ContainsValue(this.right[node], value);
  }
  /// <summary>
  /// Only called from the constructor or when the free chain is empty, so every new slot becomes
  /// free.
  /// </summary>
  private void EnsureCapacity(long minimum) {
    int newCapacity = ArrayUtil.Grow(this.capacity, MathUtil.Max(12L, minimum), 3, 2);
    if (newCapacity <= this.capacity) {
      return;
    }
    // All five arrays are resized together because one index addresses the same node in each.
    this.keys = ArrayUtil2<TKey>.Resize(this.keys, this.capacity, (long)newCapacity);
    this.values = ArrayUtil2<TValue>.Resize(this.values, this.capacity, (long)newCapacity);
    this.left = ArrayUtil2<int>.Resize(this.left, this.capacity, (long)newCapacity);
    this.right = ArrayUtil2<int>.Resize(this.right, this.capacity, (long)newCapacity);
    this.sizes = ArrayUtil2<int>.Resize(this.sizes, this.capacity, (long)newCapacity);
    // New slots are pushed from the top down, so the lowest new index ends at the head; growing
    // from 0 to 12 leaves freeHead 0, right[0] = 1, and so on up to right[11] = -1.
    for (int i = newCapacity - 1; i >= this.capacity; i--) {
      this.FreeNode(i);
    }
    // The capacity is updated after the loop, because the loop's lower bound is the old capacity.
    this.capacity = newCapacity;
  }
  /// <summary>
  /// node is parent's left slot and parent is grandparent's left child. It returns the existing
  /// index or -1 - the new index, like the root helpers.
  /// </summary>
  private int InsertLeftOfLeft(int node, int parent, int grandparent, TKey key) {
    if (node >= 0) {
      int comparison = this.CompareKeys(key, this.keys[node]);
      int result;
      if (comparison < 0) {
        result = this.InsertLeftOfLeft(this.left[node], node, parent, key);
      } else if (comparison > 0) {
        result = this.InsertRightOfLeft(this.right[node], node, parent, key);
      } else {
        result = node;
      }
      // A node was added below: this node's count rises, then parent is rebalanced under
      // grandparent. Rebalancing reads only the sizes below parent, which are already current;
      // parent's own count is raised by the caller after this returns.
      if (result < 0) {
        this.sizes[node]++;
        this.RebalanceLeftChild(parent, grandparent);
      }
      return result;
    }
    // An empty slot is reached: the new node is allocated and linked into parent's left slot.
    node = this.AllocateNode(key);
    this.left[parent] = node;
    return -1 - node;
  }
  private int InsertRightOfLeft(int node, int parent, int grandparent, TKey key) {
    if (node >= 0) {
      int comparison = this.CompareKeys(key, this.keys[node]);
      int result;
      if (comparison < 0) {
        result = this.InsertLeftOfRight(this.left[node], node, parent, key);
      } else if (comparison > 0) {
        result = this.InsertRightOfRight(this.right[node], node, parent, key);
      } else {
        result = node;
      }
      if (result < 0) {
        this.sizes[node]++;
        this.RebalanceLeftChild(parent, grandparent);
      }
      return result;
    }
    node = this.AllocateNode(key);
    this.right[parent] = node;
    // If parent had no left child it was a leaf, so parent and the new node bend left and then
    // right under grandparent. Rotating left at parent turns this into a straight left-left line.
    // Parent's size drops from 1 to 0 here, the caller's increment restores it to 1, and the new
    // node ends with 2.
    if (this.left[parent] < 0) {
      this.RotateLeftUnderLeft(parent, grandparent);
    }
    return -1 - node;
  }
  /// <summary>
  /// node is parent's left slot and parent is grandparent's right child.
  /// </summary>
  private int InsertLeftOfRight(int node, int parent, int grandparent, TKey key) {
    if (node >= 0) {
      int comparison = this.CompareKeys(key, this.keys[node]);
      int result;
      if (comparison < 0) {
        result = this.InsertLeftOfLeft(this.left[node], node, parent, key);
      } else if (comparison > 0) {
        result = this.InsertRightOfLeft(this.right[node], node, parent, key);
      } else {
        result = node;
      }
      if (result < 0) {
        this.sizes[node]++;
        this.RebalanceRightChild(parent, grandparent);
      }
      return result;
    }
    node = this.AllocateNode(key);
    this.left[parent] = node;
    // Mirror of the bend fix in InsertRightOfLeft: a lone left child under a right child is
    // rotated into a straight right-right line.
    if (this.right[parent] < 0) {
      this.RotateRightUnderRight(parent, grandparent);
    }
    return -1 - node;
  }
  /// <summary>
  /// node is parent's right slot and parent is grandparent's right child.
  /// </summary>
  private int InsertRightOfRight(int node, int parent, int grandparent, TKey key) {
    if (node >= 0) {
      int comparison = this.CompareKeys(key, this.keys[node]);
      int result;
      if (comparison < 0) {
        result = this.InsertLeftOfRight(this.left[node], node, parent, key);
      } else if (comparison > 0) {
        result = this.InsertRightOfRight(this.right[node], node, parent, key);
      } else {
        result = node;
      }
      if (result < 0) {
        this.sizes[node]++;
        this.RebalanceRightChild(parent, grandparent);
      }
      return result;
    }
    node = this.AllocateNode(key);
    this.right[parent] = node;
    return -1 - node;
  }
  /// <summary>
  /// node is the root's left child, so the root serves as grandparent for deeper levels.
  /// </summary>
  private int InsertLeftOfRoot(int node, TKey key) {
    if (node >= 0) {
      int comparison = this.CompareKeys(key, this.keys[node]);
      int result;
      if (comparison < 0) {
        result = this.InsertLeftOfLeft(this.left[node], node, this.root, key);
      } else if (comparison > 0) {
        result = this.InsertRightOfLeft(this.right[node], node, this.root, key);
      } else {
        result = node;
      }
      if (result < 0) {
        this.sizes[node]++;
        // The root's own count is raised afterwards by SetValue.
        this.RebalanceRoot();
      }
      return result;
    }
    node = this.AllocateNode(key);
    this.left[this.root] = node;
    return -1 - node;
  }
  private int InsertRightOfRoot(int node, TKey key) {
    if (node >= 0) {
      int comparison = this.CompareKeys(key, this.keys[node]);
      int result;
      if (comparison < 0) {
        result = this.InsertLeftOfRight(this.left[node], node, this.root, key);
      } else if (comparison > 0) {
        result = this.InsertRightOfRight(this.right[node], node, this.root, key);
      } else {
        result = node;
      }
      if (result < 0) {
        this.sizes[node]++;
        this.RebalanceRoot();
      }
      return result;
    }
    node = this.AllocateNode(key);
    this.right[this.root] = node;
    return -1 - node;
  }
  /// <summary>
  /// Pushes a slot onto the free chain. This overwrites right[node], so callers must read the
  /// children first.
  /// </summary>
  private void FreeNode(int node) {
    this.right[node] = this.freeHead;
    this.freeHead = node;
  }
  /// <summary>
  /// Unlinks and frees node, the left child of parent. With two children it rotates the larger
  /// child up, leaving node one level lower, and repeats until node has at most one child, which
  /// then takes its place.
  /// </summary>
  private void RemoveLeftChild(int node, int parent) {
    int leftChild = this.left[node];
    int rightChild = this.right[node];
    if (leftChild >= 0 && rightChild >= 0) {
      if (this.sizes[leftChild] < this.sizes[rightChild]) {
        // The child being lifted is lowered by one in advance, so the size it receives from the
        // rotation already excludes the node that will be removed below it.
        this.sizes[rightChild]--;
        this.RotateLeftUnderLeft(node, parent);
        // After the rotation node is rightChild's left child, so removal continues in that role.
        this.RemoveLeftChild(node, rightChild);
        this.RebalanceLeftChild(rightChild, parent);
        return;
      }
      this.sizes[leftChild]--;
      this.RotateRightUnderLeft(node, parent);
      // After the right rotation node is leftChild's right child.
      this.RemoveRightChild(node, leftChild);
      this.RebalanceLeftChild(leftChild, parent);
      return;
    }
    int replacement;
    if (leftChild < 0 && rightChild < 0) {
      replacement = -1;
    } else {
      replacement = leftChild < 0 ? rightChild : leftChild;
    }
    // A leaf is replaced by -1; otherwise its only child moves up into the parent's slot.
    this.left[parent] = replacement;
    this.FreeNode(node);
  }
  /// <summary>
  /// Mirror of RemoveLeftChild for a node in parent's right slot.
  /// </summary>
  private void RemoveRightChild(int node, int parent) {
    int leftChild = this.left[node];
    int rightChild = this.right[node];
    if (leftChild >= 0 && rightChild >= 0) {
      if (this.sizes[leftChild] < this.sizes[rightChild]) {
        this.sizes[rightChild]--;
        this.RotateLeftUnderRight(node, parent);
        this.RemoveLeftChild(node, rightChild);
        this.RebalanceRightChild(rightChild, parent);
        return;
      }
      this.sizes[leftChild]--;
      this.RotateRightUnderRight(node, parent);
      this.RemoveRightChild(node, leftChild);
      this.RebalanceRightChild(leftChild, parent);
      return;
    }
    int replacement;
    if (leftChild < 0 && rightChild < 0) {
      replacement = -1;
    } else {
      replacement = leftChild < 0 ? rightChild : leftChild;
    }
    this.right[parent] = replacement;
    this.FreeNode(node);
  }
  private void RemoveRoot() {
    int leftChild = this.left[this.root];
    int rightChild = this.right[this.root];
    if (leftChild >= 0 && rightChild >= 0) {
      if (this.sizes[leftChild] < this.sizes[rightChild]) {
        this.sizes[rightChild]--;
        this.RotateRootLeft();
        // After RotateRootLeft, left[rightChild] is the old root.
        this.RemoveLeftChild(this.left[rightChild], rightChild);
        this.RebalanceRoot();
        return;
      }
      this.sizes[leftChild]--;
      this.RotateRootRight();
      this.RemoveRightChild(this.right[leftChild], leftChild);
      this.RebalanceRoot();
      return;
    }
    int replacement;
    if (leftChild < 0 && rightChild < 0) {
      replacement = -1;
    } else {
      replacement = leftChild < 0 ? rightChild : leftChild;
    }
    // Both children were read into locals before FreeNode reuses right[root] as the free link.
    this.FreeNode(this.root);
    this.root = replacement;
  }
  /// <summary>
  /// Requires a right child. Sizes are updated first because UpdateSizesForLeftRotation reads the
  /// links as they were before the rotation.
  /// </summary>
  private void RotateLeftUnderLeft(int node, int parent) {
    this.UpdateSizesForLeftRotation(node);
    int pivot;
    int inner = this.left[pivot = this.right[node]];
    this.right[node] = inner;
    this.left[pivot] = node;
    // The lifted child takes node's place in the parent's left slot.
    this.left[parent] = pivot;
  }
  private void RotateRightUnderLeft(int node, int parent) {
    this.UpdateSizesForRightRotation(node);
    int pivot;
    int inner = this.right[pivot = this.left[node]];
    this.left[node] = inner;
    this.right[pivot] = node;
    this.left[parent] = pivot;
  }
  private void RotateLeftUnderRight(int node, int parent) {
    this.UpdateSizesForLeftRotation(node);
    int pivot;
    int inner = this.left[pivot = this.right[node]];
    this.right[node] = inner;
    this.left[pivot] = node;
    this.right[parent] = pivot;
  }
  private void RotateRightUnderRight(int node, int parent) {
    this.UpdateSizesForRightRotation(node);
    int pivot;
    int inner = this.right[pivot = this.left[node]];
    this.left[node] = inner;
    this.right[pivot] = node;
    this.right[parent] = pivot;
  }
  /// <summary>
  /// Same rotation at the top; the root field is updated instead of a parent slot.
  /// </summary>
  private void RotateRootLeft() {
    this.UpdateSizesForLeftRotation(this.root);
    int pivot;
    int inner = this.left[pivot = this.right[this.root]];
    this.right[this.root] = inner;
    this.left[pivot] = this.root;
    this.root = pivot;
  }
  private void RotateRootRight() {
    this.UpdateSizesForRightRotation(this.root);
    int pivot;
    int inner = this.right[pivot = this.left[this.root]];
    this.left[this.root] = inner;
    this.right[pivot] = this.root;
    this.root = pivot;
  }
  /// <summary>
  /// Example: node of size 5 with left size 1, and a right child of size 3 whose right child has
  /// size 1. node becomes 5 - 2 = 3 (itself, its left subtree and the moved inner subtree), and the
  /// right child becomes 3 + 2 = 5.
  /// </summary>
  private void UpdateSizesForLeftRotation(int node) {
    int leftChild = this.left[node];
    int rightChild = this.right[node];
    int rightRight = this.right[rightChild];
    int leftSize = leftChild < 0 ? 0 : this.sizes[leftChild];
    int rightRightSize = rightRight < 0 ? 0 : this.sizes[rightRight];
    this.sizes[node] -= rightRightSize + 1;
    this.sizes[rightChild] += leftSize + 1;
  }
  /// <summary>
  /// Mirror for a right rotation; requires a left child.
  /// </summary>
  private void UpdateSizesForRightRotation(int node) {
    int leftChild = this.left[node];
    int rightChild = this.right[node];
    int leftLeft = this.left[leftChild];
    int rightSize = rightChild < 0 ? 0 : this.sizes[rightChild];
    int leftLeftSize = leftLeft < 0 ? 0 : this.sizes[leftLeft];
    this.sizes[node] -= leftLeftSize + 1;
    this.sizes[leftChild] += rightSize + 1;
  }
  /// <summary>
  /// In-order recursion, so entries come out in ascending key order. It returns the index just past
  /// the last one written, which the recursive calls chain together.
  /// </summary>
  internal int CopyEntriesTo(MapEntry<TKey, TValue>[] array, int node, int index) {
    if (node >= 0) {
      index = this.CopyEntriesTo(array, this.left[node], index);
      array[index++] = new MapEntry<TKey, TValue>(this.keys[node], this.values[node]);
      index = this.CopyEntriesTo(array, this.right[node], index);
    }
    return index;
  }
  internal int CopyKeysTo(TKey[] array, int node, int index) {
    if (node >= 0) {
      index = this.CopyKeysTo(array, this.left[node], index);
      array[index++] = this.keys[node];
      index = this.CopyKeysTo(array, this.right[node], index);
    }
    return index;
  }
  internal int CopyValuesTo(TValue[] array, int node, int index) {
    if (node >= 0) {
      index = this.CopyValuesTo(array, this.left[node], index);
      array[index++] = this.values[node];
      index = this.CopyValuesTo(array, this.right[node], index);
    }
    return index;
  }
  #endregion
}
/// <summary>
/// Walks a tree in key order without recursion. The stack holds ancestors whose left subtree is
/// being visited, with a -1 sentinel at the bottom that ends the walk.
/// </summary>
internal sealed class TreeEnumerator<TKey, TValue> : EnumeratorBase<MapEntry<TKey, TValue>> {
  private int current;
  private TKey[] keys;
  private int[] left;
  private int next;
  private int[] right;
  /// <summary>
  /// Seeded with -1 in the constructor; popping the sentinel sets next below zero.
  /// </summary>
  private IDeque<int> stack;
  private TValue[] values;
  #region Properties
  public override MapEntry<TKey, TValue> Current {
    get {
      return new MapEntry<TKey, TValue>(this.keys[this.current], this.values[this.current]);
    }
  }
  #endregion

  #region Member functions
  /// <summary>
  /// Drops references to the map's arrays and the stack.
  /// </summary>
  protected override void Release() {
    this.keys = null;
    this.left = null;
    this.right = null;
    this.stack = null;
    this.values = null;
  }
  /// <summary>
  /// Example: root 2 with children 1 and 3. The constructor pushes 2 and sets next to 1. Calls then
  /// yield 1 (popping 2), 2 (moving to 3), and 3 (popping -1), and the next call returns false.
  /// </summary>
  protected override bool MoveNext() {
    if (this.next < 0) {
      return false;
    }
    this.current = this.next;
    int child;
    // With a right subtree, the next node is that subtree's leftmost node, and the nodes passed on
    // the way are pushed.
    if ((child = this.right[this.next]) >= 0) {
      this.next = child;
      while ((child = this.left[this.next]) >= 0) {
        this.stack.StackPush(this.next);
        this.next = child;
      }
    } else {
      // With no right subtree, the next node is the nearest ancestor still waiting, or the
      // sentinel.
      this.next = this.stack.StackPop();
    }
    return true;
  }
  #endregion

  #region Constructors and finalizers
  /// <summary>
  /// Keeps the arrays it is given, then descends the left spine from root so next starts at the
  /// smallest key.
  /// </summary>
  internal TreeEnumerator(int root, int[] left, int[] right, TKey[] keys, TValue[] values) {
    this.left = left;
    this.right = right;
    this.keys = keys;
    this.values = values;
    this.stack = new Deque<int>(12);
    this.stack.StackPush(-1);
    this.current = -1;
    if ((this.next = root) >= 0) {
      int child;
      while ((child = left[this.next]) >= 0) {
        this.stack.StackPush(this.next);
        this.next = child;
      }
    }
  }
  #endregion
}
/// <summary>
/// A view over the map's keys with no storage of its own; every member reads the map directly.
/// </summary>
internal sealed class KeyCollection<TKey, TValue> : CollectionView<TKey> {
  #region Properties
  public override int Count {
    get {
      return this.map.Count;
    }
  }
  #endregion

  #region Fields
  private readonly RankedTreeMap<TKey, TValue> map;
  #endregion

  #region Member functions
  public override bool Contains(TKey key) {
    return this.map.ContainsKey(key);
  }
  public override System.Collections.Generic.IEnumerator<TKey> GetEnumerator() {
    // The root and arrays are read when this is called, not when the view was made, so the view
    // follows later growth of the map.
    return new OrderedTreeEnumerator<TKey>(this.map.root, this.map.left, this.map.right, this.map.keys);
  }
  public override TKey[] CopyTo(TKey[] array, int index = 0) {
    // Keys are copied in ascending order starting at index.
    this.map.CopyKeysTo(array, this.map.root, index);
    return array;
  }
  #endregion

  #region Constructors and finalizers
  internal KeyCollection(RankedTreeMap<TKey, TValue> map) {
    this.map = map;
  }
  #endregion
}
/// <summary>
/// A view over the map's values. Contains scans every node, because values are not ordered.
/// </summary>
internal sealed class ValueCollection<TKey, TValue> : CollectionView<TValue> {
  #region Properties
  public override int Count {
    get {
      return this.map.Count;
    }
  }
  #endregion

  #region Fields
  private readonly RankedTreeMap<TKey, TValue> map;
  #endregion

  #region Member functions
  public override bool Contains(TValue value) {
    return this.map.ContainsValue(this.map.root, value);
  }
  public override System.Collections.Generic.IEnumerator<TValue> GetEnumerator() {
    return new OrderedTreeEnumerator<TValue>(this.map.root, this.map.left, this.map.right, this.map.values);
  }
  public override TValue[] CopyTo(TValue[] array, int index = 0) {
    this.map.CopyValuesTo(array, this.map.root, index);
    return array;
  }
  #endregion

  #region Constructors and finalizers
  internal ValueCollection(RankedTreeMap<TKey, TValue> map) {
    this.map = map;
  }
  #endregion
}
