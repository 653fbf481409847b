/*
 * Checks MDictionary's by-ref Add, Remove, indexer and TryGetValue, including a repeated key,
 * where lookup and removal both act on the earliest pair, and a missing key, where the indexer
 * throws and Remove does nothing.
 */
using System;
using MExtensions;
using Xunit;

public class MDictionaryTests
{
    private static MDictionary<string, int> Make(params (string key, int value)[] pairs)
    {
        MDictionary<string, int> dict = new MDictionary<string, int>();
        foreach ((string key, int value) in pairs)
        {
            // Foreach iteration variables are read-only and cannot be passed by ref, so the value
            // goes through a local for Add.
            int v = value;
            dict.Add(key, ref v);
        }
        return dict;
    }

    [Fact]
    public void Removing_a_key_keeps_the_other_keys_paired_with_their_values()
    {
        MDictionary<string, int> dict = Make(("a", 1), ("b", 2), ("c", 3));
        dict.Remove("b");

        Assert.Equal(2, dict.Count);
        Assert.False(dict.ContainsKey("b"));
        Assert.Equal(1, dict["a"]);
        Assert.Equal(3, dict["c"]);
        // Writing through the indexer after the removal checks that "c" still reaches its own slot
        // and not a shifted one.
        dict["c"] = 30;
        Assert.Equal(30, dict["c"]);
    }

    [Fact]
    public void A_repeated_key_is_found_first_and_removed_first()
    {
        MDictionary<string, int> dict = Make(("a", 1), ("a", 2));
        Assert.Equal(1, dict["a"]);

        dict.Remove("a");
        Assert.Equal(2, dict["a"]);
    }

    [Fact]
    public void A_missing_key_gives_no_value_and_the_indexer_throws()
    {
        MDictionary<string, int> dict = Make(("a", 1));
        int value;

        Assert.False(dict.TryGetValue("z", out value));
        Assert.Equal(0, value);
        Assert.Throws<ArgumentOutOfRangeException>(() => dict["z"]);
        dict.Remove("z");
        Assert.Equal(1, dict.Count);
    }
}
