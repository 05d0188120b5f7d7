// Stand-in for SQL Server, which can't be had here: speaks just enough TDS on 127.0.0.1:1433 for
// Mono's SqlClient (prelogin, login, SQL batch) and runs each query on a SQLite database.
// It takes the login as it comes. Usage: mono SqlServer.exe DATABASE_FILE
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServer
{
	static string connStr;

	static void Main(string[] args)
	{
		connStr = "Data Source=" + args[0];
		TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
		listener.Start();
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)).Start();
		}
	}

	static void Serve(TcpClient client)
	{
		using (client)
		{
			Stream stream = client.GetStream();
			int type;
			byte[] body;
			while ((body = Receive(stream, out type)) != null)
			{
				MemoryStream reply = new MemoryStream();
				BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
				if (type == 18)
				{
					// PRELOGIN: VERSION, and ENCRYPTION = 2 (not supported), so no TLS follows
					w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 9, 0, 0, 0, 0, 0, 2 });
				}
				else if (type == 16)
				{
					// LOGINACK for TDS 7.4, with an empty program name
					w.Write(new byte[] { 0xAD, 10, 0, 1, 0x74, 0, 0, 4, 0, 9, 0, 0, 0 });
					Done(w, 0, 0);
				}
				else if (type == 1)
					Query(w, body);
				Send(stream, reply.ToArray());
			}
		}
	}

	// SQL batch: ALL_HEADERS, whose first 4 bytes are its length, then the text in UTF-16LE
	static void Query(BinaryWriter w, byte[] body)
	{
		int start = BitConverter.ToInt32(body, 0);
		string sql = Encoding.Unicode.GetString(body, start, body.Length - start);
		using (SqliteConnection conn = new SqliteConnection(connStr))
		{
			conn.Open();
			using (SqliteDataReader reader = new SqliteCommand(sql, conn).ExecuteReader())
			{
				w.Write((byte)0x81);
				w.Write((short)reader.FieldCount);
				for (int i = 0; i < reader.FieldCount; i++)
				{
					// user type, flags (nullable), NVARCHAR(4000) with a collation, column name
					w.Write(0);
					w.Write((short)1);
					w.Write(new byte[] { 0xE7, 0x40, 0x1F, 9, 4, 0, 0, 0 });
					w.Write((byte)reader.GetName(i).Length);
					w.Write(reader.GetName(i).ToCharArray());
				}
				long rows = 0;
				for (; reader.Read(); rows++)
				{
					w.Write((byte)0xD1);
					for (int i = 0; i < reader.FieldCount; i++)
					{
						string value = reader.IsDBNull(i) ? null
							: Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
						w.Write((short)(value == null ? -1 : 2 * value.Length));
						if (value != null)
							w.Write(value.ToCharArray());
					}
				}
				Done(w, 0x10, rows);
			}
		}
	}

	static void Done(BinaryWriter w, short status, long rows)
	{
		w.Write((byte)0xFD);
		w.Write(status);
		w.Write((short)0);
		w.Write(rows);
	}

	// Reads one message, which may span several packets; null when the client has gone
	static byte[] Receive(Stream stream, out int type)
	{
		MemoryStream body = new MemoryStream();
		byte[] header = new byte[8];
		type = 0;
		do
		{
			if (!Fill(stream, header))
				return null;
			type = header[0];
			byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
			if (!Fill(stream, part))
				return null;
			body.Write(part, 0, part.Length);
		}
		while ((header[1] & 1) == 0);
		return body.ToArray();
	}

	static bool Fill(Stream stream, byte[] buffer)
	{
		for (int n = 0, got; n < buffer.Length; n += got)
			if ((got = stream.Read(buffer, n, buffer.Length - n)) <= 0)
				return false;
		return true;
	}

	// Replies go out as type-4 packets of at most 4096 bytes, status 1 on the last
	static void Send(Stream stream, byte[] data)
	{
		int offset = 0;
		do
		{
			int size = Math.Min(4088, data.Length - offset);
			int last = offset + size == data.Length ? 1 : 0;
			stream.Write(new byte[] { 4, (byte)last, (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0 }, 0, 8);
			stream.Write(data, offset, size);
			offset += size;
		}
		while (offset < data.Length);
	}
}
