/*
 * One frame of the live chat socket: a 16-byte big-endian header (total length, header length,
 * protocol version, operation, sequence) and a body. A Zlib or Brotli frame carries a compressed
 * body that holds a whole inner frame; reading such a frame gives the inner frame in its place.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Bili_ObneriaSong.Models
{
    public class PacketHeader
    {
        public const int Size = 16;

        public int PacketLength { get; set; }

        /// <summary>
        /// The reading constructor takes this from the frame and uses it to find the body, while
        /// ToBytes always writes 16 here.
        /// </summary>
        public short HeaderLength { get; set; } = Size;

        public ProtocolVersion Version { get; set; }

        public Operation Operation { get; set; }

        public int SequenceId { get; set; } = 1;
    }

    public class Packet
    {
        public PacketHeader Header { get; private set; }

        public byte[] PacketBody { get; private set; }

        public Packet(Operation operation, ProtocolVersion version, byte[] body)
        {
            // PacketLength counts header and body, so a 10-byte body gives 16 + 10 = 26; a null
            // body throws here.
            Header = new PacketHeader { Operation = operation, Version = version, PacketLength = PacketHeader.Size + body.Length };
            PacketBody = body;
        }

        /// <summary>
        /// Reads the frame at the start of bytes.
        /// </summary>
        public Packet(byte[] bytes)
        {
            var span = bytes.AsSpan();
            Header = new PacketHeader
            {
                PacketLength = BinaryPrimitives.ReadInt32BigEndian(span),
                HeaderLength = BinaryPrimitives.ReadInt16BigEndian(span.Slice(4)),
                Version = (ProtocolVersion)BinaryPrimitives.ReadInt16BigEndian(span.Slice(6)),
                Operation = (Operation)BinaryPrimitives.ReadInt32BigEndian(span.Slice(8)),
                SequenceId = BinaryPrimitives.ReadInt32BigEndian(span.Slice(12))
            };
            // The body starts at HeaderLength and runs PacketLength − HeaderLength bytes; with
            // PacketLength 26 and HeaderLength 16 it is bytes 16 to 25. Bytes past PacketLength
            // are not read, and an array shorter than PacketLength, or than 16, makes the slice or
            // the header reads throw.
            PacketBody = span.Slice(Header.HeaderLength, Header.PacketLength - Header.HeaderLength).ToArray();

            if (Header.Version == ProtocolVersion.Zlib || Header.Version == ProtocolVersion.Brotli)
            {
                using var input = new MemoryStream(PacketBody);
                using Stream decoder = Header.Version == ProtocolVersion.Zlib
                    ? new ZLibStream(input, CompressionMode.Decompress)
                    : new BrotliStream(input, CompressionMode.Decompress);
                using var output = new MemoryStream();
                decoder.CopyTo(output);
                // The decompressed bytes are parsed as a frame in turn, so a compressed frame
                // inside is unwrapped too; only the first inner frame is kept, and bytes after its
                // PacketLength are not read.
                var inner = new Packet(output.ToArray());
                // The outer header and body are replaced, so callers see the inner frame's version
                // and operation, never Zlib or Brotli.
                Header = inner.Header;
                PacketBody = inner.PacketBody;
            }
        }

        public byte[] ToBytes
        {
            get
            {
                var bytes = new byte[PacketHeader.Size + PacketBody.Length];
                var span = bytes.AsSpan();
                // The length comes from the array, not Header.PacketLength, and the header length
                // is always 16, so a frame read with a longer header is written back with a
                // 16-byte one.
                BinaryPrimitives.WriteInt32BigEndian(span, bytes.Length);
                BinaryPrimitives.WriteInt16BigEndian(span.Slice(4), PacketHeader.Size);
                BinaryPrimitives.WriteInt16BigEndian(span.Slice(6), (short)Header.Version);
                BinaryPrimitives.WriteInt32BigEndian(span.Slice(8), (int)Header.Operation);
                BinaryPrimitives.WriteInt32BigEndian(span.Slice(12), Header.SequenceId);
                PacketBody.CopyTo(span.Slice(PacketHeader.Size));
                return bytes;
            }
        }

        public static Packet Authority(string authBody, ProtocolVersion version)
        {
            return new Packet(Operation.Authority, version, Encoding.UTF8.GetBytes(authBody));
        }

        public static Packet HeartBeat()
        {
            // No body, so this frame is exactly 16 bytes with PacketLength 16.
            return new Packet(Operation.HeartBeat, ProtocolVersion.HeartBeat, Array.Empty<byte>());
        }
    }
}
