using System;
using Xunit;

public class ShaderTests
{
    // Generate() itself needs a CodeLibrary, whose built-in types parse their names with the
    // licence-locked grammar; the unit step of the driver runs without it.
    [Fact]
    public void VisitUnit_SkipsSystemUnitsAndRejectsAUnitThatNoStageMappingOwns()
    {
        var writer = new GlslShaderWriter { Stages = new NameMapping[0] };
        var declaration = new ParameterList(RenderFlags.None, new MethodName("Gpu"), null, new ArrayList<AttributeSymbol>(1), new ArrayList<ParameterSymbol>(1));

        writer.Visit(new CodeUnit(null, new QualifiedName(false, "System", "Shaders"), declaration), null);
        var error = Assert.ThrowsAny<Exception>(() => writer.Visit(TranslatorModelTests.EnumUnit(1), null));

        Assert.Equal("Bad declaration name: Demo.Model.Color", error.Message);
    }

    [Fact]
    public void DoWhile_EndsItsConditionWithASemicolon()
    {
        var writer = new GlslShaderWriter();
        var buffer = new MemoryTextStream(1024L);
        var code = new CodeWriter(buffer, 100, "  ", FormatOptions.None);
        typeof(ShaderCodeWriter).GetField("Writer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(writer, code);

        writer.Visit(CxStatements.DoWhile(CxModel.Body(CxStatements.Do(CxModel.Ref("step"))), CxModel.Ref("more")), null);
        code.Flush();

        Assert.EndsWith("while (more);", buffer.ToString().TrimEnd());
    }
}
