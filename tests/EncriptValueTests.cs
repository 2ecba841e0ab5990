using System;
using Xunit;

/// <summary>The slot rule of EncriptValue, which holds the currencies and the level's loot.</summary>
public class EncriptValueTests
{
    [Fact]
    public void ValueReadsOnlyUnderTheKeyItWasSetWith()
    {
        EncriptValue.key = 1;
        EncriptValue.SetInt("Crypto", 150);
        EncriptValue.AddInt("Crypto", 50);
        Assert.Equal(200, EncriptValue.GetInt("Crypto"));

        EncriptValue.key = 2;
        Assert.Equal(0, EncriptValue.GetInt("Crypto"));
        EncriptValue.key = 3;
        Assert.Equal(-1, EncriptValue.GetInt("Crypto"));
        Assert.ThrowsAny<Exception>(() => EncriptValue.SetDouble("InfoEncripted", 1.5));
        EncriptValue.key = 0;
    }
}
