using System.Collections.Generic;

internal sealed partial class VisualCache
{
    private static readonly LogChannel log;

    /// <summary>The channel that failed loads are reported to.</summary>
    public static LogChannel Log => log;

    /// <summary>Runs the load tasks; stopped and disposed on release.</summary>
    private IContext loader;

    private SpriteAtlas atlas;

    private ImagePool imagePool;

    /// <summary>The group whose index buffer lists, per cache item, the quads of its sprites.</summary>
    private IRenderGroup indexMesh;

    private KeySlots keys;

    private TaskItemResult<BufferSet>[] loadTasks;

    /// <summary>Indices of items whose load task is running.</summary>
    private Deque<int> loadQueue;

    /// <summary>Per sprite id, the cache item that owns it.</summary>
    private int[] keyIndex;

    private IComparableKey[][] keyData;

    private int[][] spriteOrders;

    /// <summary>Per item, the first and end index of its quads in the index buffer.</summary>
    private Point[] ranges;

    private Rect[] bounds;

    /// <summary>Per update frame, the count of removals queued when it was prepared.</summary>
    private Deque<int> frameQueue;

    private Deque<IComparableKey> removals;

    private RenderContext next;

    private IGridCell texture;

    /// <summary>Places each item's quads in a contiguous run of the index buffer.</summary>
    private RangeMap allocator;

    private IElementNode device;

    /// <summary>The cache items by key: a key holds an item index until it is removed or its slot is released.</summary>
    private sealed class KeySlots
    {
        private readonly Dictionary<IComparableKey, int> indices = new Dictionary<IComparableKey, int>();

        private readonly IComparableKey[] owners;

        private readonly Stack<int> free = new Stack<int>();

        public KeySlots(int capacity)
        {
            owners = new IComparableKey[capacity];
            for (int i = capacity - 1; i >= 0; i--)
            {
                free.Push(i);
            }
        }

        /// <summary>Frees the item index and forgets the key that held it.</summary>
        public void Release(int index)
        {
            IComparableKey key = owners[index];
            if (key == null)
            {
                return;
            }
            owners[index] = null;
            indices.Remove(key);
            free.Push(index);
        }

        public bool Remove(IComparableKey key)
        {
            int index;
            if (!indices.TryGetValue(key, out index))
            {
                return false;
            }
            Release(index);
            return true;
        }
    }

    /// <summary>
    /// Sprite images in cells of a fixed size, in the order of the atlas texture; each sprite is drawn
    /// as one quad of four vertices.
    /// </summary>
    private sealed class SpriteAtlas : DisposableBase
    {
        private readonly int cellSize;

        private int[] pixels;

        public SpriteAtlas(int spriteCount, int cellSize) : base(false)
        {
            this.cellSize = cellSize;
            pixels = new int[spriteCount * cellSize * cellSize];
        }

        /// <summary>The first of the sprite's four quad vertices.</summary>
        public int GetVertex(int sprite) => sprite * 4;

        /// <summary>
        /// Copies count pixels of the image (all when -1), starting at start, into the sprite's cell; rows
        /// wider than the cell are clipped.
        /// </summary>
        public void Write(int sprite, int[] image, int width, int height, int start, int count)
        {
            if (count < 0)
            {
                count = width * height - start;
            }
            int cell = sprite * cellSize * cellSize;
            for (int i = start; i < start + count; i++)
            {
                int x = i % width;
                int y = i / width;
                if (x < cellSize && y < cellSize)
                {
                    pixels[cell + y * cellSize + x] = image[i];
                }
            }
        }

        protected override void ReleaseResources()
        {
            pixels = null;
            base.ReleaseResources();
        }
    }

    /// <summary>Pixel arrays handed back after upload, kept by length for later loads.</summary>
    private sealed class ImagePool : DisposableBase
    {
        private Dictionary<int, Stack<int[]>> images = new Dictionary<int, Stack<int[]>>();

        public ImagePool() : base(false)
        {
        }

        public void Release(int[] image)
        {
            Stack<int[]> stack;
            if (!images.TryGetValue(image.Length, out stack))
            {
                images[image.Length] = stack = new Stack<int[]>();
            }
            stack.Push(image);
        }

        protected override void ReleaseResources()
        {
            images = null;
            base.ReleaseResources();
        }
    }
}
