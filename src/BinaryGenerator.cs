using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes packets in the framing ServerData reads: a start byte 16, the packet bytes with every 16
/// doubled, then 16,3. Multi-byte values are big-endian.
/// </summary>
public class BinaryGenerator
{
	FileStream file;

	public BinaryGenerator(string filename)
	{
		file = new FileStream(filename, FileMode.Create);
	}

	public void StartPacket(List<byte> packet)
	{
		packet.Add(16);
	}

	public void AddByte(List<byte> packet, byte b)
	{
		packet.Add(b);
		if (b == 16)
			packet.Add(16);
	}

	public void AddBytes(List<byte> packet, ushort v)
	{
		AddByte(packet, (byte)(v >> 8));
		AddByte(packet, (byte)v);
	}

	public void AddBytes(List<byte> packet, uint v)
	{
		AddBytes(packet, (ushort)(v >> 16));
		AddBytes(packet, (ushort)v);
	}

	public void AddBytes(List<byte> packet, byte[] bytes, int offset, int count)
	{
		for (int i = offset; i < offset + count; i++)
			AddByte(packet, bytes[i]);
	}

	public void EndPacket(List<byte> packet)
	{
		packet.Add(16);
		packet.Add(3);
	}

	public void WritePacket(List<byte> packet)
	{
		file.Write(packet.ToArray(), 0, packet.Count);
	}

	public void Close()
	{
		file.Close();
	}
}
