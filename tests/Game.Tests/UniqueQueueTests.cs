/*
 * Checks that UniqueQueue ignores an item that is already waiting, keeps first-in-first-out order,
 * and accepts the item again once it has been dequeued.
 */
using Xunit;

public class UniqueQueueTests
{
    [Fact]
    public void An_item_waiting_is_queued_once_and_may_come_back_after_it_left()
    {
        UniqueQueue<string> queue = new UniqueQueue<string>();
        queue.Enqueue("a");
        queue.Enqueue("b");
        queue.Enqueue("a");
        Assert.Equal(2, queue.Count);

        Assert.Equal("a", queue.Dequeue());
        // Once "a" has left, it can be queued again, and it goes in behind "b".
        queue.Enqueue("a");
        Assert.Equal("b", queue.Dequeue());
        Assert.Equal("a", queue.Dequeue());
        Assert.Equal(0, queue.Count);
    }
}
