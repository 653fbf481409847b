/*
 * Each instance picks its own key once, at construction, and stores every element as value XOR
 * key. The indexer undoes the XOR on read and applies it on write, so callers only ever see plain
 * ints. The copy constructor reads the source in plain form and re-encodes it with a fresh key.
 */
using System;

/// <summary>
/// Ints kept in memory XOR-ed with a random key, so a memory scanner finds no plain value.
/// </summary>
public class AntiCheat_IntArray
{
    private static readonly Random s_Random = new Random();

    private int m_iKey;
    private int[] m_Values;

    public AntiCheat_IntArray(params int[] values)
    {
        // Random.Next excludes its upper bound, so int.MaxValue itself is never drawn as a key;
        // XOR with the same key always restores the input.
        m_iKey = s_Random.Next(int.MinValue, int.MaxValue);
        m_Values = new int[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            m_Values[i] = values[i] ^ m_iKey;
        }
    }

    public AntiCheat_IntArray(AntiCheat_IntArray source)
    {
        m_iKey = s_Random.Next(int.MinValue, int.MaxValue);
        m_Values = new int[source.Length];
        for (int i = 0; i < m_Values.Length; i++)
        {
            // source[i] goes through the source's indexer, so the value is already decoded before
            // this instance's key is applied.
            m_Values[i] = source[i] ^ m_iKey;
        }
    }

    public int Length
    {
        get { return m_Values.Length; }
    }

    public int this[int index]
    {
        get { return m_Values[index] ^ m_iKey; }
        set { m_Values[index] = value ^ m_iKey; }
    }

    public override string ToString()
    {
        string[] texts = new string[m_Values.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            // this[i] decodes each element, so the text shows plain values, e.g. [3, 7].
            texts[i] = this[i].ToString();
        }
        return "[" + string.Join(", ", texts) + "]";
    }
}
