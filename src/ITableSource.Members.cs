/// <summary>The names the effect components use for the slots and setters of a parameter table.</summary>
internal partial interface ITableSource
{
    int Declare(LayerKind kind, string name, int count = 0) => AddSlot(kind, name, count);

    int Register(LayerKind kind, string name, int count = 0) => AddSlot(kind, name, count);

    int GetParameterIndex(LayerKind kind, string name, int count = 0) => AddSlot(kind, name, count);

    void SetFloat3(int slot, int index, Vector32 value) => SetVector3(slot, index, value);

    void SetPackedVector(int slot, int index, Vector32 value) => SetVector3(slot, index, value);

    void SetFloat4(int slot, int index, FloatVector4 value) => SetVector4(slot, index, value);

    void SetVector(int slot, int index, FloatVector4 value) => SetVector4(slot, index, value);

    void SetMatrix(int slot, int index, Matrix4 value) => SetMatrix4(slot, index, value);

    void SetMatrix(int slot, int index, BlendMode value) => SetBlend(slot, index, value);

    void SetTransform(int slot, int index, BlendMode value) => SetBlend(slot, index, value);
}
