/*
 * Tests the CSV table readers and the settings and localization built on them, each test feeding
 * in inline text or the shipped resources and asserting what the lookups return. Tests that touch
 * shared engine state call Engine.Reset before and after, and the Engine collection makes xUnit
 * run them one at a time with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TableTests
{
    // As LoginPanel reads the area files: whatever stands before the "Table" marker is cut off.
    private static string FromMarker(string text)
    {
        int tableStart = text.IndexOf("Table");
        return tableStart != -1 ? text.Substring(tableStart) : text;
    }

    [Fact]
    public void The_local_tables_load_from_the_resources_and_answer_settings_and_the_language_mapping()
    {
        Engine.Reset();
        string folder = AppContext.BaseDirectory;
        // Walks up from the build output folder until one holds src/Resources; TrimEnd drops a
        // trailing separator so that GetDirectoryName returns the parent rather than the same
        // folder.
        while (!Directory.Exists(Path.Combine(folder, "src", "Resources")))
        {
            folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
        }
        Engine.ResourcesFolder = Path.Combine(folder, "src", "Resources");
        bool finished = false;
        // The callback is set before loading, so finished proves the load completed inside
        // LoadLocalTables; it is cleared afterwards because CommonData.Instance is shared between
        // tests.
        CommonData.Instance.OnLoadTableFinish = () => finished = true;

        CommonData.Instance.LoadLocalTables();

        Assert.True(finished);
        Assert.True(CommonData.Instance.LocalTableLoaded);
        Assert.Equal("60", CommonData.Instance.GetSetting("MaxLevel"));
        // A missing setting yields an empty string, not null, and an unknown locale pair maps to
        // en-US.
        Assert.Equal(string.Empty, CommonData.Instance.GetSetting("NoSuchSetting"));
        Assert.Equal("en-US", CommonData.Instance.GetLanguageMapping("xx", "yy"));
        CommonData.Instance.OnLoadTableFinish = null;
        Engine.Reset();
    }

    [Fact]
    public void A_small_table_reads_its_rows_by_key_with_quoted_cells_and_the_first_of_a_repeated_key()
    {
        GUtTableKey1<int> table = new GUtTableKey1<int>("Table/Test");
        // The quoted cell keeps its comma, the blank line is skipped and the later row keyed 1 is
        // dropped, so the IDs are 1 and 2 and key 1's Rate is 1.5, not 9.
        table.ParseText("Table,Name,Message,Rate\r\n1,\"Iron, Sword\",\"\",1.5\r\n\r\n2,Shield,Hi,2\r\n1,Other,x,9\r\n");

        Assert.Equal(new List<int> { 1, 2 }, table.GetIDList());
        Assert.Equal("Iron, Sword", table.GetValue<string>(1, "Name"));
        // The empty quoted Message counts as missing, so the default comes back; likewise absent
        // key 3 gives 7 and absent column Missing gives default(int), 0.
        Assert.Equal("none", table.GetValue(1, "Message", "none"));
        Assert.Equal(1.5f, table.GetValue<float>(1, "Rate"));
        Assert.Equal("Hi", table.GetValue<string>(2, "Message"));
        Assert.Equal(7, table.GetValue(3, "Rate", 7));
        Assert.Equal(0, table.GetValue<int>(2, "Missing"));
    }

    [Fact]
    public void The_area_list_keeps_every_row_of_a_key_in_order_after_the_text_before_the_marker()
    {
        GUtTableKey1List<string> table = new GUtTableKey1List<string>(string.Empty);
        // Key 1.0.0 repeats, so it holds rows s1 and s2 in file order at indexes 0 and 1, while
        // default holds one row.
        table.ParseText(FromMarker("\uFEFFTable,Server,Name,url\n1.0.0,s1,First,http://a/\ndefault,local,Local,http://b/\n1.0.0,s2,Second,http://c/\n"));

        Assert.True(table.HasKey("1.0.0"));
        Assert.Equal(2, table.GetIDCount("1.0.0"));
        Assert.Equal("s2", table.GetValue<string>("1.0.0", 1, "Server"));
        Assert.Equal("http://b/", table.GetValue<string>("default", 0, "url"));
        // An absent key reports a count of 0 rather than failing.
        Assert.Equal(0, table.GetIDCount("2.0.0"));
    }

    [Fact]
    public void The_time_setting_table_is_keyed_by_locale_and_time_zone()
    {
        GUtTableKey2<string, int> table = new GUtTableKey2<string, int>(string.Empty);
        // Rows are keyed by the first column and TimeZone together, so default has two entries, 0
        // and 8, which GetID2List returns in file order.
        table.ParseText(FromMarker("\uFEFFTable,TimeZone,Area\ndefault,0,local\ndefault,8,asia\nzh-tw,8,tw\n"));

        Assert.True(table.HasKey("zh-tw", 8));
        Assert.False(table.HasKey("zh-tw", 0));
        Assert.Equal("tw", table.GetValue<string>("zh-tw", 8, "Area"));
        Assert.Equal("asia", table.GetValue<string>("default", 8, "Area"));
        Assert.Equal(new List<int> { 0, 8 }, table.GetID2List("default"));
    }

    [Fact]
    public void The_language_setting_picks_english_off_device_and_the_texts_follow_the_language()
    {
        Engine.Reset();
        // Main's start loads the shipped texts, so it starts before the test's table is set.
        Main main = Singleton<Main>.Instance;
        // The inline table replaces the loaded texts, giving LS12 in zh-TW and en-US only.
        LocalizationEx.SetResourceTable("Table/Localization/LocalString",
            "Table,zh-TW,en-US\nLS12,\u9023\u7dda\u5931\u6557,\"Connection failed\"\n");
        GUtTableKey2<string, string> languages = new GUtTableKey2<string, string>(string.Empty);
        languages.ParseText("Table,Locale,Language\nen,\"\",en-US\nzh,tw,zh-TW\n");

        main.AutoSwitchLanguageFrom(languages);
        Assert.Equal("en-US", Localization.language);
        Assert.Equal("Connection failed", Localization.Get("LS12"));

        // fr-FR has no column, and LS12 then reads from the zh-TW column, as the next assertion
        // checks.
        main.SwitchLanguage("fr-FR");
        Assert.Equal("\u9023\u7dda\u5931\u6557", Localization.Get("LS12"));
        Engine.Reset();
    }

    [Fact]
    public void The_texts_that_put_a_count_before_a_word_read_right_for_one()
    {
        Engine.Reset();
        Engine.ResourcesFolder = Path.Combine(HostRun.Root, "src", "Resources");
        LocalizationEx.LoadResourceTable(string.Empty, true);
        // The rows that src fills with a count (a time's parts, tries, points, items) that can be 1.
        string[] keys = { "UI20221", "UI20222", "UI20223", "UI20224", "UI20831", "UI20832", "UI20713", "UI20252",
            "UI20746", "UI250032", "UI3016", "UI20693", "UI170001", "UI120024", "UI164001", "UI170003", "UI20007",
            "UI20048", "UI260004", "UI20731", "UI174004", "UI174008", "UI20239", "UI250037",
            "UI310010", "UI310020", "VIPEndlessLevelCount_post" };
        foreach (string key in keys)
        {
            // Each placeholder, a %-word or {n}, becomes 1, so a text such as "{0} days" turns
            // into "1 days" and fails the check for a plural word after 1.
            Assert.DoesNotMatch(@"\b1 [a-z]+s\b", Regex.Replace(Localization.Get(key), @"%[A-Za-z]+|\{\d\}", "1"));
        }
        // This text follows the count, so 1 is prepended and the text must not open with a plural
        // word.
        Assert.DoesNotMatch(@"^1 [a-z]+s\b", "1" + Localization.Get("UI160008"));
        Engine.Reset();
    }

    [Fact]
    public void The_rank_titles_name_their_colour_and_the_first_rank_of_a_colour_its_bare_name()
    {
        Engine.Reset();
        Engine.ResourcesFolder = Path.Combine(HostRun.Root, "src", "Resources");
        LocalizationEx.LoadResourceTable(string.Empty, true);
        // UIHeroRankItem shows them as titles; the fetter's star refusal names a colour by its first rank's.
        for (int rank = 1; rank <= 12; rank++)
        {
            // The colour string is capitalised and must begin each title; rank.ToString("00")
            // makes the keys UI4001 to UI4012.
            string colour = CommonData.Instance.GetHeroRankColorString(rank);
            string name = char.ToUpper(colour[0]) + colour.Substring(1);
            string title = Localization.Get("UI40" + rank.ToString("00"));
            Assert.StartsWith(name, title);
            // A rank whose colour differs from the rank before it is the first of that colour, so
            // its title must be the bare name; rank 1 is compared with rank 0.
            if (CommonData.Instance.GetHeroRankColorString(rank - 1) != colour)
            {
                Assert.Equal(name, title);
            }
        }
        Engine.Reset();
    }
}
