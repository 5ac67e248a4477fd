using System;

/// <summary>
/// Hash table with open addressing that uses an integer as the key and an integer as the value.
/// </summary>
internal sealed partial class IntHashTable
{
    /// <summary>
    /// Slots hold the caller's key plus one, so 0 marks an empty slot; a key of -1 is stored as 0
    /// and reads as empty.
    /// </summary>
    public int[] Keys;
    public int[] Values;
    /// <summary>
    /// Number of entries after which the next insert grows the table; the table size is the
    /// smallest prime at least twice this.
    /// </summary>
    private int capacity;
    private int count;
    /// <summary>
    /// Set when count reaches capacity; the growth happens at the start of the next Put or Touch,
    /// not during the insert that filled it.
    /// </summary>
    private bool resize;
    int size;


    public int Count
    {
        get
        {
            return count;
        }
    }

    /// <summary>
    /// Creates a hash table that uses a integer as a key and a value of integer for the value.
    /// </summary>
    /// <param name="capacity">initial capacity, however it may resize.</param>
    public IntHashTable(int capacity = 0)
    {
        // The table is at least twice the capacity, so the load factor stays at or under 50 %
        this.capacity = MathUtil.Max(256, capacity);
        // With the minimum capacity of 256 the table starts at the first prime at or above 512.
        this.size = HashtableSize(this.capacity);
        
        Keys = new int[this.size];
        Values = new int[this.size];
    }

    public void Clear()
    {
        ArrayUtil.Fill(Keys, 0, -1);
        count = 0;
    }

    public void AddAll(IntHashTable other)
    {
        for (int i = 0, length = other.Keys.Length; i < length; i++)
        {
            if (other.Keys[i] == 0)
                continue;
            // Stored keys carry a +1 offset, so it is removed here before Put adds it back.
            int index = other.Keys[i] - 1;
            Put(index, other.Values[i]);
        }
    }

