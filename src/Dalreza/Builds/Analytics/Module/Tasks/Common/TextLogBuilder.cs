/*
 * Lets callers fill the pieces of a source string, one value at a time, in a chain of calls on one
 * builder object. Each append asks the inherited AdvanceToDelimiter whether it may proceed and
 * writes to Buffer only on true; when it returns false the value is dropped but the chain carries
 * on. The LevelN classes form a ladder: each LevelN method returns `this` typed as LevelN-1. That
 * hides the method just called, so a chain can only step down levels and ends with a Render call
 * that returns the text from TakeResult. LogStringWriter keeps one type for any number of appends
 * and yields its text from ToString.
 */
global using Dalreza.Builds.Analytics.Module.Tasks.Common;
using System;
using System.Linq;

namespace Dalreza.Builds.Analytics.Module.Tasks.Common
{
    partial class TextLogBuilder : TextBuilder
    {
        /// <summary>
        /// The source string goes straight to the base TextBuilder; this level adds no state of its
        /// own.
        /// </summary>
        public TextLogBuilder(string source) : base(source) { }

        
        /// <summary>
        /// Render is the last step of every level chain: it appends the value, if the delimiter
        /// step allows it, and then always returns TakeResult, so the string comes back even when
        /// nothing was appended. This is the only level with a bool overload.
        /// </summary>
        public string Render(bool value)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value); }
            return TakeResult();
        }
        
        
        /// <summary>
        /// Writes the character count times, so the default writes it once.
        /// </summary>
        public string Render(char value, int count = 1)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, count); }
            return TakeResult();
        }
        
        public string Render(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return TakeResult();
        }
        
        public string Render(double value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return TakeResult();
        }
        
        public string Render(Object value)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value); }
            return TakeResult();
        }
        
        /// <summary>
        /// A null escaper writes the string unchanged; otherwise only the result of escaper.Escape
        /// is written, never the raw value.
        /// </summary>
        public string Render(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return TakeResult();
        }
    }
    
    partial class TextLogBuilderLevel2 : TextLogBuilder
    {
        /// <summary>
        /// The static return type of TextLogBuilder on every Append here means that after one
        /// Append only Render and the base members stay visible.
        /// </summary>
        public TextLogBuilderLevel2(string source) : base(source) { }
        
        
        /// <summary>
        /// The same object is returned, only narrowed in type; the caller keeps writing into the
        /// same Buffer.
        /// </summary>
        public TextLogBuilder Append(char value, int count = 1)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, count); }
            return this;
        }
        
        public TextLogBuilder Append(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilder Append(double value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilder Append(Object value)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value); }
            return this;
        }
        
        public TextLogBuilder Append(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return this;
        }
    }
    partial class TextLogBuilderLevel3 : TextLogBuilderLevel2
    {
        /// <summary>
        /// Methods here return TextLogBuilderLevel2, so after AppendValue the chain can still call
        /// Append or Render but not AppendValue again.
        /// </summary>
        public TextLogBuilderLevel3(string source) : base(source) { }
        
        
        public TextLogBuilderLevel2 AppendValue(char value, int count = 1)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, count); }
            return this;
        }
        
        public TextLogBuilderLevel2 AppendValue(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel2 AppendValue(double value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel2 AppendValue(Object value)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value); }
            return this;
        }
        
        public TextLogBuilderLevel2 AppendValue(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return this;
        }
    }
    partial class TextLogBuilderLevel4 : TextLogBuilderLevel3
    {
        /// <summary>
        /// AppendItem returns TextLogBuilderLevel3, one rung down; the inherited lower-level
        /// methods stay callable, so a chain may skip levels.
        /// </summary>
        public TextLogBuilderLevel4(string source) : base(source) { }
        
        
        public TextLogBuilderLevel3 AppendItem(char value, int count = 1)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, count); }
            return this;
        }
        
        public TextLogBuilderLevel3 AppendItem(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel3 AppendItem(double value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel3 AppendItem(Object value)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value); }
            return this;
        }
        
        public TextLogBuilderLevel3 AppendItem(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return this;
        }
    }
    partial class TextLogBuilderLevel5 : TextLogBuilderLevel4
    {
        /// <summary>
        /// This level has no Object overload, so an arbitrary object cannot be passed to
        /// AppendPart; such a value must wait for a lower level or be turned into a string first.
        /// </summary>
        public TextLogBuilderLevel5(string source) : base(source) { }
        
        
        public TextLogBuilderLevel4 AppendPart(char value, int count = 1)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, count); }
            return this;
        }
        
        public TextLogBuilderLevel4 AppendPart(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel4 AppendPart(double value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        
        /// <summary>
        /// As in the other levels, a null escaper keeps the value as is.
        /// </summary>
        public TextLogBuilderLevel4 AppendPart(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return this;
        }
    }
    partial class TextLogBuilderLevel6 : TextLogBuilderLevel5
    {
        /// <summary>
        /// Only long, double and string are accepted at this level; char and object values must be
        /// placed at a lower level.
        /// </summary>
        public TextLogBuilderLevel6(string source) : base(source) { }
        
        
        public TextLogBuilderLevel5 AppendField(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel5 AppendField(double value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        public TextLogBuilderLevel5 AppendField(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return this;
        }
    }
    partial class TextLogBuilderLevel7 : TextLogBuilderLevel6
    {
        /// <summary>
        /// From this level up, only long values are accepted.
        /// </summary>
        public TextLogBuilderLevel7(string source) : base(source) { }
        
        public TextLogBuilderLevel6 AppendSegment(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
    }
    partial class TextLogBuilderLevel8 : TextLogBuilderLevel7
    {
        /// <summary>
        /// AppendChunk narrows to TextLogBuilderLevel7; a Level8 object can still call
        /// AppendSegment and every lower method.
        /// </summary>
        public TextLogBuilderLevel8(string source) : base(source) { }
        
        public TextLogBuilderLevel7 AppendChunk(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
    }
    sealed partial class TextLogBuilderLevel9 : TextLogBuilderLevel8
    {
        /// <summary>
        /// The class is sealed and sits at the top of the ladder. Example: new
        /// TextLogBuilderLevel9(s).AppendTail(1).AppendChunk(2).AppendSegment(3).AppendField(4).AppendPart(5).AppendItem(6).AppendValue(7).Append(8).Render(9)
        /// steps from Level9 down to a string in nine calls, each on the same instance.
        /// </summary>
        public TextLogBuilderLevel9(string source) : base(source) { }
        
        public TextLogBuilderLevel8 AppendTail(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
    }
    
    /// <summary>
    /// Unlike the ladder, each AppendText returns LogStringWriter, so it places any number of char,
    /// long or string values in any order.
    /// </summary>
    sealed class LogStringWriter : TextBuilder
    {
        public LogStringWriter(string source) : base(source) { }
        
        /// <summary>
        /// The count repeats the character, and the default is one.
        /// </summary>
        public LogStringWriter AppendText(char value, int count = 1)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, count); }
            return this;
        }
        
        public LogStringWriter AppendText(long value, NumberStyle style = NumberStyle.Default)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(value, style); }
            return this;
        }
        
        /// <summary>
        /// When the escaper is given, its Escape output is written instead of the raw value.
        /// </summary>
        public LogStringWriter AppendText(string value, TextEscaper escaper = null)
        {
            if (AdvanceToDelimiter()) { Buffer.Append(escaper == null ? value : (escaper.Escape(value))); }
            return this;
        }
        
        /// <summary>
        /// ToString hands back the same TakeResult text that Render returns on the ladder.
        /// </summary>
        public override string ToString()
        {
            return TakeResult();
        }
    }
}
