// Stand-in for SQL Server Express (instance SQLEXPRESS on this machine), which cannot be had here. It speaks
// enough TDS for Mono's SqlClient on loopback only, and runs each statement on one SQLite database file
// through Mono.Data.Sqlite, rewriting only the T-SQL forms that SQLite lacks.
// Usage: mono SqlExpress.exe DATABASE SCHEMA.sql; a missing DATABASE file is created by running SCHEMA.sql.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlExpress
{
	internal static class Program
	{
		private static SqliteConnection database;

		private static void Main(string[] args)
		{
			bool create = !File.Exists(args[0]);
			database = new SqliteConnection("Data Source=" + args[0]);
			database.Open();
			if (create)
			{
				Translate(File.ReadAllText(args[1]), new List<SqliteParameter>()).ExecuteNonQuery();
			}
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
			new Thread(() => Browse(udp, port)) { IsBackground = true }.Start();
			Console.WriteLine("SQLEXPRESS stand-in on 127.0.0.1:" + port + " with " + args[0]);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// Answers the instance look-up on UDP 1434 with the TCP port.
		/// </summary>
		private static void Browse(UdpClient udp, int port)
		{
			byte[] text = Encoding.ASCII.GetBytes("ServerName;" + Dns.GetHostName() + ";InstanceName;SQLEXPRESS;IsClustered;No;Version;15.0.2000.5;tcp;" + port + ";;");
			byte[] reply = new byte[text.Length + 3];
			reply[0] = 5;
			BitConverter.GetBytes((ushort)text.Length).CopyTo(reply, 1);
			text.CopyTo(reply, 3);
			while (true)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				// The request's bytes are never read, so every datagram, whatever instance it
				// names, gets the same SQLEXPRESS reply; the SQL Server Browser instead answers
				// according to the request type and instance asked for.
				udp.Receive(ref from);
				udp.Send(reply, reply.Length, from);
			}
		}

		private static void Serve(TcpClient client)
		{
			using (client)
			{
				Stream stream = client.GetStream();
				int type;
				byte[] message;
				while ((message = Receive(stream, out type)) != null)
				{
					MemoryStream buffer = new MemoryStream();
					BinaryWriter w = new BinaryWriter(buffer);
					if (type == 0x12)
					{
						// PRELOGIN: only the ENCRYPTION option, "not supported".
						w.Write(new byte[] { 1, 0, 6, 0, 1, 0xFF, 2 });
					}
					else if (type == 0x10)
					{
						// LOGIN7: any login is taken. LOGINACK's length counts the ten UTF-16 characters of its name.
						w.Write(new byte[] { 0xAD, 10 + 2 * 10, 0, 1, 0x74, 0, 0, 4 });
						WriteName(w, "SQLEXPRESS");
						w.Write(new byte[] { 0x0F, 0, 0x07, 0xD0, 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0 });
						Done(w, 0, 0, 0);
					}
					else if (type == 1)
					{
						int start = BitConverter.ToInt32(message, 0);
						Execute(w, Encoding.Unicode.GetString(message, start, message.Length - start), new List<SqliteParameter>());
					}
					else if (type == 3)
					{
						// sp_executesql: the statement, its declarations, then the command's parameters.
						int position = BitConverter.ToInt32(message, 0) + 6;
						List<SqliteParameter> parameters = new List<SqliteParameter>();
						string sql = null;
						// The procedure id or name in the RPC header is never checked, so every
						// RPC runs as sp_executesql, unlike SQL Server, which runs the procedure
						// named. Parameter 0 is the statement, parameter 1 (the declarations) is
						// dropped, and the rest are bound by name.
						for (int index = 0; position < message.Length; index++)
						{
							string name = Encoding.Unicode.GetString(message, position + 1, message[position] * 2);
							position += 2 + message[position] * 2;
							object value = ReadValue(message, ref position);
							if (index == 0)
							{
								sql = (string)value;
							}
							else if (index > 1)
							{
								parameters.Add(new SqliteParameter(name, value));
							}
						}
						Execute(w, sql, parameters);
					}
					else
					{
						Done(w, 0, 0, 0);
					}
					Send(stream, buffer.ToArray());
				}
			}
		}

		private static byte[] Receive(Stream stream, out int type)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do
			{
				if (!Fill(stream, header))
				{
					return null;
				}
				type = header[0];
				byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
				if (!Fill(stream, body))
				{
					return null;
				}
				message.Write(body, 0, body.Length);
			}
			while ((header[1] & 1) == 0);
			return message.ToArray();
		}

		private static bool Fill(Stream stream, byte[] buffer)
		{
			int done = 0;
			int count;
			for (; done < buffer.Length; done += count)
			{
				if ((count = stream.Read(buffer, done, buffer.Length - done)) <= 0)
				{
					return false;
				}
			}
			return true;
		}

		private static void Send(Stream stream, byte[] data)
		{
			int offset = 0;
			do
			{
				int size = Math.Min(4088, data.Length - offset);
				byte[] packet = new byte[size + 8];
				packet[0] = 4;
				packet[1] = (byte)(offset + size == data.Length ? 1 : 0);
				packet[2] = (byte)((size + 8) >> 8);
				packet[3] = (byte)(size + 8);
				Array.Copy(data, offset, packet, 8, size);
				stream.Write(packet, 0, packet.Length);
				offset += size;
			}
			while (offset < data.Length);
		}

		/// <summary>
		/// Reads one RPC parameter's TYPE_INFO and value, of the types that AddWithValue sends.
		/// </summary>
		private static object ReadValue(byte[] m, ref int position)
		{
			byte type = m[position];
			int length;
			if (type == 0xE7 || type == 0x63)
			{
				bool large = type == 0x63;
				int max = BitConverter.ToUInt16(m, position + 1);
				position += large ? 10 : 8;
				MemoryStream text = new MemoryStream();
				if (large || max != 0xFFFF)
				{
					length = large ? BitConverter.ToInt32(m, position) : BitConverter.ToUInt16(m, position);
					position += large ? 4 : 2;
					if (length == (large ? -1 : 0xFFFF))
					{
						return DBNull.Value;
					}
					text.Write(m, position, length);
					position += length;
				}
				else if (BitConverter.ToInt64(m, position) == -1)
				{
					position += 8;
					return DBNull.Value;
				}
				else
				{
					// PLP: the total length, then chunks of a 4-byte length and data, ending with a zero length.
					for (position += 8; (length = BitConverter.ToInt32(m, position)) != 0; position += 4 + length)
					{
						text.Write(m, position + 4, length);
					}
					position += 4;
				}
				return Encoding.Unicode.GetString(text.ToArray());
			}
			int scale = type == 0x6C ? m[position + 3] : 0;
			position += type == 0x6C ? 4 : 2;
			length = m[position];
			int at = position + 1;
			position = at + length;
			if (length == 0)
			{
				return DBNull.Value;
			}
			switch (type)
			{
				case 0x26:
					return length == 8 ? BitConverter.ToInt64(m, at) : length == 4 ? BitConverter.ToInt32(m, at) : length == 2 ? BitConverter.ToInt16(m, at) : m[at];
				case 0x6D:
					return length == 8 ? BitConverter.ToDouble(m, at) : BitConverter.ToSingle(m, at);
				case 0x68:
					return m[at] != 0;
				case 0x6C:
					byte[] digits = new byte[16];
					Array.Copy(m, at + 1, digits, 0, length - 1);
					return new decimal(BitConverter.ToInt32(digits, 0), BitConverter.ToInt32(digits, 4), BitConverter.ToInt32(digits, 8), m[at] == 0, (byte)scale);
				case 0x6F:
					return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(BitConverter.ToUInt32(m, at + 4) * 10.0 / 3.0);
			}
			throw new NotSupportedException("TDS type " + type);
		}

		/// <summary>
		/// Rewrites "select top N", DBCC CHECKIDENT RESEED and "int IDENTITY(1,1)" for SQLite.
		/// </summary>
		private static SqliteCommand Translate(string sql, List<SqliteParameter> parameters)
		{
			Match top = Regex.Match(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Match reseed = Regex.Match(sql, @"^\s*DBCC\s+CHECKIDENT\s*\(\s*(\w+)\s*,\s*RESEED\s*,\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
			if (top.Success)
			{
				sql = "select " + top.Groups[2].Value + " limit " + top.Groups[1].Value;
			}
			else if (reseed.Success)
			{
				sql = "update sqlite_sequence set seq = @seed where name = @table";
				parameters.Add(new SqliteParameter("@seed", long.Parse(reseed.Groups[2].Value)));
				parameters.Add(new SqliteParameter("@table", reseed.Groups[1].Value));
			}
			sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
			SqliteCommand command = new SqliteCommand(sql, database);
			command.Parameters.AddRange(parameters.ToArray());
			return command;
		}

		/// <summary>
		/// Runs one request and writes its result set or rows-affected count, or an ERROR token.
		/// </summary>
		private static void Execute(BinaryWriter w, string sql, List<SqliteParameter> parameters)
		{
			lock (database)
			{
				try
				{
					using (SqliteCommand command = Translate(sql, parameters))
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						if (reader.FieldCount == 0)
						{
							reader.Close();
							Done(w, 0x10, 0xC5, reader.RecordsAffected);
							return;
						}
						List<object[]> rows = new List<object[]>();
						while (reader.Read())
						{
							object[] row = new object[reader.FieldCount];
							reader.GetValues(row);
							rows.Add(row);
						}
						WriteRows(w, reader, rows);
					}
				}
				catch (Exception e)
				{
					w.BaseStream.SetLength(0);
					byte[] text = Encoding.Unicode.GetBytes(e.Message);
					w.Write((byte)0xAA);
					w.Write((ushort)(34 + text.Length));
					// Every failure goes out as error number 50000 with state 1 and severity 16,
					// carrying the SQLite message, whereas SQL Server sends the number and
					// severity of the actual error.
					w.Write(50000);
					w.Write(new byte[] { 1, 16 });
					w.Write((ushort)e.Message.Length);
					w.Write(text);
					WriteName(w, "SQLEXPRESS");
					w.Write(new byte[5]);
					Done(w, 2, 0, 0);
				}
			}
		}

		/// <summary>
		/// A column whose values are all integers goes as bigint, all numbers as float, else nvarchar(max).
		/// </summary>
		private static void WriteRows(BinaryWriter w, SqliteDataReader reader, List<object[]> rows)
		{
			byte[] kinds = new byte[reader.FieldCount];
			w.Write((byte)0x81);
			w.Write((ushort)kinds.Length);
			for (int i = 0; i < kinds.Length; i++)
			{
				TypeCode widest = TypeCode.Int64;
				foreach (object[] row in rows)
				{
					TypeCode code = Convert.GetTypeCode(row[i]);
					if (code != TypeCode.DBNull)
					{
						code = code >= TypeCode.SByte && code <= TypeCode.UInt64 ? TypeCode.Int64 : code >= TypeCode.Single && code <= TypeCode.Decimal ? TypeCode.Double : TypeCode.String;
						widest = (TypeCode)Math.Max((int)widest, (int)code);
					}
				}
				// The type comes from the values read, not from the column's declared type as in
				// SQL Server. A column with no rows, or with only nulls, never raises widest above
				// Int64, so it goes as bigint.
				kinds[i] = widest == TypeCode.Int64 ? (byte)0x26 : widest == TypeCode.Double ? (byte)0x6D : (byte)0xE7;
				w.Write(0);
				w.Write((ushort)1);
				w.Write(kinds[i] == 0xE7 ? new byte[] { 0xE7, 0xFF, 0xFF, 9, 4, 0xD0, 0, 0x34 } : new byte[] { kinds[i], 8 });
				WriteName(w, reader.GetName(i));
			}
			foreach (object[] row in rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < kinds.Length; i++)
				{
					if (row[i] == DBNull.Value && kinds[i] == 0xE7)
					{
						w.Write(-1L);
					}
					else if (row[i] == DBNull.Value)
					{
						w.Write((byte)0);
					}
					else if (kinds[i] == 0x26)
					{
						w.Write((byte)8);
						w.Write(Convert.ToInt64(row[i]));
					}
					else if (kinds[i] == 0x6D)
					{
						w.Write((byte)8);
						w.Write(Convert.ToDouble(row[i]));
					}
					else
					{
						byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
						w.Write((long)text.Length);
						if (text.Length > 0)
						{
							w.Write(text.Length);
							w.Write(text);
						}
						w.Write(0);
					}
				}
			}
			Done(w, 0x10, 0xC1, rows.Count);
		}

		private static void WriteName(BinaryWriter w, string name)
		{
			w.Write((byte)name.Length);
			w.Write(Encoding.Unicode.GetBytes(name));
		}

		private static void Done(BinaryWriter w, int status, int command, long count)
		{
			w.Write((byte)0xFD);
			w.Write((ushort)status);
			w.Write((ushort)command);
			w.Write(count);
		}
	}
}
