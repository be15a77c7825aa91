// Part of the SQL Server stand-in (see TdsServer.cs), for machines without SQL Server: not the real server.
namespace SqlServerStandIn
{
    /// <summary>
    /// Carries the TLS handshake inside PRELOGIN packets, as TDS 7.4 does; once Handshaking is
    /// turned off, passes TLS through as it is.
    /// </summary>
    sealed class PreLoginFraming : Stream
    {
        private readonly Stream Inner;

        /// <summary>
        /// The bytes of the current packet not read yet.
        /// </summary>
        private int Left;

        public bool Handshaking = true;

        public PreLoginFraming(Stream Inner)
        {
            this.Inner = Inner;
        }

        public override int Read(byte[] Buffer, int Offset, int Count)
        {
            if (!Handshaking)
                return Inner.Read(Buffer, Offset, Count);
            if (Left == 0)
            {
                byte[] Header = new byte[8];
                Inner.ReadExactly(Header);
                Left = (Header[2] << 8 | Header[3]) - 8;
            }
            int Read = Inner.Read(Buffer, Offset, Math.Min(Count, Left));
            Left -= Read;
            return Read;
        }

        public override void Write(byte[] Buffer, int Offset, int Count)
        {
            if (Handshaking)
                TdsSession.WritePackets(Inner, 0x12, Buffer.AsSpan(Offset, Count));
            else
                Inner.Write(Buffer, Offset, Count);
        }

        public override void Flush() => Inner.Flush();

        public override bool CanRead => true;

        public override bool CanWrite => true;

        public override bool CanSeek => false;

        public override long Length => throw new NotSupportedException();

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override long Seek(long Offset, SeekOrigin Origin) => throw new NotSupportedException();

        public override void SetLength(long Value) => throw new NotSupportedException();
    }
}