    /// <summary>
    /// Get value associated with this key, if it does not exists
    /// return default parameter
    /// </summary>
    /// <param name="key">the key</param>
    /// <param name="defaultValue">default value is returned if the key does not
    /// exist</param>
    /// <returns>Returns value associated with the key</returns>
    [HotPath]
    public int Get(int key, int defaultValue = 0)
    {
        // Shift past 0, which marks an empty slot.
        key = key + 1;
        // The multiply can overflow and go negative, so the remainder may be negative and is moved
        // into range below.
        int hash = (key * 397 ^ key) % size;
        if (hash < 0)
        {
            hash += size;
        }

        // Linear probing; the loop ends only at an empty slot or a match, so at least one slot
        // must stay 0.
        while (true)
        {
            int fkey = Keys[hash];
            if (fkey == 0)
            {
                break;
            }
            else if (fkey == key)
            {
                return Values[hash];
            }

            if (++hash == size)
            {
                hash = 0;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Finds the slot that holds a key
    /// </summary>
    /// <param name="key">the key</param>
    /// <returns>returns the index of where the key is at, or -1 if the key does not exist</returns>
    [HotPath]
    public int IndexOf(int key)
    {
        key = key + 1;
        int hash = (key * 397 ^ key) % size;
        if (hash < 0)
        {
            hash += size;
        }

        while (true)
        {
            int fkey = Keys[hash];
            if (fkey == 0)
            {
                break;
            }
            else if (fkey == key)
            {
                return hash;
            }

            if (++hash == size)
            {
                hash = 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Set a new value
    /// </summary>
    /// <param name="key">the key</param>
    /// <param name="value">the new value</param>
    /// <returns>returns the index of where the key is at</returns>
    public int Put(int key, int value)
    {
        // Growing before the probe keeps the returned index valid in the table the entry lands in.
        if (resize == true)
        {
            resize = false;
            RedoHashtable();
        }

        key = key + 1;
        int hash = (key * 397 ^ key) % size;
        if (hash < 0)
        {
            hash += size;
        }
        while (true)
        {
            int fkey = Keys[hash];
            if (fkey == 0)
            {
                Keys[hash] = key;
                this.Values[hash] = value;
                // Reaching capacity only raises the flag; this insert still goes into the current
                // array.
                if (++count == capacity)
                    resize = true;

                return hash;
            }
            else if (fkey == key)
            {
                this.Values[hash] = value;
                return hash;
            }

            if (++hash == size)
            {
                hash = 0;
            }
        }
    }

    /// <summary>
    /// If the key does not exist, then the default value is set.
    /// </summary>
    /// <param name="key">the key</param>
    /// <param name="defaultValue">the default value, if key does not exist already</param>
    /// <returns>returns the index of where the key is at</returns>
    public int Touch(int key, int defaultValue = 0)
    {
        if (resize == true)
        {
            resize = false;
            RedoHashtable();
        }

        key = key + 1;
        int hash = (key * 397 ^ key) % size;
        if (hash < 0)
        {
            hash += size;
        }
        while (true)
        {
            int fkey = Keys[hash];
            if (fkey == 0)
            {
                Keys[hash] = key;
                Values[hash] = defaultValue;

                // Same deferred growth as in Put; an existing key keeps its value and does not
                // count.
                if (++count == capacity)
                    resize = true;

                return hash;
            }
            else if (fkey == key)
            {
                return hash;
            }

            if (++hash == size)
            {
                hash = 0;
            }
        }
    }

    /// <summary>
    /// Finds the hash table size for a capacity: the smallest prime that is
    /// at least twice the capacity.
    /// </summary>
    /// <param name="cap">the capacity</param>
    /// <returns>the size for the hash table</returns>
    static int HashtableSize(int cap)
    {
        // Doubled in 64 bits and clamped to int.MaxValue, so a large capacity cannot overflow.
        cap = (int)MathUtil.Min(int.MaxValue, cap * 2L);

        // Steps up to the next prime; for a capacity of 300, 600 becomes 601.
        while (cap < int.MaxValue && !MathUtil.IsPrime(cap))
        {
            cap++;
        }

        return cap;
    }

    /// <summary>
    /// Resize and redo the hash table.
    /// </summary>
    void RedoHashtable()
    {
        // Keys are already offset by one, so rehashing uses them as stored, with no +1.
        capacity = ArrayUtil.Grow(capacity, capacity + 256L, 5, 4);
        var size = HashtableSize(capacity);

        int[] newBuckets = new int[size], newValues = new int[size];
        for (int i = 0; i < Keys.Length; ++i)
        {
            int fkey = Keys[i];
            if (fkey != 0)
            {
                int fvalue = Values[i];
                // Must match the hash used by Get and Put, or moved entries become unreachable.
                int j = (fkey * 397 ^ fkey) % size;
                if(j < 0)
                {
                    j += size;
                }
                
                while (true)
                {
                    if (newBuckets[j] == 0)
                    {
                        newBuckets[j] = fkey;
                        newValues[j] = fvalue;
                        break;
                    }
                    else if (++j == size)
                    {
                        j = 0;
                    }
                }
            }
        }

        Keys = newBuckets;
        Values = newValues;
        // Set only after both arrays are swapped in, so size always matches Keys.Length.
        this.size = size;
    }

}

/// <summary>
/// Hash table with open addressing that uses a Int64 as a key and a value of Int32 for the value
/// </summary>
internal sealed class LongIntHashTable
{
    /// <summary>
    /// Same scheme as IntHashTable: keys are stored plus one and 0 marks an empty slot.
    /// </summary>
    public long[] Keys;
    public int[] Values;
    private int capacity;
    private int count;
    private bool resize;
    int size;

    /// <summary>
    /// Creates a hash table that uses a Int64 as the key and a Int32 as the value.
    /// </summary>
    /// <param name="capacity">initial capacity, however it may resize.</param>
    public LongIntHashTable(int capacity = 0)
    {
        // The table is at least twice the capacity, so the load factor stays at or under 50 %
        this.capacity = MathUtil.Max(256, capacity);
        this.size = HashtableSize(this.capacity);
        
        Keys = new long[size];
        Values = new int[size];
    }

    public void Clear()
    {
        ArrayUtil.Fill(Keys, 0, -1);
        count = 0;
    }

    /// <summary>
    /// Get value associated with this key, if it does not exists
    /// return default parameter
    /// </summary>
    /// <param name="key">the key</param>
    /// <param name="defaultValue">default value is returned if the key does not
    /// exist</param>
    /// <returns>Returns value associated with the key</returns>
    [HotPath]
    public int Get(long key, int defaultValue = 0)
    {
        key = key + 1;
        // Computed in 64 bits, then reduced modulo the prime size; a negative remainder is moved
        // into range below.
        int hash = (int)((key * 397 ^ key) % size);
        if (hash < 0)
        {
            hash += size;
        }

        while (true)
        {
            long fkey = Keys[hash];
            if (fkey == 0)
            {
                break;
            }
            else if (fkey == key)
            {
                return Values[hash];
            }

            if (++hash == size)
            {
                hash = 0;
            }
        }
        return defaultValue;
    }

    /// <summary>
    /// Set a new value
    /// </summary>
    /// <param name="key">the key</param>
    /// <param name="value">the new value</param>
    /// <returns>returns the index of where the key is at</returns>
    public int Put(long key, int value)
    {
        if (resize == true)
        {
            resize = false;
            RedoHashtable();
        }

        key = key + 1;
        int hash = (int)((key * 397 ^ key) % size);
        if (hash < 0)
        {
            hash += size;
        }
        while (true)
        {
            long fkey = Keys[hash];
            if (fkey == 0)
            {
                Keys[hash] = key;
                this.Values[hash] = value;
                // Growth is deferred to the next Put, as in IntHashTable.
                if (++count == capacity)
                    resize = true;

                return hash;
            }
            else if (fkey == key)
            {
                this.Values[hash] = value;
                return hash;
            }

            if (++hash == size)
            {
                hash = 0;
            }
        }
    }

    /// <summary>
    /// Finds the hash table size for a capacity: the smallest prime that is
    /// at least twice the capacity.
    /// </summary>
    /// <param name="cap">the capacity</param>
    /// <returns>the size for the hash table</returns>
    static int HashtableSize(int cap)
    {
        cap = (int)MathUtil.Min(int.MaxValue, cap * 2L);

        while (cap < int.MaxValue && !MathUtil.IsPrime(cap))
        {
            cap++;
        }

        return cap;
    }

    /// <summary>
    /// Resize and redo the hash table.
    /// </summary>
    void RedoHashtable()
    {
        capacity = ArrayUtil.Grow(capacity, capacity + 256L, 5, 4);
        var size = HashtableSize(capacity);

        long[] newBuckets = new long[size];
        int[] newValues = new int[size];
        for (int i = 0; i < Keys.Length; ++i)
        {
            long fkey = Keys[i];
            if (fkey != 0)
            {
                int fvalue = Values[i];
                // Must match the hash in Get and Put for keys already offset by one.
                int j = (int)((fkey * 397 ^ fkey) % size);
                if(j < 0)
                {
                    j += size;
                }
                
                while (true)
                {
                    if (newBuckets[j] == 0)
                    {
                        newBuckets[j] = fkey;
                        newValues[j] = fvalue;
                        break;
                    }
                    else if (++j == size)
                    {
                        j = 0;
                    }
                }
            }
        }

        Keys = newBuckets;
        Values = newValues;
        this.size = size;
    }
}
