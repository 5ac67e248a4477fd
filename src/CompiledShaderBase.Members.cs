using System.Collections.Generic;

internal abstract partial class CompiledShaderBase<T0, T1, T2, T3, T4>
{
    private readonly CompiledShaderInfo shaderInfo = new CompiledShaderInfo();

    protected CompiledShaderBase(EffectHost host) : base(host)
    {
    }

    /// <summary>What a compiled (.cso) effect declares: its name, include files, flags per pass and resource masks.</summary>
    private sealed class CompiledShaderInfo
    {
        public string Name;
        public readonly List<string> Includes = new List<string>();
        public readonly List<FieldFlags> PassFlags = new List<FieldFlags>();
        public readonly Dictionary<string, KeyValuePair<MaskFlags, string>> Resources = new Dictionary<string, KeyValuePair<MaskFlags, string>>();

        public void SetName(string name)
        {
            Name = name;
        }

        public void Include(string file)
        {
            if (!Includes.Contains(file))
                Includes.Add(file);
        }

        public void Include(string name, MaskFlags flags, string resource)
        {
            Resources[name] = new KeyValuePair<MaskFlags, string>(flags, resource);
        }

        public void Exclude(string name)
        {
            Resources.Remove(name);
        }

        public void EnsurePass(int index)
        {
            while (PassFlags.Count <= index)
                PassFlags.Add(FieldFlags.None);
        }

        public void SetPassFlags(FieldFlags flags, int index)
        {
            PassFlags[index] = flags;
        }
    }
}
