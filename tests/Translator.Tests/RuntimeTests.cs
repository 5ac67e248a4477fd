using System.Collections.Generic;
using Xunit;

public class RuntimeTests
{
    [Fact]
    public void CircularEnumeratorWrapsPastArrayEnd()
    {
        IEnumerator<int> items = new CircularArrayEnumerator<int>(new[] { 1, 2, 3, 4 }, 2, 4);
        var seen = new List<int>();
        while (items.MoveNext())
        {
            seen.Add(items.Current);
        }
        Assert.Equal(new[] { 3, 4, 1, 2 }, seen);
    }

    [Fact]
    public void DelegateFactoryCreatesThroughDelegate()
    {
        int calls = 0;
        Handle<object> factory = ObjectFactory<object>.CreateFromDelegate(() => { calls++; return new object(); });
        Assert.NotSame(factory.Create(), factory.Create());
        Assert.Equal(2, calls);
    }

    [Fact]
    public void LicenceStoreAcceptsNoKey()
    {
        LicenceStore store = Clock.kkq();
        store.__n13717ef2873c471090065994(new wb(seed => seed));
        Assert.True(store.__nb104fe81cc6fdb0f1606ef27(null) <= 0);
        Assert.True(store.__nb104fe81cc6fdb0f1606ef27(new sbyte[79]) <= 0);
        Assert.Null(store.__n3842b5e9ccf3a37a47b03d94(154));
        Assert.Equal(0, store.__n004722074c6950c53a096461(new sbyte[8], null));
    }
}
