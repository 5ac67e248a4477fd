using System;

namespace Dalreza.Builds.Analytics.Module.Tasks.Common
{
    // The names callers use for the fill steps; each forwards to the step its level declares.
    partial class TextLogBuilder
    {
        public string Append(bool value) => Render(value);
        public string Append(char value, int count = 1) => Render(value, count);
        public string Append(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Append(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Append(object value) => Render(value);
        public string Append(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string append_last(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string append_last(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string AppendLast(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string AppendLast(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string AppendLast(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string AppendNumber(bool value) => Render(value);
        public string AppendNumber(char value, int count = 1) => Render(value, count);
        public string AppendNumber(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string AppendNumber(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string AppendNumber(object value) => Render(value);
        public string AppendNumber(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Arg(bool value) => Render(value);
        public string Arg(char value, int count = 1) => Render(value, count);
        public string Arg(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Arg(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Arg(object value) => Render(value);
        public string Arg(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Arg1(bool value) => Render(value);
        public string Arg1(char value, int count = 1) => Render(value, count);
        public string Arg1(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Arg1(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Arg1(object value) => Render(value);
        public string Arg1(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Arg6(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Arg6(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string ArgLast(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string ArgLast(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Argument(object value) => Render(value);
        public string End(bool value) => Render(value);
        public string End(char value, int count = 1) => Render(value, count);
        public string End(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string End(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string End(object value) => Render(value);
        public string End(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Fill(bool value) => Render(value);
        public string Fill(char value, int count = 1) => Render(value, count);
        public string Fill(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Fill(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Fill(object value) => Render(value);
        public string Fill(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Fill1(bool value) => Render(value);
        public string Fill1(char value, int count = 1) => Render(value, count);
        public string Fill1(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Fill1(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Fill1(object value) => Render(value);
        public string Fill1(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string FillLast(bool value) => Render(value);
        public string FillLast(char value, int count = 1) => Render(value, count);
        public string FillLast(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string FillLast(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string FillLast(object value) => Render(value);
        public string FillLast(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Finish(bool value) => Render(value);
        public string Finish(char value, int count = 1) => Render(value, count);
        public string Finish(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Finish(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Finish(object value) => Render(value);
        public string Finish(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string FinishWith(object value) => Render(value);
        public string FinishWith(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Format(bool value) => Render(value);
        public string Format(char value, int count = 1) => Render(value, count);
        public string Format(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Format(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Format(object value) => Render(value);
        public string Format(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string FormatLast(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Fourth(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Fourth(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Insert(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Insert(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string LastArg(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string LastArg(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string LastArg(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string njh(bool value) => Render(value);
        public string njh(char value, int count = 1) => Render(value, count);
        public string njh(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string njh(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string njh(object value) => Render(value);
        public string njh(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string PutLast(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Replace(object value) => Render(value);
        public string Replace(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string Substitute(long value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Substitute(double value, NumberStyle style = NumberStyle.Default) => Render(value, style);
        public string Substitute(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string With(char value, int count = 1) => Render(value, count);
        public string With(string value, TextEscaper escaper = null) => Render(value, escaper);
        public string WithDate(string value, TextEscaper escaper = null) => Render(value, escaper);
    }

    partial class TextLogBuilderLevel2
    {
        public TextLogBuilder AddValue(object value) => Append(value);
        public TextLogBuilder append(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder append(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder AppendNumber(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder AppendNumber(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder AppendText(string value, TextEscaper escaper = null) => Append(value, escaper);
        public new TextLogBuilder Arg(char value, int count = 1) => Append(value, count);
        public new TextLogBuilder Arg(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder Arg(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder Arg(object value) => Append(value);
        public new TextLogBuilder Arg(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder Arg2(char value, int count = 1) => Append(value, count);
        public TextLogBuilder Arg2(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Arg2(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Arg2(object value) => Append(value);
        public TextLogBuilder Arg2(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder Arg2b(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Arg2b(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Arg5(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Arg5(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Bind(string value, TextEscaper escaper = null) => Append(value, escaper);
        public new TextLogBuilder Fill(char value, int count = 1) => Append(value, count);
        public new TextLogBuilder Fill(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder Fill(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder Fill(object value) => Append(value);
        public new TextLogBuilder Fill(string value, TextEscaper escaper = null) => Append(value, escaper);
        public new TextLogBuilder Format(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Fill2(char value, int count = 1) => Append(value, count);
        public TextLogBuilder Fill2(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Fill2(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Fill2(object value) => Append(value);
        public TextLogBuilder Fill2(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder FillNext(char value, int count = 1) => Append(value, count);
        public TextLogBuilder FillNext(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder FillNext(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder FillNext(object value) => Append(value);
        public TextLogBuilder FillNext(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder Insert(char value, int count = 1) => Append(value, count);
        public new TextLogBuilder Insert(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder Insert(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Insert(object value) => Append(value);
        public TextLogBuilder Insert(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder Next(char value, int count = 1) => Append(value, count);
        public TextLogBuilder Next(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Next(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Next(object value) => Append(value);
        public TextLogBuilder Next(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder NextArg(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder NextArg(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder PutNext(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder ReplaceEncoded(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder Third(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder Third(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder With(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder With(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public new TextLogBuilder With(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder With2(long value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder With2(double value, NumberStyle style = NumberStyle.Default) => Append(value, style);
        public TextLogBuilder With2(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder WithRaw(string value, TextEscaper escaper = null) => Append(value, escaper);
        public TextLogBuilder WithText(string value, TextEscaper escaper = null) => Append(value, escaper);
    }

    partial class TextLogBuilderLevel3
    {
        public TextLogBuilderLevel2 AddText(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public TextLogBuilderLevel2 AppendCode(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public new TextLogBuilderLevel2 AppendText(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public new TextLogBuilderLevel2 Arg(char value, int count = 1) => AppendValue(value, count);
        public new TextLogBuilderLevel2 Arg(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public new TextLogBuilderLevel2 Arg(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public new TextLogBuilderLevel2 Arg(object value) => AppendValue(value);
        public new TextLogBuilderLevel2 Arg(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public new TextLogBuilderLevel2 Arg2(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public new TextLogBuilderLevel2 Arg2(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Arg3(char value, int count = 1) => AppendValue(value, count);
        public TextLogBuilderLevel2 Arg3(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Arg3(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Arg3(object value) => AppendValue(value);
        public TextLogBuilderLevel2 Arg3(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public TextLogBuilderLevel2 Arg4(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Arg4(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Fill3(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Fill3(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Fill3(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public TextLogBuilderLevel2 FillFirst(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 FillFirst(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Put(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public TextLogBuilderLevel2 Second(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Second(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Start(char value, int count = 1) => AppendValue(value, count);
        public TextLogBuilderLevel2 Start(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Start(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 Start(object value) => AppendValue(value);
        public TextLogBuilderLevel2 Start(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public new TextLogBuilderLevel2 With(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public new TextLogBuilderLevel2 With(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public new TextLogBuilderLevel2 With(string value, TextEscaper escaper = null) => AppendValue(value, escaper);
        public TextLogBuilderLevel2 With3(long value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
        public TextLogBuilderLevel2 With3(double value, NumberStyle style = NumberStyle.Default) => AppendValue(value, style);
    }

    partial class TextLogBuilderLevel4
    {
        public new TextLogBuilderLevel3 Arg(long value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public new TextLogBuilderLevel3 Arg(double value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public new TextLogBuilderLevel3 Arg(object value) => AppendItem(value);
        public new TextLogBuilderLevel3 Arg(string value, TextEscaper escaper = null) => AppendItem(value, escaper);
        public new TextLogBuilderLevel3 Arg3(long value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public new TextLogBuilderLevel3 Arg3(double value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 Arg4(char value, int count = 1) => AppendItem(value, count);
        public new TextLogBuilderLevel3 Arg4(long value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public new TextLogBuilderLevel3 Arg4(double value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 Arg4(object value) => AppendItem(value);
        public TextLogBuilderLevel3 Arg4(string value, TextEscaper escaper = null) => AppendItem(value, escaper);
        public TextLogBuilderLevel3 Fill4(long value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 Fill4(double value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 Fill4(string value, TextEscaper escaper = null) => AppendItem(value, escaper);
        public TextLogBuilderLevel3 First(long value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 First(double value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public new TextLogBuilderLevel3 With(string value, TextEscaper escaper = null) => AppendItem(value, escaper);
        public TextLogBuilderLevel3 With4(long value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 With4(double value, NumberStyle style = NumberStyle.Default) => AppendItem(value, style);
        public TextLogBuilderLevel3 With4(string value, TextEscaper escaper = null) => AppendItem(value, escaper);
    }

    partial class TextLogBuilderLevel5
    {
        public new TextLogBuilderLevel4 Arg(string value, TextEscaper escaper = null) => AppendPart(value, escaper);
        public new TextLogBuilderLevel4 Arg2(char value, int count = 1) => AppendPart(value, count);
        public new TextLogBuilderLevel4 Arg2(long value, NumberStyle style = NumberStyle.Default) => AppendPart(value, style);
        public new TextLogBuilderLevel4 Arg2(double value, NumberStyle style = NumberStyle.Default) => AppendPart(value, style);
        public new TextLogBuilderLevel4 Arg2(string value, TextEscaper escaper = null) => AppendPart(value, escaper);
        public new TextLogBuilderLevel4 Arg4(long value, NumberStyle style = NumberStyle.Default) => AppendPart(value, style);
        public new TextLogBuilderLevel4 Arg4(double value, NumberStyle style = NumberStyle.Default) => AppendPart(value, style);
        public TextLogBuilderLevel4 Arg5(char value, int count = 1) => AppendPart(value, count);
        public new TextLogBuilderLevel4 Arg5(long value, NumberStyle style = NumberStyle.Default) => AppendPart(value, style);
        public new TextLogBuilderLevel4 Arg5(double value, NumberStyle style = NumberStyle.Default) => AppendPart(value, style);
        public TextLogBuilderLevel4 Arg5(string value, TextEscaper escaper = null) => AppendPart(value, escaper);
    }

    partial class TextLogBuilderLevel6
    {
        public new TextLogBuilderLevel5 Arg(string value, TextEscaper escaper = null) => AppendField(value, escaper);
        public new TextLogBuilderLevel5 Arg1(long value, NumberStyle style = NumberStyle.Default) => AppendField(value, style);
        public new TextLogBuilderLevel5 Arg1(double value, NumberStyle style = NumberStyle.Default) => AppendField(value, style);
        public new TextLogBuilderLevel5 Arg1(string value, TextEscaper escaper = null) => AppendField(value, escaper);
        public new TextLogBuilderLevel5 Arg5(long value, NumberStyle style = NumberStyle.Default) => AppendField(value, style);
        public new TextLogBuilderLevel5 Arg5(double value, NumberStyle style = NumberStyle.Default) => AppendField(value, style);
        public new TextLogBuilderLevel5 Arg6(double value, NumberStyle style = NumberStyle.Default) => AppendField(value, style);
    }

    partial class TextLogBuilderLevel7
    {
        public new TextLogBuilderLevel6 Arg6(long value, NumberStyle style = NumberStyle.Default) => AppendSegment(value, style);
    }

    partial class TextLogBuilderLevel8
    {
        public TextLogBuilderLevel7 Arg7(long value, NumberStyle style = NumberStyle.Default) => AppendChunk(value, style);
    }

    partial class TextLogBuilderLevel9
    {
        public TextLogBuilderLevel8 Arg8(long value, NumberStyle style = NumberStyle.Default) => AppendTail(value, style);
    }
}
