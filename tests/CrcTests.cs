/*
 * Checks FindDupeLess.CRC32 against the well-known CRC-32 check value of the ASCII digits 1 to 9,
 * and turns off parallel runs for the whole test assembly because the tests share the static
 * Globals state.
 */
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CrcTests {
	[Fact]
	public void Crc32OfCheckString() {
		byte[] data = Encoding.ASCII.GetBytes("123456789");
		Assert.Equal(0xCBF43926u, FindDupeLess.CRC32(data, data.Length));
	}
}
