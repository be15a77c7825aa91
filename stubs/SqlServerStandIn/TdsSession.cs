// Part of the SQL Server stand-in (see TdsServer.cs), for machines without SQL Server: not the real server.
using System.Globalization;
using System.Net.Security;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// One client connection of the stand-in: reads its requests and answers them in TDS.
    /// </summary>
    sealed class TdsSession
    {
        private const int PacketSize = 4096;

        /// <summary>
        /// SQL_Latin1_General_CP1_CI_AS: LCID 1033 with its flags, then sort id 52.
        /// </summary>
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        private static long LastTransactionId;

        /// <summary>
        /// The stand-in's own certificate for localhost, beside the program.
        /// </summary>
        private static readonly Lazy<X509Certificate2> Certificate = new Lazy<X509Certificate2>(() => X509Certificate2.CreateFromPemFile(
            Path.Combine(AppContext.BaseDirectory, "localhost.crt"), Path.Combine(AppContext.BaseDirectory, "localhost.key")));

        private readonly TcpClient Client;
        private readonly SqliteConnection Database;
        private Stream Stream;
        private bool StartTls;
        private string Catalog = "master";
        private bool FormatOnly;
        private long TransactionId;

        public TdsSession(TcpClient Client, SqliteConnection Database)
        {
            this.Client = Client;
            this.Database = Database;
            Stream = Client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (ReadMessage() is (byte Type, byte[] Payload))
                {
                    TdsWriter Reply = new TdsWriter();
                    lock (Database)
                    {
                        // FMTONLY holds only until the request that set it ends: SqlClient sends
                        // the ON and the OFF in one request, and a failed statement skips the OFF.
                        bool WasFormatOnly = FormatOnly;
                        try
                        {
                            Answer(Type, Payload, Reply);
                        }
                        catch (Exception ex) when (ex is not IOException)
                        {
                            Reply = new TdsWriter();
                            Reply.Error(50000, ex.Message);
                            Reply.Done(0xFD, 0x02, 0, 0);
                        }
                        FormatOnly = WasFormatOnly;
                    }
                    Send(Reply);
                    if (StartTls)
                    {
                        // TDS 7.4 carries the TLS handshake inside PRELOGIN packets, then runs
                        // the whole connection over TLS.
                        PreLoginFraming Framing = new PreLoginFraming(Stream);
                        SslStream Tls = new SslStream(Framing);
                        Tls.AuthenticateAsServer(new SslServerAuthenticationOptions { ServerCertificate = Certificate.Value, EnabledSslProtocols = SslProtocols.Tls12 });
                        Framing.Handshaking = false;
                        Stream = Tls;
                        StartTls = false;
                    }
                }
            }
            catch (Exception)
            {
                // The client went away, or the server was stopped.
            }
            finally
            {
                lock (Database)
                {
                    if (TransactionId != 0)
                        Execute("ROLLBACK");
                }
                Client.Dispose();
            }
        }

        private void Answer(byte Type, byte[] Payload, TdsWriter Reply)
        {
            switch (Type)
            {
                case 0x12:
                    PreLogin(Payload, Reply);
                    break;
                case 0x10:
                    Login(Payload, Reply);
                    break;
                case 0x01:
                    int Start = BitConverter.ToInt32(Payload, 0);
                    bool Ok = Execute(Encoding.Unicode.GetString(Payload, Start, Payload.Length - Start), new List<SqliteParameter>(), Reply, 0xFD);
                    Reply.Done(0xFD, Ok ? 0 : 0x02, 0, 0);
                    break;
                case 0x03:
                    Rpc(Payload, Reply);
                    break;
                case 0x0E:
                    TransactionRequest(Payload, Reply);
                    break;
                case 0x06:
                    Reply.Done(0xFD, 0x20, 0, 0);
                    break;
                default:
                    throw new NotSupportedException("request type 0x" + Type.ToString("X2") + " is not supported");
            }
        }

        /// <summary>
        /// One request: its packets up to the one marked end of message.
        /// </summary>
        private (byte, byte[])? ReadMessage()
        {
            MemoryStream Payload = new MemoryStream();
            byte[] Header = new byte[8];
            do
            {
                try
                {
                    Stream.ReadExactly(Header);
                    byte[] Body = new byte[(Header[2] << 8 | Header[3]) - 8];
                    Stream.ReadExactly(Body);
                    Payload.Write(Body);
                }
                catch (EndOfStreamException)
                {
                    return null;
                }
            } while ((Header[1] & 0x01) == 0);
            return (Header[0], Payload.ToArray());
        }

        /// <summary>
        /// Sends the reply as tabular result packets.
        /// </summary>
        private void Send(TdsWriter Reply)
        {
            WritePackets(Stream, 0x04, Reply.Buffer.ToArray());
            Stream.Flush();
        }

        /// <summary>
        /// One message of this type as packets, the last marked end of message.
        /// </summary>
        public static void WritePackets(Stream Target, byte Type, ReadOnlySpan<byte> Data)
        {
            int Offset = 0;
            do
            {
                int Length = Math.Min(PacketSize - 8, Data.Length - Offset);
                byte[] Packet = new byte[Length + 8];
                Packet[0] = Type;
                Packet[1] = (byte)(Offset + Length == Data.Length ? 0x01 : 0x00);
                Packet[2] = (byte)((Length + 8) >> 8);
                Packet[3] = (byte)(Length + 8);
                Packet[6] = 1;
                Data.Slice(Offset, Length).CopyTo(Packet.AsSpan(8));
                Target.Write(Packet);
                Offset += Length;
            } while (Offset < Data.Length);
        }

        /// <summary>
        /// Answers version 16.0 and no MARS; encryption on when the client asks for it (ON or
        /// REQ), else none.
        /// </summary>
        private void PreLogin(byte[] Payload, TdsWriter Reply)
        {
            for (int Pos = 0; Payload[Pos] != 0xFF; Pos += 5)
            {
                if (Payload[Pos] == 0x01)
                    StartTls = Payload[Payload[Pos + 1] << 8 | Payload[Pos + 2]] is 0x01 or 0x03;
            }
            byte[][] Options = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { (byte)(StartTls ? 0x01 : 0x02) }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] Tokens = { 0x00, 0x01, 0x02, 0x04 };
            int Offset = Options.Length * 5 + 1;
            for (int i = 0; i < Options.Length; i++)
            {
                Reply.Bytes(new byte[] { Tokens[i], (byte)(Offset >> 8), (byte)Offset, 0, (byte)Options[i].Length });
                Offset += Options[i].Length;
            }
            Reply.Byte(0xFF);
            foreach (byte[] Option in Options)
                Reply.Bytes(Option);
        }

        /// <summary>
        /// Lets any login in, with the database it names.
        /// </summary>
        private void Login(byte[] Payload, TdsWriter Reply)
        {
            int Offset = BitConverter.ToUInt16(Payload, 68), Length = BitConverter.ToUInt16(Payload, 70);
            if (Length > 0)
                Catalog = Encoding.Unicode.GetString(Payload, Offset, Length * 2);
            Reply.EnvChange(1, Catalog, "master");
            Reply.EnvChange(7, Collation, Array.Empty<byte>());
            // Packet size is always 4096, whatever size the login asks for, unlike SQL Server,
            // which grants the size the client requests.
            Reply.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
            Reply.Token(0xAD, w =>
            {
                w.Byte(1);
                w.Bytes(new byte[] { 0x74, 0, 0, 0x04 });
                w.BVarChar("SqlServerStandIn");
                w.Bytes(new byte[] { 16, 0, 0x07, 0xD0 });
            });
            Reply.Done(0xFD, 0, 0, 0);
        }

        /// <summary>
        /// A remote procedure call: sp_executesql, whose first parameter is the SQL text and second
        /// the parameters' declarations. Each by-reference parameter is answered with its value.
        /// </summary>
        private void Rpc(byte[] Payload, TdsWriter Reply)
        {
            int Pos = BitConverter.ToInt32(Payload, 0);
            int NameLength = BitConverter.ToUInt16(Payload, Pos);
            string Procedure = NameLength == 0xFFFF
                ? (BitConverter.ToUInt16(Payload, Pos + 2) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(Payload, Pos + 2))
                : Encoding.Unicode.GetString(Payload, Pos + 2, NameLength * 2);
            Pos += (NameLength == 0xFFFF ? 4 : 2 + NameLength * 2) + 2;

            List<SqliteParameter> Parameters = new List<SqliteParameter>();
            List<(int Ordinal, byte[] TypeInfo)> ByReference = new List<(int, byte[])>();
            while (Pos < Payload.Length)
            {
                string Name = Encoding.Unicode.GetString(Payload, Pos + 1, Payload[Pos] * 2);
                Pos += 1 + Payload[Pos] * 2;
                if ((Payload[Pos++] & 0x01) != 0)
                    ByReference.Add((Parameters.Count, Payload[Pos..(Pos + Payload[Pos] switch { 0x6A or 0x6C => 4, 0xE7 or 0xEF => 8, 0xA5 or 0xAD => 3, _ => 2 })]));
                Parameters.Add(new SqliteParameter(Name, ReadValue(Payload, ref Pos) ?? DBNull.Value));
            }
            // Only sp_executesql can be called, unlike SQL Server, which runs any stored procedure
            // that exists; any other name fails with this message.
            if (!Procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || Parameters.Count == 0)
                throw new NotSupportedException("Could not find stored procedure '" + Procedure + "'.");

            bool Ok = Execute((string)Parameters[0].Value, Parameters.Skip(2).ToList(), Reply, 0xFF);
            Reply.Byte(0x79);
            Reply.Int(Ok ? 0 : 1);
            // RETURNVALUE tokens in the call's order, the large (max) ones last.
            foreach ((int Ordinal, byte[] TypeInfo) in ByReference.OrderBy(p => p.TypeInfo is [0xE7 or 0xEF or 0xA5 or 0xAD, 0xFF, 0xFF, ..]))
            {
                Reply.Byte(0xAC);
                Reply.UShort(Ordinal);
                Reply.BVarChar(Parameters[Ordinal].ParameterName);
                Reply.Byte(0x01);
                Reply.Int(0);
                Reply.UShort(0x0009);
                Reply.Bytes(TypeInfo);
                bool Variable = TypeInfo[0] is 0xE7 or 0xEF or 0xA5 or 0xAD;
                WriteValue(Reply, TypeInfo[0], Variable ? BitConverter.ToUInt16(TypeInfo, 1) : TypeInfo[1], Parameters[Ordinal].Value, TypeInfo[0] == 0x6A ? TypeInfo[3] : 10);
            }
            Reply.Done(0xFE, Ok ? 0 : 0x02, 0xE0, 0);
        }

        /// <summary>
        /// A parameter's type info and value, as SqlClient sends them for .NET values.
        /// </summary>
        private static object? ReadValue(byte[] p, ref int Pos)
        {
            byte Type = p[Pos++];
            int At, Length;
            switch (Type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                    Length = p[Pos + 1];
                    At = Pos + 2;
                    Pos = At + Length;
                    if (Length == 0)
                        return null;
                    return (Type, Length) switch
                    {
                        (0x26, 1) => p[At],
                        (0x26, 2) => BitConverter.ToInt16(p, At),
                        (0x26, 4) => BitConverter.ToInt32(p, At),
                        (0x26, _) => BitConverter.ToInt64(p, At),
                        (0x68, _) => p[At] != 0,
                        (0x6D, 4) => BitConverter.ToSingle(p, At),
                        (0x6D, _) => BitConverter.ToDouble(p, At),
                        (_, 4) => BaseDate.AddDays(BitConverter.ToUInt16(p, At)).AddMinutes(BitConverter.ToUInt16(p, At + 2)),
                        _ => (object)BaseDate.AddDays(BitConverter.ToInt32(p, At)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(p, At + 4) * 10 / 3.0)),
                    };
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    int Scale = p[Pos + 2];
                    Length = p[Pos + 3];
                    At = Pos + 4;
                    Pos = At + Length;
                    if (Length == 0)
                        return null;
                    decimal Value = (decimal)new BigInteger(p.AsSpan(At + 1, Length - 1), isUnsigned: true) / (decimal)BigInteger.Pow(10, Scale);
                    return p[At] == 1 ? Value : -Value;
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA5: // BIGVARBINARY
                case 0xAD: // BIGBINARY
                    bool Text = Type == 0xE7 || Type == 0xEF;
                    bool Plp = BitConverter.ToUInt16(p, Pos) == 0xFFFF;
                    Pos += Text ? 7 : 2;
                    byte[]? Data = Plp ? ReadPlp(p, ref Pos) : null;
                    if (!Plp)
                    {
                        Length = BitConverter.ToUInt16(p, Pos);
                        Pos += 2;
                        if (Length != 0xFFFF)
                        {
                            Data = p[Pos..(Pos + Length)];
                            Pos += Length;
                        }
                    }
                    return Data == null ? null : Text ? Encoding.Unicode.GetString(Data) : Data;
                default:
                    throw new NotSupportedException("parameter type 0x" + Type.ToString("X2") + " is not supported");
            }
        }

        private static byte[]? ReadPlp(byte[] p, ref int Pos)
        {
            long Total = BitConverter.ToInt64(p, Pos);
            Pos += 8;
            if (Total == -1)
                return null;
            MemoryStream Data = new MemoryStream();
            for (int Chunk = BitConverter.ToInt32(p, Pos); Chunk != 0; Chunk = BitConverter.ToInt32(p, Pos))
            {
                Data.Write(p, Pos + 4, Chunk);
                Pos += 4 + Chunk;
            }
            Pos += 4;
            return Data.ToArray();
        }

        /// <summary>
        /// Begin, commit or roll back, answered with the transaction's ENVCHANGE.
        /// </summary>
        private void TransactionRequest(byte[] Payload, TdsWriter Reply)
        {
            int Request = BitConverter.ToUInt16(Payload, BitConverter.ToInt32(Payload, 0));
            string Sql = Request switch { 5 => "BEGIN", 7 => "COMMIT", 8 => "ROLLBACK", _ => throw new NotSupportedException("transaction request " + Request + " is not supported") };
            if (!Execute(Sql, new List<SqliteParameter>(), Reply, 0xFD))
            {
                Reply.Done(0xFD, 0x02, 0, 0);
                return;
            }
            if (Request == 5)
            {
                TransactionId = Interlocked.Increment(ref LastTransactionId);
                Reply.EnvChange(8, BitConverter.GetBytes(TransactionId), Array.Empty<byte>());
            }
            else
            {
                Reply.EnvChange(Request == 7 ? 9 : 10, Array.Empty<byte>(), BitConverter.GetBytes(TransactionId));
                TransactionId = 0;
            }
            Reply.Done(0xFD, 0, 0, 0);
        }

        private void Execute(string Sql)
        {
            try
            {
                using SqliteCommand Command = Database.CreateCommand();
                Command.CommandText = Sql;
                Command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs a batch's statements on SQLite, each answered with its result and a done token,
        /// up to the first that fails, which is answered with an error. False when one failed.
        /// SET @name = expression and SELECT @name = expression [FROM ...] give the parameter of
        /// that name the value of the last row, for the statements after them.
        /// </summary>
        private bool Execute(string Batch, List<SqliteParameter> Parameters, TdsWriter Reply, int DoneToken)
        {
            foreach (string Statement in TSqlText.Split(Batch))
            {
                Match Set = Regex.Match(Statement, @"^SET\s+FMTONLY\s+(ON|OFF)$", RegexOptions.IgnoreCase);
                if (Set.Success)
                    FormatOnly = Set.Groups[1].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
                Match Assign = Regex.Match(Statement, @"^(?:SET|SELECT)\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                // Any other SET statement is skipped without effect, unlike SQL Server, which
                // applies it. SET NOCOUNT ON, for one, still leaves row counts in the done tokens
                // here.
                if (Statement.StartsWith("SET ", StringComparison.OrdinalIgnoreCase) && !Assign.Success)
                    continue;
                string Verb = Regex.Match(Statement, @"^\w+").Value.ToLowerInvariant();
                if (FormatOnly && (Verb != "select" || Assign.Success))
                    continue;
                try
                {
                    SqliteParameter? Variable = Assign.Success ? Parameters.Find(p => p.ParameterName.Equals(Assign.Groups[1].Value, StringComparison.OrdinalIgnoreCase))
                        ?? throw new SqliteException("Must declare the scalar variable \"" + Assign.Groups[1].Value + "\".", 1) : null;
                    using SqliteCommand Command = Database.CreateCommand();
                    Command.CommandText = TSqlText.Translate(Assign.Success ? "SELECT " + Assign.Groups[2].Value : Statement, Catalog);
                    foreach (SqliteParameter Parameter in Parameters)
                        Command.Parameters.Add(new SqliteParameter(Parameter.ParameterName, Parameter.Value));
                    using SqliteDataReader Reader = Command.ExecuteReader();
                    if (Variable != null)
                    {
                        while (Reader.Read())
                            Variable.Value = Reader.GetValue(0);
                        Reply.Done(DoneToken, 0x01, 0, 0);
                    }
                    else if (Reader.FieldCount > 0)
                    {
                        Reply.Done(DoneToken, 0x11, 0xC1, WriteResult(Reader, Reply));
                    }
                    else
                    {
                        int Kind = Verb switch { "insert" => 0xC3, "delete" => 0xC4, "update" => 0xC5, _ => 0 };
                        Reply.Done(DoneToken, Kind == 0 ? 0x01 : 0x11, Kind, Kind == 0 ? 0 : Reader.RecordsAffected);
                    }
                }
                catch (SqliteException ex)
                {
                    // Every failure is reported with error number 50000 and the exception's text,
                    // unlike SQL Server, which gives each error its own number and message.
                    Reply.Error(50000, ex.Message);
                    Reply.Done(DoneToken, 0x03, 0, 0);
                    // The batch stops at the first failing statement, unlike SQL Server. There, an
                    // error that ends only its own statement, such as a duplicate key, lets the
                    // following statements run.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The column metadata and, unless FMTONLY is on, the rows. Returns the row count.
        /// </summary>
        private long WriteResult(SqliteDataReader Reader, TdsWriter Reply)
        {
            string[] Declared = Enumerable.Range(0, Reader.FieldCount).Select(i => Reader.GetDataTypeName(i).ToLowerInvariant()).ToArray();
            List<object[]> Rows = new List<object[]>();
            while (Reader.Read())
            {
                object[] Row = new object[Reader.FieldCount];
                Reader.GetValues(Row);
                Rows.Add(Row);
            }
            (byte Type, int Size)[] Columns = new (byte, int)[Reader.FieldCount];
            Reply.Byte(0x81);
            Reply.UShort(Columns.Length);
            for (int i = 0; i < Columns.Length; i++)
            {
                // Columns are typed from SQLite's declared type or their first non-null value.
                // Text therefore comes back as nvarchar(max) and decimals as decimal(38,10),
                // unlike SQL Server, which reports each column's declared type, length and
                // precision.
                Columns[i] = ColumnType(Declared[i], Rows.Select(r => r[i]).FirstOrDefault(v => v is not DBNull));
                Reply.Int(0);
                Reply.UShort(0x0009);
                Reply.Byte(Columns[i].Type);
                if (Columns[i].Type == 0x6A)
                    Reply.Bytes(new byte[] { 17, 38, 10 });
                else if (Columns[i].Size == 0xFFFF)
                    Reply.UShort(0xFFFF);
                else
                    Reply.Byte(Columns[i].Size);
                if (Columns[i].Type == 0xE7)
                    Reply.Bytes(Collation);
                Reply.BVarChar(Reader.GetName(i));
            }
            if (FormatOnly)
                return 0;
            foreach (object[] Row in Rows)
            {
                Reply.Byte(0xD1);
                for (int i = 0; i < Columns.Length; i++)
                    WriteValue(Reply, Columns[i].Type, Columns[i].Size, Row[i]);
            }
            return Rows.Count;
        }

        /// <summary>
        /// The SQL Server type of a column, from its declared type in SQLite, else from its values:
        /// INTN, BITN, DECIMALN(38, 10), FLTN, DATETIMN, NVARCHAR(max) or VARBINARY(max).
        /// </summary>
        private static (byte, int) ColumnType(string Declared, object? Sample)
        {
            string[] Names = { "bigint", "smallint", "tinyint", "int", "bit", "bool", "dec", "num", "money", "real", "floa", "doub", "date", "time", "char", "text", "clob", "bin", "blob", "image" };
            (byte, int)[] Types = { (0x26, 8), (0x26, 2), (0x26, 1), (0x26, 4), (0x68, 1), (0x68, 1), (0x6A, 17), (0x6A, 17), (0x6A, 17), (0x6D, 8), (0x6D, 8), (0x6D, 8), (0x6F, 8), (0x6F, 8), (0xE7, 0xFFFF), (0xE7, 0xFFFF), (0xE7, 0xFFFF), (0xA5, 0xFFFF), (0xA5, 0xFFFF), (0xA5, 0xFFFF) };
            for (int i = 0; i < Names.Length; i++)
            {
                if (Declared.Contains(Names[i]))
                    return Types[i];
            }
            return Sample switch { long => (0x26, 8), double => (0x6D, 8), byte[] => (0xA5, 0xFFFF), _ => (0xE7, 0xFFFF) };
        }

        /// <summary>
        /// A value of this type: text and binary as PLP when their size is max (0xFFFF), else
        /// with a two-byte length; a decimal with this scale.
        /// </summary>
        private static void WriteValue(TdsWriter Reply, byte Type, int Size, object Value, int Scale = 10)
        {
            bool Null = Value is DBNull;
            CultureInfo Invariant = CultureInfo.InvariantCulture;
            if (Type is 0xE7 or 0xEF or 0xA5 or 0xAD)
            {
                byte[]? Data = Null ? null : Type is 0xE7 or 0xEF ? Encoding.Unicode.GetBytes(Convert.ToString(Value, Invariant)) : Value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(Value, Invariant));
                if (Size == 0xFFFF)
                    Reply.Plp(Data);
                else
                {
                    Reply.UShort(Data?.Length ?? 0xFFFF);
                    Reply.Bytes(Data ?? Array.Empty<byte>());
                }
                return;
            }
            Reply.Byte(Null ? 0 : Size);
            if (Null)
                return;
            switch (Type)
            {
                case 0x26:
                    Reply.Bytes(BitConverter.GetBytes(Convert.ToInt64(Value, Invariant))[..Size]);
                    break;
                case 0x68:
                    Reply.Byte(Convert.ToInt64(Value, Invariant) != 0 ? 1 : 0);
                    break;
                case 0x6D:
                    Reply.Bytes(Size == 4 ? BitConverter.GetBytes(Convert.ToSingle(Value, Invariant)) : BitConverter.GetBytes(Convert.ToDouble(Value, Invariant)));
                    break;
                case 0x6F:
                    DateTime Date = Convert.ToDateTime(Value, Invariant);
                    Reply.Int((Date.Date - BaseDate).Days);
                    Reply.Int((long)Math.Round(Date.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond));
                    break;
                case 0x6A:
                    decimal Number = Math.Round(Convert.ToDecimal(Value, Invariant), Scale);
                    byte[] Magnitude = new byte[Size - 1];
                    new BigInteger(Math.Abs(Number) * (decimal)BigInteger.Pow(10, Scale)).TryWriteBytes(Magnitude, out _, isUnsigned: true);
                    Reply.Byte(Number >= 0 ? 1 : 0);
                    Reply.Bytes(Magnitude);
                    break;
            }
        }
    }
}
