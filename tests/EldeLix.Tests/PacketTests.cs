/*
 * Tests Packet's wire format: exact header and body bytes for authority and heartbeat frames, and
 * that parsing a zlib or Brotli outer frame returns the compressed inner frame.
 */
using System.IO.Compression;
using System.Text;
using Bili_ObneriaSong.Models;

namespace EldeLix.Tests;

public class PacketTests
{
    [Fact]
    public void AuthorityAndHeartBeatWriteTheirHeaderAndBody()
    {
        var authority = Packet.Authority("{\"k\":1}", ProtocolVersion.Brotli).ToBytes;
        // The first four bytes give the big-endian total length: 23 is the 16 header bytes plus
        // the 7 body bytes.
        Assert.Equal(new byte[] { 0, 0, 0, 23, 0, 16, 0, 3, 0, 0, 0, 7, 0, 0, 0, 1 }, authority[..16]);
        Assert.Equal("{\"k\":1}", Encoding.UTF8.GetString(authority, 16, 7));

        var heartBeat = Packet.HeartBeat().ToBytes;
        // A heartbeat has no body, so its total length equals the 16-byte header.
        Assert.Equal(new byte[] { 0, 0, 0, 16, 0, 16, 0, 1, 0, 0, 0, 2, 0, 0, 0, 1 }, heartBeat);
    }

    [Theory]
    [InlineData(ProtocolVersion.Brotli)]
    [InlineData(ProtocolVersion.Zlib)]
    public void ACompressedFrameIsReadAsItsInnerFrame(ProtocolVersion version)
    {
        var inner = new Packet(Operation.ServerNotify, ProtocolVersion.UnCompressed, Encoding.UTF8.GetBytes("{\"cmd\":\"X\"}")).ToBytes;
        using var compressed = new MemoryStream();
        // The encoder is disposed before ToArray so its final compressed bytes are flushed.
        using (Stream encoder = version == ProtocolVersion.Zlib
                   ? new ZLibStream(compressed, CompressionLevel.Fastest)
                   : new BrotliStream(compressed, CompressionLevel.Fastest))
        {
            encoder.Write(inner);
        }
        var outer = new Packet(Operation.ServerNotify, version, compressed.ToArray()).ToBytes;

        // Parsing should decompress the body and yield the inner frame.
        var packet = new Packet(outer);

        Assert.Equal(Operation.ServerNotify, packet.Header.Operation);
        Assert.Equal("{\"cmd\":\"X\"}", Encoding.UTF8.GetString(packet.PacketBody));
    }
}
