/// <summary>
/// Groups four unsigned 32-bit fields into a single value type.
/// </summary>
struct ABCDStruct
{
    public uint A;
    public uint B;
    public uint C;
    public uint D;
}
