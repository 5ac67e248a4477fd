/*
 * Appends characters, numbers, objects or optionally escaped strings to a CharArrayBuilder,
 * writing only when the base AdvanceToDelimiter returns true; Build calls AppendRemaining and then
 * returns that same buffer.
 */
using System;

#nullable enable
internal sealed class FluentWriter : TextBuilder
{
    public FluentWriter AppendChar(
      char value,
      int repeatCount = 1)
    {
      if (this.AdvanceToDelimiter())
        this.Buffer.Append(value, repeatCount);
      // Returns this even when nothing was written, so a chain keeps going.
      return this;
    }

    public FluentWriter AppendNumber(long value, NumberStyle format = NumberStyle.Undefined)
    {
      if (this.AdvanceToDelimiter())
        this.Buffer.Append(value, format);
      return this;
    }

    public FluentWriter AppendObject(object value)
    {
      if (this.AdvanceToDelimiter())
        this.Buffer.Append(value);
      return this;
    }

    public FluentWriter AppendString(string value, TextEscaper? formatter = null)
    {
      if (this.AdvanceToDelimiter())
        this.Buffer.Append(formatter == null ? value : formatter.Escape(value));
      return this;
    }

    public CharArrayBuilder Build()
    {
      this.AppendRemaining();
      return this.Buffer;
    }

    internal FluentWriter(string name, CharArrayBuilder target)
      : base(name, target)
    {
    }
}
