// Part of the SQL Server stand-in (not part of the product): one client connection speaking TDS 7.4,
// without encryption (the clients connect with Encrypt=False).
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        const int PacketSize = 4096;
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly Engine engine;
        SqliteConnection db;
        SqliteTransaction tx;
        long transactionId;
        byte packetId;

        public TdsSession(TcpClient client, Engine engine)
        {
            this.client = client;
            this.engine = engine;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                db = engine.Open();
                while (true)
                {
                    byte type, status;
                    byte[] message = ReadMessage(out type, out status);
                    if (message == null) break;
                    // Status bits 0x08 and 0x10 ask for a connection reset. Here that only rolls
                    // back an open transaction. SQL Server resets the whole session state,
                    // including temporary tables and SET options.
                    if ((status & 0x18) != 0) EndTransaction(false);
                    switch (type)
                    {
                        case 0x12: SendPrelogin(); break;
                        // Every login is answered with a LOGINACK without reading the login
                        // record, so any user name and password are accepted. SQL Server checks
                        // the credentials and refuses a bad login with an error.
                        case 0x10: SendLoginAck(); break;
                        case 0x01: Batch(message); break;
                        case 0x03: Rpc(message); break;
                        case 0x0E: TransactionRequest(message); break;
                        case 0x06: Send(w => WriteDone(w, Done, DoneAttention, 0)); break;
                    }
                }
            }
            catch (IOException) { }
            finally
            {
                EndTransaction(false);
                db?.Dispose();
                client.Close();
            }
        }

        byte[] ReadMessage(out byte type, out byte status)
        {
            var message = new MemoryStream();
            type = status = 0;
            var header = new byte[8];
            do
            {
                if (!ReadExactly(header)) return null;
                type = header[0];
                status = header[1];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body)) return null;
                message.Write(body);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadExactly(byte[] buffer)
        {
            for (int read = 0; read < buffer.Length;)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        void Send(Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms, Encoding.Unicode, true)) write(w);
            byte[] data = ms.ToArray();
            int offset = 0;
            do
            {
                int n = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + n == data.Length;
                int length = n + 8;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, packetId++, 0 });
                stream.Write(data, offset, n);
                offset += n;
            } while (offset < data.Length);
        }

        void SendPrelogin()
        {
            Send(w =>
            {
                // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS; then their data.
                byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
                int offset = options.Length * 5 + 1;
                for (int i = 0; i < options.Length; i++)
                {
                    w.Write((byte)i);
                    w.Write((byte)(offset >> 8)); w.Write((byte)offset);
                    w.Write((byte)0); w.Write((byte)options[i].Length);
                    offset += options[i].Length;
                }
                w.Write((byte)0xFF);
                foreach (var o in options) w.Write(o);
            });
        }

        void SendLoginAck()
        {
            Send(w =>
            {
                WriteEnvChange(w, 1, BVarChar("GaltaTix"), BVarChar("master"));
                WriteEnvChange(w, 7, new byte[] { 5, 0x09, 0x04, 0xD0, 0x00, 0x34 }, new byte[] { 0 });
                byte[] name = BVarChar("Microsoft SQL Server");
                w.Write((byte)0xAD);
                w.Write((ushort)(1 + 4 + name.Length + 4));
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                w.Write(name);
                w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
                // The packet size the client asks for in its login is ignored, and 4096 is always
                // announced. SQL Server uses the size the client requests.
                WriteEnvChange(w, 4, BVarChar(PacketSize.ToString()), BVarChar(PacketSize.ToString()));
                WriteDone(w, Done, 0, 0);
            });
        }

        void Batch(byte[] message)
        {
            int start = BitConverter.ToInt32(message, 0);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            Respond(Done, w =>
            {
                WriteResults(w, engine.Execute(db, tx, sql, new Dictionary<string, object>()), Done);
                WriteDone(w, Done, 0, 0);
            });
        }

        void Rpc(byte[] message)
        {
            var r = new BinaryReader(new MemoryStream(message));
            r.BaseStream.Position = r.ReadInt32();
            ushort nameLength = r.ReadUInt16();
            // Of the procedure ids a client can send in place of a name, only 10 is recognized, as
            // sp_executesql. Any other id becomes the name "?". SQL Server also runs the other
            // ids, such as sp_prepare and sp_execute.
            string name = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
            r.ReadUInt16();
            var parameters = new List<(string Name, bool Output, Column Type, object Value)>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string pname = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                bool output = (r.ReadByte() & 0x01) != 0;
                Column type = Column.ReadTypeInfo(r);
                parameters.Add((pname, output, type, type.ReadValue(r)));
            }
            Respond(DoneProc, w =>
            {
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var args = parameters.Skip(1).Where(p => p.Name.StartsWith("@")).ToDictionary(p => p.Name, p => p.Value, StringComparer.OrdinalIgnoreCase);
                    WriteResults(w, engine.Execute(db, tx, (string)parameters[0].Value, args), DoneInProc);
                    WriteReturnStatus(w);
                }
                else
                {
                    if (!engine.IsProcedure(name)) throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
                    var outputs = engine.RunProcedure(db, tx, name, parameters.ToDictionary(p => p.Name, p => p.Value, StringComparer.OrdinalIgnoreCase));
                    WriteReturnStatus(w);
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        if (!parameters[i].Output) continue;
                        var p = parameters[i];
                        w.Write((byte)0xAC);
                        w.Write((ushort)i);
                        w.Write(BVarChar(p.Name));
                        w.Write((byte)0x01);
                        w.Write(0);
                        w.Write((ushort)0x0001);
                        p.Type.WriteTypeInfo(w);
                        p.Type.WriteValue(w, outputs.TryGetValue(p.Name, out object v) ? v : null);
                    }
                }
                WriteDone(w, DoneProc, 0, 0);
            });
        }

        /// <summary>Sends what body writes; a failure is sent instead as an error and a DONE with the error bit.</summary>
        void Respond(byte doneToken, Action<BinaryWriter> body)
        {
            Send(w =>
            {
                try
                {
                    body(w);
                }
                catch (Exception e) when (!(e is IOException))
                {
                    Console.WriteLine("error: " + e.Message);
                    w.Flush();
                    w.BaseStream.SetLength(0);
                    WriteError(w, e.Message);
                    WriteDone(w, doneToken, DoneError, 0);
                }
            });
        }

        void TransactionRequest(byte[] message)
        {
            ushort request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
            Send(w =>
            {
                if (request == 5)
                {
                    EndTransaction(false);
                    tx = db.BeginTransaction();
                    WriteEnvChange(w, 8, BVarByte(BitConverter.GetBytes(++transactionId)), new byte[] { 0 });
                }
                else if (request == 7 || request == 8)
                {
                    EndTransaction(request == 7);
                    WriteEnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[] { 0 }, BVarByte(BitConverter.GetBytes(transactionId)));
                }
                WriteDone(w, Done, 0, 0);
            });
        }

        void EndTransaction(bool commit)
        {
            if (tx == null) return;
            if (commit) tx.Commit(); else tx.Rollback();
            tx.Dispose();
            tx = null;
        }

        void WriteResults(BinaryWriter w, List<Result> results, byte doneToken)
        {
            foreach (Result result in results)
            {
                if (result.Columns != null)
                {
                    w.Write((byte)0x81);
                    w.Write((ushort)result.Columns.Count);
                    foreach (Column c in result.Columns)
                    {
                        w.Write(0);
                        w.Write((ushort)0x0001);
                        c.WriteTypeInfo(w);
                        w.Write(BVarChar(c.Name));
                    }
                    foreach (object[] row in result.Rows)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < row.Length; i++) result.Columns[i].WriteValue(w, row[i]);
                    }
                }
                WriteDone(w, doneToken, (ushort)(DoneCount | (doneToken == Done ? DoneMore : 0)), result.RowsAffected, (ushort)(result.Columns != null ? 0xC1 : 0));
            }
        }

        static void WriteReturnStatus(BinaryWriter w)
        {
            w.Write((byte)0x79);
            w.Write(0);
        }

        static void WriteDone(BinaryWriter w, byte token, ushort status, long rows, ushort command = 0)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }

        static void WriteError(BinaryWriter w, string text)
        {
            byte[] server = BVarChar("127.0.0.1"), proc = BVarChar("");
            byte[] msg = Encoding.Unicode.GetBytes(text);
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length + server.Length + proc.Length + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)text.Length);
            w.Write(msg);
            w.Write(server);
            w.Write(proc);
            w.Write(1);
        }

        static void WriteEnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        static byte[] BVarChar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();

        static byte[] BVarByte(byte[] b) => new[] { (byte)b.Length }.Concat(b).ToArray();
    }
}
