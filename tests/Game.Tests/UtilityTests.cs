/*
 * Pins down the Utility string helpers: splitting a line while respecting quotes, and reading from
 * a start index up to a separator, reporting where reading stopped through the ref argument.
 */
using GLib;
using Xunit;

public class UtilityTests
{
    [Fact]
    public void StringSplit_keeps_quoted_fields_whole_and_skips_spaces_and_empty_fields()
    {
        // Single or double quotes keep a space or comma inside one field. The empty field between
        // ",," is dropped, and the space before 'b c' is skipped.
        Assert.Equal(new[] { "a", "b c", "x,y", "d" }, Utility.StringSplit("a, 'b c',\"x,y\",,d", ','));
    }

    [Fact]
    public void StringReadUntil_stops_at_the_separator_or_the_end()
    {
        int end = 0;
        // Reading from index 1 gives "bc" and sets end to the separator's index, 3. From index 4
        // there is no separator, so end becomes the length, 5.
        Assert.Equal("bc", Utility.StringReadUntil("abc;d", 1, ';', ref end));
        Assert.Equal(3, end);
        Assert.Equal("d", Utility.StringReadUntil("abc;d", 4, ';', ref end));
        Assert.Equal(5, end);
    }

    [Fact]
    public void StringReadUntilEx_reads_to_the_separator_outside_brackets_and_quotes()
    {
        int end = 0;
        // Reading starts just after the opening quote at index 0. The quote inside braces and the
        // one inside double quotes do not stop it, and end is 19, the index of the closing quote.
        Assert.Equal("say {it's} \"'\" now", Utility.StringReadUntilEx("'say {it's} \"'\" now' x", 1, '\'', ref end));
        Assert.Equal(19, end);
    }
}
