/// <summary>Takes flags.</summary>
internal interface IFlagSetter
{
}
