/// <summary>Takes input events; true when the event was handled.</summary>
internal interface IDispatcher
{
    bool Dispatch(ShaderOperand input);
}
