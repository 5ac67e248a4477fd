/// <summary>
/// Filters input operands for a rectangular region and buffers them in a deque, which Dequeue
/// drains in arrival order. Slot and register operands are tested against bounds and limitBounds to
/// track whether the pointer is inside. Crossing inwards queues the first operand plus press
/// operands for each held button and key. Crossing outwards queues the matching release operands
/// and then the second operand. Pressed and Released stages update the held-state arrays whether or
/// not the operand itself was queued.
/// </summary>
internal sealed class InputQueue
{
    /// <summary>
    /// Offset subtracted from each queued position, and the first hit-test rectangle; it starts as
    /// Rect.Empty, so no positional operand counts as inside until Bounds is set.
    /// </summary>
    private Rect bounds;
    private readonly bool[] buttonStates;
    /// <summary>
    /// Second hit-test rectangle; Infinite by default, so only bounds limits the inside test until
    /// LimitBounds is set.
    /// </summary>
    private Rect limitBounds;
    private readonly IDeque<ShaderOperand> queue;
    /// <summary>
    /// Whether the last positional operand fell inside both rectangles; a change in it triggers the
    /// synthesized entry or exit operands.
    /// </summary>
    private bool inside;
    private readonly bool[] keyStates;
    private Size2 lastPosition;

    public Rect Bounds
    {
        set { this.bounds = value; }
    }

    public Rect LimitBounds
    {
        set { this.limitBounds = value; }
    }

    public InputQueue()
    {
        this.bounds = Rect.Empty;
        this.lastPosition = Size2.Zero;
        this.limitBounds = Rect.Infinite;
        this.buttonStates = new bool[3];
        this.keyStates = new bool[98];
        this.queue = new Deque<ShaderOperand>(12);
    }

    public ShaderOperand Dequeue()
    {
        if (this.queue.Length == 0)
        {
            return ShaderOperand.Default;
        }

        return this.queue.RemoveFirst();
    }

    public void QueueFiltered(ShaderOperand input)
    {
        // The hit tests below use the unshifted input.Position, while queued copies use
        // localInput: with bounds at left 100 and top 50, an input at (130, 70) is queued at (30,
        // 20).
        ShaderOperand localInput = input.Offset(-this.bounds.Left, -this.bounds.Top);
        if (!input.IsSlotOperand && !input.IsRegisterOperand)
        {
            this.queue.AddLast(localInput);
            return;
        }

        // While dragging, the operand is queued even outside the rectangles, and inside is left
        // unchanged.
        if ((input.Flags & CodeFlags.Dragging) != 0)
        {
            this.queue.AddLast(localInput);
        }
        else if (this.bounds.Contains(input.Position) && this.limitBounds.Contains(input.Position))
        {
            this.lastPosition = localInput.Position;
            if (this.inside)
            {
                this.queue.AddLast(localInput);
            }
            else
            {
                this.inside = true;
                this.queue.AddLast(ShaderOperand.CreateWithFirst(this.lastPosition));
                for (int x = 0; x < this.buttonStates.Length; x++)
                {
                    if (this.buttonStates[x])
                    {
                        this.queue.AddLast(ShaderOperand.CreateSlotAlt((SearchDirection) x,
                            this.lastPosition, 0));
                    }
                }

                for (int y = 0; y < this.keyStates.Length; y++)
                {
                    if (this.keyStates[y])
                    {
                        this.queue.AddLast(ShaderOperand.CreateRegisterAlt((KeyCode) y,
                            this.lastPosition, 0));
                    }
                }

                // An Entered-stage trigger is not queued a second time, because the synthesized
                // first operand already stands for it.
                if (localInput.Stage != ProcessingStage.Entered)
                {
                    this.queue.AddLast(localInput);
                }
            }
        }
        else if (this.inside)
        {
            // The operand that left the region is not queued itself; releases for held inputs are
            // queued before the second operand.
            this.inside = false;
            for (int z = 0; z < this.buttonStates.Length; z++)
            {
                if (this.buttonStates[z])
                {
                    this.queue.AddLast(ShaderOperand.CreateSlotWide((SearchDirection) z,
                        this.lastPosition, 0));
                }
            }

            for (int aa = 0; aa < this.keyStates.Length; aa++)
            {
                if (this.keyStates[aa])
                {
                    this.queue.AddLast(ShaderOperand.CreateRegisterWide((KeyCode) aa,
                        this.lastPosition, 0));
                }
            }
            
            this.queue.AddLast(ShaderOperand.CreateWithSecond(this.lastPosition));
        }

        switch (input.Stage)
        {
            case ProcessingStage.Moved:
            case ProcessingStage.Scrolled:
            case ProcessingStage.Typed:
                // Moves, scrolls and typed text were queued above if at all; they hold no state.
                return;

            case ProcessingStage.Pressed:
            case ProcessingStage.Released:
                break;

            default:
                return;
        }

        // State is updated for operands outside the region too, so a button pressed or released
        // elsewhere is reported correctly on the next entry.
        if (input.Slot != SearchDirection.None)
        {
            this.buttonStates[(int) input.Slot] = input.Stage == ProcessingStage.Pressed;
        }

        if (input.Register != KeyCode.None)
        {
            this.keyStates[(int) input.Register] = input.Stage == ProcessingStage.Pressed;
        }
    }
}
