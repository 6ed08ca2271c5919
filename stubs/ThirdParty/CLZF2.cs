// Stand-in for the CLZF2 LZF codec (own code written from the LZF format, not the plug-in's source): raw LZF streams.
// A control byte below 32 is followed by that many plus one literal bytes; otherwise its top 3 bits are the match
// length - 2 (7 = one more length byte follows), its low 5 bits and the next byte the back offset - 1.
using System;
using System.Collections.Generic;

public static class CLZF2
{
	public static byte[] Compress(byte[] input)
	{
		var o = new List<byte>(input.Length / 2 + 16);
		var table = new int[1 << 14];
		Array.Fill(table, -1);
		int i = 0, lit = 0, n = input.Length;
		while (i + 2 < n)
		{
			int key = (input[i] << 16) | (input[i + 1] << 8) | input[i + 2];
			int h = (int)(((uint)key * 2654435761u) >> 18);
			int r = table[h];
			table[h] = i;
			int off = i - r - 1;
			if (r >= 0 && off < 8192 && input[r] == input[i] && input[r + 1] == input[i + 1] && input[r + 2] == input[i + 2])
			{
				int len = 3, max = Math.Min(264, n - i);
				while (len < max && input[r + len] == input[i + len]) len++;
				Literals(o, input, lit, i);
				int l = len - 2;
				if (l < 7) o.Add((byte)((l << 5) | (off >> 8)));
				else { o.Add((byte)((7 << 5) | (off >> 8))); o.Add((byte)(l - 7)); }
				o.Add((byte)off);
				i += len;
				lit = i;
			}
			else i++;
		}
		Literals(o, input, lit, n);
		return o.ToArray();
	}

	static void Literals(List<byte> o, byte[] src, int from, int to)
	{
		while (from < to)
		{
			int c = Math.Min(32, to - from);
			o.Add((byte)(c - 1));
			for (int k = 0; k < c; k++) o.Add(src[from + k]);
			from += c;
		}
	}

	public static byte[] Decompress(byte[] input)
	{
		var o = new List<byte>(input.Length * 3);
		int i = 0;
		while (i < input.Length)
		{
			int c = input[i++];
			if (c < 32)
			{
				if (i + c + 1 > input.Length) throw new FormatException("LZF: literal run past the end");
				for (int k = 0; k <= c; k++) o.Add(input[i++]);
				continue;
			}
			int len = c >> 5;
			if (len == 7) len += input[i++];
			int r = o.Count - ((c & 0x1f) << 8) - input[i++] - 1;
			if (r < 0) throw new FormatException("LZF: back reference before the start");
			for (int k = 0; k < len + 2; k++) o.Add(o[r + k]);
		}
		return o.ToArray();
	}
}
