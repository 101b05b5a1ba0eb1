/*
 * Rents 20 buffers from the static BufferPool, writes to them and returns them plus a null, then
 * expects exactly 16 of the next 20 rents to be reused, and all of them empty.
 */
using Xunit;

public class BufferPoolTests
{
    [Fact]
    public void ReturnedBuffersComeBackEmptyAndAtMostSixteenAreKept()
    {
        var rented = Enumerable.Range(0, 20).Select(_ => BufferPool.Rent()).ToList();
        foreach (var buffer in rented)
        {
            buffer.PutU32(0xDEADBEEF);
            BufferPool.Return(buffer);
        }
        BufferPool.Return(null);

        var again = Enumerable.Range(0, 20).Select(_ => BufferPool.Rent()).ToList();
        Assert.Equal(16, again.Count(rented.Contains));
        Assert.All(again, b => Assert.Equal((0, 0), (b.DataArray.Length, b.GetAvailableBytes())));
        again[0].PutU16(0x0102);
        // Little-endian: 0x0102 is written low byte first.
        Assert.Equal(new byte[] { 2, 1 }, again[0].DataArray);
    }
}
