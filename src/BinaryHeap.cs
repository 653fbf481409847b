/*
 * Keeps the items in a list laid out as a binary tree: node i has children 2i+1 and 2i+2 and
 * parent (i-1)/2, and no child compares smaller than its parent. addNode appends and sifts the
 * item up. popRoot moves the last item to the root and sifts it down.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Binary min-heap: popRoot hands back the smallest item by CompareTo.
/// </summary>
public class BinaryHeap<T> where T : IComparable
{
    private List<T> m_Nodes = new List<T>();

    public int count
    {
        get { return m_Nodes.Count; }
    }

    public void clear()
    {
        m_Nodes.Clear();
    }

    public void addNode(T node)
    {
        m_Nodes.Add(node);
        int i = m_Nodes.Count - 1;
        while (i > 0)
        {
            int parent = (i - 1) / 2;
            // An equal item stops the climb, so a new item never passes one that compares equal.
            if (m_Nodes[i].CompareTo(m_Nodes[parent]) >= 0)
            {
                break;
            }
            _Swap(i, parent);
            i = parent;
        }
    }

    public T popRoot()
    {
        // On an empty heap this index throws, so check count first.
        T root = m_Nodes[0];
        int last = m_Nodes.Count - 1;
        // With one item, last is 0: the root is copied over itself and removed, the list is left
        // empty, and the loop below stops at once.
        m_Nodes[0] = m_Nodes[last];
        m_Nodes.RemoveAt(last);
        int i = 0;
        while (true)
        {
            int left = i * 2 + 1;
            int right = left + 1;
            int smallest = i;
            // Example: with 9 at the root and children 5 and 3, smallest becomes left and then
            // right, and 9 swaps with 3.
            if (left < m_Nodes.Count && m_Nodes[left].CompareTo(m_Nodes[smallest]) < 0)
            {
                smallest = left;
            }
            if (right < m_Nodes.Count && m_Nodes[right].CompareTo(m_Nodes[smallest]) < 0)
            {
                smallest = right;
            }
            if (smallest == i)
            {
                break;
            }
            _Swap(i, smallest);
            i = smallest;
        }
        return root;
    }

    private void _Swap(int a, int b)
    {
        T t = m_Nodes[a];
        m_Nodes[a] = m_Nodes[b];
        m_Nodes[b] = t;
    }
}
