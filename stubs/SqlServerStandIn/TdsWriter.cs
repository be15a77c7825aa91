// Part of the SQL Server stand-in (see TdsServer.cs), for machines without SQL Server: not the real server.
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Writes TDS tokens and values, little-endian, into one message.
    /// </summary>
    sealed class TdsWriter
    {
        public readonly MemoryStream Buffer = new MemoryStream();

        public void Byte(int Value) => Buffer.WriteByte((byte)Value);

        public void UShort(int Value) => Bytes(BitConverter.GetBytes((ushort)Value));

        public void Int(long Value) => Bytes(BitConverter.GetBytes((int)Value));

        public void Long(long Value) => Bytes(BitConverter.GetBytes(Value));

        public void Bytes(byte[] Value) => Buffer.Write(Value);

        /// <summary>
        /// A string with its length in characters in one byte.
        /// </summary>
        public void BVarChar(string Value)
        {
            Byte(Value.Length);
            Bytes(Encoding.Unicode.GetBytes(Value));
        }

        /// <summary>
        /// A string with its length in characters in two bytes.
        /// </summary>
        public void UsVarChar(string Value)
        {
            UShort(Value.Length);
            Bytes(Encoding.Unicode.GetBytes(Value));
        }

        /// <summary>
        /// A token whose body starts with its length in two bytes.
        /// </summary>
        public void Token(int Type, Action<TdsWriter> Body)
        {
            TdsWriter Inner = new TdsWriter();
            Body(Inner);
            Byte(Type);
            UShort((int)Inner.Buffer.Length);
            Bytes(Inner.Buffer.ToArray());
        }

        public void EnvChange(int Type, byte[] NewValue, byte[] OldValue)
        {
            Token(0xE3, w =>
            {
                w.Byte(Type);
                w.Byte(NewValue.Length);
                w.Bytes(NewValue);
                w.Byte(OldValue.Length);
                w.Bytes(OldValue);
            });
        }

        public void EnvChange(int Type, string NewValue, string OldValue)
        {
            Token(0xE3, w =>
            {
                w.Byte(Type);
                w.BVarChar(NewValue);
                w.BVarChar(OldValue);
            });
        }

        /// <summary>
        /// DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).
        /// </summary>
        public void Done(int Token, int Status, int Command, long RowCount)
        {
            Byte(Token);
            UShort(Status);
            UShort(Command);
            Long(RowCount);
        }

        public void Error(int Number, string Message)
        {
            Token(0xAA, w =>
            {
                w.Int(Number);
                w.Byte(1);
                w.Byte(16);
                w.UsVarChar(Message);
                w.BVarChar("SqlServerStandIn");
                w.BVarChar("");
                w.Int(1);
            });
        }

        /// <summary>
        /// A value of unlimited length (PLP): its length, one chunk, and the terminator; null when
        /// Value is.
        /// </summary>
        public void Plp(byte[]? Value)
        {
            if (Value == null)
            {
                Long(-1);
                return;
            }
            Long(Value.Length);
            if (Value.Length > 0)
            {
                Int(Value.Length);
                Bytes(Value);
            }
            Int(0);
        }
    }
}
