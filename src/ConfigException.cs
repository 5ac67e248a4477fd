/// <summary>
/// Builds the configuration errors raised by type lookup, function calls and value conversion, with
/// one static factory per error kind. Each factory takes an activity id and builds its message from
/// a template whose '#' marks are filled with the given names, values or type source strings. The
/// constructor is private, so these factories are the only way to create one. Only
/// FunctionCallError and VirtualFieldError attach an inner error.
/// </summary>
internal sealed class ConfigException : TinmanException
{
    /// <summary>
    /// The raw value text fills the second quoted mark, after the type's full name.
    /// </summary>
    [Factory]
    public static ConfigException CannotBuildType(string activityId, string typeFullName, string value) => new ConfigException(activityId, TextBuilder.CreateEncoder("Cannot build type '#': '#'").FillNext(typeFullName).FillLast(value), null);
    [Factory]
    public static ConfigException FunctionAlreadyImplemented(string activityId, string functionName) => new ConfigException(activityId, TextBuilder.CreateParser("Function already has an implementation: '#'").FillLast(functionName), null);
    /// <summary>
    /// Class and other type names in these messages come from ToSourceString with both arguments
    /// null.
    /// </summary>
    [Factory]
    public static ConfigException AbstractClassInstantiation(string activityId, ClassType configTypeAbstract) => new ConfigException(activityId, TextBuilder.CreateParser("Cannot instantiate abstract class: '#'").FillLast(configTypeAbstract.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException UnresolvedIdentifier(string activityId, string identifier) => new ConfigException(activityId, TextBuilder.CreateParser("Unresolved identifier: '#'").FillLast(identifier), null);
    /// <summary>
    /// The inner error's message is copied into this message and the inner error is also attached.
    /// </summary>
    [Factory]
    public static ConfigException FunctionCallError(string activityId, string functionName, ErrorInfo innerException) => new ConfigException(activityId, TextBuilder.CreateEncoder("Error calling function '#': #").FillNext(functionName).FillLast(innerException.Message), innerException);
    [Factory]
    public static ConfigException ImmutableValue(string activityId) => new ConfigException(activityId, "Value is immutable", null);
    /// <summary>
    /// The expression object itself fills the template, rather than a source string built here.
    /// </summary>
    [Factory]
    public static ConfigException InfiniteLoop(string activityId, ConfigExpression expression) => new ConfigException(activityId, TextBuilder.CreateParser("Expression causes an infinite loop: #").FillLast(expression), null);
    /// <summary>
    /// No inner error is attached; the reason arrives only as the errorMessage text.
    /// </summary>
    [Factory]
    public static ConfigException FunctionCallNotAllowed(string activityId, VariableDeclaration function, string errorMessage) => new ConfigException(activityId, TextBuilder.CreateEncoder("Cannot call function '#': #").FillNext(function.Name).FillLast(errorMessage), null);
    [Factory]
    public static ConfigException NoConfigurator(string activityId, ConfigType configType) => new ConfigException(activityId, TextBuilder.CreateParser("Type has no configurator: '#'").FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException NotArrayType(string activityId, ConfigType configType) => new ConfigException(activityId, TextBuilder.CreateParser("Not an array type: '#'").FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException NotClassType(string activityId, ConfigType configType) => new ConfigException(activityId, TextBuilder.CreateParser("Not a class type: '#'").FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException NotEnumType(string activityId, ConfigType configType) => new ConfigException(activityId, TextBuilder.CreateParser("Not an enum type: '#'").FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException NoSuchField(string activityId, ConfigType configType, string memberName) => new ConfigException(activityId, TextBuilder.CreateEncoder("No such field: '#.#'").FillNext(configType.ToSourceString(null, null)).FillLast(memberName), null);
    [Factory]
    public static ConfigException NoSuchType(string activityId, string typeName) => new ConfigException(activityId, TextBuilder.CreateParser("No such type: '#'").FillLast(typeName), null);
    [Factory]
    public static ConfigException NotAssignable(string activityId, ConfigType valueType, ConfigType configType) => new ConfigException(activityId, TextBuilder.CreateEncoder("Type '#' is not assignable to '#'").FillNext(valueType.ToSourceString(null, null)).FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException NoConversion(string activityId, ConfigType valueType, ConfigType configType) => new ConfigException(activityId, TextBuilder.CreateEncoder("No conversion exists from '#' to '#'").FillNext(valueType.ToSourceString(null, null)).FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException StringConversionFailed(string activityId, ConfigType configType, string valueStr) => new ConfigException(activityId, TextBuilder.CreateEncoder("Cannot convert string '#' to '#'").FillNext(valueStr).FillLast(configType.ToSourceString(null, null)), null);
    /// <summary>
    /// The number is formatted with NumberStyle.Default and placed before the target type name.
    /// </summary>
    [Factory]
    public static ConfigException NumberConversionFailed(string activityId, ConfigType configType, double valueD) => new ConfigException(activityId, TextBuilder.CreateEncoder("Cannot convert number '#' to '#'").FillNext(valueD, NumberStyle.Default).FillLast(configType.ToSourceString(null, null)), null);
    [Factory]
    public static ConfigException NullValue(string activityId) => new ConfigException(activityId, "Value is null", null);
    /// <summary>
    /// The message writes a half-open range, first included and end excluded; e.g. index 5 with
    /// first 0 and end 5 is reported against [0..5[.
    /// </summary>
    [Factory]
    public static ConfigException IndexOutOfRange(string activityId, int index, int first, int end) => new ConfigException(activityId, TextBuilder.CreateFormatter("Index # is out of range [#..#[").FillFirst(index, NumberStyle.Default).FillNext(first, NumberStyle.Default).FillLast(end, NumberStyle.Default), null);
    [Factory]
    public static ConfigException TypeAlreadyExists(string activityId, string name) => new ConfigException(activityId, TextBuilder.CreateParser("Type already exists: '#'").FillLast(name), null);
    /// <summary>
    /// The message does not include innerException.Message; the cause is only reachable through the inner error.
    /// </summary>
    [Factory]
    public static ConfigException VirtualFieldError(string activityId, string typeName, string virtualFieldName, ErrorInfo innerException) => new ConfigException(activityId, TextBuilder.CreateEncoder("Error getting virtual field '#.#'.").FillNext(typeName).FillLast(virtualFieldName), innerException);
    /// <summary>
    /// innerException defaults to null, and all three values are handed to the TinmanException
    /// base.
    /// </summary>
    private ConfigException(string activityId, string message, ErrorInfo innerException = null) : base(activityId, message, innerException)
    {
    }
}
